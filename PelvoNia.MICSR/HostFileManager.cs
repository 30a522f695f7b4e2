using System;
using System.IO;
using System.Linq;

namespace PelvoNia.MICSR;

public class HostFileManager
{
    /// <summary>
    /// Writing here needs administrator rights; the path assumes Windows is installed on drive C.
    /// </summary>
    private static readonly string HostsPath = @"C:\Windows\System32\drivers\etc\hosts";

    /// <summary>
    /// Add or update the Domain and Ip information
    /// </summary>
    /// <param name="domain">domain name </param>
    /// <param name="ipAddress">ip address</param>
    /// <exception cref="ArgumentException">throws error</exception>
    public static void AddOrUpdateDomain(string domain, string ipAddress = "127.0.0.1")
    {
        if (string.IsNullOrWhiteSpace(domain))
            throw new ArgumentException("Domain cannot be empty");       

        string entryLine = $"{ipAddress} {domain}";
        // Entries are matched by host name, never by IP address; every line naming the domain is
        // rewritten, so duplicates become identical lines.
        var lines = File.ReadAllLines(HostsPath).ToList();
        bool domainExists = false;

        for (int i = 0; i < lines.Count; i++)
        {
            string trimmed = lines[i].Trim();
            if (string.IsNullOrWhiteSpace(trimmed) || trimmed.StartsWith("#"))
                continue;

            var parts = trimmed.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2) continue;

            if (parts.Skip(1).Any(d => d.Equals(domain, StringComparison.OrdinalIgnoreCase)))
            {
                // Update IP; the other names on the line keep theirs on a line just before it
                var others = parts.Skip(1).Where(d => !d.Equals(domain, StringComparison.OrdinalIgnoreCase)).ToArray();
                lines[i] = entryLine;
                if (others.Length > 0)
                    lines.Insert(i++, parts[0] + " " + string.Join(" ", others));
                domainExists = true;
            }
        }

        if (!domainExists)
        {
            lines.Add(entryLine); // Add at end
        }

        // Rewrites the whole file; comments and other entries are kept as read, but the original
        // encoding and line endings may change.
        File.WriteAllLines(HostsPath, lines);

        ProcessHandler.Process(domainExists ? "Domain updated in hosts file." : "Domain added to hosts file.");
    }     
}
