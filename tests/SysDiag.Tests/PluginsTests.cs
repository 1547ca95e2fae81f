/*
 * Tests for discovering and running custom collector plugins from folders of JSON manifests. Each
 * test writes its manifests to a new temp folder, loads them through Discover and checks the
 * fields, problems, run output or timeout behaviour of the resulting plugins.
 */
using SystemServices.Plugins;

namespace SysDiag.Tests;

public class PluginsTests
{
    private static string Folder(Dictionary<string, string> manifests)
    {
        // A GUID in the folder name keeps each test's manifests apart from every other run.
        string folder = Path.Combine(Path.GetTempPath(), $"plugins-{Guid.NewGuid():N}");
        Directory.CreateDirectory(folder);
        foreach ((string name, string json) in manifests)
            File.WriteAllText(Path.Combine(folder, name), json);
        return folder;
    }

    // The run tests use a shell script as the plugin: cmd.exe on Windows, /bin/sh elsewhere.
    private static CustomCollectorPlugin Shell(string script, int timeout = 10) => Assert.Single(CustomCollectorPlugin.Discover(Folder(new()
    {
        ["sh.json"] = $$"""{ "name": "Shell", "risk": "read-only", "command": "{{(OperatingSystem.IsWindows() ? "cmd.exe" : "/bin/sh")}}", "arguments": "{{(OperatingSystem.IsWindows() ? "/c" : "-c")}} \"{{script}}\"", "timeoutSeconds": {{timeout}} }"""
    })));

    [Fact]
    public void Discovery_loads_valid_manifests_and_refuses_broken_ones_with_a_reason()
    {
        // Property names and risk values are matched without regard to case, and a trailing
        // comment after the JSON is tolerated. A file that is not .json is ignored.
        string folder = Folder(new()
        {
            ["a.json"] = """{ "Name": "Disk check", "Risk": "Read-only", "Command": "chkdsk.exe", "Arguments": "C:", "Category": "Storage" } // trailing comment""",
            ["b.json"] = """{ "name": "Reset", "risk": "risky", "command": "netsh", "enabled": false }""",
            ["c.json"] = """{ "name": "No command", "risk": "read-only" }""",
            ["d.json"] = """{ "name": "Odd risk", "risk": "harmless", "command": "x" }""",
            ["e.json"] = """{ "name": "Slow", "risk": "risky", "command": "x", "timeoutSeconds": 0 }""",
            ["f.json"] = "{ not json",
            ["notes.txt"] = "ignored",
        });

        IReadOnlyList<CustomCollectorPlugin> plugins = CustomCollectorPlugin.Discover(folder);

        // Broken manifests are still listed with a Problem, in file order. A manifest that cannot
        // be parsed takes its file name, "f", as its name.
        Assert.Equal(["Disk check", "Reset", "No command", "Odd risk", "Slow", "f"], plugins.Select(plugin => plugin.Name));
        // With no timeout given, the default is 60 s.
        Assert.Equal((CustomCollectorPlugin.RiskReadOnly, 60, "Storage", true), (plugins[0].Risk, plugins[0].TimeoutSeconds, plugins[0].Category, plugins[0].CanRun));
        // A disabled plugin has no Problem but cannot run, and Run throws for it.
        Assert.Equal((CustomCollectorPlugin.RiskRisky, null, false), (plugins[1].Risk, plugins[1].Problem, plugins[1].CanRun));
        Assert.Equal("The manifest has no command.", plugins[2].Problem);
        Assert.StartsWith("Unknown risk \"harmless\"", plugins[3].Problem);
        // The timeout must be within 1-600 s, so 0 is rejected.
        Assert.Equal("Timeout 0 s is outside 1-600 s.", plugins[4].Problem);
        Assert.StartsWith("Unreadable manifest", plugins[5].Problem);
        Assert.Throws<InvalidOperationException>(() => plugins[1].Run());
        // A folder that does not exist gives an empty list instead of an error.
        Assert.Empty(CustomCollectorPlugin.Discover(Path.Combine(folder, "missing")));
    }

    [Fact]
    public void Plugin_run_captures_both_streams_and_the_exit_code()
    {
        PluginRunResult result = Shell("echo collected && echo oops >&2 && exit 3").Run();

        Assert.Equal((3, false), (result.ExitCode, result.TimedOut));
        // The standard output comes first. The error stream follows after a blank line and an
        // "Errors:" heading.
        Assert.Equal("collected\n\nErrors:\noops", result.Text);
        Assert.StartsWith("Finished with exit code 3", result.Summary);
    }

    [Fact]
    public void Plugin_run_past_its_timeout_is_stopped()
    {
        // The timeout of 1 s is far shorter than the 20 s wait. Because Duration stays under 10 s,
        // the process must have been stopped, not waited out.
        PluginRunResult result = Shell(OperatingSystem.IsWindows() ? "ping -n 20 localhost >nul" : "sleep 20", timeout: 1).Run();

        // A stopped run reports exit code -1 with TimedOut set, and its empty output reads "(no
        // output)".
        Assert.Equal((-1, true), (result.ExitCode, result.TimedOut));
        Assert.True(result.Duration < TimeSpan.FromSeconds(10));
        Assert.StartsWith("Stopped at its timeout after", result.Summary);
        Assert.Equal("(no output)", result.Text);
    }
}
