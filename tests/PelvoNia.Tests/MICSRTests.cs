/*
 * Drives the PelvoNia.MICSR helpers end to end. An application pool goes through create, stop,
 * restart and delete while ProcessHandler messages are captured. Certificates are built and their
 * extensions inspected, and a hosts file is rewritten line by line.
 */
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Web.Administration;
using PelvoNia.MICSR;

namespace PelvoNia.Tests;

public class MICSRTests
{
    [Fact]
    public void AppPoolIsCreatedStoppedRestartedAndDeleted()
    {
        var messages = new List<string>();
        ProcessDelegate listener = messages.Add;
        // ProcessEvent is static, so the listener is detached in finally. While it is attached,
        // messages go to it instead of the console.
        ProcessHandler.ProcessEvent += listener;
        try
        {
            ApplicationPoolManager.CreateAppPool("SasPool", true);
            // Each new ServerManager rereads applicationHost.config from the working directory, so
            // these asserts see what was saved rather than objects in memory.
            var pool = new ServerManager().ApplicationPools["SasPool"]!;
            Assert.Equal(ObjectState.Started, pool.State);
            Assert.Equal("", pool.ManagedRuntimeVersion);

            ApplicationPoolManager.Stop("SasPool");
            Assert.Equal(ObjectState.Stopped, new ServerManager().ApplicationPools["SasPool"]!.State);

            ApplicationPoolManager.Restart("SasPool");
            Assert.Equal(ObjectState.Started, new ServerManager().ApplicationPools["SasPool"]!.State);

            ApplicationPoolManager.DeleteAppPool("SasPool");
            Assert.Null(new ServerManager().ApplicationPools["SasPool"]);
            // Only creation and removal are expected to report; stop and restart add no message.
            Assert.Equal(["App Pool 'SasPool' created. ASP.NET Core: True", "App Pool 'SasPool' removed."], messages);
        }
        finally
        {
            ProcessHandler.ProcessEvent -= listener;
            File.Delete("applicationHost.config");
        }
    }

    [Fact]
    public void DomainCertificateServesTheDomainAndItsSubdomains()
    {
        using var cert = CertificateManager.CreateSelfSignedCertificate("https://www.spa.local/");

        var sans = cert.Extensions.OfType<X509SubjectAlternativeNameExtension>().Single();
        // The www prefix is expected to be dropped and a wildcard entry added, so the certificate
        // covers spa.local and every subdomain.
        Assert.Equal(["spa.local", "*.spa.local"], sans.EnumerateDnsNames());
        Assert.Equal("1.3.6.1.5.5.7.3.1", cert.Extensions.OfType<X509EnhancedKeyUsageExtension>().Single().EnhancedKeyUsages[0].Value);
        Assert.False(cert.Extensions.OfType<X509BasicConstraintsExtension>().Single().CertificateAuthority);
        Assert.True(cert.HasPrivateKey);
    }

    [Fact]
    public void IpCertificateCarriesTheAddressAndRootIsACertificateAuthority()
    {
        using var cert = CertificateManager.CreateSelfSignedCertificateForIpAddress("127.0.0.1");
        Assert.Equal([IPAddress.Loopback], cert.Extensions.OfType<X509SubjectAlternativeNameExtension>().Single().EnumerateIPAddresses());
        // A host name where an IP address is required must fail with FormatException.
        Assert.Throws<FormatException>(() => CertificateManager.CreateSelfSignedCertificateForIpAddress("spa.local"));

        using var root = CertificateManager.CreateRootCACertificate("SPA Root");
        Assert.True(root.Extensions.OfType<X509BasicConstraintsExtension>().Single().CertificateAuthority);
    }

    [Fact]
    public void HostsFileGetsTheDomainAddedThenUpdated()
    {
        // Off Windows the fixed hosts path is a file of that name in the working directory.
        const string hostsPath = @"C:\Windows\System32\drivers\etc\hosts";
        File.WriteAllLines(hostsPath, ["# comment spa.local", "127.0.0.1 localhost"]);
        try
        {
            HostFileManager.AddOrUpdateDomain("spa.local");
            // The comment line that mentions spa.local stays untouched; a new entry is appended.
            Assert.Equal(["# comment spa.local", "127.0.0.1 localhost", "127.0.0.1 spa.local"], File.ReadAllLines(hostsPath));

            HostFileManager.AddOrUpdateDomain("SPA.local", "127.0.0.2");
            // The domain matches regardless of case, and the rewritten line takes the new spelling
            // and address.
            Assert.Equal(["# comment spa.local", "127.0.0.1 localhost", "127.0.0.2 SPA.local"], File.ReadAllLines(hostsPath));

            File.WriteAllLines(hostsPath, ["127.0.0.1 localhost spa.local"]);
            HostFileManager.AddOrUpdateDomain("spa.local", "127.0.0.2");
            // A domain sharing a line with another host is cut from that line and given its own
            // line.
            Assert.Equal(["127.0.0.1 localhost", "127.0.0.2 spa.local"], File.ReadAllLines(hostsPath));
        }
        finally
        {
            File.Delete(hostsPath);
        }
    }

    [Fact]
    public void RunAsAdministratorReturnsWhenElevated()
    {
        // Passes only if the call returns without throwing.
        RelunchApplication.RunAsAdministrator([]);
    }
}
