/*
 * Tests the catalog-based updater against a local catalog server that serves a temporary folder.
 * Each test writes manifest.json and then builds a service that points at it. A check reads the
 * manifest and compares its version with the installed 1.2.0. A download takes that check result,
 * fetches the installer the manifest names and verifies the file against the manifest hash. Every
 * failure is expected to come back as an unsuccessful result rather than an exception.
 */
using System.Security.Cryptography;
using UpdateCatalog;
using WinUpdates;
using static WinUpdates.SysDiagCatalogAutoUpdateService;

namespace SysDiag.Tests;

public class ApplicationUpdateTests : IDisposable
{
    /// <summary>
    /// These are the bytes the catalog serves as the installer. The download test hashes them to
    /// build a matching manifest and then compares the downloaded file with them.
    /// </summary>
    private static readonly byte[] Installer = [0x4D, 0x5A, 1, 2, 3];
    /// <summary>
    /// Each test instance gets a fresh folder, and Dispose deletes it with its contents, so
    /// manifests and downloads do not carry over between tests.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("sysdiag-catalog").FullName;
    private readonly UpdateCatalogServer server;

    public ApplicationUpdateTests()
    {
        server = new UpdateCatalogServer(folder);
        File.WriteAllBytes(Path.Combine(folder, "SysDiagSetup.exe"), Installer);
    }

    public void Dispose()
    {
        server.Dispose();
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Overwrites manifest.json before creating the service, so the service sees the latest
    /// manifest. The installed version is fixed at 1.2.0, and that decides what counts as newer.
    /// </summary>
    private SysDiagCatalogAutoUpdateService Serve(string manifest)
    {
        File.WriteAllText(Path.Combine(folder, "manifest.json"), manifest);
        return new SysDiagCatalogAutoUpdateService(server.Address + "manifest.json", new Version(1, 2, 0));
    }

    /// <summary>
    /// The default empty sha leaves the hash field blank. Only the download test supplies a real
    /// hash.
    /// </summary>
    private static string Manifest(string version, string sha = "") =>
        $$"""{"applicationName": "SysDiag", "version": "{{version}}", "installer": "SysDiagSetup.exe", "sha256": "{{sha}}"}""";

    /// <summary>
    /// "1.3.0" is newer than 1.2.0, so it is offered. "1.2" parses but is not newer, so the check
    /// succeeds with no update. "1.2.x" does not parse, so the check itself fails.
    /// </summary>
    [Theory]
    [InlineData("1.3.0", true, true)]
    [InlineData("1.2", true, false)]
    [InlineData("1.2.x", false, false)]
    public void Check_offers_only_a_newer_well_formed_version(string version, bool success, bool available)
    {
        CheckResult result = Serve(Manifest(version)).CheckForUpdates();
        Assert.Equal((success, available), (result.Success, result.UpdateAvailable));
        Assert.Equal(available ? version : null, result.UpdateAvailable ? result.AvailableVersion : null);
    }

    [Fact]
    public void Download_fetches_the_installer_the_manifest_names_and_rejects_a_wrong_hash()
    {
        // The hash is hex text that Convert.ToHexString produces from the served bytes, so the
        // first download must pass verification.
        string sha = Convert.ToHexString(SHA256.HashData(Installer));
        SysDiagCatalogAutoUpdateService service = Serve(Manifest("2.0", sha));
        string target = Path.Combine(folder, "download");
        List<string?> reports = [];
        DownloadInstallerResult result = service.DownloadInstaller(service.CheckForUpdates(), target, new SyncProgress(reports));
        Assert.True(result.Success, result.Result);
        Assert.Equal(Installer, File.ReadAllBytes(result.InstallerPath!));
        // The last progress report is "100", so progress is expected as percentage text that ends
        // at completion.
        Assert.Equal("100", reports[^1]);

        // The second round reuses the same target folder. A hash of 64 zeros does not match the
        // served bytes, and no installer file may remain afterwards.
        service = Serve(Manifest("2.0", new string('0', 64)));
        result = service.DownloadInstaller(service.CheckForUpdates(), target, null);
        Assert.False(result.Success);
        Assert.False(File.Exists(Path.Combine(target, "SysDiagSetup.exe")));
    }

    [Fact]
    public void Unset_unreachable_or_malformed_catalogs_and_missing_installers_fail_as_results()
    {
        // An empty catalog address fails the check with a message that contains the CatalogSetting
        // text.
        Assert.Contains(CatalogSetting, new SysDiagCatalogAutoUpdateService("", new Version(1, 0)).CheckForUpdates().Message);
        Assert.False(Serve("{\"version\": ").CheckForUpdates().Success);
        // This JSON parses but lacks the installer and other fields, and the check must still
        // fail.
        Assert.False(Serve("""{"version": "3.0"}""").CheckForUpdates().Success);
        SysDiagCatalogAutoUpdateService upToDate = Serve(Manifest("1.0"));
        Assert.False(upToDate.DownloadInstaller(upToDate.CheckForUpdates(), folder, null).Success);

        // This result claims an update for an installer that was never downloaded, so starting it
        // must fail instead of launching anything.
        CheckResult notDownloaded = new(true, true, "", new CatalogManifest("SysDiag", "9.9", new Uri($"http://127.0.0.1/{Guid.NewGuid():N}.exe"), null));
        Assert.False(StartInstallerAndPrepareApplicationExit(notDownloaded, null).Success);

        // Disposing the shared server makes its address unreachable. This runs last in the test
        // because every later Serve call uses that server.
        server.Dispose();
        Assert.False(Serve(Manifest("2.0")).CheckForUpdates().Success);
    }

    /// <summary>
    /// Adds each report to the list synchronously. Progress&lt;T&gt; posts through a
    /// synchronization context, while this type lets the test read the last value as soon as
    /// DownloadInstaller returns.
    /// </summary>
    private sealed class SyncProgress(List<string?> reports) : IProgress<string?>
    {
        public void Report(string? value) => reports.Add(value);
    }
}
