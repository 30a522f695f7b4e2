/*
 * Contract for reading and changing a JSON configuration document. It loads the document from a
 * path, text, stream or bytes and reads values by colon-separated key or as a whole. It adds or
 * replaces keys singly or in batches, with Task-returning variants of each change and of the keyed
 * read.
 */
namespace PelvoNia.Configuration;

public interface IConfiguration
{
    string ConfigurationContent { get; set; }
    object? this[string key] { get; }
    string this[string key, object? value] { get; }
    string ConfigurationPath { get; set; }
    Task LoadPath(string path);
    Task LoadJson(string content);
    Task LoadJson(Stream? stream);
    Task LoadJson(byte[] content);
    void Add(string key, object value);
    Task AddAsync(string key, object value);
    void Update(string key, object value);
    Task UpdateAsync(string key, object value);
    void Update(IDictionary<string, object?> keyValues);
    Task UpdateAsync(IDictionary<string, object?> keyValues);
    void Add(IDictionary<string, object?> keyValues);
    Task AddAsync(IDictionary<string, object?> keyValues);
    T? Get<T>(string key);
    T? Get<T>();
    Task<T?> GetAsync<T>(string key);

}
