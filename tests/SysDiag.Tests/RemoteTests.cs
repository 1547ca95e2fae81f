/*
 * Covers the remote-diagnostics pieces. One is the collector zip the app writes for running on
 * another machine. The other is the inspector that opens a returned bundle, compares its files
 * with the expected section list, reads the manifest and health summary, and rates health.
 * WriteZip builds bundles on disk from name-to-text maps, so inspection always runs on real zip
 * files.
 */
using System.IO.Compression;
using System.Text;
using SystemServices.Remote;

namespace SysDiag.Tests;

public class RemoteTests
{
    /// <summary>
    /// The GUID prefix keeps concurrent tests from sharing file names in the temp folder.
    /// </summary>
    private static string TempPath(string name) => Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}-{name}");

    private static string WriteZip(Dictionary<string, string> files)
    {
        string path = TempPath("bundle.zip");
        using ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create);
        foreach ((string name, string text) in files)
        {
            using StreamWriter writer = new(zip.CreateEntry(name).Open(), new UTF8Encoding(true));
            writer.Write(text);
        }

        return path;
    }

    [Fact]
    public void Collector_package_holds_the_scripts_with_windows_line_endings_and_the_script_writes_every_expected_section()
    {
        string path = TempPath("collector.zip");

        // Script sources are looked up in the given folder, here the test output folder. A folder
        // without them makes creation throw, as the next test shows.
        RemoteCollectorPackageResult result = new RemoteDiagnosticsPackage().CreateCollectorPackage(path, AppContext.BaseDirectory);

        // Entry names are expected in exactly this order, and the size must match the file
        // actually written.
        Assert.Equal(["Collect-SysDiag.cmd", "Collect-SysDiag.ps1", "README.txt"], result.Entries);
        Assert.Equal(new FileInfo(path).Length, result.SizeBytes);
        using ZipArchive zip = ZipFile.OpenRead(path);
        // The entry is read as raw bytes and decoded as ASCII, so the CRLF after "@echo off" is
        // checked literally. Only the first 4096 bytes are read.
        byte[] cmd = new BinaryReader(zip.GetEntry("Collect-SysDiag.cmd")!.Open()).ReadBytes(4096);
        Assert.StartsWith("@echo off\r\n", Encoding.ASCII.GetString(cmd));
        string script = new StreamReader(zip.GetEntry("Collect-SysDiag.ps1")!.Open()).ReadToEnd();
        // Once every CRLF pair is removed, any remaining LF would be a bare Unix line break, so
        // none may be left.
        Assert.DoesNotContain("\n", script.Replace("\r\n", ""));
        // Each expected section's file name must appear single-quoted in the script, tying the
        // script to the inspector's list.
        Assert.All(RemoteBundleInspector.ExpectedSections, section => Assert.Contains($"'{section.FileName}'", script));
        Assert.Contains("SysDiag-remote", script);
        File.Delete(path);
    }

    [Fact]
    public void Collector_package_without_the_scripts_beside_the_app_fails()
    {
        Assert.Throws<FileNotFoundException>(() => new RemoteDiagnosticsPackage().CreateCollectorPackage(TempPath("x.zip"), Path.GetTempPath()));
    }

    [Fact]
    public void Inspection_lists_found_failed_and_missing_sections_and_the_health_of_the_summary()
    {
        // Every section except updates.txt and power.txt is written under a PC1 folder, so exactly
        // those two should be reported.
        Dictionary<string, string> files = RemoteBundleInspector.ExpectedSections
            .Where(section => section.FileName is not ("updates.txt" or "power.txt"))
            .ToDictionary(section => "SysDiag-remote-PC1/" + section.FileName, _ => "data");
        // The manifest's kind marks the zip as a remote bundle; computer and collected are
        // returned as the raw strings.
        files["SysDiag-remote-PC1/manifest.json"] = """{ "kind": "SysDiag-remote", "computer": "PC1", "collected": "2025-01-02T03:04:05" }""";
        files["SysDiag-remote-PC1/health-summary.txt"] = "Computer: PC1\r\nLowest free disk: C: 42%\r\nProblem devices: 2\r\nUnexpected shutdowns (7 days): 0\r\n";
        // This companion file turns power.txt from Missing into Failed. Its text becomes the note,
        // without the trailing line break.
        files["SysDiag-remote-PC1/power.txt.error.txt"] = "power.txt could not be collected: Access denied\r\n";

        RemoteBundleInspection inspection = RemoteBundleInspector.Inspect(WriteZip(files));

        Assert.True(inspection.IsSysDiagRemote);
        Assert.Equal(("PC1", "2025-01-02T03:04:05"), (inspection.ComputerName, inspection.CollectedAt));
        // Only the two absent sections appear, by display name, and only the one with an error
        // file is Failed.
        Assert.Equal(["Power", "Installed updates"], inspection.Missing.Select(section => section.Name));
        Assert.Equal(("Failed", "power.txt could not be collected: Access denied"), (inspection.Missing[0].Status, inspection.Missing[0].Note));
        Assert.Equal("Missing", inspection.Missing[1].Status);
        // The summary reports 2 problem devices and 0 shutdowns. The rules rate it Warning and
        // point to devices.txt.
        Assert.Equal(("Warning", "2 finding(s) on PC1"), (inspection.Health.Severity, inspection.Health.Title));
        Assert.Equal("Open devices.txt and reinstall or update those drivers.", inspection.Health.Action);
    }

    [Fact]
    public void A_zip_without_manifest_or_summary_is_not_a_remote_bundle_and_its_health_is_unknown()
    {
        // With neither manifest nor summary, the zip is not a remote bundle, every expected
        // section is missing, and health is Unknown.
        RemoteBundleInspection inspection = RemoteBundleInspector.Inspect(WriteZip(new() { ["notes.txt"] = "hello" }));

        Assert.False(inspection.IsSysDiagRemote);
        Assert.Equal(RemoteBundleInspector.ExpectedSections.Count, inspection.Missing.Count);
        Assert.Equal("Unknown", inspection.Health.Severity);
    }

    [Fact]
    public void Health_rules_rate_shutdowns_critical_low_disk_a_warning_and_a_clean_summary_healthy()
    {
        // ParseSummary accepts LF-only text, and both assessments pass 0 as the second argument.
        RemoteBundleHealth critical = RemoteBundleInspector.AssessHealth(RemoteBundleInspector.ParseSummary("Lowest free disk: D: 7%\nUnexpected shutdowns (7 days): 3"), 0);
        RemoteBundleHealth healthy = RemoteBundleInspector.AssessHealth(RemoteBundleInspector.ParseSummary("Computer: PC1\nProblem devices: 0\nSystem errors (7 days): 20"), 0);

        Assert.Equal("Critical", critical.Severity);
        // The shutdown line comes before the disk line, joined with Environment.NewLine, and the
        // action starts with power advice.
        Assert.Equal($"3 unexpected shutdown(s) in 7 days.{Environment.NewLine}Low disk space: D: 7% free.", critical.Details);
        Assert.StartsWith("Check power", critical.Action);
        // A system-error count of 20 with no problem devices still rates Healthy.
        Assert.Equal(("Healthy", "No action needed."), (healthy.Severity, healthy.Action));
    }
}
