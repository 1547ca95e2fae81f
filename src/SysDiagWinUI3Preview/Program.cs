using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Windows.ApplicationModel.DynamicDependency;
using Microsoft.Windows.ApplicationModel.WindowsAppRuntime;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Windows.Graphics;
using WinRT;

namespace SysDiagWinUI3Preview
{
    /// <summary>
    /// The entry point the XAML compiler would generate from App.xaml: COM wrappers first, then
    /// the XAML application on this thread with a dispatcher-bound synchronization context.
    /// </summary>
    public static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            ComWrappersSupport.InitializeComWrappers();
            Application.Start(_ =>
            {
                var context = new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread());
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
                new App();
            });
        }
    }

    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// One row per partition or range on a disk. Text fields default to "Unknown" or "None", so
        /// bindings never show null.
        /// </summary>
        public sealed partial class PartitionRow
        {
            public uint DiskNumber { get; init; }
            public uint PartitionNumber { get; init; }
            /// <summary>
            /// Start offset on the disk. CreateSimpleVolume uses it as the placement of the new
            /// volume.
            /// </summary>
            public ulong OffsetBytes { get; init; }
            public ulong SizeBytes { get; init; }
            public string Type { get; init; } = "Unknown";
            public string Status { get; init; } = "Unknown";
            /// <summary>
            /// IsPartitionOnDriveLetter compares this with a letter plus ":", so a letter matches
            /// only in the "D:" form. "None" never matches.
            /// </summary>
            public string DriveLetter { get; init; } = "None";
            public string VolumeName { get; init; } = "None";
            /// <summary>
            /// Empty by default. SetVolumeLabel and FormatVolume pass it through unchanged.
            /// </summary>
            public string VolumePath { get; init; } = "";
            /// <summary>
            /// Empty when the volume has no label: the label and format dialogs prefill and compare
            /// it as it is.
            /// </summary>
            public string VolumeLabel { get; init; } = "";
            public string FileSystem { get; init; } = "Unknown";
            public string HealthText { get; init; } = "Unknown";
            public string SizeText { get; init; } = "Unknown";
            public string OffsetText { get; init; } = "Unknown";
            public string UsedText { get; init; } = "Unknown";
            public string FreeText { get; init; } = "Unknown";
            public string UsageText { get; init; } = "Unknown";
            public double UsedPercent { get; init; }
            public double FreePercent { get; init; }
            public int UsageProgress { get; init; }
            public bool HasReliableUsage { get; init; }
            public bool IsSystem { get; init; }
            public bool IsBoot { get; init; }
            public bool IsActive { get; init; }
            public bool IsOffline { get; init; }
            public bool IsReadOnly { get; init; }
            public string DetailsText { get; init; } = "";
            /// <summary>
            /// The supported size range as text, for the resize confirmation.
            /// </summary>
            public string ResizeRange { get; init; } = "Unavailable";
            /// <summary>
            /// The sizes Windows can shrink or extend the partition to; null when it reported none.
            /// </summary>
            public ulong? SupportedSizeMinBytes { get; init; }
            public ulong? SupportedSizeMaxBytes { get; init; }
        }
    }
}
