/*
 * Finds the installed application whose entry contains a fixed name, and decides whether a new
 * dotted version string is newer than the current one.
 */
using System;
using PelvoNia.Configuration;
using PelvoNia.Information;
using PelvoNia.MICSR;
using Microsoft.Win32;
namespace SPALibrary;

public class AppVersion
{
    public static InstalledApplication GetVersion()
    {
        return WindowsApplicationProvider.GetInstalledApplicationByContain("SPA APP");
    }

    public static bool NeedUpdate(string currentVersion, string newVersion)
    {
        var curVersion= new Version(currentVersion);
        var updVersion = new Version(newVersion);
        // Parts compare numerically, so "1.10" counts as newer than "1.9"; a null or malformed
        // string throws from the Version constructor.
        return updVersion > curVersion;
    }

}
