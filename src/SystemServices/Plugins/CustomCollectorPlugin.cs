using System.Diagnostics;
using System.Text.Json;

namespace SystemServices.Plugins;

/// <summary>
/// The outcome of one plugin run: the exit code (-1 when stopped at the timeout) and both output
/// streams.
/// </summary>
public sealed record PluginRunResult(int ExitCode, bool TimedOut, string Output, string Error, TimeSpan Duration)
{
    public string Summary => TimedOut
        ? $"Stopped at its timeout after {Duration.TotalSeconds:0.0} s."
        : $"Finished with exit code {ExitCode} in {Duration.TotalSeconds:0.0} s.";

    /// <summary>
    /// The output, then the error stream under "Errors:"; "(no output)" when both are empty.
    /// </summary>
    public string Text => (Output.TrimEnd() + (Error.Trim().Length == 0 ? "" : $"\n\nErrors:\n{Error.TrimEnd()}")).Trim() is { Length: > 0 } text
        ? text
        : "(no output)";
}

/// <summary>
/// A custom collector described by a JSON manifest in the plugin folder:
/// { "name", "description", "category", "risk": "read-only" | "risky", "command", "arguments",
/// "timeoutSeconds": 1-600 (60 when left out), "enabled": true }. A manifest that cannot be
/// read or breaks a rule is kept with its Problem and never runs.
/// </summary>
public sealed class CustomCollectorPlugin
{
    public const string RiskReadOnly = "Read-only";
    public const string RiskRisky = "Risky";

    private static readonly JsonSerializerOptions ManifestOptions = new() { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };

    private sealed record Manifest(string? Name, string? Description, string? Category, string? Risk, string? Command, string? Arguments, int? TimeoutSeconds, bool? Enabled);

    public string Name { get; private init; } = "";
    public string Description { get; private init; } = "";
    public string Category { get; private init; } = "";
    public string Risk { get; private init; } = "";
    public string Command { get; private init; } = "";
    public string Arguments { get; private init; } = "";
    public int TimeoutSeconds { get; private init; }
    public bool Enabled { get; private init; }
    public string ManifestPath { get; private init; } = "";
    public string? Problem { get; private init; }
    public bool CanRun => Enabled && Problem is null;

    /// <summary>
    /// %ProgramData%\SysDiag\Plugins: only administrators can write there, so only they add
    /// plugins.
    /// </summary>
    public static string DefaultFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SysDiag", "Plugins");

    /// <summary>
    /// The *.json manifests of the folder by file name; none when the folder does not exist.
    /// </summary>
    public static IReadOnlyList<CustomCollectorPlugin> Discover(string folder) => Directory.Exists(folder)
        ? Directory.GetFiles(folder, "*.json").Order(StringComparer.OrdinalIgnoreCase).Select(Load).ToList()
        : [];

    public static CustomCollectorPlugin Load(string manifestPath)
    {
        Manifest? manifest;
        try
        {
            manifest = JsonSerializer.Deserialize<Manifest>(File.ReadAllText(manifestPath), ManifestOptions);
        }
        catch (Exception exception) when (exception is JsonException or IOException or UnauthorizedAccessException)
        {
            return new() { Name = Path.GetFileNameWithoutExtension(manifestPath), ManifestPath = manifestPath, Problem = "Unreadable manifest: " + exception.Message };
        }

        string risk = manifest?.Risk?.Trim().ToLowerInvariant() switch
        {
            "read-only" => RiskReadOnly,
            "risky" => RiskRisky,
            _ => ""
        };
        int timeout = manifest?.TimeoutSeconds ?? 60;
        string? problem = string.IsNullOrWhiteSpace(manifest?.Name) ? "The manifest has no name."
            : string.IsNullOrWhiteSpace(manifest.Command) ? "The manifest has no command."
            : risk.Length == 0 ? $"Unknown risk \"{manifest.Risk}\": use \"read-only\" or \"risky\"."
            : timeout is < 1 or > 600 ? $"Timeout {timeout} s is outside 1-600 s."
            : null;
        return new()
        {
            Name = string.IsNullOrWhiteSpace(manifest?.Name) ? Path.GetFileNameWithoutExtension(manifestPath) : manifest.Name.Trim(),
            Description = manifest?.Description ?? "",
            Category = manifest?.Category ?? "General",
            Risk = risk.Length == 0 ? "Unknown" : risk,
            Command = manifest?.Command?.Trim() ?? "",
            Arguments = manifest?.Arguments ?? "",
            TimeoutSeconds = timeout,
            Enabled = manifest?.Enabled ?? true,
            ManifestPath = manifestPath,
            Problem = problem
        };
    }

    /// <summary>
    /// Runs the command with its arguments in the manifest's folder and captures both streams; at
    /// the timeout the process and its children are killed. Throws when the plugin may not run
    /// or the command cannot start.
    /// </summary>
    public PluginRunResult Run()
    {
        if (!CanRun)
            throw new InvalidOperationException(Problem ?? $"{Name} is disabled in its manifest.");

        Stopwatch watch = Stopwatch.StartNew();
        using Process process = Process.Start(new ProcessStartInfo(Command, Arguments)
        {
            WorkingDirectory = Path.GetDirectoryName(ManifestPath) ?? "",
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            CreateNoWindow = true
        }) ?? throw new InvalidOperationException($"{Command} did not start.");
        Task<string> output = process.StandardOutput.ReadToEndAsync();
        Task<string> error = process.StandardError.ReadToEndAsync();
        bool timedOut = !process.WaitForExit(TimeSpan.FromSeconds(TimeoutSeconds));
        if (timedOut)
            process.Kill(entireProcessTree: true);
        process.WaitForExit();
        Task.WaitAll([output, error], TimeSpan.FromSeconds(5));
        return new(
            timedOut ? -1 : process.ExitCode,
            timedOut,
            output.IsCompletedSuccessfully ? output.Result : "",
            error.IsCompletedSuccessfully ? error.Result : "",
            watch.Elapsed);
    }
}
