using Microsoft.Win32;

namespace WinUpdates;

/// <summary>
/// One card of local policy: its settings record maps to registry values under HKLM (HKCU for the
/// user policy). ToRegistry names every value the card manages, in every state; a null or empty
/// value is deleted, an int is written as a DWORD, a string as REG_SZ. Load reads those values back,
/// Reset deletes them all. Registry failures (no rights, not Windows) come back as results.
/// </summary>
public abstract class PolicyConfiguration<T>(string title, bool currentUser = false)
{
    internal const string WU = @"SOFTWARE\Policies\Microsoft\Windows\WindowsUpdate", AU = WU + @"\AU";

    /// <summary>Throws when the registry cannot be read.</summary>
    public T Load()
    {
        Dictionary<string, object> values = [];
        using RegistryKey root = OpenRoot();
        foreach (var (key, name, _) in Managed())
        {
            using RegistryKey? subKey = root.OpenSubKey(key);
            if (subKey?.GetValue(name) is { } value)
                values[name] = value;
        }

        return FromRegistry(values);
    }

    public UpdateOperationResult Apply(T requested) => Write("saved", Entries(requested));

    public UpdateOperationResult Reset() => Write("reset", Managed().Select(entry => (entry.Key, entry.Name, (object?)null)));

    /// <summary>"Not configured: Windows defaults apply." or "2 policy value(s): Name=1, Other=7".</summary>
    public string Summarize(T settings)
    {
        List<string> set = Entries(settings).Where(entry => entry.Value != null).Select(entry => $"{entry.Name}={entry.Value}").ToList();
        return set.Count == 0 ? "Not configured: Windows defaults apply." : $"{set.Count} policy value(s): {string.Join(", ", set)}";
    }

    internal abstract T FromRegistry(IReadOnlyDictionary<string, object> values);

    internal abstract IEnumerable<(string Key, string Name, object? Value)> ToRegistry(T settings);

    internal IEnumerable<(string Key, string Name, object? Value)> Entries(T settings) =>
        ToRegistry(settings).Select(entry => entry.Value is "" ? (entry.Key, entry.Name, null) : entry);

    /// <summary>Every value the card manages: those of its not-configured settings.</summary>
    internal IEnumerable<(string Key, string Name, object? Value)> Managed() => ToRegistry(FromRegistry(new Dictionary<string, object>()));

    private RegistryKey OpenRoot() => RegistryKey.OpenBaseKey(currentUser ? RegistryHive.CurrentUser : RegistryHive.LocalMachine, RegistryView.Default);

    private UpdateOperationResult Write(string done, IEnumerable<(string Key, string Name, object? Value)> entries)
    {
        try
        {
            using RegistryKey root = OpenRoot();
            int set = 0, removed = 0;
            foreach (var (key, name, value) in entries)
            {
                if (value is null)
                {
                    using RegistryKey? subKey = root.OpenSubKey(key, true);
                    if (subKey?.GetValue(name) != null)
                    {
                        subKey.DeleteValue(name, false);
                        removed++;
                    }
                }
                else
                {
                    using RegistryKey subKey = root.CreateSubKey(key, true);
                    subKey.SetValue(name, value, value is int ? RegistryValueKind.DWord : RegistryValueKind.String);
                    set++;
                }
            }

            return new UpdateOperationResult(true, $"{title} {done}: {set} value(s) set, {removed} removed.", false, 0, 0);
        }
        catch (Exception error)
        {
            return UpdateOperationResult.FromException(title, error);
        }
    }
}

/// <summary>Readers of loaded policy values and writers of the values a setting stands for.</summary>
internal static class PolicyValue
{
    public static int? Int(this IReadOnlyDictionary<string, object> values, string name) => values.TryGetValue(name, out object? value) && value is int number ? number : null;

    public static string? Text(this IReadOnlyDictionary<string, object> values, string name) => values.TryGetValue(name, out object? value) ? value as string : null;

    public static bool On(this IReadOnlyDictionary<string, object> values, string name) => values.Int(name) == 1;

    /// <summary>1 when set, else the value is deleted.</summary>
    public static int? On(bool set) => set ? 1 : null;

    /// <summary>The enabling switch of a value: 1 while the value is configured.</summary>
    public static int? Set(int? value) => value is null ? null : 1;

    public static int Bit(bool set) => set ? 1 : 0;
}
