/*
 * Declares nested immutable records that carry the values for assistant answers, memory modules,
 * disks and disk-manager entries, mostly as preformatted strings, so each row is fixed once built
 * and compares by value.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using LibreHardwareMonitor.Hardware;
using System.Management;
using Windows.Storage.Pickers;
using System.IO.Compression;
using System.Net.Http.Json;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Text.Json.Serialization;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics;
using Windows.UI;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Private, unlike the row records below, so only MainWindow can use it.
    /// </summary>
    private sealed record AssistantAnswer(string Title, string Message, string NavigationTag, string PoseFile);

	/// <summary>
	/// Every member is a string, so capacity and speed must already be formatted when a row is
	/// created.
	/// </summary>
	public sealed record RamRow(
        string Module,
        string Slot,
        string Manufacturer,
        string Type,
        string Capacity,
        string Speed,
        string PartNumber,
        string SerialNumber);

    /// <summary>
    /// HealthBrush is supplied with the Health text, so the colour is not derived from the string
    /// here.
    /// </summary>
    public sealed record DiskRow(
        string Name,
        string Health,
        string Size,
        string BusType,
        string MediaType,
        SolidColorBrush HealthBrush);

    /// <summary>
    /// DiskNumber, NumberOfPartitions and SizeBytes keep raw numbers beside the display strings
    /// Number, PartitionCount and Size, so each pair must be filled consistently when a row is
    /// built.
    /// </summary>
    public sealed record DiskManagerRow(
        uint DiskNumber,
        string Number,
        string Name,
        string SerialNumber,
        string UniqueId,
        string Path,
        string Detail,
        string PartitionStyle,
        string OperationalStatus,
        string Health,
        string Size,
        string Allocated,
        string Flags,
        SolidColorBrush StatusBrush,
        string PartitionCount,
        uint NumberOfPartitions,
        bool IsBoot,
        bool IsSystem,
        bool IsOffline,
        bool IsReadOnly,
        ulong SizeBytes,
        IReadOnlyList<PartitionRow> Partitions);
}
