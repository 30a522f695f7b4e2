/*
 * Loads the manifest as JSON: from a local file when the URL is a file URI or Windows path,
 * otherwise over HTTP with the shared HttpClient.
 */
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using SPA_Installer.Model;

namespace SPA_Installer.Services
{
    /// <summary>
    /// Load maifest.json file from remote server or local file
    /// </summary>
    public class ManifestService
    {
        private readonly HttpClient _client;

        public ManifestService(HttpClient client)
        {
            _client = client;
        }

        public async Task<Manifest?> GetManifestAsync(string url)
        {
            // A plain path such as C:\Inst\manifest.json, the form GetManifestUrl returns, parses
            // as a file URI.
            if (new Uri(url).IsFile)
            {
                if (Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out Uri? uri))
                {
                    if (!uri.IsAbsoluteUri)
                    {
                        url = Path.Combine(Installation.CurrentFolder, url);
                    }
                }

                // A missing local file returns null, while HTTP failures propagate.
                if (!File.Exists(url)) return null;

                // FileShare.None keeps others from opening the file while it is read.
                await using var stream = new FileStream(url, FileMode.Open, FileAccess.Read, FileShare.None);

                return await JsonSerializer.DeserializeAsync<Manifest>(stream);
            }
            else
            {
                using var stream = await
                _client.GetStreamAsync(url);

                return await JsonSerializer.DeserializeAsync<Manifest>(stream);
            }
        }
    }
}
