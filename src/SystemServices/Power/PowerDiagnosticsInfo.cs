using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace SystemServices.Power
{
    /// <summary>
    /// Collects the power diagnostics when constructed: the active plan, sleep states, power
    /// requests, wake timers and last wake (powercfg), the batteries (WMI), recent power events
    /// (System log), the Fast Startup and hibernate state (registry), and the findings built from
    /// them. A source that fails adds a line to Warnings and leaves its "Unknown" or empty value.
    /// </summary>
    public sealed class PowerDiagnosticsInfo
    {
        private const int EventLookbackDays = 14;
        private const int MaximumEvents = 120;

        /// <summary>
        /// The power events shown, keyed by provider and event id, with their title and severity.
        /// </summary>
        private static readonly Dictionary<(string Provider, int Id), (string Title, string Severity)> PowerEventTypes = new()
        {
            [("Microsoft-Windows-Kernel-Power", 41)] = ("Rebooted without a clean shutdown", "Critical"),
            [("Microsoft-Windows-Kernel-Power", 42)] = ("Entering sleep", "Info"),
            [("Microsoft-Windows-Kernel-Power", 105)] = ("Power source changed", "Info"),
            [("Microsoft-Windows-Kernel-Power", 107)] = ("Resumed from sleep", "Info"),
            [("Microsoft-Windows-Kernel-Power", 506)] = ("Entering Modern Standby", "Info"),
            [("Microsoft-Windows-Kernel-Power", 507)] = ("Leaving Modern Standby", "Info"),
            [("Microsoft-Windows-Power-Troubleshooter", 1)] = ("Woke from a low-power state", "Info"),
            [("Microsoft-Windows-Kernel-General", 12)] = ("Operating system started", "Info"),
            [("Microsoft-Windows-Kernel-General", 13)] = ("Operating system shut down", "Info"),
            [("EventLog", 6008)] = ("Previous shutdown was unexpected", "Warning"),
            [("User32", 1074)] = ("Shutdown or restart requested", "Info"),
        };

        private static readonly string[] RequestCategories = { "DISPLAY", "SYSTEM", "AWAYMODE", "EXECUTION", "PERFBOOST", "ACTIVELOCKSCREEN" };

        public DateTime CollectedAt { get; } = DateTime.Now;
        public PowerPlanInfo ActivePlan { get; }
        public List<PowerBatteryInfo> Batteries { get; private set; } = new();
        public SleepStateInfo SleepStates { get; }
        public PowerRequestInfo Requests { get; }
        public List<WakeTimerInfo> WakeTimers { get; }
        public string LastWake { get; }
        public List<PowerEventInfo> Events { get; private set; } = new();
        /// <summary>HiberbootEnabled; null when it could not be read.</summary>
        public bool? FastStartupEnabled { get; private set; }
        /// <summary>HibernateEnabled, or the hibernate entry of powercfg /a when the value is absent; null when neither is known.</summary>
        public bool? HibernateEnabled { get; private set; }
        public List<PowerFinding> Findings { get; }
        public List<string> Warnings { get; } = new();

        public PowerDiagnosticsInfo()
            : this(arguments => PowerCommandRunner.Run("powercfg.exe", arguments))
        {
        }

        /// <summary>
        /// Runs every powercfg query through <paramref name="powercfg"/> (arguments in, result out);
        /// WMI, the event log and the registry are read directly.
        /// </summary>
        internal PowerDiagnosticsInfo(Func<string, CommandResult> powercfg)
        {
            ActivePlan = ParseActivePlan(RunChecked(powercfg, "/getactivescheme", "Active power plan"));

            CommandResult sleep = RunChecked(powercfg, "/a", "Sleep states");
            SleepStates = sleep.ExitCode == 0 ? ParseSleepStates(sleep.Output) : SleepStateInfo.Unknown(sleep.Output);

            CommandResult requests = RunChecked(powercfg, "/requests", "Power requests (needs administrator rights)");
            Requests = requests.ExitCode == 0 ? ParseRequests(requests.Output) : new PowerRequestInfo(requests.Output, new List<PowerRequestBlocker>(), $"Power requests could not be read: {requests.Output.Trim()}");

            CommandResult wakeTimers = RunChecked(powercfg, "/waketimers", "Wake timers");
            WakeTimers = wakeTimers.ExitCode == 0 ? ParseWakeTimers(wakeTimers.Output) : new List<WakeTimerInfo>();

            CommandResult lastWake = RunChecked(powercfg, "/lastwake", "Last wake");
            LastWake = lastWake.ExitCode == 0 ? ParseLastWake(lastWake.Output) : "Unknown";

            TryCollect("Batteries", () => Batteries = ReadBatteries());
            TryCollect("Power events", () => Events = ReadPowerEvents());
            TryCollect("Fast Startup state", () => FastStartupEnabled = ReadLocalMachineDword(@"SYSTEM\CurrentControlSet\Control\Session Manager\Power", "HiberbootEnabled") is int value ? value != 0 : null);
            TryCollect("Hibernate state", () => HibernateEnabled = ReadLocalMachineDword(@"SYSTEM\CurrentControlSet\Control\Power", "HibernateEnabled") is int value ? value != 0 : null);
            if (HibernateEnabled is null && SleepStates.AvailableStates.Count > 0)
            {
                HibernateEnabled = SleepStates.SupportsHibernate;
            }

            Findings = BuildFindings(ActivePlan, Batteries, Requests, WakeTimers, Events, FastStartupEnabled, HibernateEnabled);
        }

        private CommandResult RunChecked(Func<string, CommandResult> powercfg, string arguments, string label)
        {
            CommandResult result = powercfg(arguments);
            if (result.ExitCode != 0)
            {
                Warnings.Add($"{label}: powercfg {arguments} failed ({result.ExitCode}): {result.Output}");
            }

            return result;
        }

        private void TryCollect(string label, Action collect)
        {
            try
            {
                collect();
            }
            catch (Exception exception)
            {
                Warnings.Add($"{label}: {exception.Message}");
            }
        }

        /// <summary>
        /// Reads the GUID and the bracketed name of powercfg /getactivescheme. The GUID is matched
        /// by its shape, so localised output parses too; a failed command or output without a GUID
        /// gives <see cref="PowerPlanInfo.Unknown"/> with the output as reason.
        /// </summary>
        internal static PowerPlanInfo ParseActivePlan(CommandResult result)
        {
            if (result.ExitCode != 0)
            {
                return PowerPlanInfo.Unknown(result.Output);
            }

            Match match = Regex.Match(result.Output, @"(?<guid>[0-9a-fA-F]{8}(-[0-9a-fA-F]{4}){3}-[0-9a-fA-F]{12})\s*(\((?<name>[^)]*)\))?");
            if (!match.Success)
            {
                return PowerPlanInfo.Unknown(result.Output);
            }

            string guid = match.Groups["guid"].Value.ToLowerInvariant();
            string name = match.Groups["name"].Success ? match.Groups["name"].Value.Trim() : guid;
            return new PowerPlanInfo(guid, name, result.Output, result.ExitCode);
        }

        /// <summary>
        /// Reads the first section of powercfg /a (the available states): its least-indented
        /// lines are the state names; deeper lines (reasons) are skipped. A section whose header
        /// says "not available" ends the list.
        /// </summary>
        internal static SleepStateInfo ParseSleepStates(string output)
        {
            List<string> states = new();
            bool inAvailable = false;
            bool seenHeader = false;
            int itemIndent = -1;
            foreach (string line in SplitLines(output))
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }

                int indent = line.Length - line.TrimStart().Length;
                if (indent == 0)
                {
                    // Only the first header can open the available section.
                    inAvailable = !seenHeader && !line.Contains("not available", StringComparison.OrdinalIgnoreCase);
                    seenHeader = true;
                    continue;
                }

                if (!inAvailable)
                {
                    continue;
                }

                if (itemIndent < 0)
                {
                    itemIndent = indent;
                }

                if (indent == itemIndent)
                {
                    states.Add(line.Trim());
                }
            }

            return new SleepStateInfo(
                output,
                states,
                states.Any(state => state.Contains("S0", StringComparison.OrdinalIgnoreCase)),
                states.Any(state => state.Contains("(S3)", StringComparison.OrdinalIgnoreCase)),
                states.Any(state => state.Contains("Hibernate", StringComparison.OrdinalIgnoreCase)),
                states.Any(state => state.Contains("Hybrid", StringComparison.OrdinalIgnoreCase)),
                states.Any(state => state.Contains("Fast Startup", StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Reads powercfg /requests: a line "CATEGORY:" opens a category; each line starting with
        /// "[" (the requester type, e.g. [PROCESS]) is one blocker, and the plain lines after it
        /// are added to its detail. "None." and other plain lines without a blocker are skipped,
        /// so the localised "none" text never counts.
        /// </summary>
        internal static PowerRequestInfo ParseRequests(string output)
        {
            List<PowerRequestBlocker> blockers = new();
            string? category = null;
            string? detail = null;

            void Flush()
            {
                if (category is not null && detail is not null)
                {
                    blockers.Add(new PowerRequestBlocker(category, detail));
                }

                detail = null;
            }

            foreach (string rawLine in SplitLines(output))
            {
                string line = rawLine.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                string? header = RequestCategories.FirstOrDefault(name => line.Equals(name + ":", StringComparison.OrdinalIgnoreCase));
                if (header is not null)
                {
                    Flush();
                    category = header;
                }
                else if (category is not null && line.StartsWith('['))
                {
                    Flush();
                    detail = line;
                }
                else if (detail is not null)
                {
                    detail += " - " + line;
                }
            }

            Flush();
            return new PowerRequestInfo(output, blockers);
        }

        /// <summary>
        /// Reads powercfg /waketimers: each unindented line holding a "[" requester tag
        /// ("Timer set by [SERVICE] ...") starts a timer, and the indented lines after it (the
        /// reason) are added to its detail. The "no active wake timers" line gives no timer.
        /// </summary>
        internal static List<WakeTimerInfo> ParseWakeTimers(string output)
        {
            List<string> timers = new();
            foreach (string line in SplitLines(output))
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }

                bool indented = char.IsWhiteSpace(line[0]);
                if (!indented && line.Contains('['))
                {
                    timers.Add(line.Trim());
                }
                else if (indented && timers.Count > 0)
                {
                    timers[^1] += " " + line.Trim();
                }
            }

            return timers.Select(timer => new WakeTimerInfo(timer)).ToList();
        }

        /// <summary>
        /// Reads powercfg /lastwake into one line: each wake source as "Type: friendly name"
        /// (the description when the name is empty), joined by "; ". A wake source count of 0
        /// gives "No wake source recorded"; output that does not parse (e.g. localised) is
        /// returned as its lines joined by spaces, and empty output as "Unknown".
        /// </summary>
        internal static string ParseLastWake(string output)
        {
            List<string> sources = new();
            string type = "", friendlyName = "", description = "";
            bool inSource = false;
            bool noSource = false;

            void Flush()
            {
                if (inSource)
                {
                    string name = friendlyName.Length > 0 ? friendlyName : description;
                    sources.Add(type.Length > 0 ? $"{type}: {name}".TrimEnd(' ', ':') : name);
                }

                type = friendlyName = description = "";
            }

            foreach (string rawLine in SplitLines(output))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("Wake Source Count", StringComparison.OrdinalIgnoreCase) && line.EndsWith("- 0", StringComparison.Ordinal))
                {
                    noSource = true;
                }
                else if (line.StartsWith("Wake Source [", StringComparison.OrdinalIgnoreCase))
                {
                    Flush();
                    inSource = true;
                }
                else if (inSource && line.Contains(':'))
                {
                    string key = line[..line.IndexOf(':')].Trim();
                    string value = line[(line.IndexOf(':') + 1)..].Trim();
                    if (key.Equals("Type", StringComparison.OrdinalIgnoreCase)) type = value;
                    else if (key.Equals("Friendly Name", StringComparison.OrdinalIgnoreCase)) friendlyName = value;
                    else if (key.Equals("Description", StringComparison.OrdinalIgnoreCase)) description = value;
                }
            }

            Flush();
            if (sources.Count > 0)
            {
                return string.Join("; ", sources);
            }

            if (noSource)
            {
                return "No wake source recorded";
            }

            string raw = string.Join(" ", SplitLines(output).Select(line => line.Trim()).Where(line => line.Length > 0));
            return raw.Length > 0 ? raw : "Unknown";
        }

        /// <summary>
        /// Title and severity of a power event, or null for an event the page does not show.
        /// </summary>
        internal static (string Title, string Severity)? ClassifyPowerEvent(string provider, int eventId)
        {
            return PowerEventTypes.TryGetValue((provider, eventId), out var type) ? type : null;
        }

        /// <summary>
        /// The findings rules, most severe first: a battery whose health is Critical or Warning
        /// (see <see cref="BatteryHealthSeverity"/>); unexpected shutdowns (Kernel-Power 41, EventLog 6008) are Warning, and
        /// Critical from three on; DISPLAY, SYSTEM or AWAYMODE requests are Warning (they keep the
        /// PC or screen awake); armed wake timers are Info; Fast Startup on with hibernation off is
        /// Warning; an unreadable active plan is Warning.
        /// </summary>
        internal static List<PowerFinding> BuildFindings(
            PowerPlanInfo plan,
            IReadOnlyList<PowerBatteryInfo> batteries,
            PowerRequestInfo requests,
            IReadOnlyList<WakeTimerInfo> wakeTimers,
            IReadOnlyList<PowerEventInfo> events,
            bool? fastStartupEnabled,
            bool? hibernateEnabled)
        {
            List<PowerFinding> findings = new();

            foreach (PowerBatteryInfo battery in batteries)
            {
                string severity = BatteryHealthSeverity(battery.HealthPercent);
                if (severity is not ("Critical" or "Warning"))
                {
                    continue;
                }

                string detail = string.Format(CultureInfo.InvariantCulture, "{0}: full charge {1:N0} mWh of {2:N0} mWh design ({3:0} %).", battery.Name, battery.FullChargeCapacity, battery.DesignCapacity, battery.HealthPercent);
                findings.Add(severity == "Critical"
                    ? new PowerFinding("Battery", "Critical", "Battery capacity is heavily worn", detail, "Plan a battery replacement; the battery report shows the capacity history.")
                    : new PowerFinding("Battery", "Warning", "Battery capacity is reduced", detail, "Watch the capacity trend in the battery report."));
            }

            int unexpected = events.Count(e => (e.Provider == "Microsoft-Windows-Kernel-Power" && e.EventId == 41) || (e.Provider == "EventLog" && e.EventId == 6008));
            if (unexpected > 0)
            {
                findings.Add(new PowerFinding(
                    "Stability",
                    unexpected >= 3 ? "Critical" : "Warning",
                    "Unexpected shutdowns",
                    $"{unexpected} unexpected shutdown event(s) in the last {EventLookbackDays} days.",
                    "Check the power supply, temperatures and recent crash dumps."));
            }

            List<PowerRequestBlocker> sleepBlockers = requests.Blockers
                .Where(blocker => blocker.Category is "DISPLAY" or "SYSTEM" or "AWAYMODE")
                .ToList();
            if (sleepBlockers.Count > 0)
            {
                findings.Add(new PowerFinding(
                    "Sleep",
                    "Warning",
                    $"{sleepBlockers.Count} power request(s) keep the PC or display awake",
                    string.Join("; ", sleepBlockers.Take(3).Select(blocker => $"{blocker.Category}: {blocker.Detail}")),
                    "Close or update the listed program or driver, or exempt it with powercfg /requestsoverride."));
            }

            if (wakeTimers.Count > 0)
            {
                findings.Add(new PowerFinding(
                    "Wake",
                    "Info",
                    $"{wakeTimers.Count} wake timer(s) can wake this PC",
                    wakeTimers[0].Detail,
                    "If the PC wakes unexpectedly, turn off wake timers in the power plan's sleep settings."));
            }

            if (fastStartupEnabled == true && hibernateEnabled == false)
            {
                findings.Add(new PowerFinding(
                    "Startup",
                    "Warning",
                    "Fast Startup is on but hibernation is off",
                    "Fast Startup uses the hibernation file, so it has no effect while hibernation is off.",
                    "Turn hibernation on, or turn Fast Startup off."));
            }

            if (plan.ExitCode != 0)
            {
                findings.Add(new PowerFinding(
                    "Plan",
                    "Warning",
                    "The active power plan could not be read",
                    plan.RawOutput,
                    "Run powercfg /getactivescheme in a command prompt to see the error."));
            }

            return findings.OrderBy(finding => SeverityRank(finding.Severity)).ToList();
        }

        /// <summary>
        /// Battery health below 60 % is Critical, below 80 % Warning, otherwise Healthy; an
        /// unknown health (capacities not reported) is Info.
        /// </summary>
        internal static string BatteryHealthSeverity(double? healthPercent) => healthPercent switch
        {
            null => "Info",
            < 60 => "Critical",
            < 80 => "Warning",
            _ => "Healthy"
        };

        internal static int SeverityRank(string severity) => severity switch
        {
            "Critical" => 0,
            "Warning" => 1,
            _ => 2
        };

        /// <summary>
        /// Text of Win32_Battery.BatteryStatus; unknown codes give "Status {code}".
        /// </summary>
        internal static string DescribeBatteryStatus(int status) => status switch
        {
            1 => "Discharging",
            2 => "On AC power",
            3 => "Fully charged",
            4 => "Low",
            5 => "Critical",
            6 => "Charging",
            7 => "Charging (high)",
            8 => "Charging (low)",
            9 => "Charging (critical)",
            10 => "Undefined",
            11 => "Partially charged",
            _ => $"Status {status}"
        };

        private static string DescribeChemistry(int chemistry) => chemistry switch
        {
            3 => "Lead acid",
            4 => "Nickel cadmium",
            5 => "Nickel metal hydride",
            6 => "Lithium-ion",
            7 => "Zinc air",
            8 => "Lithium polymer",
            _ => "Unknown"
        };

        /// <summary>
        /// Win32_Battery, with the capacities from root\wmi BatteryStaticData and
        /// BatteryFullChargedCapacity paired by position (Win32_Battery leaves them empty).
        /// Missing capacities stay 0, so the health is unknown. An estimated run time of
        /// 71582788 minutes means "on AC" and is kept as 0.
        /// </summary>
        private List<PowerBatteryInfo> ReadBatteries()
        {
            List<PowerBatteryInfo> batteries = new();
            using ManagementObjectSearcher searcher = new(@"root\cimv2", "SELECT Name, DeviceID, Status, BatteryStatus, EstimatedChargeRemaining, EstimatedRunTime, Chemistry FROM Win32_Battery");
            using ManagementObjectCollection results = searcher.Get();
            List<ManagementBaseObject> rows = results.Cast<ManagementBaseObject>().ToList();
            if (rows.Count == 0)
            {
                return batteries;
            }

            List<ulong> design = new();
            List<ulong> full = new();
            TryCollect("Battery design capacity", () => design = ReadWmiNumbers("SELECT DesignedCapacity FROM BatteryStaticData", "DesignedCapacity"));
            TryCollect("Battery full-charge capacity", () => full = ReadWmiNumbers("SELECT FullChargedCapacity FROM BatteryFullChargedCapacity", "FullChargedCapacity"));

            for (int index = 0; index < rows.Count; index++)
            {
                ManagementBaseObject row = rows[index];
                uint runtime = ToUInt32(row["EstimatedRunTime"]);
                batteries.Add(new PowerBatteryInfo(
                    row["Name"]?.ToString() ?? "Battery",
                    row["DeviceID"]?.ToString() ?? "",
                    row["Status"]?.ToString() ?? "",
                    DescribeBatteryStatus((int)ToUInt32(row["BatteryStatus"])),
                    ToUInt32(row["EstimatedChargeRemaining"]),
                    runtime == 71582788 ? 0 : runtime,
                    index < design.Count ? design[index] : 0,
                    index < full.Count ? full[index] : 0,
                    DescribeChemistry((int)ToUInt32(row["Chemistry"]))));
                row.Dispose();
            }

            return batteries;
        }

        private static List<ulong> ReadWmiNumbers(string query, string property)
        {
            using ManagementObjectSearcher searcher = new(@"root\wmi", query);
            using ManagementObjectCollection results = searcher.Get();
            return results.Cast<ManagementBaseObject>().Select(row => Convert.ToUInt64(row[property] ?? 0UL, CultureInfo.InvariantCulture)).ToList();
        }

        private static uint ToUInt32(object? value) => value is null ? 0 : Convert.ToUInt32(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// The System log events of <see cref="PowerEventTypes"/> from the last
        /// <see cref="EventLookbackDays"/> days, newest first, at most <see cref="MaximumEvents"/>.
        /// </summary>
        private static List<PowerEventInfo> ReadPowerEvents()
        {
            string providers = string.Join(" or ", PowerEventTypes.Keys.Select(key => $"@Name='{key.Provider}'").Distinct());
            string ids = string.Join(" or ", PowerEventTypes.Keys.Select(key => key.Id).Distinct().Select(id => $"EventID={id}"));
            long lookback = (long)TimeSpan.FromDays(EventLookbackDays).TotalMilliseconds;
            return (from record in WinUpdates.EventLogRecords.Read("System", $"*[System[Provider[{providers}] and ({ids}) and TimeCreated[timediff(@SystemTime) <= {lookback}]]]", MaximumEvents)
                    let type = ClassifyPowerEvent(record.Provider, record.EventId)
                    where type is not null
                    select new PowerEventInfo(record.Time ?? DateTime.MinValue, record.Provider, record.EventId, type.Value.Title, record.Message, type.Value.Severity)).ToList();
        }

        private static int? ReadLocalMachineDword(string path, string name)
        {
            using RegistryKey? key = Registry.LocalMachine.OpenSubKey(path);
            return key?.GetValue(name) is int value ? value : null;
        }

        private static string[] SplitLines(string text) => text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
    }
}
