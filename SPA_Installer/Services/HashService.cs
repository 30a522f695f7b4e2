/*
 * Hashes a file with SHA-256 and compares the hex text with the expected value, ignoring case.
 */
using System.IO;
using System.Security.Cryptography;

namespace SPA_Installer.Services
{
    /// <summary>
    /// SHA256 Hash verification.
    /// </summary>
    public class HashService
    {
        public bool Verify(string file, string expected)
        {
            using var sha = SHA256.Create();
            using var stream = File.OpenRead(file);

            // Uppercase hex with no separators, so the expected value must be 64 plain hex
            // characters.
            var hash = Convert.ToHexString(
                sha.ComputeHash(stream)
            );

            return hash.Equals(
                expected,
                StringComparison.OrdinalIgnoreCase
            );
        }
    }
}
