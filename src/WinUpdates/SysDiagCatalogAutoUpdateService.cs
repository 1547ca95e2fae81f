/*
 * Fetches a JSON manifest from a configured address, compares its version with the running one,
 * downloads the installer it names and starts it. CheckForUpdates reads the manifest text and
 * passes it to Evaluate, whose CheckResult carries the manifest into DownloadInstaller and then
 * StartInstallerAndPrepareApplicationExit. Both later steps find the installer's file through
 * GetInstallerPath, so the calls have to run in that order. Both network requests share one static
 * HttpClient.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.Json;

namespace WinUpdates;

/// <summary>
/// Checks the SysDiag update catalog and downloads and starts the application installer. The
/// catalog is a JSON manifest at the address in the SYSDIAG_UPDATE_CATALOG environment variable:
/// {"applicationName": "SysDiag", "version": "1.2.0", "installer": "SysDiagSetup.exe",
/// "sha256": "..."}; the installer address is relative to the manifest, the hash is optional.
/// </summary>
public sealed class SysDiagCatalogAutoUpdateService(string? catalogAddress = null, Version? currentVersion = null)
{
    public const string CatalogSetting = "SYSDIAG_UPDATE_CATALOG";

    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromMinutes(10) };

    private readonly string? catalogAddress = catalogAddress ?? Environment.GetEnvironmentVariable(CatalogSetting);
    /// <summary>
    /// Uses the version passed in, else the assembly version, else 0.0, so Evaluate always has a
    /// version to compare.
    /// </summary>
    private readonly Version currentVersion = currentVersion ?? typeof(SysDiagCatalogAutoUpdateService).Assembly.GetName().Version ?? new Version(0, 0);

    public sealed record CatalogManifest(string ApplicationName, string Version, Uri InstallerAddress, string? Sha256);

    /// <summary>
    /// Outcome of a catalog check. Manifest is set whenever UpdateAvailable is true.
    /// </summary>
    public sealed record CheckResult(
        bool Success,
        bool UpdateAvailable,
        string Message,
        CatalogManifest? Manifest)
    {
        public string? AvailableVersion => Manifest?.Version;
    }

    public sealed record DownloadInstallerResult(
        bool Success,
        string Result,
        bool RestartRequired,
        int HResult,
        string? InstallerPath)
        : UpdateOperationResult(Success, Result, RestartRequired, HResult, 0);

    /// <summary>
    /// Reads the manifest; an update is available when its version is newer than the running one.
    /// No catalog set, an unreachable catalog or a malformed manifest or version is a failure.
    /// </summary>
    public CheckResult CheckForUpdates()
    {
        // Covers both an unset variable (null) and a relative address, since only absolute URIs
        // pass.
        if (!Uri.TryCreate(catalogAddress, UriKind.Absolute, out Uri? address))
        {
            return new CheckResult(false, false, $"No update catalog is set: set {CatalogSetting} to the address of the catalog manifest.", null);
        }

        string json;
        try
        {
            // Blocks the calling thread until the manifest arrives or the client's timeout ends
            // the request.
            json = Http.GetStringAsync(address).GetAwaiter().GetResult();
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException)
        {
            return new CheckResult(false, false, $"The update catalog at {address} could not be read: {exception.Message}", null);
        }

        return Evaluate(json, address, currentVersion);
    }

    /// <summary>
    /// Takes the manifest text as a parameter, so version comparison and parsing can run without a
    /// network call.
    /// </summary>
    internal static CheckResult Evaluate(string json, Uri manifestAddress, Version current)
    {
        CatalogManifest manifest;
        try
        {
            using JsonDocument document = JsonDocument.Parse(json);
            JsonElement root = document.RootElement;
            // A missing property throws KeyNotFoundException, a non-string value
            // InvalidOperationException, and a null installer an ArgumentException; the filter
            // below turns each into a malformed result. The installer address is resolved against
            // the manifest's own address, so a bare file name lands in the manifest's folder.
            manifest = new CatalogManifest(
                root.GetProperty("applicationName").GetString() ?? "SysDiag",
                root.GetProperty("version").GetString() ?? "",
                new Uri(manifestAddress, root.GetProperty("installer").GetString()),
                root.TryGetProperty("sha256", out JsonElement hash) ? hash.GetString() : null);
        }
        catch (Exception exception) when (exception is JsonException or KeyNotFoundException or InvalidOperationException or UriFormatException or ArgumentException)
        {
            return new CheckResult(false, false, $"The update catalog manifest is malformed: {exception.Message}", null);
        }

        if (!Version.TryParse(manifest.Version, out Version? available))
        {
            return new CheckResult(false, false, $"The update catalog names an invalid version \"{manifest.Version}\".", null);
        }

        // Without Normalize, 1.2.0 would count as newer than 1.2, because an absent build number
        // is -1. The manifest is kept in both outcomes, but only the first enables a download.
        return Normalize(available) > Normalize(current)
            ? new CheckResult(true, true, $"{manifest.ApplicationName} {manifest.Version} is available (this is {current}).", manifest)
            : new CheckResult(true, false, $"SysDiag {current} is up to date (the catalog offers {manifest.Version}).", manifest);
    }

    /// <summary>
    /// Downloads the manifest's installer into the folder (the temp update folder when null),
    /// reporting whole percents, and checks its SHA-256 when the manifest gives one.
    /// </summary>
    public DownloadInstallerResult DownloadInstaller(CheckResult update, string? downloadDirectory, IProgress<string?>? progress)
    {
        // Refuses an up-to-date result even though it carries a manifest.
        if (update.Manifest is not { } manifest || !update.UpdateAvailable)
        {
            return new DownloadInstallerResult(false, "Download: no update is pending; check for updates first.", false, 0, null);
        }

        string path = GetInstallerPath(manifest, downloadDirectory);
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            // ResponseHeadersRead returns once the headers arrive, so the body can be copied in
            // chunks and progress reported as it goes.
            using (HttpResponseMessage response = Http.GetAsync(manifest.InstallerAddress, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                // With no Content-Length header, length is null and no progress is reported.
                long? length = response.Content.Headers.ContentLength;
                using Stream source = response.Content.ReadAsStream();
                using FileStream target = File.Create(path);
                byte[] buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = source.Read(buffer)) > 0)
                {
                    target.Write(buffer, 0, read);
                    done += read;
                    if (length > 0)
                    {
                        // Integer percent, rounded down: 40,960 of 163,840 bytes reports "25". One
                        // report is made per chunk, so the same percent may be reported more than
                        // once.
                        progress?.Report((done * 100 / length.Value).ToString());
                    }
                }
            }

            // Runs after the using block has closed the file, so the hash covers the whole written
            // installer. An empty hash skips the check; hex case is ignored.
            if (manifest.Sha256 is { Length: > 0 } expected)
            {
                string actual = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(path)));
                if (!actual.Equals(expected, StringComparison.OrdinalIgnoreCase))
                {
                    // Removing the file keeps StartInstallerAndPrepareApplicationExit from finding
                    // and starting it.
                    File.Delete(path);
                    return new DownloadInstallerResult(false, "Download: the installer does not match the catalog's SHA-256 and was deleted.", false, 0, null);
                }
            }

            return new DownloadInstallerResult(true, $"Downloaded {manifest.ApplicationName} {manifest.Version} to {path}.", false, 0, path);
        }
        catch (Exception exception) when (exception is HttpRequestException or TaskCanceledException or IOException or UnauthorizedAccessException)
        {
            return new DownloadInstallerResult(false, $"Download: {exception.Message}", false, exception.HResult, null);
        }
    }

    /// <summary>
    /// Starts the installer that DownloadInstaller left in the temp update folder; the caller then
    /// closes SysDiag so the installer can replace it.
    /// </summary>
    public static UpdateOperationResult StartInstallerAndPrepareApplicationExit(CheckResult update, IProgress<string?>? progress)
    {
        // Looks only in the default temp folder, so an installer downloaded into another folder is
        // reported as not downloaded.
        if (update.Manifest is null || !File.Exists(GetInstallerPath(update.Manifest, null)))
        {
            return UpdateOperationResult.Failure("Install", "the installer has not been downloaded.");
        }

        string path = GetInstallerPath(update.Manifest, null);
        progress?.Report($"Starting {path}");
        try
        {
            // Process.Start may return null; any process object is disposed at once, and the
            // installer keeps running on its own.
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true })?.Dispose();
            return new UpdateOperationResult(true, $"Install: started {path}.", false, 0, 0);
        }
        catch (Exception exception) when (exception is System.ComponentModel.Win32Exception or InvalidOperationException)
        {
            return new UpdateOperationResult(false, $"Install: {exception.Message}", false, exception.HResult, 0);
        }
    }

    internal static string GetInstallerPath(CatalogManifest manifest, string? directory)
    {
        // LocalPath leaves out any query string; an address ending in a slash gives an empty name,
        // so the fixed setup name is used instead.
        string name = Path.GetFileName(manifest.InstallerAddress.LocalPath);
        return Path.Combine(directory ?? Path.Combine(Path.GetTempPath(), "SysDiagUpdate"), name.Length > 0 ? name : "SysDiagSetup.exe");
    }

    private static Version Normalize(Version version) =>
        new(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
}
