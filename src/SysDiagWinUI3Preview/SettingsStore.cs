using System.Text.Json;

namespace SysDiagWinUI3Preview;

/// <summary>
/// Persists small application settings as string key/value pairs in a JSON file, by default
/// %LOCALAPPDATA%\SysDiag\settings.json.
/// </summary>
public sealed class SettingsStore(string? filePath = null)
{
    private readonly string path = filePath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SysDiag", "settings.json");

    /// <summary>
    /// The saved value, or null when the key or the file does not exist.
    /// </summary>
    public string? Get(string key) => Load().GetValueOrDefault(key);

    public async Task SetAsync(string key, string value)
    {
        Dictionary<string, string> values = Load();
        values[key] = value;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        await File.WriteAllTextAsync(path, JsonSerializer.Serialize(values));
    }

    private Dictionary<string, string> Load() => File.Exists(path)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? []
        : [];
}
