using System.IO.Compression;
using SupportBundle;

namespace SysDiag.Tests;

public class SupportTests
{
    /// <summary>
    /// Turns on all five redaction kinds.
    /// </summary>
    private static readonly SupportBundlePrivacyOptions RedactAll = new()
    {
        RedactUserName = true, RedactMachineName = true, RedactSerialNumbers = true, RedactIpAddresses = true, RedactFilePaths = true
    };

    [Fact]
    public void Support_bundle_writes_each_section_redacted_and_a_failed_one_as_an_error_note()
    {
        // A unique file name keeps parallel or repeated runs from sharing one archive.
        string path = Path.Combine(Path.GetTempPath(), $"support-{Guid.NewGuid():N}.zip");
        // The sections are replaced so the content is known. The third one throws to exercise the
        // error path.
        SupportBundleExporter exporter = new()
        {
            Sections = _ =>
            [
                new("system.txt", () => $"Computer: {Environment.MachineName} at 192.168.1.20"),
                new("memory.json", () => new { Module = "DIMM 1", SerialNumber = "A1B2C3" }),
                new("power.json", () => throw new PlatformNotSupportedException("no WMI")),
            ]
        };

        SupportBundleResult result = exporter.Create(path, RedactAll);

        // A failing section is written as "<name>.error.txt", and the warnings file always comes
        // last, with one warning per failed section.
        Assert.Equal(["system.txt", "memory.json", "power.json.error.txt", "collection-warnings.txt"], result.Entries.Select(entry => entry.Name));
        Assert.Contains("no WMI", Assert.Single(result.Warnings));
        using ZipArchive zip = ZipFile.OpenRead(path);
        string Text(string name) => new StreamReader(zip.GetEntry(name)!.Open()).ReadToEnd();
        Assert.Equal("Computer: <machine> at <ip>", Text("system.txt"));
        Assert.Contains("\"SerialNumber\": \"<serial>\"", Text("memory.json"));
        // The size reported for an entry is its uncompressed length in the archive.
        Assert.Equal(result.Entries[3].SizeBytes, zip.GetEntry("collection-warnings.txt")!.Length);
        Assert.Contains("power.json could not be collected", Text("collection-warnings.txt"));
        File.Delete(path);
    }

    [Fact]
    public void Redaction_masks_serials_paths_addresses_and_names_but_keeps_times_versions_and_longer_words()
    {
        const string text = """
            {"serialnumber": "XYZ9", "Path": "C:\\Users\\jdoe\\dump.dmp"}
            Serial Number: 12345 at D:\Program Files\App\app.exe
            Moved C:\Temp\a.txt and D:\Backup\b.txt
            PC-7 jdoe jdoe2 10.0.0.1 fe80::1%12 at 11:33:10 driver 10.0.19041.1
            """;

        // The user and machine names are given explicitly. "PC-7" is matched despite its case,
        // while "jdoe2" is kept because only the whole name is replaced.
        string redacted = new SupportBundleRedactor(RedactAll, "jdoe", "pc-7").Redact(text);

        // Paths lose everything up to the file name, also with JSON-escaped backslashes. Times and
        // four-part versions are not taken for addresses, while an IPv6 address with a zone suffix
        // is.
        Assert.Equal("""
            {"serialnumber": "<serial>", "Path": "<path>\\dump.dmp"}
            Serial Number: <serial> at <path>\app.exe
            Moved <path>\a.txt and <path>\b.txt
            <machine> <user> jdoe2 <ip> <ip> at 11:33:10 driver 10.0.19041.1
            """, redacted);
        // With default options the text passes through unchanged.
        Assert.Equal(text, new SupportBundleRedactor(new SupportBundlePrivacyOptions(), "jdoe", "pc-7").Redact(text));
    }

    [Fact]
    public void System_summary_writes_the_app_version_so_that_it_is_no_address()
    {
        string summary = (string)new SupportBundleExporter().Sections(RedactAll).First().Collect();

        // The three-part app version must survive redaction intact instead of being masked as an
        // address.
        Assert.Matches(@"SysDiag: \d+\.\d+\.\d+$", new SupportBundleRedactor(RedactAll, "", "").Redact(summary));
    }
}
