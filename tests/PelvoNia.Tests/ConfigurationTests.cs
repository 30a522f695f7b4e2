/*
 * Each test writes its JSON to a temporary file of its own through Open and checks the
 * Configuration it returns in memory; Reread then shows what actually reached the disk. Dispose
 * deletes the file after each test.
 */
using System.Text;
using PelvoNia.Configuration;

namespace PelvoNia.Tests;

using Configuration = PelvoNia.Configuration.Configuration;

public class ConfigurationTests : IDisposable
{
    private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

    public void Dispose() => File.Delete(_path);

    private Configuration Open(string json)
    {
        File.WriteAllText(_path, json);
        return new Configuration(new ConfigurationOption { ConfigurationPath = _path });
    }

    /// <summary>
    /// A second Configuration on the same path sees only what was saved to the file, not values
    /// held in memory by the instance under test.
    /// </summary>
    private T? Reread<T>(string key) => new Configuration(new ConfigurationOption { ConfigurationPath = _path }).Get<T>(key);

    public class Db
    {
        public string Host { get; set; } = "";
        public int Port { get; set; }
    }

    [Fact]
    public async Task ReadsKeyPaths()
    {
        // Both ':' and '.' are expected to step into nested objects, so "Db:Host" and "Db.Port"
        // reach the same Db object.
        var config = Open("""{"Db":{"Host":"local","Port":1433}}""");

        Assert.Equal("local", config.Get<string>("Db:Host"));
        Assert.Equal(1433, await config.GetAsync<int>("Db.Port"));
        Assert.Equal("local", config["Db:Host"]);
    }

    [Fact]
    public void BindsTheWholeFile()
    {
        // Get with no key binds the whole root object to Db.
        var db = Open("""{"Host":"local","Port":1433}""").Get<Db>();

        Assert.Equal("local", db!.Host);
        Assert.Equal(1433, db.Port);
    }

    [Fact]
    public async Task AddsKeysInARowAndSavesThemAll()
    {
        var config = Open("""{"Name":"x"}""");

        config.Add("A", 1);
        await config.AddAsync(new Dictionary<string, object?> { ["B"] = 2, ["C"] = "c" });

        Assert.Equal(1, config.Get<int>("A"));
        Assert.Equal(2, config.Get<int>("B"));
        // Rereading all four keys checks that the AddAsync save kept both the original "Name" and
        // the key added before it.
        Assert.Equal("x", Reread<string>("Name"));
        Assert.Equal(1, Reread<int>("A"));
        Assert.Equal(2, Reread<int>("B"));
        Assert.Equal("c", Reread<string>("C"));
    }

    [Fact]
    public async Task UpdatesKeysInARowAndSavesThemAll()
    {
        var config = Open("""{"Name":"x","Db":{"Port":1}}""");

        config.Add("A", 1);
        config.Update("Name", "y");
        await config.UpdateAsync(new Dictionary<string, object?> { ["Db:Port"] = 2 });
        Assert.Equal(2, config.Get<int>("Db:Port"));

        // Three edits come from three calls. Rereading each one shows that no later save dropped
        // an earlier edit, and that a value written as "Db:Port" reads back as "Db.Port".
        Assert.Equal(1, Reread<int>("A"));
        Assert.Equal("y", Reread<string>("Name"));
        Assert.Equal(2, Reread<int>("Db.Port"));
    }

    [Fact]
    public void PreviewsAnUpdateWithoutSaving()
    {
        var config = Open("""{"Name":"x"}""");

        // The two-argument indexer returns the JSON as it would look after the update. The next
        // two asserts show that neither memory nor the file changed.
        Assert.Equal("""{"Name":"y"}""", config["Name", "y"]);
        Assert.Equal("x", config.Get<string>("Name"));
        Assert.Equal("""{"Name":"x"}""", File.ReadAllText(_path));
    }

    [Fact]
    public async Task LoadsFromPathTextStreamAndBytes()
    {
        var config = Open("""{"Name":"x"}""");
        Assert.Equal("x", config.Get<string>("Name"));

        var other = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        File.WriteAllText(other, """{"Name":"path"}""");
        try
        {
            // Each load replaces what Get sees. The other file is deleted in finally even when the
            // assert fails.
            await config.LoadPath(other);
            Assert.Equal("path", config.Get<string>("Name"));
        }
        finally
        {
            File.Delete(other);
        }

        await config.LoadJson("""{"Name":"text"}""");
        Assert.Equal("text", config.Get<string>("Name"));
        await config.LoadJson(new MemoryStream(Encoding.UTF8.GetBytes("""{"Name":"stream"}""")));
        Assert.Equal("stream", config.Get<string>("Name"));
        await config.LoadJson(Encoding.UTF8.GetBytes("""{"Name":"bytes"}"""));
        Assert.Equal("bytes", config.Get<string>("Name"));
    }

    [Fact]
    public void RejectsWhatTheRulesForbid()
    {
        var config = Open("""{"Name":"x"}""");

        // A missing key gives the default (0 for int) from Get and null from the indexer instead
        // of throwing.
        Assert.Equal(0, config.Get<int>("Missing"));
        Assert.Null(config["Missing"]);
        // Adding an existing key, updating a missing one and using a key with a digit all fail.
        // The file check after them shows that a failed call writes nothing.
        Assert.StartsWith("PelvoNia.Configuration:", Assert.ThrowsAny<Exception>(() => config.Add("Name", "y")).Message);
        Assert.StartsWith("PelvoNia.Configuration:", Assert.ThrowsAny<Exception>(() => config.Update("Missing", "y")).Message);
        Assert.Contains("Digit", Assert.ThrowsAny<Exception>(() => config.Add("port8080", 1)).Message);
        Assert.Equal("""{"Name":"x"}""", File.ReadAllText(_path));
        // The expected type is the library's own ArgumentNullException, not System's.
        Assert.Throws<PelvoNia.Configuration.ArgumentNullException>(() => new Configuration(null).Get<string>("Name"));
    }
}
