/*
 * Wraps disk, partition and volume changes for the storage page. Each helper builds a fresh
 * Hardware.DiskManagerActions and passes along the numbers, paths and draft values from the
 * selected row. The disk and partition dispatchers take an operation name. For a name they do not
 * recognize, they build a failed result from the row's current state instead of throwing, so
 * callers always get a result to show. The remaining helpers flatten partitions across disks and
 * compare drive letters and file system names without regard to case.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow : Window
    {
        #region Storage Page and Logic Handling

        /// <summary>
        /// The new volume starts at the selected range's offset on its disk. Size, file system,
        /// label and drive letter all come from the draft.
        /// </summary>
        private static Hardware.SimpleVolumeManagerActionResult CreateSimpleVolume(
            PartitionRow range,
            SimpleVolumeDraft draft)
        {
            Hardware.DiskManagerActions actions = new();
            return actions.CreateSimpleVolume(range.DiskNumber, range.OffsetBytes, draft.SizeBytes, draft.FileSystem, draft.Label, draft.DriveLetter);
        }

        /// <summary>
        /// targetPartitionStyle is used only by the initialize and convert operations; every other
        /// operation ignores it.
        /// </summary>
        private static Hardware.DiskManagerActionResult RunDiskOperation(
            string operation,
            DiskManagerRow disk,
            ushort targetPartitionStyle)
        {
            Hardware.DiskManagerActions actions = new();

            return operation switch
            {
                "Online" => actions.Online(disk.DiskNumber),
                "Offline" => actions.Offline(disk.DiskNumber),
                "SetReadOnly" => actions.SetReadOnly(disk.DiskNumber, true),
                "ClearReadOnly" => actions.SetReadOnly(disk.DiskNumber, false),
                "RefreshDisk" => actions.Refresh(disk.DiskNumber),
                "InitializeGpt" or "InitializeMbr" => actions.InitializeDisk(disk.DiskNumber, targetPartitionStyle),
                "ConvertToGpt" or "ConvertToMbr" => actions.ConvertPartitionStyle(disk.DiskNumber, targetPartitionStyle),
                _ => new Hardware.DiskManagerActionResult(
                    false,
                    disk.DiskNumber,
                    operation,
                    5,
                    "Unknown disk operation.",
                    disk.OperationalStatus,
                    disk.Health,
                    disk.IsOffline,
                    disk.IsReadOnly,
                    "")
            };
        }

        /// <summary>
        /// requestedDriveLetter is read only by AssignSpecificDriveLetter, and requestedResizeBytes
        /// only by ResizePartition.
        /// </summary>
        private static Hardware.PartitionManagerActionResult RunPartitionOperation(
            string operation,
            PartitionRow partition,
            string requestedDriveLetter,
            ulong requestedResizeBytes)
        {
            Hardware.DiskManagerActions actions = new();

            return operation switch
            {
                "AssignNextDriveLetter" => actions.AssignNextDriveLetter(partition.DiskNumber, partition.PartitionNumber),
                "AssignSpecificDriveLetter" => actions.AssignDriveLetter(partition.DiskNumber, partition.PartitionNumber, requestedDriveLetter),
                "RemoveDriveLetter" => actions.RemoveDriveLetter(partition.DiskNumber, partition.PartitionNumber, partition.DriveLetter),
                "ResizePartition" => actions.ResizePartition(partition.DiskNumber, partition.PartitionNumber, requestedResizeBytes),
                "DeletePartition" => actions.DeletePartition(partition.DiskNumber, partition.PartitionNumber),
                _ => new Hardware.PartitionManagerActionResult(
                    false,
                    partition.DiskNumber,
                    partition.PartitionNumber,
                    operation,
                    5,
                    "Unknown partition operation.",
                    partition.Status,
                    partition.IsOffline,
                    partition.IsReadOnly,
                    "",
                    "")
            };
        }

        private static Hardware.VolumeManagerActionResult SetVolumeLabel(
            PartitionRow partition,
            string newLabel)
        {
            Hardware.DiskManagerActions actions = new();
            // Volume operations address the volume by its path rather than by disk and partition
            // number.
            return actions.SetVolumeLabel(partition.VolumePath, newLabel);
        }

        private static Hardware.VolumeManagerActionResult FormatVolume(
            PartitionRow partition,
            FormatVolumeDraft draft)
        {
            Hardware.DiskManagerActions actions = new();
            return actions.FormatVolume(partition.VolumePath, draft.FileSystem, draft.Label, draft.QuickFormat);
        }

        private static IEnumerable<PartitionRow> AllPartitions(IEnumerable<DiskManagerRow> disks)
        {
            // Flattens the partitions of all disks into one sequence, in disk order. The result is
            // lazy, so it reflects the disks' contents when it is enumerated.
            return disks.SelectMany(disk => disk.Partitions);
        }

        private static bool IsPartitionOnDriveLetter(PartitionRow partition, string selected)
        {
            // selected is a bare letter and the colon is appended: "d" matches a DriveLetter of
            // "D:". The default "None" never matches a single letter, because the comparison is
            // against "d:".
            return string.Equals(partition.DriveLetter, selected + ":", StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsDefaultFileSystem(string value, string defaultFileSystem)
        {
            // Case is ignored, so "ntfs" counts as the default when defaultFileSystem is "NTFS".
            return string.Equals(value, defaultFileSystem, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
