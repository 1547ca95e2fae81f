/*
 * Unit tests for the power diagnostics. They cover parsing of each powercfg query, the findings
 * built from the parsed results, battery health grading, the battery report command and the
 * urgent-battery policy. Most tests pass captured command output to static parsers. The full scan
 * is given a function that returns a canned result for each argument string, so powercfg is not
 * run there; only the battery report test runs a real command.
 */
using SystemServices.Power;
using SysDiagWinUI3Preview;

namespace SysDiag.Tests;

public class PowerTests
{
    /// <summary>
    /// Sections whose only line is "None." or its German form hold no request, so just SYSTEM and
    /// EXECUTION give blockers.
    /// </summary>
    private const string Requests = """
        DISPLAY:
        None.

        SYSTEM:
        [DRIVER] Realtek High Definition Audio (HDAUDIO\FUNC_01)
        An audio stream is currently in use.

        AWAYMODE:
        Keine.

        EXECUTION:
        [PROCESS] \Device\HarddiskVolume3\app.exe
        """;

    [Fact]
    public void Power_scan_parses_each_powercfg_query_and_builds_findings()
    {
        Dictionary<string, CommandResult> outputs = new()
        {
            ["/getactivescheme"] = new(0, "Power Scheme GUID: 381B4222-F694-41F0-9685-FF5BB260DF2E  (Balanced)"),
            ["/a"] = new(0, "The following sleep states are available on this system:\n    Standby (S3)\n    Hibernate\n"),
            ["/requests"] = new(0, Requests),
            ["/waketimers"] = new(0, "Timer set by [SERVICE] svchost.exe expires at 11:33:10.\n  Reason: Windows will execute a task.\n"),
            ["/lastwake"] = new(1, "Access denied."),
        };

        // The indexer throws for any argument outside the five keys, so the scan must not ask for
        // any other query.
        PowerDiagnosticsInfo info = new(arguments => outputs[arguments]);

        Assert.Equal("Balanced", info.ActivePlan.Name);
        // The GUID is lower-cased, and the plan name is the text in parentheses.
        Assert.Equal("381b4222-f694-41f0-9685-ff5bb260df2e", info.ActivePlan.Guid);
        Assert.Equal("Standby (S3) | Hibernate", info.SleepStates.Summary);
        Assert.Equal(2, info.Requests.Blockers.Count);
        Assert.Equal("Timer set by [SERVICE] svchost.exe expires at 11:33:10. Reason: Windows will execute a task.", Assert.Single(info.WakeTimers).Detail);
        // A failed /lastwake query reads as "Unknown" and adds a warning that names the argument
        // and the output.
        Assert.Equal("Unknown", info.LastWake);
        Assert.Contains(info.Warnings, warning => warning.Contains("/lastwake") && warning.Contains("Access denied."));
        Assert.Contains(info.Findings, finding => finding.Area == "Sleep");
        Assert.Contains(info.Findings, finding => finding.Area == "Wake");
    }

    [Fact]
    public void Power_requests_that_cannot_be_read_say_why()
    {
        PowerDiagnosticsInfo info = new(arguments => arguments == "/requests" ? new(1, "Access denied.\r\n") : new(0, ""));

        // The trailing CRLF is trimmed from the output before it goes into the error text.
        Assert.Equal("Power requests could not be read: Access denied.", info.Requests.Error);
    }

    [Fact]
    public void Active_plan_without_a_guid_or_from_a_failed_command_is_unknown_with_the_output_kept()
    {
        PowerPlanInfo garbled = PowerDiagnosticsInfo.ParseActivePlan(new CommandResult(0, "no scheme here"));
        PowerPlanInfo failed = PowerDiagnosticsInfo.ParseActivePlan(new CommandResult(5, "Access denied."));

        // Exit code 0 with no GUID in the output still reports -1 and keeps the output, so the
        // caller can show it.
        Assert.Equal(("Unknown", "no scheme here", -1), (garbled.Name, garbled.RawOutput, garbled.ExitCode));
        Assert.Equal(("Unknown", "Access denied."), (failed.Name, failed.RawOutput));
    }

    [Fact]
    public void Sleep_states_keep_only_first_level_lines_of_the_available_section()
    {
        // Only lines indented one level under the "available" header count. The "not available"
        // section and the more deeply indented note are ignored.
        SleepStateInfo states = PowerDiagnosticsInfo.ParseSleepStates("""
            The following sleep states are available on this system:
                Standby (S0 Low Power Idle) Network Connected
                Hibernate
                Fast Startup

            The following sleep states are not available on this system:
                Standby (S3)
                    Standby (S0 Low Power Idle) is supported.
            """);

        Assert.Equal(new[] { "Standby (S0 Low Power Idle) Network Connected", "Hibernate", "Fast Startup" }, states.AvailableStates);
        Assert.True(states.SupportsModernStandby && states.SupportsHibernate && states.SupportsFastStartup);
        Assert.False(states.SupportsS3 || states.SupportsHybridSleep);
    }

    [Fact]
    public void Requests_take_bracketed_lines_as_blockers_with_their_following_text_and_skip_none()
    {
        List<PowerRequestBlocker> blockers = PowerDiagnosticsInfo.ParseRequests(Requests).Blockers;

        Assert.Equal(new[] { "SYSTEM", "EXECUTION" }, blockers.Select(blocker => blocker.Category));
        // The detail joins the bracketed line and the line under it with " - ".
        Assert.Equal(@"[DRIVER] Realtek High Definition Audio (HDAUDIO\FUNC_01) - An audio stream is currently in use.", blockers[0].Detail);
    }

    [Fact]
    public void No_active_wake_timer_line_gives_no_timer()
    {
        Assert.Empty(PowerDiagnosticsInfo.ParseWakeTimers("There are no active wake timers in the system.\n"));
    }

    [Fact]
    public void Last_wake_names_each_source_or_says_none_or_falls_back_to_the_raw_text()
    {
        string oneSource = """
            Wake History Count - 1
            Wake History [0]
              Wake Source Count - 1
              Wake Source [0]
                Type: Device
                Instance Path: ACPI\PNP0C0C\2&daba3ff&0
                Friendly Name:
                Description: ACPI Power Button
            """;

        Assert.Equal("Device: ACPI Power Button", PowerDiagnosticsInfo.ParseLastWake(oneSource));
        Assert.Equal("No wake source recorded", PowerDiagnosticsInfo.ParseLastWake("Wake History Count - 1\nWake History [0]\n  Wake Source Count - 0\n"));
        // Output without the expected labels falls back to its trimmed lines joined with spaces.
        Assert.Equal("Anzahl - 1 Quelle", PowerDiagnosticsInfo.ParseLastWake("Anzahl - 1\n  Quelle\n"));
    }

    [Theory]
    [InlineData(50000UL, 45000UL, "Healthy")]
    [InlineData(50000UL, 35000UL, "Warning")]
    [InlineData(50000UL, 25000UL, "Critical")]
    [InlineData(0UL, 25000UL, "Info")]
    public void Battery_health_is_full_over_design_capacity_and_rated_at_80_and_60_percent(ulong design, ulong full, string expected)
    {
        // HealthPercent is full capacity divided by design capacity: 45000/50000 = 90% is healthy,
        // 70% is a warning and 50% is critical. A design capacity of 0 cannot give a percentage,
        // so it grades as Info.
        PowerBatteryInfo battery = new("Battery", "1", "OK", "Discharging", 50, 90, design, full, "Lithium-ion");

        Assert.Equal(expected, PowerDiagnosticsInfo.BatteryHealthSeverity(battery.HealthPercent));
    }

    [Fact]
    public void Findings_rate_worn_battery_repeated_unexpected_shutdowns_and_fast_startup_without_hibernation()
    {
        PowerBatteryInfo worn = new("Battery", "1", "OK", "Discharging", 50, 90, 50000, 25000, "Lithium-ion");
        // Three Kernel-Power 41 events count as repeated unexpected shutdowns.
        List<PowerEventInfo> events = Enumerable.Range(0, 3)
            .Select(_ => new PowerEventInfo(DateTime.Now, "Microsoft-Windows-Kernel-Power", 41, "", "", "Critical"))
            .ToList();

        // With the last two flags true, false, the findings include the fast-startup warning. In
        // order they come out battery, stability and then startup. The second call, with flags
        // false, true and nothing else wrong, gives no findings.
        List<PowerFinding> findings = PowerDiagnosticsInfo.BuildFindings(
            new PowerPlanInfo("g", "Balanced", "", 0), new[] { worn }, new PowerRequestInfo("", new()), new List<WakeTimerInfo>(), events, true, false);

        Assert.Equal(new[] { ("Battery", "Critical"), ("Stability", "Critical"), ("Startup", "Warning") }, findings.Select(finding => (finding.Area, finding.Severity)));
        Assert.Empty(PowerDiagnosticsInfo.BuildFindings(
            new PowerPlanInfo("g", "Balanced", "", 0), new List<PowerBatteryInfo>(), new PowerRequestInfo("", new()), new List<WakeTimerInfo>(), new List<PowerEventInfo>(), false, true));
    }

    [Fact]
    public void Battery_report_succeeds_only_when_its_file_is_written()
    {
        // The spaces in the file name check that the path reaches the command as a single
        // argument.
        string path = Path.Combine(Path.GetTempPath(), $"sysdiag battery report {Guid.NewGuid():N}.html");
        try
        {
            CommandResult result = PowerActions.CreateBatteryReport(path);

            // Success must match whether the file exists, so it cannot claim success without
            // writing the report.
            Assert.Equal(result.ExitCode == 0, File.Exists(path));
        }
        finally
        {
            // File.Delete does not throw for a missing file, so the cleanup still works when the
            // report failed.
            File.Delete(path);
        }
    }

    [Fact]
    public void Urgent_battery_values_are_read_from_english_and_localised_query_output()
    {
        string english = "    Current AC Power Setting Index: 0x00000007\n    Current DC Power Setting Index: 0x00000005\n";
        // The index lines are found even under German labels. The Minimum and Maximum lines are
        // skipped, and 0x0000000a reads as 10.
        string localised = "  Minimum: 0x00000000\n  Maximum: 0x00000064\n  Schritt: 0x00000001\n  Aktueller AC-Index: 0x0000000a\n  Aktueller DC-Index: 0x00000005\n";

        Assert.Equal((7, 5), BatteryUrgentPolicy.ParseSettingIndexes(english));
        Assert.Equal((10, 5), BatteryUrgentPolicy.ParseSettingIndexes(localised));
        Assert.Equal((null, null), BatteryUrgentPolicy.ParseSettingIndexes("Zugriff verweigert: 0x00000005"));
    }

    [Fact]
    public void Urgent_battery_action_writes_only_the_differing_side_and_turns_baseline_once_guidance_is_met()
    {
        // AC at 10 differs from the guidance level, while DC already matches it. Only the AC value
        // is written, followed by /setactive so that the change takes effect.
        BatteryUrgentActionState acOff = BatteryUrgentPolicy.BuildState(10, BatteryUrgentPolicy.GuidanceLevelPercent, policyOverridesPresent: true);
        BatteryUrgentActionState met = BatteryUrgentPolicy.BuildState(BatteryUrgentPolicy.GuidanceLevelPercent, BatteryUrgentPolicy.GuidanceLevelPercent, policyOverridesPresent: true);

        Assert.Equal(new BatteryUrgentAction(true, false, false), BatteryUrgentPolicy.NextAction(acOff));
        Assert.Equal(
            new[] { "/setacvalueindex SCHEME_CURRENT SUB_BATTERY BATLEVELCRIT 5", "/setactive SCHEME_CURRENT" },
            BatteryUrgentPolicy.BuildApplyArguments(BatteryUrgentPolicy.NextAction(acOff)));
        Assert.True(met.GuidanceApplied && !met.PlatformDefaultInUse);
        // Once both sides match, the action only sets the third flag, and it produces no powercfg
        // arguments.
        Assert.Equal(new BatteryUrgentAction(false, false, true), BatteryUrgentPolicy.NextAction(met));
        Assert.Empty(BatteryUrgentPolicy.BuildApplyArguments(BatteryUrgentPolicy.NextAction(met)));
    }
}
