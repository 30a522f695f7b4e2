/*
 * Deserialized manifest: a version, a signature and the packages that PackageInfo searches by
 * name.
 */
using System;
using System.Collections.Generic;

namespace SPA_Installer.Model
{
    /// <summary>
    /// Represent manifest.json entity
    /// </summary>
    public class Manifest
    {
        public string Version { get; set; } = "";
        public string Signature { get; set; } = "";
        public List<Package> Packages { get; set; } = new();
    }
}
