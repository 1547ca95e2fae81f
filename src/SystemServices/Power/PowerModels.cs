/*
 * Immutable result types for power diagnostics: power plans, batteries, sleep states, power
 * requests, wake timers, logged power events, findings and raw command results. Each property has
 * a private setter and is set only by its constructor, so an instance never changes after it is
 * built. PowerPlanInfo and SleepStateInfo also have an Unknown factory that fills placeholder
 * values and keeps the failure reason in RawOutput.
 */
using System.Collections.Generic;

namespace SystemServices.Power
{
    public sealed class PowerPlanInfo
    {
        public string Guid { get; private set; }
        public string Name { get; private set; }
        public string RawOutput { get; private set; }
        public int ExitCode { get; private set; }

        public PowerPlanInfo(string guid, string name, string rawOutput, int exitCode)
        {
            Guid = guid;
            Name = name;
            RawOutput = rawOutput;
            ExitCode = exitCode;
        }

        /// <summary>
        /// Builds a placeholder plan with an empty Guid, the name "Unknown" and exit code -1. The
        /// reason text goes into RawOutput, so it appears wherever the raw command output would
        /// otherwise be shown.
        /// </summary>
        public static PowerPlanInfo Unknown(string reason)
        {
            return new PowerPlanInfo("", "Unknown", reason, -1);
        }
    }

    public sealed class PowerBatteryInfo
    {
        public string Name { get; private set; }
        public string DeviceId { get; private set; }
        public string WmiStatus { get; private set; }
        public string BatteryStatus { get; private set; }
        public uint ChargePercent { get; private set; }
        public uint EstimatedRuntimeMinutes { get; private set; }
        public ulong DesignCapacity { get; private set; }
        public ulong FullChargeCapacity { get; private set; }
        public string Chemistry { get; private set; }

        /// <summary>
        /// Health is the full-charge capacity as a share of the design capacity, and it is null
        /// when either capacity is zero. Multiplying by 100.0 first turns the ulong values into
        /// double arithmetic, so the result is not truncated. For example, full 42000 over design
        /// 50000 gives 84.0, while full 120000 over design 50000 gives 240, which is clamped to
        /// 200.
        /// </summary>
        public double? HealthPercent
        {
            get
            {
                if (DesignCapacity > 0 && FullChargeCapacity > 0)
                    return System.Math.Clamp(FullChargeCapacity * 100.0 / DesignCapacity, 0, 200);
                return null;
            }
        }

        public PowerBatteryInfo(
            string name,
            string deviceId,
            string wmiStatus,
            string batteryStatus,
            uint chargePercent,
            uint estimatedRuntimeMinutes,
            ulong designCapacity,
            ulong fullChargeCapacity,
            string chemistry)
        {
            Name = name;
            DeviceId = deviceId;
            WmiStatus = wmiStatus;
            BatteryStatus = batteryStatus;
            ChargePercent = chargePercent;
            EstimatedRuntimeMinutes = estimatedRuntimeMinutes;
            DesignCapacity = designCapacity;
            FullChargeCapacity = fullChargeCapacity;
            Chemistry = chemistry;
        }
    }

    /// <summary>
    /// Holds the parsed list of sleep states with one flag for each state type, and keeps the text
    /// it was parsed from in RawOutput.
    /// </summary>
    public sealed class SleepStateInfo
    {
        public string RawOutput { get; private set; }
        public List<string> AvailableStates { get; private set; }
        public bool SupportsModernStandby { get; private set; }
        public bool SupportsS3 { get; private set; }
        public bool SupportsHibernate { get; private set; }
        public bool SupportsHybridSleep { get; private set; }
        public bool SupportsFastStartup { get; private set; }

        public string Summary
        {
            get
            {
                // Summary relies on AvailableStates being non-null. ParseSleepStates and Unknown
                // both pass a list, and an empty list gives this fixed text.
                if (AvailableStates.Count == 0) return "No sleep states parsed";
                // Joins the states with a pipe separator, so a list of "S3" and "Hibernate"
                // becomes "S3 | Hibernate".
                return string.Join(" | ", AvailableStates);
            }
        }

        public SleepStateInfo(
            string rawOutput,
            List<string> availableStates,
            bool supportsModernStandby,
            bool supportsS3,
            bool supportsHibernate,
            bool supportsHybridSleep,
            bool supportsFastStartup)
        {
            RawOutput = rawOutput;
            // The list reference is stored as given, not copied, so later changes the caller makes
            // to that list show up in AvailableStates and Summary.
            AvailableStates = availableStates;
            SupportsModernStandby = supportsModernStandby;
            SupportsS3 = supportsS3;
            SupportsHibernate = supportsHibernate;
            SupportsHybridSleep = supportsHybridSleep;
            SupportsFastStartup = supportsFastStartup;
        }

        /// <summary>
        /// Every support flag is false, so a failed read reports no sleep state as supported.
        /// </summary>
        public static SleepStateInfo Unknown(string reason)
        {
            return new SleepStateInfo(reason, new List<string>(), false, false, false, false, false);
        }
    }

    /// <summary>
    /// Holds the blockers read from power requests along with the text they came from. Error
    /// separates a failed read from a successful read that found no blockers.
    /// </summary>
    public sealed class PowerRequestInfo
    {
        public string RawOutput { get; private set; }
        public List<PowerRequestBlocker> Blockers { get; private set; }
        /// <summary>Why the requests could not be read, with the command's own output; null when they were read.</summary>
        public string? Error { get; private set; }

        /// <summary>
        /// Error is optional and defaults to null, so a successful read can leave it out.
        /// </summary>
        public PowerRequestInfo(string rawOutput, List<PowerRequestBlocker> blockers, string? error = null)
        {
            RawOutput = rawOutput;
            Blockers = blockers;
            Error = error;
        }
    }

    /// <summary>
    /// One power request, split into its category and the detail text listed under that category.
    /// </summary>
    public sealed class PowerRequestBlocker
    {
        public string Category { get; private set; }
        public string Detail { get; private set; }

        public PowerRequestBlocker(string category, string detail)
        {
            Category = category;
            Detail = detail;
        }
    }

    /// <summary>
    /// A wake timer is kept only as its detail text.
    /// </summary>
    public sealed class WakeTimerInfo
    {
        public string Detail { get; private set; }

        public WakeTimerInfo(string detail)
        {
            Detail = detail;
        }
    }

    /// <summary>
    /// One logged power event. Severity is free text, and no fixed set of values is enforced here.
    /// </summary>
    public sealed class PowerEventInfo
    {
        public System.DateTime Time { get; private set; }
        public string Provider { get; private set; }
        public int EventId { get; private set; }
        public string Title { get; private set; }
        public string Detail { get; private set; }
        public string Severity { get; private set; }

        public PowerEventInfo(System.DateTime time, string provider, int eventId, string title, string detail, string severity)
        {
            Time = time;
            Provider = provider;
            EventId = eventId;
            Title = title;
            Detail = detail;
            Severity = severity;
        }
    }

    /// <summary>
    /// A diagnostic conclusion for one area, pairing the problem with a recommended action.
    /// Severity is a plain string here as well.
    /// </summary>
    public sealed class PowerFinding
    {
        public string Area { get; private set; }
        public string Severity { get; private set; }
        public string Title { get; private set; }
        public string Detail { get; private set; }
        public string Recommendation { get; private set; }

        public PowerFinding(string area, string severity, string title, string detail, string recommendation)
        {
            Area = area;
            Severity = severity;
            Title = title;
            Detail = detail;
            Recommendation = recommendation;
        }
    }

    /// <summary>
    /// Exit code and captured output of a command. It is internal, so it is visible only inside
    /// this assembly.
    /// </summary>
    internal sealed class CommandResult
    {
        public int ExitCode { get; private set; }
        public string Output { get; private set; }

        public CommandResult(int exitCode, string output)
        {
            ExitCode = exitCode;
            Output = output;
        }
    }
}
