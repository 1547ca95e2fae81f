using Hardware;
using SysDiagWinUI3Preview;

namespace SysDiag.Tests;

public class StorageTests
{
    private const ulong Mib = 1024 * 1024;
    private const ulong Gib = 1024 * Mib;

    /// <summary>
    /// Builds a basic, online partition on disk 0 with no letter, volume or flags; tests set the
    /// fields they need with `with`.
    /// </summary>
    private static StoragePartition Partition(uint number, ulong offset, ulong size) =>
        new(0, number, offset, size, "Basic", "Online", null, [], false, false, false, false, false, null, null, null);

    [Fact]
    public void Disk_partition_and_volume_actions_on_missing_objects_fail_with_a_reason()
    {
        // Disk 999 and partition 1 on it are expected not to exist, so each call must report a
        // failure result rather than throw.
        var actions = new DiskManagerActions();
        DiskManagerActionResult disk = actions.Online(999);
        PartitionManagerActionResult partition = actions.DeletePartition(999, 1);
        VolumeManagerActionResult volume = actions.FormatVolume(@"\\?\Volume{00000000-0000-0000-0000-000000000000}\", "NTFS", "", true);

        Assert.False(disk.Success);
        // A missing disk gives return value 4 and health "Unknown"; a missing partition gives
        // status "Not found".
        Assert.Equal(4u, disk.ReturnValue);
        Assert.NotEmpty(disk.Message);
        Assert.Equal("Unknown", disk.Health);
        Assert.False(partition.Success);
        Assert.Equal("Not found", partition.Status);
        Assert.False(volume.Success);
    }

    [Fact]
    public void Invalid_input_is_refused_before_windows_is_called()
    {
        var actions = new DiskManagerActions();

        // Each call gets input the validation refuses: "12" and "1" are not drive letters, "None"
        // is no letter to remove, 7 is no partition style and the volume path is empty. All of
        // them return 5.
        Assert.Equal(5u, actions.AssignDriveLetter(0, 1, "12").ReturnValue);
        Assert.Equal(5u, actions.RemoveDriveLetter(0, 1, "None").ReturnValue);
        Assert.Equal(5u, actions.InitializeDisk(0, 7).ReturnValue);
        Assert.Equal(5u, actions.SetVolumeLabel("", "Data").ReturnValue);
        SimpleVolumeManagerActionResult created = actions.CreateSimpleVolume(0, Mib, Gib, "NTFS", "", "1");
        Assert.Equal(5u, created.ReturnValue);
        // A refused volume creation reports partition number 0 because no partition was made.
        Assert.Equal(0u, created.PartitionNumber);
    }

    [Theory]
    [InlineData("e", 'E')]
    [InlineData("E:", 'E')]
    [InlineData(@"E:\", 'E')]
    [InlineData("None", null)]
    [InlineData("", null)]
    public void Drive_letters_are_normalized(string value, char? expected)
    {
        // A letter is accepted in either case, with or without a colon or trailing backslash;
        // "None" and empty give null.
        Assert.Equal(expected, DiskManagerActions.NormalizeDriveLetter(value));
    }

    [Fact]
    public void Mbr_disks_get_a_partition_type_for_the_file_system()
    {
        // Only style 1 gets an MBR type; style 2 gives null. The file system name is matched in
        // lower and mixed case.
        Assert.Null(DiskManagerActions.MbrTypeFor(2, "NTFS"));
        Assert.Equal((ushort)12, DiskManagerActions.MbrTypeFor(1, "fat32"));
        Assert.Equal((ushort)7, DiskManagerActions.MbrTypeFor(1, "exFAT"));
    }

    [Fact]
    public void Layout_shows_usable_gaps_as_unallocated_and_hides_slack()
    {
        // Worked layout: partitions arrive out of order and are sorted by offset. Partition 1 ends
        // at 101 MiB and partition 2 at 101 MiB + 10 GiB. The gap up to 20 GiB becomes an
        // unallocated row. Partition 4 lies inside partition 3, so it adds no gap. The space from
        // 30 GiB to 100 GiB is 70 GiB unallocated. The 1 MiB before partition 1 is slack and gets
        // no row.
        IReadOnlyList<StorageSegment> layout = StorageInfo.BuildLayout(100 * Gib,
        [
            Partition(2, 101 * Mib, 10 * Gib),
            Partition(1, Mib, 100 * Mib),
            Partition(3, 20 * Gib, 10 * Gib),
            Partition(4, 21 * Gib, Gib) // nested (MBR logical drive)
        ]);

        // Unallocated segments have no partition and so read as 0 here.
        Assert.Equal([1u, 2u, 0u, 3u, 4u, 0u], layout.Select(segment => segment.Partition?.PartitionNumber ?? 0u));
        Assert.Equal(101 * Mib + 10 * Gib, layout[2].Offset);
        Assert.Equal(70 * Gib, layout[5].Size);
    }

    [Fact]
    public void Findings_rate_temperature_wear_errors_free_space_and_events()
    {
        var drive = new StoragePhysicalDisk("0", "Drive", "SSD", "NVMe", "Healthy", "OK", Gib, "1.0",
            new StorageReliability(72, 80, 75, 0, 2, null, null), "OK");
        // 8 GiB free of 100 GiB is 8%, which yields the free space warning.
        var volume = new StorageVolume("v", 'C', "", "NTFS", "Fixed", "Healthy", "OK", 100 * Gib, 8 * Gib);
        var badBlock = new StorageEvent(null, "Error", "disk", 7, "bad block");

        IReadOnlyList<StorageFinding> findings = StorageInfo.BuildFindings([], [drive], [volume], [badBlock]);

        // Findings are ordered with every Critical before any Warning. The overall severity is the
        // worst one.
        Assert.Equal(["Critical", "Critical", "Critical", "Warning", "Warning"], findings.Select(item => item.Severity));
        Assert.Equal(["Temperature", "Errors", "Events", "Wear", "Free space"], findings.Select(item => item.Area));
        Assert.Equal("Critical", StorageInfo.OverallSeverity(findings));
    }

    [Fact]
    public void No_problems_give_one_info_finding_and_a_healthy_rating()
    {
        // A Warning event with id 153 alone raises no problem. The list then holds a single Info
        // finding.
        var events = new List<StorageEvent> { new(null, "Warning", "disk", 153, "retried") };
        IReadOnlyList<StorageFinding> findings = StorageInfo.BuildFindings([], [], [], events);

        Assert.Equal("Info", Assert.Single(findings).Severity);
        Assert.Equal("Healthy", StorageInfo.OverallSeverity(findings));
    }

    [Fact]
    public void Disk_menu_offers_what_the_disk_state_allows()
    {
        // The disk row carries the style name that DiskManagerActions.PartitionStyleName gives.
        static string Style(ushort style) => DiskManagerActions.PartitionStyleName(style);

        // An empty style-0 disk can be initialised either way. A style-2 disk with 3 partitions
        // and the last flag set allows only a refresh. Setting the third argument swaps Offline
        // for Online. An empty style-2 disk offers conversion to MBR.
        Assert.Equal(["Offline", "SetReadOnly", "RefreshDisk", "InitializeGpt", "InitializeMbr"],
            DiskManagerActions.AvailableDiskOperations(Style(0), 0, false, false, false));
        Assert.Equal(["RefreshDisk"], DiskManagerActions.AvailableDiskOperations(Style(2), 3, false, false, true));
        Assert.Equal(["Online", "SetReadOnly", "RefreshDisk"], DiskManagerActions.AvailableDiskOperations(Style(1), 0, true, false, false));
        Assert.Equal(["Offline", "SetReadOnly", "RefreshDisk", "ConvertToMbr"], DiskManagerActions.AvailableDiskOperations(Style(2), 0, false, false, false));
    }

    [Fact]
    public void Partition_menus_of_the_rows_built_from_a_disk_protect_boot_volumes_and_offer_new_volumes_on_free_space()
    {
        static StorageVolume Volume(char letter) => new(letter + ":", letter, "", "NTFS", "Fixed", "Healthy", "OK", 40 * Gib, 10 * Gib);
        StoragePartition efi = Partition(1, Mib, 100 * Mib) with { Type = "System" };
        StoragePartition windows = Partition(2, 101 * Mib, 40 * Gib) with { DriveLetter = 'C', IsBoot = true, Volume = Volume('C'), SupportedSizeMin = 30 * Gib, SupportedSizeMax = 40 * Gib };
        StoragePartition data = Partition(3, 101 * Mib + 40 * Gib, 40 * Gib) with { DriveLetter = 'D', Volume = Volume('D') };
        // Rows expected: the System partition gets no menu. The boot volume only allows label and
        // resize, and resize appears because a supported minimum size is set. The data volume gets
        // the full menu. The roughly 19.9 GiB left after it offers a new volume.
        StorageDisk disk = new(0, "SSD", "", "", "", "NVMe", 2, "OK", "Healthy", 100 * Gib, 81 * Gib, 3, true, true, false, false, StorageInfo.BuildLayout(100 * Gib, [efi, windows, data]));

        // The values PartitionItem_RightTapped passes for each row.
        static List<IReadOnlyList<string>> Menus(StorageDisk disk) => disk.Layout.Select(segment => MainWindow.CreatePartitionRow(disk, segment))
            .Select(row => DiskManagerActions.AvailablePartitionOperations(row.Type == "Unallocated", MainWindow.HasVolume(row), row.DriveLetter != "None",
                MainWindow.IsProtectedPartition(row), row.SupportedSizeMinBytes is not null, row.IsOffline || row.IsReadOnly, DiskManagerActions.PartitionStyleName(disk.PartitionStyle) == "RAW"))
            .ToList();

        Assert.Equal([[], ["SetLabel", "ResizePartition"], ["RemoveDriveLetter", "AssignSpecificDriveLetter", "SetLabel", "Format", "DeletePartition"], ["CreateSimpleVolume"]], Menus(disk));
        // On a read-only disk every row, free space included, gets an empty menu.
        Assert.All(Menus(disk with { IsReadOnly = true }), Assert.Empty);
    }

    [Fact]
    public void Free_space_of_an_uninitialised_disk_offers_no_new_volume()
    {
        // Free space on a RAW disk cannot hold a new volume until the disk is initialised.
        Assert.Empty(DiskManagerActions.AvailablePartitionOperations(true, false, false, false, false, false, isRawDisk: true));
    }
}
