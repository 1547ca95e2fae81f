using System.Globalization;
using System.Management;
using System.Text.RegularExpressions;
using SystemServices.Power;

namespace Hardware;

/// <summary>
/// Reads NVIDIA GPU temperature, clocks, load and memory in use through nvidia-smi.
/// </summary>
public static class NvidiaTemperatureReader
{
    internal const string Arguments = "--query-gpu=name,temperature.gpu,clocks.gr,clocks.mem,clocks.sm,utilization.gpu,memory.used --format=csv,noheader,nounits";

    private static bool unavailable;

    /// <summary>
    /// Never throws. Once nvidia-smi fails to start or exits with an error (no NVIDIA driver or
    /// GPU), it is not run again in this process and the result is empty.
    /// </summary>
    public static IReadOnlyList<GpuTemperatureReading> Read()
    {
        if (unavailable)
        {
            return [];
        }

        CommandResult result = PowerCommandRunner.Run("nvidia-smi", Arguments, 5000);
        unavailable = result.ExitCode != 0;
        return unavailable ? [] : Parse(result.Output);
    }

    /// <summary>
    /// One reading per CSV line of seven fields; "[N/A]" and other non-numbers become null, and
    /// memory.used (MiB) becomes bytes. Lines with fewer fields are skipped.
    /// </summary>
    internal static List<GpuTemperatureReading> Parse(string output)
    {
        List<GpuTemperatureReading> readings = [];
        foreach (string line in output.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            string[] fields = line.Split(',', StringSplitOptions.TrimEntries);
            if (fields.Length < 7)
            {
                continue;
            }

            float? Value(int index) => float.TryParse(fields[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : null;
            readings.Add(new GpuTemperatureReading(fields[0], Value(1), null, "nvidia-smi GPU temperature", Value(2), Value(3), Value(4), Value(5), "NVIDIA", null, null, null, null)
            {
                DedicatedMemoryUsedBytes = Value(6) is float mib ? (ulong)(mib * 1024 * 1024) : null
            });
        }

        return readings;
    }
}

/// <summary>
/// Reads GPU load and memory in use from the Windows GPU performance counters (GPU Engine and
/// GPU Adapter Memory), named by the DXGI adapter of the same LUID. Windows gives no GPU
/// temperature or clock here.
/// </summary>
public static partial class WindowsGpuTelemetryReader
{
    /// <summary>
    /// Never throws: a failure of DXGI or of the counters gives an empty result.
    /// </summary>
    public static IReadOnlyList<GpuTemperatureReading> Read()
    {
        try
        {
            List<GpuAdapter> adapters = GpuSnapshot.ReadAdapters();
            var engines = Query("GPUEngine", "UtilizationPercentage")
                .Select(row => (row.Name, Convert.ToSingle(row.Values[0], CultureInfo.InvariantCulture)));
            var memory = Query("GPUAdapterMemory", "DedicatedUsage", "SharedUsage")
                .Select(row => (row.Name, Convert.ToUInt64(row.Values[0], CultureInfo.InvariantCulture), Convert.ToUInt64(row.Values[1], CultureInfo.InvariantCulture)));
            return Build(adapters.Select(adapter => (adapter.Name, adapter.Vendor, adapter.Luid)), engines, memory);
        }
        catch
        {
            return [];
        }
    }

    private static List<(string Name, object[] Values)> Query(string counterClass, params string[] properties)
    {
        using ManagementObjectSearcher searcher = new($"SELECT Name, {string.Join(", ", properties)} FROM Win32_PerfFormattedData_GPUPerformanceCounters_{counterClass}");
        return searcher.Get().Cast<ManagementObject>()
            .Select(row => (row["Name"]?.ToString() ?? "", properties.Select(property => row[property] ?? 0).ToArray()))
            .ToList();
    }

    /// <summary>
    /// Per adapter: the load of each engine type is the sum over its processes' instances, and the
    /// GPU load is the busiest engine type (capped at 100), as Task Manager shows it; memory is
    /// summed over the adapter's memory instances. Instances are matched by the "luid_…" in their
    /// name; an adapter with no counter is left out.
    /// </summary>
    internal static List<GpuTemperatureReading> Build(
        IEnumerable<(string Name, string Vendor, string Luid)> adapters,
        IEnumerable<(string Instance, float Utilization)> engines,
        IEnumerable<(string Instance, ulong Dedicated, ulong Shared)> memory)
    {
        var engineList = engines.ToList();
        var memoryList = memory.ToList();
        List<GpuTemperatureReading> readings = [];
        foreach (var adapter in adapters)
        {
            var loads = engineList
                .Where(engine => LuidOf(engine.Instance) == adapter.Luid)
                .GroupBy(engine => EngineTypePattern().Match(engine.Instance) is { Success: true } match ? match.Groups[1].Value : "Other")
                .Select(group => new SensorReading(group.Key, Math.Min(100, group.Sum(engine => engine.Utilization))))
                .ToList();
            var used = memoryList.Where(row => LuidOf(row.Instance) == adapter.Luid).ToList();
            if (loads.Count == 0 && used.Count == 0)
            {
                continue;
            }

            readings.Add(new GpuTemperatureReading(adapter.Name, null, null, "Windows GPU counters", null, null, null,
                loads.Count == 0 ? null : loads.Max(load => load.Value), adapter.Vendor, null, null, loads, null)
            {
                DedicatedMemoryUsedBytes = used.Count == 0 ? null : (ulong)used.Sum(row => (decimal)row.Dedicated),
                SharedMemoryUsedBytes = used.Count == 0 ? null : (ulong)used.Sum(row => (decimal)row.Shared)
            });
        }

        return readings;
    }

    internal static string? LuidOf(string instance) =>
        LuidPattern().Match(instance) is { Success: true } match ? match.Groups[1].Value.ToUpperInvariant().Replace("0X", "0x") : null;

    [GeneratedRegex("luid_(0x[0-9a-f]{8}_0x[0-9a-f]{8})", RegexOptions.IgnoreCase)]
    private static partial Regex LuidPattern();

    [GeneratedRegex("engtype_(.+)$")]
    private static partial Regex EngineTypePattern();
}
