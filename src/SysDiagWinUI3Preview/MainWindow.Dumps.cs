using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DumpLogs;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using WinRT.Interop;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private bool isLoadingDumps;
    private bool hasLoadedDumps;
    private List<CrashDumpFile> loadedDumps = new();
    private bool dumpDebuggerAvailable;

    /// <summary>
    /// One crash dump in DumpList; Dump keeps the parsed file for the report and folder actions.
    /// </summary>
    public sealed record DumpRow(
        CrashDumpFile Dump,
        string FileName,
        string Time,
        string CrashCode,
        string BugCheckName,
        string Summary,
        string LikelyCause,
        string SuggestedAction,
        string FaultingModule,
        string Format,
        string Size,
        string Confidence,
        string Detail,
        SolidColorBrush SeverityBrush);

    /// <summary>
    /// Scans the crash dump folders; with runDebuggerAnalysis each dump also goes through the
    /// debugger, which can take minutes. Flags, buttons, spinner and overlay are restored in the
    /// finally block whether the scan succeeds or fails.
    /// </summary>
    private async Task LoadDumpsAsync(bool runDebuggerAnalysis = false)
    {
        if (isLoadingDumps)
            return;

        isLoadingDumps = true;
        RefreshDumpsButton.IsEnabled = false;
        UpdateDumpActionButtons();
        DumpProgress.IsActive = true;
        DumpProgress.Visibility = Visibility.Visible;
        DumpDebuggerStatus.Text = runDebuggerAnalysis
            ? "Running !analyze -v on each dump; symbol downloads can take several minutes..."
            : "Looking for MEMORY.DMP, Minidump and LiveKernelReports dumps...";
        SetPageLoading(DumpsPage, "Dumps", true,
            runDebuggerAnalysis ? "Analyzing crash dumps..." : "Reading crash dumps...",
            runDebuggerAnalysis ? "Running the debugger on every dump to name the driver, process and failure bucket." : "Reading the headers of MEMORY.DMP, Minidump and LiveKernelReports dumps.",
            AssistantPoseThinking);

        try
        {
            DumpLogs.DumpLogs dumps = await Task.Run(() => new DumpLogs.DumpLogs(runDebuggerAnalysis));
            ApplyDumps(dumps);
            hasLoadedDumps = true;
            LastUpdatedText.Text = $"Crash dumps updated {DateTime.Now:HH:mm:ss}";
        }
        catch (Exception ex)
        {
            DumpDebuggerStatus.Text = "Crash dump scan failed: " + ex.Message;
            var dialog = new ContentDialog
            {
                XamlRoot = RootGrid.XamlRoot,
                Title = "Crash dump scan failed",
                Content = ex.Message,
                CloseButtonText = "Close"
            };
            await dialog.ShowAsync();
        }
        finally
        {
            DumpProgress.IsActive = false;
            DumpProgress.Visibility = Visibility.Collapsed;
            SetPageLoading(DumpsPage, "Dumps", false, "", "", AssistantPoseThinking);
            RefreshDumpsButton.IsEnabled = true;
            isLoadingDumps = false;
            UpdateDumpActionButtons();
        }
    }

    private void ApplyDumps(DumpLogs.DumpLogs dumps)
    {
        loadedDumps = dumps.Dumps;
        dumpDebuggerAvailable = dumps.DebuggerAvailable;
        DumpList.ItemsSource = dumps.Dumps.Select(CreateDumpRow).ToList();
        DumpCountText.Text = DescribeDumpCount();
        DumpEmptyText.Visibility = dumps.Dumps.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        DumpEmptyText.Text = "No crash dumps found in MEMORY.DMP, Minidump or LiveKernelReports under the Windows folder. " +
                             "Windows writes one after a blue screen when dump writing is on; reading them can need administrator rights.";
        DumpDebuggerStatus.Text = dumps.DebuggerAvailable
            ? $"Debugger found: {dumps.DebuggerPath}. Deep analysis runs !analyze -v on each dump."
            : "No debugger found. Install Debugging Tools for Windows (Windows SDK) for deep analysis; header details are shown without it.";
    }

    private DumpRow CreateDumpRow(CrashDumpFile dump)
    {
        bool crashed = dump.BugCheckCode is not null || dump.ExceptionCode is not null;
        return new DumpRow(
            dump,
            dump.FileName,
            FormatDateTime(dump.DumpTime ?? dump.LastWriteTime),
            dump.CrashCodeText,
            dump.Analysis.BugCheckName,
            dump.Analysis.Summary,
            dump.Analysis.LikelyCause,
            dump.Analysis.SuggestedAction,
            dump.Analysis.FaultingModule,
            dump.DumpFormat,
            FormatBytes((ulong)dump.SizeBytes),
            $"{dump.Analysis.Confidence} confidence ({dump.Analysis.Source})",
            $"{dump.FilePath} | {dump.ParserStatus}",
            crashed ? CriticalBrush : dump.ParserStatus.StartsWith("Parsed", StringComparison.Ordinal) ? MutedBrush : WarningBrush);
    }

    private string DescribeDumpCount()
    {
        string count = loadedDumps.Count == 1 ? "1 crash dump" : $"{loadedDumps.Count} crash dumps";
        return DumpList.SelectedItem is DumpRow row
            ? $"{count}. Selected {row.FileName}: {row.Summary} {row.SuggestedAction}"
            : count;
    }

    /// <summary>
    /// Everything is off while a scan runs. Deep analysis needs a debugger and a dump, export needs
    /// a dump, copy needs a selected dump; the folder can always be opened.
    /// </summary>
    private void UpdateDumpActionButtons()
    {
        bool idle = !isLoadingDumps;
        AnalyzeDumpsButton.IsEnabled = idle && dumpDebuggerAvailable && loadedDumps.Count > 0;
        ExportDumpsButton.IsEnabled = idle && loadedDumps.Count > 0;
        CopyDumpReportButton.IsEnabled = idle && DumpList.SelectedItem is DumpRow;
        OpenDumpFolderButton.IsEnabled = idle;
    }

    private async void RefreshDumpsButton_Click(object sender, RoutedEventArgs e) => await LoadDumpsAsync();

    private async void AnalyzeDumpsButton_Click(object sender, RoutedEventArgs e) => await LoadDumpsAsync(true);

    private void DumpList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        DumpCountText.Text = DescribeDumpCount();
        UpdateDumpActionButtons();
    }

    private void CopyDumpReportButton_Click(object sender, RoutedEventArgs e)
    {
        if (DumpList.SelectedItem is DumpRow row)
            CopyTextToClipboard(CrashDumpReport.Build(row.Dump));
    }

    private async void ExportDumpsButton_Click(object sender, RoutedEventArgs e)
    {
        string? path = NativeSaveFileDialog.Show(
            WindowNative.GetWindowHandle(this),
            "Export crash dump reports",
            $"SysDiag-crash-dumps-{DateTime.Now:yyyyMMdd-HHmmss}.txt",
            "Text file (*.txt)\0*.txt\0All files (*.*)\0*.*\0\0",
            "txt");
        if (path is null)
            return;

        try
        {
            await File.WriteAllTextAsync(path, CrashDumpReport.BuildAll(loadedDumps));
            await ShowSimpleDialogAsync("Crash dump reports exported", $"{loadedDumps.Count} report(s) written to {path}");
        }
        catch (Exception ex)
        {
            await ShowSimpleDialogAsync("Export failed", ex.Message);
        }
    }

    /// <summary>
    /// Opens the selected dump's folder, else %SystemRoot%\Minidump when it exists, else the
    /// Windows folder.
    /// </summary>
    private async void OpenDumpFolderButton_Click(object sender, RoutedEventArgs e)
    {
        string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        string minidump = Path.Combine(windows, "Minidump");
        string folder = DumpList.SelectedItem is DumpRow row ? row.Dump.DirectoryPath
            : Directory.Exists(minidump) ? minidump
            : windows;
        try
        {
            Process.Start(new ProcessStartInfo("explorer.exe") { ArgumentList = { folder }, UseShellExecute = false });
        }
        catch (Exception ex)
        {
            await ShowSimpleDialogAsync("Could not open the dump folder", ex.Message);
        }
    }
}
