/*
 * Unit tests for the performance diagnostics. They cover parsing of wpr -status output, the WPR
 * start and stop arguments for each catalogue profile, the thresholds that raise findings, CPU
 * ranking of processes from two time snapshots, and the grouping of GPU engine counters. Each test
 * feeds fixed values to static members, so no trace is recorded and no counter is read.
 */
using NetworkDiagnostics;
using SystemServices.Performance;
using SystemServices.Power;
using static SystemServices.Performance.PerformanceDiagnosticsInfo;

namespace SysDiag.Tests;

public class PerformanceTests
{
    [Fact]
    public void Wpr_status_tells_recording_with_its_details_idle_or_unknown()
    {
        // The detail lines after the "recording is in progress" banner are turned into "label:
        // value" pairs. The padding before each colon is removed, and the pairs are joined with "
        // · ".
        PerformanceTraceStatus recording = PerformanceTraceStatus.Parse(new CommandResult(0, """
            Microsoft Windows Performance Recorder Version 10.0.19041 (CoreSystem)
            Copyright (c) 2019 Microsoft Corporation. All rights reserved.

            WPR recording is in progress...

            Time since start        : 00:00:07
            Dropped event           : 0
            Logging mode            : File
            """));
        PerformanceTraceStatus idle = PerformanceTraceStatus.Parse(new CommandResult(0, "Microsoft Windows Performance Recorder\n\nWPR is not recording"));
        // Exit code -1 leaves IsRecording null (unknown) and keeps the raw output as the detail.
        PerformanceTraceStatus missing = PerformanceTraceStatus.Parse(new CommandResult(-1, "wpr.exe -status: No such file"));

        Assert.Equal((true, "Time since start: 00:00:07 · Dropped event: 0 · Logging mode: File"), (recording.IsRecording, recording.Detail));
        Assert.Equal((false, "Not recording"), (idle.IsRecording, idle.Title));
        Assert.Equal((null, "wpr.exe -status: No such file"), (missing.IsRecording, missing.Detail));
        // A non-zero exit code with no output gives a detail that names the code.
        Assert.Equal("wpr -status exit code 5.", PerformanceTraceStatus.Parse(new CommandResult(5, "")).Detail);
    }

    [Fact]
    public void Trace_profiles_start_in_their_mode_and_stop_into_the_quoted_file()
    {
        PerformanceTraceProfile general = PerformanceTraceProfile.Catalogue.Single(profile => profile.WprProfile == "GeneralProfile");
        PerformanceTraceProfile cpu = PerformanceTraceProfile.Catalogue.Single(profile => profile.WprProfile == "CPU");

        // A file-mode profile adds "-filemode"; a memory-mode profile such as CPU adds nothing.
        Assert.Equal("-start GeneralProfile -filemode", general.StartArguments);
        Assert.Equal("-start CPU", cpu.StartArguments);
        // The output path is quoted so that a path containing spaces stays one argument.
        Assert.Equal("-stop \"C:\\My traces\\a.etl\"", PerformanceTraceProfile.StopArguments("C:\\My traces\\a.etl"));
        Assert.All(PerformanceTraceProfile.Catalogue, profile => Assert.Contains(profile.Mode, new[] { "File", "Memory" }));
    }

    [Fact]
    public void Findings_start_at_their_thresholds_and_grade_by_severity()
    {
        // The first call sits just under every threshold and gives no findings. The second raises
        // each value to the threshold and gives one warning per area, two of them for Memory (from
        // the second and third numbers). At 90/90, a disk value of 50 and every ping lost, each
        // remaining area turns Critical.
        NetworkPingSummary clean = new("1.1.1.1", 4, 4, 0, 12, "0% packet loss");
        Assert.Empty(BuildFindings(74.9, 79.9, 89.9, [new("0 C:", 19.9, 0)], clean, new("app", 1, 49.9, 0)));

        List<PerformanceFinding> warnings = BuildFindings(75, 80, 90, [new("0 C:", 20, 0)], clean with { Failed = 1, Received = 3 }, new("app", 7, 50, 0));
        Assert.Equal(["CPU", "Memory", "Memory", "Disk", "Network", "Process"], warnings.Select(finding => finding.Area));
        Assert.All(warnings, finding => Assert.Equal("Warning", finding.Severity));

        List<PerformanceFinding> critical = BuildFindings(90, 90, 0, [new("1 D:", 50, 0)], clean with { Received = 0, Failed = 4 }, null);
        Assert.Equal(4, critical.Count);
        Assert.All(critical, finding => Assert.Equal("Critical", finding.Severity));
        // An average ping of 150 ms alone raises one finding, even though no packets were lost.
        Assert.Single(BuildFindings(0, 0, 0, [], clean with { AverageMilliseconds = 150 }, null));
    }

    [Fact]
    public void Processes_rank_by_share_of_all_processors_without_idle_or_reused_ids()
    {
        // Pid 0 is the idle process and is left out of the ranking. Pid 12 shows up with a
        // different name in the second snapshot, so it is treated as a reused id and skipped.
        Dictionary<int, ProcessTime> before = new()
        {
            [0] = new("Idle", TimeSpan.Zero, 8),
            [10] = new("busy", TimeSpan.FromMilliseconds(100), 100),
            [11] = new("quiet", TimeSpan.Zero, 900),
            [12] = new("ended", TimeSpan.Zero, 1),
        };
        Dictionary<int, ProcessTime> after = new()
        {
            [0] = new("Idle", TimeSpan.FromSeconds(3), 8),
            [10] = new("busy", TimeSpan.FromMilliseconds(1100), 100),
            [11] = new("quiet", TimeSpan.Zero, 900),
            [12] = new("reborn", TimeSpan.FromSeconds(1), 1),
        };

        // busy used 1100 - 100 = 1000 ms of CPU over 1 s on 4 processors, which gives 1000 / (1000
        // × 4) = 25%. The last argument caps the list, so a cap of 1 leaves only busy.
        List<PerformanceProcessSample> ranked = RankProcesses(before, after, TimeSpan.FromSeconds(1), 4, 10);

        Assert.Equal([("busy", 25.0), ("quiet", 0.0)], ranked.Select(process => (process.Name, process.CpuPercent)));
        Assert.Single(RankProcesses(before, after, TimeSpan.FromSeconds(1), 4, 1));
    }

    [Fact]
    public void Gpu_engines_add_up_per_adapter_and_engine_type_and_show_the_busiest_adapter()
    {
        // The counters are summed per adapter id and engine type. Adapter C5A0 has 3D = 20 + 10 =
        // 30. Adapter D1B2 has 3D = 70 and VideoDecode = 5, for a total of 75, so it is the
        // busiest adapter and only its engines are returned.
        List<PerformanceGpuSample> engines = GroupGpuEngines(new Dictionary<string, double>
        {
            ["pid_1_luid_0x00000000_0x0000C5A0_phys_0_eng_0_engtype_3D"] = 20,
            ["pid_2_luid_0x00000000_0x0000C5A0_phys_0_eng_0_engtype_3D"] = 10,
            ["pid_2_luid_0x00000000_0x0000D1B2_phys_0_eng_0_engtype_3D"] = 70,
            ["pid_2_luid_0x00000000_0x0000D1B2_phys_0_eng_4_engtype_VideoDecode"] = 5,
        });

        Assert.Equal([new("3D", 70), new("VideoDecode", 5)], engines);
    }
}
