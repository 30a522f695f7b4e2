/*
 * Maps a PackageEnum to a fixed package name and returns the first manifest package with that
 * name, compared ignoring case, or null when none matches.
 */
using System;
using System.Linq;

namespace SPA_Installer.Model
{
    internal class PackageInfo
    {
        public static Package? GetPackage(Manifest manifest, PackageEnum packageEnum)
        {
            string name = GetPackageName(packageEnum);
            return manifest.Packages.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public static string GetPackageName(PackageEnum packageEnum)
        {
            switch (packageEnum)
            {
                case PackageEnum.Web:
                    return "SPA Web";
                case PackageEnum.App:
                    return "SPA App";
                // Non and any undefined enum value map to the name Non.
                default:
                    return "Non";
            }
        }
    }
}
