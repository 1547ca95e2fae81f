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
    public sealed partial class MainWindow : Window
    {
        /// <summary>
        /// One row per partition or range on a disk. Text fields default to "Unknown" or "None", so
        /// bindings never show null.
        /// </summary>
        private sealed class PartitionRow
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
            public string VolumeLabel { get; init; } = "None";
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
        }

        /// <summary>
        /// One row per physical disk, with its partitions attached.
        /// </summary>
        private sealed class DiskManagerRow
        {
            public uint DiskNumber { get; init; }
            public string Model { get; init; } = "Unknown";
            public string InterfaceType { get; init; } = "Unknown";
            public string MediaType { get; init; } = "Unknown";
            public string SizeText { get; init; } = "Unknown";
            public string PartitionStyle { get; init; } = "Unknown";
            public string PartitionSummaryText { get; init; } = "Unknown";
            public string AllocatedText { get; init; } = "Unknown";
            public string UnallocatedText { get; init; } = "Unknown";
            public string AllocationText { get; init; } = "Unknown";
            public string OperationalStatus { get; init; } = "Unknown";
            public string Health { get; init; } = "Unknown";
            public bool IsBoot { get; init; }
            public bool IsSystem { get; init; }
            public bool IsOffline { get; init; }
            public bool IsReadOnly { get; init; }
            public string Attributes { get; init; } = "None";
            public string DetailsText { get; init; } = "";
            /// <summary>
            /// Defaults to an empty list, so AllPartitions can flatten every disk without null
            /// checks.
            /// </summary>
            public IReadOnlyList<PartitionRow> Partitions { get; init; } = [];
        }
    }
}
