/*
 * Mirrors appsettings.json down to Application.Version, the value WebVersionService reads as the
 * installed web version.
 */
using System;

namespace SPA_Installer.Model
{
    public class WebSettings
    {
        public ApplicationInfo Application { get; set; } = new();
    }

    public class ApplicationInfo
    {
        public string Name { get; set; } = "";

        public string Version { get; set; } = "";
    }
}
