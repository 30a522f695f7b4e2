/*
 * Reads and writes the company name, abbreviation and version stored in the web folder's
 * appsettings.json, and compares version strings to decide on an update. Both file methods build a
 * fresh configuration from the file on each call. When the file is absent, the read returns null
 * and the write changes nothing.
 */
using System;
using PelvoNia.Configuration;
using PelvoNia.Information;
using System.Collections.Generic;
using System.IO;
namespace SPALibrary;

public class WebVersion
{
    public string Name { get; set; }
    public string Abbr { get; set; }
    public string Version { get; set; }

    public static WebVersion GetVersion()
    {
        var settingFile = Path.Combine(SpaInfo.Web, "appsettings.json");
        if (File.Exists(settingFile))
        {
            IConfiguration config = new Configuration(new ConfigurationOption()
            {
                ConfigurationPath = settingFile,
            });
            // Each missing key becomes an empty string, so every field is non-null whenever the
            // file exists.
            var companyName = config.Get<string>("Company.Name") ?? string.Empty;
            var companyAbbr = config.Get<string>("Company.Abbr") ?? string.Empty;
            var version = config.Get<string>("Company.Version") ?? string.Empty;
            return new WebVersion() {Name = companyName, Abbr = companyAbbr, Version = version };
        }
        // Null means the settings file is absent.
        return null;
    }

    public static void UpdateVersion(string version)
    {
        var settingFile = Path.Combine(SpaInfo.Web, "appsettings.json");
        if (File.Exists(settingFile))
        {
            IConfiguration config = new Configuration(new ConfigurationOption()
            {
                ConfigurationPath = settingFile,
            });
            IDictionary<string, object> updates = new Dictionary<string,object>();
            // Only the version key goes into the update set.
            updates.TryAdd("Company.Version", version);
            config.Update(updates);
        }
    }

    public static bool NeedUpdate(string currentVersion, string newVersion)
    {
        var curVersion = new Version(currentVersion);
        var updVersion = new Version(newVersion);
        return updVersion > curVersion;
    }

}
