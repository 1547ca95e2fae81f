/*
 * Declares immutable row records, nested in the main window, that hold storage findings, disks,
 * events and volumes as ready-made strings, each paired with one WinUI brush for colouring.
 */
using Microsoft.UI.Xaml.Media;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow
{
    /// <summary>
    /// One finding; SeverityBrush carries the colour chosen for the Severity text, which the record
    /// itself does not derive.
    /// </summary>
    public sealed record DeepStorageFindingRow(
        string Severity,
        string Area,
        string Title,
        string Detail,
        string Recommendation,
        string Source,
        SolidColorBrush SeverityBrush);

    /// <summary>
    /// One physical disk; every measurement, temperature and wear included, is already a string, so
    /// units and formatting are fixed by whoever builds the row.
    /// </summary>
    public sealed record DeepStorageDiskRow(
        string Name,
        string Detail,
        string Health,
        string OperationalStatus,
        string Temperature,
        string PeakTemperature,
        string Wear,
        string Latency,
        string Errors,
        string Firmware,
        string CounterStatus,
        SolidColorBrush HealthBrush);

    /// <summary>
    /// One storage event of the System log; LevelBrush colours the row by level.
    /// </summary>
    public sealed record DeepStorageEventRow(
        string Time,
        string Level,
        string Source,
        string EventId,
        string Message,
        SolidColorBrush LevelBrush);

    /// <summary>
    /// One volume; Size, Free and FreePercent are plain text, and FreeBrush is its only colour.
    /// </summary>
    public sealed record DeepStorageVolumeRow(
        string Volume,
        string Label,
        string FileSystem,
        string DriveType,
        string Health,
        string OperationalStatus,
        string Size,
        string Free,
        string FreePercent,
        SolidColorBrush FreeBrush);
}
