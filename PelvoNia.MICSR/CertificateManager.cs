using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace PelvoNia.MICSR;

/// <summary>
/// Builds self-signed server and root certificates and adds or removes them in the LocalMachine My
/// and Root stores, which requires administrator rights.
/// </summary>
public class CertificateManager
{
    /// <summary>
    /// Create a Self Signed Certificate
    /// </summary>
    /// <param name="domain">domain name</param>
    /// <param name="expireInYears">year before expair</param>
    /// <returns>x509certificate2</returns>
    public static X509Certificate2 CreateSelfSignedCertificate(string domain, int expireInYears = 5)
    {
        // The subject and the SAN come from the same domain text, but only the SAN is normalised.
        using (var rsa = RSA.Create(2048))
        {
            var req = new CertificateRequest(
                $"CN={domain},O=PelvoNia And Innovation Solution",
                rsa,
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);

            // Key usage & constraints
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false)); // mark end-entity
            req.CertificateExtensions.Add(new X509KeyUsageExtension(
                X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));

            // EKU: Server Authentication (this is what Chrome/IIS expect on server certs)
            req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
                new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));

            // --- SANs: only for hostnames (DNS). Never put IP addresses here. ---
            

            var sans = new SubjectAlternativeNameBuilder();
            // The SAN holds the base domain and "*.<base domain>", so both "example.com" and its
            // subdomains match.
            AddDomainSanEntries(sans, domain);  // adds DNS entries only
            req.CertificateExtensions.Add(sans.Build(false));

            // Backdating the start by a day avoids "not yet valid" failures when clocks differ
            // slightly.
            var cert = req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(expireInYears));

            // The private key of the created certificate is ephemeral; a PFX round trip with
            // PersistKeySet keeps it in the machine key store so IIS can use it after this process
            // ends.
            var exported = cert.Export(X509ContentType.Pfx); // export and re-import so the private key is persisted in the machine store
            return new X509Certificate2(exported,
                (string)null,
                X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
        }
    }


    /// <summary>
    /// Trust for B2B or intranet, not for public internet.
    /// </summary>
    /// <param name="ipAddress">ip address</param>
    /// <param name="expireInYears">year to expire</param>
    /// <returns>x509certificate2</returns>
    public static X509Certificate2 CreateSelfSignedCertificateForIpAddress(string ipAddress, int expireInYears = 5)
    {
        using (var rsa = RSA.Create(2048))
        {
            var req = new CertificateRequest(
                $"CN={ipAddress},O=PelvoNia And Innovation Solution",
                rsa,
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);

            // Key usage & constraints
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false)); // mark end-entity
            req.CertificateExtensions.Add(new X509KeyUsageExtension(
                X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));

            // EKU: Server Authentication (this is what Chrome/IIS expect on server certs)
            req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
                new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));

            // --- SANs: the IP address ---


            var sans = new SubjectAlternativeNameBuilder();
            // Parse throws FormatException for text that is not an IPv4 or IPv6 address, before
            // anything is added to a store.
            sans.AddIpAddress(IPAddress.Parse(ipAddress));
            req.CertificateExtensions.Add(sans.Build(false));

            var cert = req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(expireInYears));

            var exported = cert.Export(X509ContentType.Pfx); // export and re-import so the private key is persisted in the machine store
            return new X509Certificate2(exported,
                (string)null,
                X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
        }
    }

    /// <summary>
    /// Adds the SAN in the certificate
    /// </summary>
    /// <param name="sanBuilder">san builder</param>
    /// <param name="input">domain name</param>
    /// <exception cref="ArgumentException">throws error</exception>
    public static void AddDomainSanEntries(SubjectAlternativeNameBuilder sanBuilder, string input)
    {
        if (string.IsNullOrWhiteSpace(input))
            throw new ArgumentException("Input domain cannot be empty");

        // Normalize input
        input = input.Replace("https://", "")
                     .Replace("http://", "")
                     .Trim()
                     .Split('/')[0];

        // Base domain (remove leading "www" if exists)
        string baseDomain = input.StartsWith("www.") ? input.Substring(4) : input;
        // A trailing dot from a fully qualified name would otherwise end up in the SAN.
        baseDomain = baseDomain.TrimEnd('.');

        // Add the domain and the wildcard root
        sanBuilder.AddDnsName(baseDomain);
        sanBuilder.AddDnsName($"*.{baseDomain}");   // wildcard for all subdomains
    }


    /// <summary>
    /// Create and Trust self Signed Certificate
    /// </summary>
    /// <param name="domain">domain name</param>
    /// <param name="expireInYears">year</param>
    /// <returns>x509certificate2</returns>
    public static X509Certificate2 CreateTrustSelfSignedCertificate(string domain, int expireInYears = 5)
    {
        var cert = CertificateManager.CreateSelfSignedCertificate(domain, expireInYears);
        // A new key pair gives a new thumbprint, so this removal only finds something if the same
        // certificate was installed before.
        CertificateManager.DeleteCertificate(cert); 
        // Installed in My for IIS binding and in Root so this machine trusts it; both adds skip a
        // thumbprint already present.
        CertificateManager.InstallCertificate(cert); 
        CertificateManager.TrustCertificate(cert);
        return cert;
    }

    /// <summary>
    /// Trust for B2B or intranet, not for public internet.
    /// </summary>
    /// <param name="ipAddress">ip address</param>
    /// <param name="expireInYears">year to expire</param>
    /// <returns>x509certificate2</returns>
    public static X509Certificate2 CreateTrustSelfSignedCertificateForIpAddress(string ipAddress, int expireInYears = 5)
    {
        var cert = CertificateManager.CreateSelfSignedCertificateForIpAddress(ipAddress, expireInYears);
        CertificateManager.DeleteCertificate(cert);
        CertificateManager.InstallCertificate(cert);
        CertificateManager.TrustCertificate(cert);
        return cert;
    }


    /// <summary>
    /// Install the certificate to the local machine
    /// </summary>
    /// <param name="cert">x509certificate2</param>
    public static void InstallCertificate(X509Certificate2 cert)
    {
        using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
        {
            store.Open(OpenFlags.ReadWrite);
            if (!store.Certificates.OfType<X509Certificate2>().Any(c => c.Thumbprint == cert.Thumbprint)){
                store.Add(cert);
            }
        }
    }

    /// <summary>
    /// Trust the certifate the client brosser
    /// </summary>
    /// <param name="cert">x509certificate2</param>
    public static void TrustCertificate(X509Certificate2 cert)
    {
        using (var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine))
        {
            store.Open(OpenFlags.ReadWrite);
            if (!store.Certificates.OfType<X509Certificate2>().Any(c => c.Thumbprint == cert.Thumbprint))
            {
                store.Add(cert);
            }
        }
    }

    /// <summary>
    /// delete the certifacate
    /// </summary>
    /// <param name="cert">x509certificate2</param>
    public static void DeleteCertificate(X509Certificate2 cert)
    {
        using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
        {
            store.Open(OpenFlags.ReadWrite);
            // Removes every copy with this thumbprint from both stores; a missing certificate is
            // not an error.
            foreach (var c in store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, false))
            {
                store.Remove(c);
            }
        }

        using (var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine))
        {
            store.Open(OpenFlags.ReadWrite);
            foreach (var c in store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, false))
                store.Remove(c);
        }
    }

    /// <summary>
    /// Create a root certifacate
    /// </summary>
    /// <param name="caName">rootcertificate name</param>
    /// <returns>x509certificate2</returns>
    public static X509Certificate2 CreateRootCACertificate(string caName)
    {
        // CA flag is critical and path length unconstrained, so this root can sign intermediate
        // CAs too; it is valid for ten years.
        using (var rsa = RSA.Create(4096))
        {
            var req = new CertificateRequest(
                $"CN={caName}",
                rsa,
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);

            // Extensions
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(
                certificateAuthority: true,
                hasPathLengthConstraint: false,
                pathLengthConstraint: 0,
                critical: true));

            req.CertificateExtensions.Add(new X509KeyUsageExtension(
                X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign | X509KeyUsageFlags.DigitalSignature,
                critical: false));

            // The subject key identifier lets issued certificates point back to this root through
            // their authority key identifier.
            req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));

            var cert = req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(10));

            // Export with private key
            var exported = cert.Export(X509ContentType.Pfx);
            return new X509Certificate2(exported, (string)null,
                X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
        }
    }


    /// <summary>
    /// trust the root certificate
    /// </summary>
    /// <param name="rootCert">x509certificate2</param>
    public static void TrustRootCA(X509Certificate2 rootCert)
    {
        using (var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine))
        {
            store.Open(OpenFlags.ReadWrite);
            if (!store.Certificates.OfType<X509Certificate2>().Any(c => c.Thumbprint == rootCert.Thumbprint))
            {
                store.Add(rootCert);
                ProcessHandler.Process("Root CA trusted locally.");
            }
        }
    }

    
}
