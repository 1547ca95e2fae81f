using System.Collections.Generic;
using System.Linq;
using SystemServices.Power;

namespace SystemServices.Performance
{
    /// <summary>One physical disk over the sample window: average time per transfer and bytes moved per second.</summary>
    public sealed record PerformanceDiskSample(string Name, double LatencyMilliseconds, double BytesPerSecond);

    /// <summary>One network interface: bytes sent and received per second and its link speed in bits per second (0 when unknown).</summary>
    public sealed record PerformanceNetworkSample(string Name, double BytesPerSecond, double BandwidthBitsPerSecond)
    {
        public double UtilizationPercent => BandwidthBitsPerSecond > 0 ? BytesPerSecond * 8 * 100 / BandwidthBitsPerSecond : 0;
    }

    /// <summary>One GPU engine type (3D, Copy, VideoDecode...): the load of its busiest adapter, whose instances over all processes are added up and capped at 100.</summary>
    public sealed record PerformanceGpuSample(string Engine, double UtilizationPercent);

    /// <summary>One process: its share of all logical processors over the sample window and its working set.</summary>
    public sealed record PerformanceProcessSample(string Name, int Id, double CpuPercent, ulong WorkingSetBytes);

    /// <summary>Severity is Critical, Warning or Info.</summary>
    public sealed record PerformanceFinding(string Area, string Severity, string Title, string Detail);

    /// <summary>
    /// A Windows Performance Recorder profile: WprProfile is the built-in profile name passed to
    /// wpr -start; Mode is File (events go to disk as they come) or Memory (a circular buffer that
    /// keeps the last events).
    /// </summary>
    public sealed record PerformanceTraceProfile(string Name, string WprProfile, string Mode, string Risk, string Description)
    {
        public static IReadOnlyList<PerformanceTraceProfile> Catalogue { get; } =
        [
            new("General", "GeneralProfile", "File", "Low: light overhead, the file grows with the recording time.", "First-level triage: CPU, disk, file and memory activity of every process."),
            new("CPU usage", "CPU", "Memory", "Low: keeps only the last minutes in memory.", "CPU sampling and context switches, to find what keeps the processor busy."),
            new("Disk I/O", "DiskIO", "File", "Low: light overhead, the file grows with disk activity.", "Every disk read and write with its latency, to find slow storage or busy processes."),
            new("Network", "Network", "File", "Low: light overhead.", "Network stack activity, to find slow or failing connections."),
            new("GPU activity", "GPU", "Memory", "Medium: graphics drivers log many events; stop soon.", "GPU scheduling and DirectX activity, to find stutter and graphics stalls."),
        ];

        public string StartArguments => $"-start {WprProfile}" + (Mode == "File" ? " -filemode" : "");

        public static string StopArguments(string etlPath) => $"-stop \"{etlPath}\"";
    }

    /// <summary>
    /// What wpr -status tells: IsRecording is null when the output says neither that a recording
    /// runs nor that none does (wpr missing, access denied, unknown text).
    /// </summary>
    public sealed record PerformanceTraceStatus(bool? IsRecording, string Title, string Detail)
    {
        /// <summary>
        /// Runs wpr.exe with the arguments; a start or status returns within a minute, a stop that
        /// merges a long recording may take ten.
        /// </summary>
        internal static CommandResult RunWpr(string arguments, int timeoutMilliseconds = 60000)
            => PowerCommandRunner.Run("wpr.exe", arguments, timeoutMilliseconds);

        public static PerformanceTraceStatus Read() => Parse(RunWpr("-status"));

        /// <summary>
        /// "WPR is not recording" means idle; "recording is in progress" means recording, with its
        /// "name : value" lines (time since start, logging mode...) as the detail.
        /// </summary>
        internal static PerformanceTraceStatus Parse(CommandResult result)
        {
            string output = result.Output.Trim();
            if (output.Contains("not recording", System.StringComparison.OrdinalIgnoreCase))
            {
                return new(false, "Not recording", "No WPR trace is running.");
            }

            if (output.Contains("in progress", System.StringComparison.OrdinalIgnoreCase))
            {
                string[] details = output.Split('\n')
                    .Select(line => line.Split(':', 2))
                    .Where(parts => parts.Length == 2 && parts[0].Trim().Length > 0 && parts[1].Trim().Length > 0)
                    .Select(parts => $"{parts[0].Trim()}: {parts[1].Trim()}")
                    .ToArray();
                return new(true, "Recording", details.Length == 0 ? "A WPR trace is running." : string.Join(" · ", details));
            }

            return new(null, "Status unknown", output.Length > 0 ? output : $"wpr -status exit code {result.ExitCode}.");
        }
    }
}
