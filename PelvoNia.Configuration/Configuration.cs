/*
 * Keeps a JSON configuration document as a string cached in memory, loaded lazily from a file path
 * or supplied directly as text, bytes or a stream. Reads go through JsonObject path lookups on
 * that cached text. Add and Update build new JSON text through JsonObject and, when the result is
 * non-empty, write it to the configuration path and replace the cache. The path comes from the
 * constructor option or LoadPath; with neither, the first read of the content throws. The async
 * methods run synchronously and return completed tasks.
 */
namespace PelvoNia.Configuration;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Within this namespace the name shadows System.ArgumentNullException, and the message gets a
/// fixed prefix.
/// </summary>
public class ArgumentNullException : Exception
{
    public ArgumentNullException(string message) : base("PelvoNia.DordStream.Configuration:" + message)
    {
    }
}
public class Configuration : IConfiguration
{
    private string _configurationPath="";
    private string _configContent="";

    public Configuration(ConfigurationOption? configurationOption)
    {
        // A null option leaves the path empty, so content must come from LoadJson or LoadPath
        // before any read.
        if (configurationOption == null)
        {
            _configurationPath = string.Empty;
            _configContent = string.Empty;
            return;
        }
        // The file is not read here; ConfigurationContent loads it on first use.
        _configurationPath = configurationOption.ConfigurationPath;

    }

    public string ConfigurationContent
    {
        get
        {
         // Empty text counts as not loaded, so after LoadJson with an empty string the next read
         // goes back to the file.
         if(string.IsNullOrEmpty(_configContent))
            {
                _configContent = GetJsonContent();
            }   
            return _configContent;     
        }
        set { _configContent = value; }
    }
    public string ConfigurationPath
    {
        get { return _configurationPath; }
        set { _configurationPath = value; }
    }

    /// <summary>
    /// Returns the JSON text with the node at key replaced by value, serialized without
    /// indentation; neither the cached content nor the file changes.
    /// </summary>
    public string this[string key, object? value]
    {
        get
        {
            ValidateCharacters(key);
            return JsonObject.UpdateJson<object?>(key, value, null, ConfigurationContent)!;
        }
    }

    /// <summary>
    /// A missing path gives null rather than an error, through GetJObject.
    /// </summary>
    public object? this[string key]
    {
        get
        {
            ValidateCharacters(key);
            return JsonObject.GetJObject<object>(key, ConfigurationContent);
        }
    }

    private string GetJsonContent()
    {
        // A path with no file behind it yields this empty object instead of an error.
        var appConfigContent = "{ }";
        if (!string.IsNullOrEmpty(_configurationPath))
        {
            if (File.Exists(_configurationPath))
            {
                FileStream fs;
                using (fs = File.OpenRead(_configurationPath))
                {
                    using (StreamReader reader = new StreamReader(fs))
                    {
                        appConfigContent= reader.ReadToEnd();
                        fs.Flush();
                    }
                }
            }
        }
        else
        {
            // Reached only for an empty path, not for a missing file.
            throw new ArgumentNullException("the configuration Path can not be null or empty");
        }
        return appConfigContent;

    }

    public Task LoadPath(string path)
    {    
        // The cached content is dropped, so the next use reads the new path.
        this._configurationPath = path;
        this._configContent = string.Empty;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Letters and punctuation such as '.', ':', '_' and '*' pass, so path syntax gets through.
    /// Digits, symbol characters such as '$' or '+', and separators such as space are rejected.
    /// Example: "db:host" passes, but "port2" fails on '2'.
    /// </summary>
    private void ValidateCharacters(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            throw new ArgumentNullException("The key cannot be null or empty");
        }
        foreach (char character in str)
        {
            if (Char.IsDigit(character))
            {
                throw new ConfigurationException($"The key cannot contain Digit: {character}");
            }
            else if (Char.IsSymbol(character))
            {
                throw new ConfigurationException($"The key cannot contain symbol caharacter :{character}");
            }
            else if (Char.IsSeparator(character))
            {
                throw new ConfigurationException($"The key cannot contain special caharacter: {character}");
            }
        }
    }
    /// <summary>
    /// The key becomes a literal top-level property name, and a duplicate throws
    /// ConfigurationException.
    /// </summary>
    public void Add(string key, object value)
    {
       ValidateCharacters(key);
       var updatedContent = JsonObject.AddJson<object>(key, value,null, ConfigurationContent);
       this.WriteToFile(updatedContent);
    }
    /// <summary>
    /// Empty or null content is never written, so a failed or empty result leaves the file
    /// untouched. What is written becomes the instance's content.
    /// </summary>
    private void WriteToFile(string? content)
    {
        if(!string.IsNullOrEmpty(content))
        {
            File.WriteAllText(_configurationPath, content);
            _configContent = content;
        }
        
    }

    public T Get<T>(string key)
    {
            // Whitespace-only content yields default instead of a parse error.
            if(string.IsNullOrEmpty(ConfigurationContent) || string.IsNullOrWhiteSpace(ConfigurationContent))
            {
                return default!;
            }
            return JsonObject.GetJObject<T>(key, ConfigurationContent);
    }

    public T Get<T>()
    {
        if (string.IsNullOrEmpty(ConfigurationContent) || string.IsNullOrWhiteSpace(ConfigurationContent))
        {
            return default!;
        }
        // Deserializes the whole document into T.
        return JsonConvert.DeserializeObject<T>(ConfigurationContent);
    }
    public void Add(IDictionary<string, object?> keyValues)
    {
        var updatedContent = this.ConfigurationContent;
        // One JObject is shared across the loop, so each AddJson adds to the same tree and the
        // last result holds every added key. A duplicate key throws before anything is written.
        var parentJObject=JsonObject.Deserialize(ConfigurationContent);
        foreach (var key in keyValues.Keys)
        {
            ValidateCharacters(key);
            if(keyValues.TryGetValue(key,out object? objectValue))
            {
                 
                  updatedContent=JsonObject.AddJson<object?>(key,objectValue,parentJObject,ConfigurationContent);
            }
        }
         this.WriteToFile(updatedContent);
    }
    public void Update(string key, object value)
    {
        // The key goes through ConstructKey, so "a:b" replaces the node at $.a.b, and the text is
        // written without indentation.
        var updated = JsonObject.UpdateJson<object?>(key, value, null, ConfigurationContent);
        this.WriteToFile(updated);
    }

    public void Update(IDictionary<string, object?> keyValues)
    {
        var updatedContent = this.ConfigurationContent;
        var parentJObject=JsonObject.Deserialize(ConfigurationContent);
        foreach (var key in keyValues.Keys)
        {
            if(keyValues.TryGetValue(key,out object? objectValue))
            {
                // The empty string is never parsed because parentJObject is passed in, and the
                // replacements accumulate in that object.
                updatedContent=JsonObject.UpdateJson<object?>(key,objectValue,parentJObject,"");
            }
            
        }
            this.WriteToFile(updatedContent);

    }
    public Task AddAsync(string key, object value)
    {
        Add(key, value);
        return Task.CompletedTask;
    }
    public Task UpdateAsync(string key, object value)
    {
        Update(key, value);
        return Task.CompletedTask;
    }
    public Task UpdateAsync(IDictionary<string, object?> keyValues)
    {
        Update(keyValues);
        return Task.CompletedTask;
    }
    public Task AddAsync(IDictionary<string, object?> keyValues)
    {
        Add(keyValues);
        return Task.CompletedTask;
    }

    public Task<T> GetAsync<T>(string key)
    {
       return Task.FromResult(this.Get<T>(key));
    }

     public Task LoadJson(string content)
    {
       _configContent=content;
       return Task.CompletedTask;
    }

    /// <summary>
    /// The stream is disposed after reading, and a null stream leaves the content unchanged.
    /// </summary>
    public Task LoadJson(Stream? stream)
    {
        if (stream!=null)
        {
        using (stream)
        {
           using (MemoryStream memoryStream = new())
                {
                    stream.CopyTo(memoryStream);
                    // The byte-array overload decodes the bytes as UTF-8.
                    this.LoadJson(memoryStream.ToArray());
                    stream.Flush();
                }

        }
        }
        return Task.CompletedTask;

    }

    public Task LoadJson(byte[] content)
    {
        _configContent= Encoding.UTF8.GetString(content);
        return Task.CompletedTask;
    }
}

class ConfigurationException : Exception
{
    public ConfigurationException(string message) : base("PelvoNia.Configuration:" + message)
    {
    }
}
