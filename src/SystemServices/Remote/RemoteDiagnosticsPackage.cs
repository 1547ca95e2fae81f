using System.IO.Compression;
using System.Text;

namespace SystemServices.Remote;

public sealed record RemoteCollectorPackageResult(string FilePath, long SizeBytes, IReadOnlyList<string> Entries);

/// <summary>
/// Builds the collector package for another computer: a ZIP of the files of the RemoteCollector
/// folder shipped beside SysDiag (Collect-SysDiag.cmd, the PowerShell script it starts, a
/// README), written with Windows line endings and without a byte order mark so cmd reads them.
/// </summary>
public sealed class RemoteDiagnosticsPackage
{
    public const string CollectorFolder = "RemoteCollector";
    public const string CollectorScript = "Collect-SysDiag.cmd";

    /// <summary>
    /// Writes the package at path, replacing a file there; throws FileNotFoundException when the
    /// collector scripts are not found under baseDirectory.
    /// </summary>
    public RemoteCollectorPackageResult CreateCollectorPackage(string path, string baseDirectory)
    {
        string folder = Path.Combine(baseDirectory, CollectorFolder);
        string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder).Order().ToArray() : [];
        if (!files.Any(file => Path.GetFileName(file) == CollectorScript))
            throw new FileNotFoundException($"The remote collector scripts are missing from {folder}. Reinstall SysDiag.", CollectorScript);

        List<string> entries = [];
        using (FileStream stream = new(path, FileMode.Create))
        using (ZipArchive zip = new(stream, ZipArchiveMode.Create))
        {
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                using StreamWriter writer = new(zip.CreateEntry(name).Open(), new UTF8Encoding(false));
                writer.Write(File.ReadAllText(file).ReplaceLineEndings("\r\n"));
                entries.Add(name);
            }
        }

        return new(path, new FileInfo(path).Length, entries);
    }
}
