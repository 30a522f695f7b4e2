/*
 * Checks the SPA folder and version helpers with SystemDrive pointed at a fresh temporary folder.
 * Dispose restores the old value, which removes the variable again if it was unset, and then
 * deletes the folder.
 */
using PelvoNia.Information;
using SPALibrary;

namespace PelvoNia.Tests;

/// <summary>
/// Points SystemDrive at a temporary folder; the tests of one class never run in parallel.
/// </summary>
public class SpaTests : IDisposable
{
    private readonly string? _systemDrive = Environment.GetEnvironmentVariable("SystemDrive");
    private readonly string _drive = Directory.CreateTempSubdirectory().FullName;

    public SpaTests() => Environment.SetEnvironmentVariable("SystemDrive", _drive);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("SystemDrive", _systemDrive);
        Directory.Delete(_drive, true);
    }

    [Fact]
    public void SpaFoldersAreUnderTheSystemDrive()
    {
        Assert.Equal(Path.Combine(_drive, "inetpub", "wwwroot", "SPA"), SpaInfo.Web);
        Assert.Equal(Path.Combine(_drive, "Program Files", "SPA APP"), SpaInfo.App);
        Assert.Equal(Path.Combine(_drive, "Program Files", "SPA Installer"), SpaInfo.Installer);
    }

    [Fact]
    public void WebVersionIsReadAndUpdatedInAppSettings()
    {
        // No appsettings.json exists yet, so GetVersion gives null.
        Assert.Null(WebVersion.GetVersion());

        Directory.CreateDirectory(SpaInfo.Web);
        File.WriteAllText(Path.Combine(SpaInfo.Web, "appsettings.json"), """{"Company":{"Name":"Pelvo","Abbr":"PV","Version":"1.0.0"}}""");
        // UpdateVersion must change only Company.Version; Name and Abbr survive the rewrite.
        WebVersion.UpdateVersion("1.2.0");

        var web = WebVersion.GetVersion()!;
        Assert.Equal("Pelvo", web.Name);
        Assert.Equal("PV", web.Abbr);
        Assert.Equal("1.2.0", web.Version);
    }

    [Fact]
    public void OnlyANewerVersionNeedsAnUpdate()
    {
        // Versions compare part by part as numbers: 9 < 10 makes 1.9 older than 1.10, whereas
        // plain string order would put "1.9" after "1.10".
        Assert.True(AppVersion.NeedUpdate("1.9", "1.10"));
        Assert.False(AppVersion.NeedUpdate("1.10", "1.10"));
        Assert.True(WebVersion.NeedUpdate("1.9", "1.10"));
        Assert.False(WebVersion.NeedUpdate("1.10", "1.9"));
    }
}
