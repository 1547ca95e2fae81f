/*
 * Tests event-log features by passing delegates in place of real log reads. RecentEventsInfo takes
 * a function from log name to events. ErrorNotificationReader also receives the XPath query and a
 * maximum, so tests choose which logs succeed or throw and can inspect the queries sent. The file
 * also covers filtering and export of window event rows and classification into notification
 * categories. It covers the grouping diagnostics for storage, bugcheck, memory and power events
 * too. Ev builds events at minute offsets from one fixed local time.
 */
using SystemServices.Events;
using SysDiagWinUI3Preview;
using WinUpdates;

namespace SysDiag.Tests;

public class EventsTests
{
    /// <summary>
    /// A Local kind so the expected CSV and text output print this time as the same wall-clock
    /// value.
    /// </summary>
    private static readonly DateTime T0 = new(2024, 5, 1, 10, 0, 0, DateTimeKind.Local);

    /// <summary>
    /// data comes last as params, so callers name the earlier optional arguments. minutes offsets
    /// the event time from T0.
    /// </summary>
    private static EventDetail Ev(string provider, int id, string message = "", string level = "Error", int minutes = 0, string log = "System", params string[] data)
        => new(log, provider, id, level, T0.AddMinutes(minutes), message, data);

    [Fact]
    public void Recent_events_are_merged_newest_first_with_counts_and_a_warning_for_an_unreadable_log()
    {
        // System returns two events and any other log throws. The test expects the failure as a
        // warning prefixed with the log name, not as a failed read.
        RecentEventsInfo info = new(log => log == "System"
            ? [Ev("disk", 7, level: "Error", minutes: 1), Ev("Kernel-Power", 41, level: "Critical", minutes: 3)]
            : throw new UnauthorizedAccessException("denied"));

        // Newest first: event 41 at +3 minutes comes before event 7 at +1 minute.
        Assert.Equal([41, 7], info.Events.Select(e => e.EventId));
        Assert.Equal((1, 1, 0), (info.CriticalCount, info.ErrorCount, info.WarningCount));
        Assert.Equal("Application log: denied", Assert.Single(info.Warnings));
        // When every log fails there is nothing to show, so the constructor must throw
        // InvalidOperationException rather than return an empty list.
        Assert.Throws<InvalidOperationException>(() => new RecentEventsInfo(_ => throw new IOException("gone")));
    }

    [Fact]
    public void Filter_keeps_the_chosen_severity_and_searches_event_ids_and_messages()
    {
        List<MainWindow.EventRow> rows = [new(Ev("disk", 7, "Bad block", EventLogRecords.LevelName(2))), new(Ev("Kernel-Power", 41, level: EventLogRecords.LevelName(1))),
            new(Ev("Service Control Manager", 7000, "Print Spooler did not start", EventLogRecords.LevelName(2)))];
        // Builds a new filter for each call and uses its Matches as the Where predicate. The
        // search matches the event id text and the message without regard to case, so "SPOOLER"
        // finds "Spooler".
        List<int> Shown(string severity, string search) => rows.Where(new MainWindow.EventFilter { severity = severity, search = search }.Matches).Select(row => row.Id).ToList();

        // The "Error" severity leaves out the event whose level came from LevelName(1), so the
        // filter compares exact levels.
        Assert.Equal([7, 7000], Shown("Error", ""));
        Assert.Equal([41], Shown("All severities", "41"));
        Assert.Equal([7000], Shown("Error", "SPOOLER"));
    }

    [Fact]
    public void Export_quotes_fields_and_copy_text_names_log_and_time()
    {
        EventDetail e = Ev("Application Error", 1000, "Faulting app \"x\", crashed", log: "Application");

        // Fields that contain a comma or quote are wrapped in quotes with inner quotes doubled.
        // Lines end in CRLF, and times use yyyy-MM-dd HH:mm:ss.
        Assert.Equal("Time,Log,Level,Source,Event ID,Message\r\n2024-05-01 10:00:00,Application,Error,Application Error,1000,\"Faulting app \"\"x\"\", crashed\"\r\n",
            RecentEventsInfo.BuildCsv([e]));
        Assert.Equal("Error · Application Error · Event 1000\r\nLog: Application\r\nTime: 2024-05-01 10:00:00\r\n\r\nFaulting app \"x\", crashed",
            RecentEventsInfo.BuildText(e));
    }

    [Fact]
    public async Task Scan_starts_at_the_saved_cutoff_and_counts_unreadable_logs()
    {
        // A unique settings file for this test, deleted before the assertions run.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        SettingsStore store = new(file);
        List<string> queries = [];
        // Records every XPath query. System returns two disk 7 events, and other logs throw
        // IOException, which is counted as a file error instead of failing the scan.
        ErrorNotificationReader reader = new(store, (log, xpath, max) =>
        {
            queries.Add(xpath);
            return log == "System" ? [Ev("disk", 7, @"The device, \Device\Harddisk1\DR1, has a bad block."), Ev("disk", 7, minutes: 5)] : throw new IOException("locked");
        });

        // With no saved cutoff, the first scan does not use a committed cutoff.
        ErrorNotificationScanResult first = reader.FindErrorsSinceCutoff(scanAll: false);
        DateTime cutoff = DateTime.Now.AddHours(-2);
        // The cutoff is stored as round-trip "O" UTC text. The next scan must start from it within
        // a second.
        await store.SetAsync(ErrorNotificationReader.CutoffKey, cutoff.ToUniversalTime().ToString("O"));
        ErrorNotificationScanResult since = reader.FindErrorsSinceCutoff(scanAll: false);
        await store.SetAsync(ErrorNotificationReader.CutoffKey, DateTime.UtcNow.AddDays(-40).ToString("O"));
        ErrorNotificationScanResult old = reader.FindErrorsSinceCutoff(scanAll: false);
        File.Delete(file);

        // Both System events are checked and one log failed. The two disk events merge into one
        // notification of two events spanning T0 to T0+5. Its disk name comes from
        // \Device\Harddisk1\DR1 in the first message.
        Assert.Equal((false, false, 2, 1), (first.UsedCommittedCutoff, first.ScannedAdjacentDays, first.EventsChecked, first.FileErrorCount));
        ErrorNotification n = Assert.Single(first.Notifications);
        Assert.Equal((ErrorNotificationCategory.StorageOrDrive, 2, "Disk 1"), (n.Category, n.EventCount, n.RelatedStorageDeviceName));
        Assert.Equal((T0, T0.AddMinutes(5)), (n.FirstSeen, n.LastSeen));
        Assert.True(since.UsedCommittedCutoff);
        Assert.Equal(cutoff, since.ScanFrom, TimeSpan.FromSeconds(1));
        // A query sent during the second scan must carry the Since clause built from that scan's
        // ScanFrom.
        Assert.Contains(EventLogRecords.Since(since.ScanFrom), queries[3]);
        // A cutoff 40 days old is not used, and the scan covers adjacent days instead.
        Assert.Equal((false, true), (old.UsedCommittedCutoff, old.ScannedAdjacentDays));
        // With scanAll and every log failing, the scan throws instead of returning an empty
        // result.
        Assert.Throws<InvalidOperationException>(() => new ErrorNotificationReader(store, (_, _, _) => throw new IOException("no")).FindErrorsSinceCutoff(true));
    }

    [Fact]
    public void Drill_downs_read_the_notifications_own_events_and_the_ten_minutes_before()
    {
        List<string> queries = [];
        // A null store is enough here, because drill-downs do not read the saved cutoff.
        ErrorNotificationReader reader = new(null, (log, xpath, max) =>
        {
            queries.Add(xpath);
            return log == "System" ? [Ev("Kernel-Power", 41), Ev("Kernel-Power", 41, minutes: 2), Ev("Kernel-Power", 42, minutes: 3)] : [];
        });

        // Asking for one event of provider and id 41 returns only the newest match, the one at +2
        // minutes. Event 42 is excluded.
        Assert.Equal([T0.AddMinutes(2)], reader.GetEventDetails("Kernel-Power", 41, 1, scanAll: true).Select(e => e.Time));
        reader.ReadContextBefore(new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc));
        // The context window is the ten minutes before the given UTC time. It is half-open and
        // written with milliseconds and a Z suffix.
        Assert.Contains("TimeCreated[@SystemTime>='2024-05-01T07:50:00.000Z'] and TimeCreated[@SystemTime<'2024-05-01T08:00:00.000Z']", queries[^1]);
    }

    /// <summary>
    /// One provider can split by event id, as Kernel-Power 41 and 137 do. WHEA events split by the
    /// component named in the message.
    /// </summary>
    [Theory]
    [InlineData("Microsoft-Windows-WHEA-Logger", 47, "A corrected hardware error has occurred. Reported by component: Memory", ErrorNotificationCategory.Memory)]
    [InlineData("Microsoft-Windows-WHEA-Logger", 18, "A fatal hardware error has occurred. Component: Processor Core", ErrorNotificationCategory.PowerStability)]
    [InlineData("Microsoft-Windows-WER-SystemErrorReporting", 1001, "", ErrorNotificationCategory.Bugcheck)]
    [InlineData("Microsoft-Windows-Kernel-Power", 41, "", ErrorNotificationCategory.PowerStability)]
    [InlineData("Microsoft-Windows-Kernel-Power", 137, "", ErrorNotificationCategory.Other)]
    [InlineData("stornvme", 129, "", ErrorNotificationCategory.StorageOrDrive)]
    [InlineData("Display", 4101, "", ErrorNotificationCategory.GraphicsOrDisplay)]
    [InlineData("MsiInstaller", 11708, "", ErrorNotificationCategory.InstallationOrUpdate)]
    public void Events_are_classified_by_provider_id_and_component(string provider, int id, string message, ErrorNotificationCategory expected)
        => Assert.Equal(expected, ErrorNotificationReader.Classify(Ev(provider, id, message)));

    [Fact]
    public void Storage_details_group_by_disk_with_guidance_and_file_system_events_are_not_block_storage()
    {
        // Each event is parsed separately. The Ntfs event is still parsed but is marked as not
        // block storage.
        List<StorageErrorEventDetail> details = new[]
        {
            Ev("disk", 7, @"The device, \Device\Harddisk0\DR0, has a bad block."),
            Ev("disk", 153, data: [@"\Device\Harddisk0\DR0", "0x0"]),
            Ev("storahci", 129, "Reset to device, \\Device\\RaidPort0, was issued."),
            Ev("Ntfs", 55, "The file system structure on volume C: is corrupt.")
        }.Select(StorageErrorDiagnostics.ParseEventDetail).ToList();

        Assert.Equal([true, true, true, false], details.Select(d => d.IsBlockStorage));
        List<StorageDeviceErrorGroup> groups = StorageErrorDiagnostics.CreateDeviceErrorGroups(details.Where(d => d.IsBlockStorage).ToList());
        // "Disk 0" comes from the device path in event 7's message and in event 153's data. The
        // RaidPort reset names no disk, so it lands in a group with a null name.
        Assert.Equal([("Disk 0", 2), (null, 1)], groups.Select(g => (g.Name, g.EventCount)));
        // The guidance has one sentence for each kind of error in the group: bad blocks first,
        // then timed-out or retried I/O.
        Assert.Equal("Unreadable sectors: back up this drive now and check its SMART health. Timed-out or retried I/O: check the cable or slot, the storage driver and the drive firmware.",
            StorageErrorDiagnostics.GetGuidance(groups[0]));
        Assert.Equal("File system damage: run chkdsk /scan on the volume.", StorageErrorDiagnostics.GetGuidance(new(null, [details[3]])));
        // A name that is not in the "Disk n" form yields no health reading.
        Assert.Null(StorageErrorDiagnostics.ReadDiskHealth("RaidPort 0"));
    }

    [Fact]
    public void Bugchecks_group_by_stop_code_and_name_their_saved_dumps()
    {
        string dump = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dmp");
        // One mebibyte of zeros, so the described size reads "1 MB".
        File.WriteAllBytes(dump, new byte[1048576]);
        // The code and dump path come from the message text in the first event and from the data
        // values in the second. The third event has a code but no dump. The fourth has no code, so
        // it appears in no group.
        List<BugcheckErrorEventDetail> details = new[]
        {
            Ev("BugCheck", 1001, $"The computer has rebooted from a bugcheck.  The bugcheck was: 0x0000009f (0x3, 0xffffc18e5e5f7060, 0x0, 0x0). A dump was saved in: {dump}. Report Id: 1."),
            Ev("BugCheck", 1001, data: ["0x0000009f (0x4, 0x1, 0x0, 0x0)", @"C:\Windows\Minidump\gone.dmp"]),
            Ev("BugCheck", 1001, "The bugcheck was: 0x00000133 (0x1, 0x1e00, 0x0, 0x0)."),
            Ev("BugCheck", 1001, "No code here.")
        }.Select(BugcheckErrorDiagnostics.ParseEventDetail).ToList();

        List<BugcheckErrorGroup> groups = BugcheckErrorDiagnostics.CreateBugcheckErrorGroups(details);
        string saved = BugcheckErrorDiagnostics.DescribeSavedDumps(groups[0]);
        File.Delete(dump);

        // Group names pad the code to eight uppercase hex digits and add its name, in order of
        // first appearance.
        Assert.Equal(["0x0000009F DRIVER_POWER_STATE_FAILURE", "0x00000133 DPC_WATCHDOG_VIOLATION"], groups.Select(g => g.Name));
        Assert.Equal("0x3, 0xffffc18e5e5f7060, 0x0, 0x0", details[0].Parameters);
        // Dumps are listed in event order, and a path no longer on disk is flagged instead of
        // sized.
        Assert.Equal($"{dump} (1 MB); C:\\Windows\\Minidump\\gone.dmp (no longer on disk)", saved);
        Assert.Equal("No dump file was reported.", BugcheckErrorDiagnostics.DescribeSavedDumps(groups[1]));
    }

    [Fact]
    public void Memory_errors_group_by_module_and_power_patterns_match_their_events()
    {
        // The disk event is parsed as well, and Corrected is true only for the message that
        // reports a corrected error.
        List<MemoryErrorEventDetail> memory = new[]
        {
            Ev("Microsoft-Windows-WHEA-Logger", 47, "A corrected hardware error has occurred. Component: Memory. Physical location: DIMM A1"),
            Ev("Microsoft-Windows-WHEA-Logger", 47, "A fatal hardware error has occurred. Component: Memory"),
            Ev("disk", 7)
        }.Select(MemoryErrorDiagnostics.ParseEventDetail).ToList();
        List<PowerStabilityGroup> power = PowerStabilityDiagnostics.MatchGroups(
            [Ev("Microsoft-Windows-Kernel-Power", 41), Ev("Microsoft-Windows-Kernel-Power", 41), Ev("disk", 7)], PowerStabilityDiagnostics.Groups);

        // The text after "Physical location:" names the group. A memory error without a location
        // goes to a null-named group, and the disk event adds no group.
        Assert.Equal([("DIMM A1", 1), (null, 1)], MemoryErrorDiagnostics.CreateMemoryErrorGroups(memory).Select(g => (g.Name, g.EventCount)));
        Assert.Equal([true, false, false], memory.Select(m => m.Corrected));
        Assert.Equal(("Unexpected restart", 2), (Assert.Single(power).Name, power[0].EventCount));
        // Matching must not add counts to the shared Groups list itself.
        Assert.Equal(0, PowerStabilityDiagnostics.Groups[0].EventCount);
    }
}
