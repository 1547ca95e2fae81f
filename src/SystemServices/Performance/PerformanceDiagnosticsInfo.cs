/*
 * Samples system performance over a one-second window and turns the readings into findings. The
 * ping starts on a background task first so its echoes overlap the window. Counter categories and
 * process times are read once before the sleep and once after, and each pair of readings becomes a
 * rate. Every optional source goes through Try, which records a warning and returns null, so one
 * failing source leaves only its own list empty. BuildFindings runs last, over the values gathered
 * by then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NetworkDiagnostics;

namespace SystemServices.Performance
{
    /// <summary>
    /// Takes one performance sample when constructed: performance counters (processor, memory,
    /// physical disks, network interfaces, GPU engines) and process times read at both ends of a
    /// one-second window, a ping of 1.1.1.1 run alongside, and the findings built from them. The
    /// processor and memory counters throw when they cannot be read; a disk, network, GPU, process
    /// or ping source that fails adds a line to Warnings and leaves its list empty.
    /// </summary>
    public sealed class PerformanceDiagnosticsInfo
    {
        /// <summary>
        /// Length of the sleep between the two readings; process CPU shares use the measured
        /// Stopwatch time instead, which is slightly longer.
        /// </summary>
        private const int SampleMilliseconds = 1000;
        private const int TopProcessCount = 10;
        internal const string PingTarget = "1.1.1.1";

        public DateTime CollectedAt { get; } = DateTime.Now;
        public double CpuPercent { get; }
        public int LogicalProcessors { get; } = Environment.ProcessorCount;
        public ulong TotalMemoryBytes { get; }
        public ulong AvailableMemoryBytes { get; }
        public double MemoryUsedPercent { get; }
        public double CommittedPercent { get; }
        public List<PerformanceDiskSample> Disks { get; } = [];
        public List<PerformanceNetworkSample> Networks { get; } = [];
        public List<PerformanceGpuSample> GpuEngines { get; } = [];
        public List<PerformanceProcessSample> TopProcesses { get; } = [];
        public NetworkPingSummary? Ping { get; }
        public List<PerformanceFinding> Findings { get; }
        public List<string> Warnings { get; } = [];

        public PerformanceDiagnosticsInfo()
        {
            // Started before the counters so the four echoes run during the sleep rather than
            // after it; the result is collected at the end of the constructor.
            Task<NetworkPingSummary> ping = Task.Run(() => NetworkDiagnosticsInfo.RunPingTest(PingTarget, 4));
            using PerformanceCounter cpu = new("Processor", "% Processor Time", "_Total", true);
            using PerformanceCounter available = new("Memory", "Available Bytes", true);
            using PerformanceCounter committed = new("Memory", "% Committed Bytes In Use", true);
            // A rate counter needs two samples and returns 0 on its first NextValue, so this call
            // sets the start point and the call after the sleep gives processor time over the
            // window.
            cpu.NextValue();
            string[] categories = ["PhysicalDisk", "Network Interface", "GPU Engine"];
            // Entries follow the order of categories (disks, network, GPU); an entry is null when
            // its category could not be read, and Try has already logged the warning.
            InstanceDataCollectionCollection?[] before = categories.Select(ReadCategory).ToArray();
            Dictionary<int, ProcessTime>? processesBefore = Try("Processes", ReadProcessTimes);
            Stopwatch window = Stopwatch.StartNew();
            Thread.Sleep(SampleMilliseconds);

            CpuPercent = Math.Min(100, cpu.NextValue());
            InstanceDataCollectionCollection?[] after = categories.Select(ReadCategory).ToArray();
            // Not retried when the first read failed, so one failing source gives one warning, not
            // two.
            Dictionary<int, ProcessTime>? processesAfter = processesBefore is null ? null : Try("Processes", ReadProcessTimes);
            // Taken after the second reads, so it covers the sleep plus those reads, which matches
            // the span between the two process time readings.
            TimeSpan elapsed = window.Elapsed;

            // Available Bytes is a plain value, not a rate, so RawValue is used directly without a
            // second sample.
            TotalMemoryBytes = (ulong)GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
            AvailableMemoryBytes = (ulong)available.RawValue;
            // Math.Min keeps the unsigned subtraction from wrapping if available exceeds total;
            // for example 16 GiB total and 4 GiB available gives 75 %.
            MemoryUsedPercent = TotalMemoryBytes == 0 ? 0 : Math.Clamp(100.0 * (TotalMemoryBytes - Math.Min(TotalMemoryBytes, AvailableMemoryBytes)) / TotalMemoryBytes, 0, 100);
            CommittedPercent = committed.NextValue();

            if (before[0] is { } disksBefore && after[0] is { } disksAfter)
            {
                Dictionary<string, double> bytes = Rates(disksBefore, disksAfter, "Disk Bytes/sec");
                // Avg. Disk sec/Transfer is in seconds, hence the factor of 1000; a disk with no
                // byte rate gets 0 from GetValueOrDefault.
                Disks = Rates(disksBefore, disksAfter, "Avg. Disk sec/Transfer")
                    .Select(disk => new PerformanceDiskSample(disk.Key, disk.Value * 1000, bytes.GetValueOrDefault(disk.Key)))
                    .OrderBy(disk => disk.Name).ToList();
            }

            if (before[1] is { } netBefore && after[1] is { } netAfter)
            {
                // Current Bandwidth is in bits per second, and 0 when it is missing, which makes
                // UtilizationPercent 0.
                Dictionary<string, double> bandwidth = Rates(netBefore, netAfter, "Current Bandwidth");
                Networks = Rates(netBefore, netAfter, "Bytes Total/sec")
                    .Select(net => new PerformanceNetworkSample(net.Key, net.Value, bandwidth.GetValueOrDefault(net.Key)))
                    .OrderByDescending(net => net.BytesPerSecond).ToList();
            }

            if (before[2] is { } gpuBefore && after[2] is { } gpuAfter)
            {
                GpuEngines = GroupGpuEngines(Rates(gpuBefore, gpuAfter, "Utilization Percentage"));
            }

            if (processesBefore is not null && processesAfter is not null)
            {
                // A process that gains 800 ms of CPU over a 1000 ms window on 8 logical processors
                // ranks at 800 × 100 / 8000 = 10 %.
                TopProcesses = RankProcesses(processesBefore, processesAfter, elapsed, LogicalProcessors, TopProcessCount);
            }

            // Blocks until the ping task ends; an exception from the ping surfaces through
            // GetResult and becomes a warning with a null Ping.
            Ping = Try("Ping " + PingTarget, () => ping.GetAwaiter().GetResult());
            // Only the highest-ranked process is checked, and null when no process was ranked.
            Findings = BuildFindings(CpuPercent, MemoryUsedPercent, CommittedPercent, Disks, Ping, TopProcesses.FirstOrDefault());
        }

        internal readonly record struct ProcessTime(string Name, TimeSpan Cpu, long WorkingSet);

        /// <summary>
        /// Null is the failure signal, which is why T is limited to reference types.
        /// </summary>
        private T? Try<T>(string source, Func<T> read) where T : class
        {
            try
            {
                return read();
            }
            catch (Exception exception)
            {
                Warnings.Add($"{source}: {exception.Message}");
                return null;
            }
        }

        private InstanceDataCollectionCollection? ReadCategory(string category)
            => Try(category + " counters", () => new PerformanceCounterCategory(category).ReadCategory());

        /// <summary>
        /// The counter's value per instance (the _Total instance left out) from two raw samples,
        /// for the instances present in both.
        /// </summary>
        private static Dictionary<string, double> Rates(InstanceDataCollectionCollection before, InstanceDataCollectionCollection after, string counter)
        {
            Dictionary<string, double> rates = [];
            // If the counter is missing from either reading, no rates can be computed and the
            // result is empty.
            InstanceDataCollection? first = before[counter];
            InstanceDataCollection? last = after[counter];
            if (first is null || last is null)
            {
                return rates;
            }

            foreach (InstanceData end in last.Values)
            {
                // Instances that appeared during the window have no start sample and are skipped,
                // as is the _Total aggregate.
                if (end.InstanceName != "_Total" && first.Contains(end.InstanceName))
                {
                    // Calculate uses the counter type of the samples, turning two raw counts into
                    // a per-second rate or an average time per operation.
                    rates[end.InstanceName] = CounterSample.Calculate(first[end.InstanceName].Sample, end.Sample);
                }
            }

            return rates;
        }

        /// <summary>
        /// GPU Engine instances are named "pid_..._luid_..._phys_0_eng_0_engtype_3D": the
        /// utilizations are added up per adapter (luid) and engine type, capped at 100, and each
        /// engine type shows its busiest adapter, busiest first.
        /// </summary>
        internal static List<PerformanceGpuSample> GroupGpuEngines(IReadOnlyDictionary<string, double> utilizations)
            => utilizations
                .GroupBy(engine => (Adapter: Hardware.WindowsGpuTelemetryReader.LuidOf(engine.Key),
                    Type: engine.Key.Contains("engtype_") ? engine.Key[(engine.Key.IndexOf("engtype_", StringComparison.Ordinal) + 8)..] : engine.Key))
                .Select(group => (group.Key.Type, Load: Math.Min(100, group.Sum(engine => engine.Value))))
                .GroupBy(adapter => adapter.Type)
                .Select(group => new PerformanceGpuSample(group.Key, group.Max(adapter => adapter.Load)))
                .OrderByDescending(engine => engine.UtilizationPercent).ThenBy(engine => engine.Engine).ToList();

        private static Dictionary<int, ProcessTime> ReadProcessTimes()
        {
            Dictionary<int, ProcessTime> times = [];
            // Each Process is disposed after reading; it is keyed by Id so the two readings can be
            // matched.
            foreach (Process process in Process.GetProcesses())
            {
                using (process)
                {
                    try
                    {
                        // Any of these properties can throw for a protected process or one that
                        // exits mid-read; the filter drops only that process.
                        times[process.Id] = new(process.ProcessName, process.TotalProcessorTime, process.WorkingSet64);
                    }
                    catch (Exception exception) when (exception is Win32Exception or InvalidOperationException or NotSupportedException)
                    {
                        // Protected processes deny their times; others end while being read.
                    }
                }
            }

            return times;
        }

        /// <summary>
        /// The processes seen at both ends of the window under the same name (the Idle process, id 0,
        /// left out), by their share of all logical processors, then by working set.
        /// </summary>
        internal static List<PerformanceProcessSample> RankProcesses(IReadOnlyDictionary<int, ProcessTime> before, IReadOnlyDictionary<int, ProcessTime> after, TimeSpan elapsed, int logicalProcessors, int count)
            => after
                .Where(process => process.Key != 0 && before.TryGetValue(process.Key, out ProcessTime start) && start.Name == process.Value.Name)
                .Select(process => new PerformanceProcessSample(
                    process.Value.Name,
                    process.Key,
                    Math.Clamp((process.Value.Cpu - before[process.Key].Cpu).TotalMilliseconds * 100 / (elapsed.TotalMilliseconds * Math.Max(1, logicalProcessors)), 0, 100),
                    (ulong)Math.Max(0, process.Value.WorkingSet)))
                .OrderByDescending(process => process.CpuPercent).ThenByDescending(process => process.WorkingSetBytes)
                .Take(count).ToList();

        /// <summary>
        /// Processor: 75 % warning, 90 % critical; memory in use: 80 % warning, 90 % critical;
        /// commit charge: 90 % warning; disk time per transfer: 20 ms warning, 50 ms critical; ping:
        /// no reply critical, any loss or an average of 150 ms warning; one process using half of
        /// all processors: warning.
        /// </summary>
        internal static List<PerformanceFinding> BuildFindings(double cpuPercent, double memoryUsedPercent, double committedPercent, IEnumerable<PerformanceDiskSample> disks, NetworkPingSummary? ping, PerformanceProcessSample? topProcess)
        {
            List<PerformanceFinding> findings = [];
            if (cpuPercent >= 75)
            {
                // For example, 82 % gives a Warning titled "CPU is busy", and 93 % gives a
                // Critical titled "CPU is saturated".
                findings.Add(new("CPU", cpuPercent >= 90 ? "Critical" : "Warning", cpuPercent >= 90 ? "CPU is saturated" : "CPU is busy", $"Processor time is {cpuPercent:0} %."));
            }

            if (memoryUsedPercent >= 80)
            {
                findings.Add(new("Memory", memoryUsedPercent >= 90 ? "Critical" : "Warning", "Memory pressure is high", $"{memoryUsedPercent:0} % of physical memory is in use; Windows pages out to disk."));
            }

            if (committedPercent >= 90)
            {
                // Only a warning level exists for commit charge; it can fire alongside the memory
                // in use finding.
                findings.Add(new("Memory", "Warning", "Commit charge near its limit", $"{committedPercent:0} % of the commit limit is used; programs may fail to allocate memory."));
            }

            // Each slow disk gets its own finding, so several disks can add several entries.
            foreach (PerformanceDiskSample disk in disks.Where(disk => disk.LatencyMilliseconds >= 20))
            {
                findings.Add(new("Disk", disk.LatencyMilliseconds >= 50 ? "Critical" : "Warning", $"Disk {disk.Name} is slow", $"A transfer takes {disk.LatencyMilliseconds:0} ms on average."));
            }

            // A summary with nothing sent adds no network finding.
            if (ping is { Sent: > 0 })
            {
                // Total loss is Critical; the else branch covers partial loss or high latency only
                // when some replies came back.
                if (ping.Received == 0)
                {
                    findings.Add(new("Network", "Critical", $"No reply from {ping.Target}", $"All {ping.Sent} echoes were lost."));
                }
                else if (ping.Failed > 0 || ping.AverageMilliseconds >= 150)
                {
                    findings.Add(new("Network", "Warning", $"Unsteady connection to {ping.Target}", $"{ping.Status}, {ping.AverageMilliseconds} ms on average."));
                }
            }

            // CpuPercent is a share of all logical processors, so 50 means half of the whole
            // machine, not of one core.
            if (topProcess is { CpuPercent: >= 50 })
            {
                findings.Add(new("Process", "Warning", $"{topProcess.Name} uses most of the CPU", $"Process {topProcess.Id} takes {topProcess.CpuPercent:0} % of all processors."));
            }

            return findings;
        }
    }
}
