/*
 * Collects user input for three disk-manager actions on one partition row: a target size for
 * resize, a file system with label and quick flag for format, and a new volume label. Each method
 * first rejects rows the action cannot apply to. It then builds a ContentDialog in code on
 * RootGrid's XamlRoot, waits for it, and validates the values after it closes. Rejections are
 * reported through ShowDiskManagerResultDialogAsync. Every cancel or rejection returns null, so a
 * caller gets a value only when it passed every check.
 */
using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Returns the chosen size in bytes, or null when no range is reported, the range is a single
    /// value, the dialog is cancelled, the box is empty, or the value is out of range or equal to
    /// the current size.
    /// </summary>
    private async Task<ulong?> CollectResizeSizeAsync(PartitionRow partition)
    {
        // Both bounds must be present; the property patterns bind them to non-null locals that the
        // rest of the method uses.
        if (partition.SupportedSizeMinBytes is not { } minimum || partition.SupportedSizeMaxBytes is not { } maximum)
        {
            await ShowDiskManagerResultDialogAsync("Resize range unavailable", "Windows did not report a supported resize range for this partition.");
            return null;
        }

        // Equal bounds leave only one allowed size, so there is nothing for the user to choose.
        if (minimum == maximum)
        {
            await ShowDiskManagerResultDialogAsync("Resize unavailable", "This partition cannot currently be shrunk or extended.");
            return null;
        }

        // The box works in MiB, while the bounds and the result stay in bytes. It starts at the
        // current size, so pressing Continue without edits is caught later as unchanged.
        var sizeBox = new NumberBox
        {
            Header = "Target size (MiB)",
            Minimum = BytesToMib(minimum),
            Maximum = BytesToMib(maximum),
            Value = BytesToMib(partition.SizeBytes),
            SmallChange = 1,
            LargeChange = 1024,
            Width = 260,
            SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Compact
        };

        var content = new StackPanel { Spacing = 10 };
        content.Children.Add(new TextBlock
        {
            Text = $"Current: {FormatBytes(partition.SizeBytes)}\n" +
                   $"Minimum: {FormatBytes(minimum)}\n" +
                   $"Maximum: {FormatBytes(maximum)}",
            TextWrapping = TextWrapping.Wrap
        });
        content.Children.Add(sizeBox);
        content.Children.Add(new TextBlock
        {
            Text = "This only chooses the target size. SysDiag will ask for confirmation before applying it.",
            Foreground = MutedBrush,
            TextWrapping = TextWrapping.Wrap
        });

        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Resize partition",
            Content = content,
            PrimaryButtonText = "Continue",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Primary
        };

        var result = await dialog.ShowAsync();
        // Any result other than Primary, whether Close or another dismissal, counts as a cancel.
        if (result != ContentDialogResult.Primary)
        {
            return null;
        }

        // An empty NumberBox reports NaN rather than a bound, so it is rejected before conversion.
        if (double.IsNaN(sizeBox.Value))
        {
            await ShowDiskManagerResultDialogAsync("Invalid size", "Enter a target size in MiB.");
            return null;
        }

        // The box limits are the MiB forms of the byte bounds, so the converted value is checked
        // again against the byte bounds themselves.
        var requestedSize = MibToBytes(sizeBox.Value);
        if (requestedSize < minimum || requestedSize > maximum)
        {
            await ShowDiskManagerResultDialogAsync("Size outside supported range", $"Target size must be between {FormatBytes(minimum)} and {FormatBytes(maximum)}.");
            return null;
        }

        // The comparison is exact in bytes, so an entry counts as unchanged only when it converts
        // back to precisely the current byte size.
        if (requestedSize == partition.SizeBytes)
        {
            await ShowDiskManagerResultDialogAsync("Size unchanged", "The target size is the same as the current partition size.");
            return null;
        }

        return requestedSize;
    }

    /// <summary>
    /// Returns the file system, trimmed label and quick flag, or null when the row has no volume,
    /// is protected, offline or read-only, the dialog is cancelled, or FAT32 is chosen for a volume
    /// that is too large.
    /// </summary>
    private async Task<FormatVolumeDraft?> CollectFormatVolumeAsync(PartitionRow partition)
    {
        if (!HasVolume(partition))
        {
            await ShowDiskManagerResultDialogAsync("No mounted volume", "This partition does not expose a mounted volume that can be formatted.");
            return null;
        }

        if (IsProtectedPartition(partition))
        {
            await ShowDiskManagerResultDialogAsync("Protected volume", "Boot/system volumes cannot be formatted from SysDiag.");
            return null;
        }

        if (partition.IsOffline || partition.IsReadOnly)
        {
            await ShowDiskManagerResultDialogAsync("Format unavailable", "Offline or read-only volumes cannot be formatted.");
            return null;
        }

        var fileSystemBox = new ComboBox
        {
            Header = "File system",
            Width = 260
        };

        // Keep this list in the same order as the array used below to find the default index,
        // since the index selects an item here.
        foreach (var item in new[] { "NTFS", "exFAT", "FAT32", "ReFS" })
        {
            fileSystemBox.Items.Add(new ComboBoxItem { Content = item });
        }

        var defaultFileSystem = GuessCurrentFileSystem(partition);
        // The guess is matched case-insensitively, so "exfat" gives index 1. An unknown or empty
        // guess gives -1 and falls back to index 0, which is NTFS.
        var selectedIndex = Array.FindIndex(new[] { "NTFS", "exFAT", "FAT32", "ReFS" }, item => item.Equals(defaultFileSystem, StringComparison.OrdinalIgnoreCase));
        fileSystemBox.SelectedIndex = selectedIndex >= 0 ? selectedIndex : 0;

        // The current label is prefilled, and MaxLength stops typing past 32 characters.
        var labelBox = new TextBox
        {
            Header = "Volume label",
            PlaceholderText = "Optional",
            Text = partition.VolumeLabel,
            MaxLength = 32,
            Width = 320
        };

        var quickFormat = new CheckBox
        {
            Content = "Quick format",
            IsChecked = true
        };

        var content = new StackPanel { Spacing = 10 };
        content.Children.Add(new TextBlock
        {
            Text = $"Target: Disk {partition.DiskNumber}, Partition {partition.PartitionNumber}\nDrive letter: {partition.DriveLetter}\nSize: {partition.SizeText}\nCurrent volume: {partition.VolumeName}",
            TextWrapping = TextWrapping.Wrap
        });
        content.Children.Add(fileSystemBox);
        content.Children.Add(labelBox);
        content.Children.Add(quickFormat);
        content.Children.Add(new TextBlock
        {
            Text = "Formatting erases the file system on this volume. SysDiag will ask one more time before applying it.",
            Foreground = WarningBrush,
            TextWrapping = TextWrapping.Wrap
        });

        // Close is the default button, so pressing Enter cancels this destructive action instead
        // of continuing.
        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Format volume",
            Content = content,
            PrimaryButtonText = "Continue",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        var result = await dialog.ShowAsync();
        if (result != ContentDialogResult.Primary)
        {
            return null;
        }

        // The content is one of the four names; NTFS is used if nothing is selected.
        var selectedFileSystem = (fileSystemBox.SelectedItem as ComboBoxItem)?.Content?.ToString() ?? "NTFS";
        var label = labelBox.Text.Trim();
        // An indeterminate check box (null) is treated as a full format.
        var quick = quickFormat.IsChecked ?? false;

        // This size check runs after the dialog because it depends on the file system picked
        // there. It compares the partition size with Fat32WindowsFormatLimitBytes.
        if (selectedFileSystem.Equals("FAT32", StringComparison.OrdinalIgnoreCase) && partition.SizeBytes > Fat32WindowsFormatLimitBytes)
        {
            await ShowDiskManagerResultDialogAsync("FAT32 size limit", "Windows Disk Management does not format FAT32 volumes larger than 32 GiB.");
            return null;
        }

        return new FormatVolumeDraft(selectedFileSystem, label, quick);
    }

    /// <summary>
    /// Returns the trimmed new label, which may be empty to clear it, or null when the row has no
    /// volume, the dialog is cancelled or the label is unchanged.
    /// </summary>
    private async Task<string?> CollectLabelAsync(PartitionRow partition)
    {
        if (!HasVolume(partition))
        {
            await ShowDiskManagerResultDialogAsync("No mounted volume", "This partition does not expose a mounted volume that can be relabeled.");
            return null;
        }

        var labelBox = new TextBox
        {
            Header = "Volume label",
            PlaceholderText = "New label",
            Text = partition.VolumeLabel,
            MaxLength = 32,
            Width = 320
        };

        var content = new StackPanel { Spacing = 10 };
        content.Children.Add(new TextBlock
        {
            Text = $"Current label: {FormatEmptyLabel(partition.VolumeLabel)}\nLeave empty to clear the label.",
            TextWrapping = TextWrapping.Wrap
        });
        content.Children.Add(labelBox);

        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Set volume label",
            Content = content,
            PrimaryButtonText = "Continue",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Primary
        };

        var result = await dialog.ShowAsync();
        if (result != ContentDialogResult.Primary)
        {
            return null;
        }

        var label = labelBox.Text.Trim();
        // The comparison is ordinal and runs after trimming, so "Data " against "Data" is
        // unchanged, while "data" against "Data" is a change.
        if (string.Equals(label, partition.VolumeLabel, StringComparison.Ordinal))
        {
            await ShowDiskManagerResultDialogAsync("Label unchanged", "The new label is the same as the current label.");
            return null;
        }

        return label;
    }
}
