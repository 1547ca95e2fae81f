/*
 * Collects CPU and GPU clocks, loads and temperatures from a LibreHardwareMonitor Computer that
 * the constructor opens with only CPU, GPU and motherboard hardware enabled and then updates
 * twice. Read works under one lock. It returns the cached snapshot if that is under 500 ms old;
 * otherwise it updates every hardware node recursively and builds CPU and GPU readings into a new
 * snapshot. CPU readings choose sensors by preferred names, then take missing clocks and loads
 * from WMI Win32_Processor and processor-information performance counters. GPU readings are
 * completed from two other readers, matched by vendor-stripped name. Dispose closes the Computer
 * once, and any Read after that throws.
 */
using LibreHardwareMonitor.Hardware;

namespace Hardware;

/// <summary>
/// Reads temperature sensors exposed by LibreHardwareMonitor's built-in Windows drivers.
/// </summary>
public sealed class TemperatureMonitor : IDisposable
{
    /// <summary>
    /// Guards computer, lastSnapshot and disposed, so Read and Dispose never run at the same time
    /// and a snapshot is never built on a closed Computer.
    /// </summary>
    private readonly object sync = new();
    private readonly Computer computer;
    /// <summary>
    /// Null until the first successful Read; after that it holds the object returned to callers
    /// within the cache window.
    /// </summary>
    private TemperatureSnapshot? lastSnapshot;
    private bool disposed;

    public TemperatureMonitor()
    {
        // Motherboard nodes are enabled, so Read and WarmUpSensors update them, but neither reader
        // selects them: ReadCpuTelemetry keeps only HardwareType.Cpu and ReadGpuTelemetry keeps
        // only the three GPU types.
        computer = new Computer
        {
            IsCpuEnabled = true,
            IsGpuEnabled = true,
            IsMotherboardEnabled = true,
            IsMemoryEnabled = false,
            IsStorageEnabled = false,
            IsNetworkEnabled = false,
            IsControllerEnabled = false,
            IsBatteryEnabled = false,
            IsPsuEnabled = false
        };

        // Open must come before the warm-up, because UpdateHardware walks computer.Hardware, which
        // is filled by Open.
        computer.Open();
        // Makes the constructor block for at least 150 ms (two 75 ms sleeps).
        WarmUpSensors();
    }

    public TemperatureSnapshot Read()
    {
        lock (sync)
        {
            // Checked inside the lock, so a Dispose on another thread cannot close the Computer
            // between this check and the updates below.
            ObjectDisposedException.ThrowIf(disposed, this);

            // Read returns the cached snapshot while its sample time is within 500 ms of the clock.
            // Callers polling faster than that get the same object, and the hardware is not
            // updated again; a clock set back (daylight saving time ending) reads it again.
            if (lastSnapshot is not null && (DateTime.Now - lastSnapshot.SampleTime).Duration() < TimeSpan.FromMilliseconds(500))
            {
                return lastSnapshot;
            }

            // Every node is updated before any sensor value is read, so CPU and GPU readings in
            // one snapshot come from the same refresh.
            foreach (var hardware in computer.Hardware)
            {
                UpdateHardware(hardware);
            }

            // Each uncached Read also runs the WMI queries inside ReadCpuTelemetry and calls both
            // GPU fallback readers, even when the primary sensors already supplied every value.
            var cpuReadings = ReadCpuTelemetry();
            var gpuReadings = ReadGpuTelemetry();
            // The sample time is taken after all reads, so the 500 ms window is measured from when
            // collection finished.
            lastSnapshot = new TemperatureSnapshot(cpuReadings, gpuReadings, DateTime.Now);
            return lastSnapshot;
        }
    }

    public void Dispose()
    {
        lock (sync)
        {
            // A second Dispose returns without closing again.
            if (disposed)
            {
                return;
            }

            computer.Close();
            // Set only after Close returns; if Close throws, the object stays usable and a later
            // Dispose tries again.
            disposed = true;
        }
    }

    private List<CpuTelemetryReading> ReadCpuTelemetry()
    {
        var result = new List<CpuTelemetryReading>();

        foreach (var cpu in computer.Hardware.Where(hardware => hardware.HardwareType == HardwareType.Cpu))
        {
            // Clocks must lie strictly between 0 and 100000 and loads between 0 and 100 inclusive;
            // sensors outside these ranges, or with no value, are dropped here.
            var allClocks = GetSensors(cpu, SensorType.Clock).Where(sensor => IsValidClock(sensor.Value)).ToList();
            var allLoads = GetSensors(cpu, SensorType.Load).Where(sensor => IsValidPercent(sensor.Value)).ToList();
            // If no clock passes the core filter, every clock is a bus, memory, fabric or uncore
            // sensor, and the fallback admits all of them except bus ones. For example, "Bus
            // Speed" plus "Fabric" gives core clocks ["Fabric"].
            var cpuCoreClocks = allClocks.Where(sensor => IsCpuCoreClockSensor(sensor.Name)).ToList();
            if (cpuCoreClocks.Count == 0)
            {
                cpuCoreClocks = allClocks.Where(sensor => !IsCpuBusClockSensor(sensor.Name)).ToList();
            }
            // The first clock whose name contains "Bus" or "BCLK" becomes the bus clock; it is
            // also still included in the ClockSensors list passed below.
            var cpuBusClock = allClocks.FirstOrDefault(sensor => IsCpuBusClockSensor(sensor.Name));
            var temperatures = GetSensors(cpu, SensorType.Temperature).Where(sensor => IsValidTemperature(sensor.Value)).ToList();
            // Names are tried in the order given; if none matches exactly, the hottest valid
            // sensor is used. For example, "Core #1" at 60 and "Core #2" at 72 with no preferred
            // name gives 72.
            var package = FindPreferredSensor(temperatures, "CPU Package", "Core (Tctl/Tdie)", "Core Average") ??
                          temperatures.OrderByDescending(sensor => sensor.Value).FirstOrDefault();
            // With no exact name match, the highest valid load sensor is taken as the total.
            var cpuTotalLoad = FindPreferredSensor(allLoads, "CPU Total", "CPU Package", "Total") ??
                               allLoads.OrderByDescending(sensor => sensor.Value).FirstOrDefault();

            // A CPU with no usable clock, load or temperature is left out entirely, which lets a Windows
            // fallback stand in for it later.
            if (cpuCoreClocks.Count == 0 && cpuBusClock is null && cpuTotalLoad is null && package is null)
            {
                continue;
            }

            // The average and maximum cover only the chosen core clocks, while the two sensor
            // lists hold every valid clock and load, bus included.
            result.Add(new CpuTelemetryReading(
                cpu.Name,
                AverageValue(cpuCoreClocks),
                MaxValue(cpuCoreClocks),
                cpuBusClock?.Value,
                cpuTotalLoad?.Value,
                ToSensorReadings(allClocks),
                ToSensorReadings(allLoads))
            {
                Celsius = package?.Value,
                TemperatureSensor = package?.Name
            });
        }

        return MergeCpuFallbackTelemetry(result);
    }

    private static List<CpuTelemetryReading> MergeCpuFallbackTelemetry(List<CpuTelemetryReading> readings)
    {
        return MergeCpuFallbackTelemetry(readings, ReadWindowsCpuFallbacks());
    }

    /// <summary>
    /// Pairs each primary reading with at most one fallback and replaces only null values and empty
    /// sensor lists. Fallbacks left unpaired are appended when they carry live data. Temperature
    /// and bus clock are never taken from a fallback.
    /// </summary>
    private static List<CpuTelemetryReading> MergeCpuFallbackTelemetry(
        List<CpuTelemetryReading> readings,
        IReadOnlyList<CpuTelemetryReading> fallbacks)
    {
        if (fallbacks.Count == 0)
        {
            return readings;
        }

        // Marks fallbacks already paired, so no fallback fills two readings and none is both
        // merged and appended.
        var usedFallbacks = new bool[fallbacks.Count];
        for (var index = 0; index < readings.Count; index++)
        {
            var reading = readings[index];
            var fallback = FindCpuFallback(reading, fallbacks, usedFallbacks, index);
            if (fallback is null)
            {
                continue;
            }

            // The with-expression keeps Name, Celsius, TemperatureSensor and the bus clock from
            // the primary reading.
            readings[index] = reading with
            {
                AverageClockMhz = reading.AverageClockMhz ?? fallback.AverageClockMhz,
                MaxClockMhz = reading.MaxClockMhz ?? fallback.MaxClockMhz,
                LoadPercent = reading.LoadPercent ?? fallback.LoadPercent,
                ClockSensors = reading.ClockSensors.Count == 0 ? fallback.ClockSensors : reading.ClockSensors,
                LoadSensors = reading.LoadSensors.Count == 0 ? fallback.LoadSensors : reading.LoadSensors
            };
        }

        for (var index = 0; index < fallbacks.Count; index++)
        {
            // Appends fallbacks that were never paired, which covers processors the primary source
            // left out because they had no usable sensors.
            if (usedFallbacks[index] || !HasLiveCpuTelemetry(fallbacks[index]))
            {
                continue;
            }

            readings.Add(fallbacks[index]);
        }

        return readings;
    }

    /// <summary>
    /// Chooses, in order: the first unused fallback whose normalized name contains or is contained
    /// in the reading's; else the unused fallback at the reading's own position; else the first
    /// unused one; else null. So while any fallback is unused, every reading gets one.
    /// </summary>
    private static CpuTelemetryReading? FindCpuFallback(
        CpuTelemetryReading reading,
        IReadOnlyList<CpuTelemetryReading> fallbacks,
        bool[] usedFallbacks,
        int preferredIndex)
    {
        var matchedIndex = -1;
        for (var index = 0; index < fallbacks.Count; index++)
        {
            if (usedFallbacks[index])
            {
                continue;
            }

            var normalizedReading = NormalizeCpuName(reading.Name);
            var normalizedFallback = NormalizeCpuName(fallbacks[index].Name);
            // Empty normalized names skip name matching; a name of just "CPU" normalizes to "" and
            // falls through to positional pairing.
            if (normalizedReading.Length > 0 &&
                normalizedFallback.Length > 0 &&
                (normalizedReading.Contains(normalizedFallback, StringComparison.OrdinalIgnoreCase) ||
                 normalizedFallback.Contains(normalizedReading, StringComparison.OrdinalIgnoreCase)))
            {
                matchedIndex = index;
                break;
            }
        }

        if (matchedIndex < 0 && preferredIndex < fallbacks.Count && !usedFallbacks[preferredIndex])
        {
            matchedIndex = preferredIndex;
        }

        if (matchedIndex < 0)
        {
            // Array.FindIndex returns -1 when every fallback is used, which leads to the null
            // return.
            matchedIndex = Array.FindIndex(usedFallbacks, used => !used);
        }

        if (matchedIndex < 0)
        {
            return null;
        }

        usedFallbacks[matchedIndex] = true;
        return fallbacks[matchedIndex];
    }

    /// <summary>
    /// Removes the markers case-insensitively wherever they appear and trims only the ends.
    /// "Model(TM) 9 CPU @ 3.6GHz" becomes "Model 9  @ 3.6GHz", which contains "Model 9", so those
    /// two names match.
    /// </summary>
    private static string NormalizeCpuName(string name)
    {
        return name
            .Replace("(R)", "", StringComparison.OrdinalIgnoreCase)
            .Replace("(TM)", "", StringComparison.OrdinalIgnoreCase)
            .Replace("CPU", "", StringComparison.OrdinalIgnoreCase)
            .Replace("Processor", "", StringComparison.OrdinalIgnoreCase)
            .Trim();
    }

    /// <summary>
    /// Decides whether an unpaired fallback is worth appending: it needs a display clock, a load,
    /// or at least one clock or load sensor.
    /// </summary>
    private static bool HasLiveCpuTelemetry(CpuTelemetryReading reading)
    {
        return reading.DisplayClockMhz is not null ||
               reading.LoadPercent is not null ||
               reading.ClockSensors.Count > 0 ||
               reading.LoadSensors.Count > 0;
    }

    /// <summary>
    /// Builds one reading per Win32_Processor row. Performance-counter clocks and loads are
    /// preferred; the WMI CurrentClockSpeed and LoadPercentage are used only when the counters gave
    /// none. If no row produced a reading, a single aggregate "Windows CPU fallback" entry is
    /// returned instead.
    /// </summary>
    private static List<CpuTelemetryReading> ReadWindowsCpuFallbacks()
    {
        var result = new List<CpuTelemetryReading>();
        var allClocks = new List<SensorReading>();
        var allLoads = new List<SensorReading>();
        // Read before the WMI query and outside its try; that method catches its own failures and
        // returns an empty dictionary at worst.
        var processorCounterGroups = ReadWindowsProcessorCounterGroups();

        // Any exception ends the loop, and readings added before it are kept.
        try
        {
            using var searcher = new System.Management.ManagementObjectSearcher(
                "root\\CIMV2",
                "SELECT DeviceID, Name, SocketDesignation, CurrentClockSpeed, MaxClockSpeed, LoadPercentage FROM Win32_Processor");
            using var processors = searcher.Get();
            var index = 0;
            foreach (System.Management.ManagementObject item in processors)
            {
                using var processor = item;
                index++;
                // The name default counts from 1, while the DeviceID default counts from 0, so the
                // first nameless processor becomes "CPU 1" with device "CPU0".
                var name = processor["Name"]?.ToString() ?? $"CPU {index}";
                var deviceId = processor["DeviceID"]?.ToString() ?? $"CPU{index - 1}";
                var socket = processor["SocketDesignation"]?.ToString() ?? deviceId;
                // The zero-based processor ordinal is used as the counter group key. When only one
                // group exists, every processor gets that same group's counters.
                var counters = FindWindowsProcessorCounterGroup(processorCounterGroups, index - 1);
                var clocks = new List<SensorReading>();
                var loads = new List<SensorReading>();
                var displayClocks = new List<SensorReading>();

                if (counters is not null)
                {
                    clocks.AddRange(counters.Clocks);
                    loads.AddRange(counters.Loads);
                    displayClocks.AddRange(counters.Clocks);
                }

                // CurrentClockSpeed is not range-checked, unlike counter clocks; it feeds both the
                // sensor list and the display average.
                if (displayClocks.Count == 0 && TryReadFloat(processor["CurrentClockSpeed"], out var currentClock))
                {
                    var reading = new SensorReading($"{socket} current clock", currentClock);
                    clocks.Add(reading);
                    displayClocks.Add(reading);
                }

                // The max clock goes only into the sensor list, never into displayClocks, so it
                // does not affect the reported average or maximum.
                if (TryReadFloat(processor["MaxClockSpeed"], out var maxClock))
                {
                    clocks.Add(new SensorReading($"{socket} max clock", maxClock));
                }

                if (loads.Count == 0 && TryReadFloat(processor["LoadPercentage"], out var load) && IsValidPercent(load))
                {
                    loads.Add(new SensorReading($"{socket} load", load));
                }

                // These totals feed only the aggregate entry below; that entry can end up with
                // null values and empty lists when nothing was gathered.
                allClocks.AddRange(clocks);
                allLoads.AddRange(loads);
                result.Add(new CpuTelemetryReading(
                    name,
                    displayClocks.Count == 0 ? null : displayClocks.Average(sensor => sensor.Value),
                    displayClocks.Count == 0 ? null : displayClocks.Max(sensor => sensor.Value),
                    null,
                    loads.Count == 0 ? null : loads.Average(sensor => sensor.Value),
                    clocks,
                    loads));
            }
        }
        catch
        {
            // WMI fallback is best-effort. LibreHardwareMonitor remains the primary source.
        }

        if (result.Count == 0)
        {
            result.Add(new CpuTelemetryReading(
                "Windows CPU fallback",
                allClocks.Count == 0 ? null : allClocks.Average(sensor => sensor.Value),
                allClocks.Count == 0 ? null : allClocks.Max(sensor => sensor.Value),
                null,
                allLoads.Count == 0 ? null : allLoads.Average(sensor => sensor.Value),
                allClocks,
                allLoads));
        }

        return result;
    }

    /// <summary>
    /// Groups per-logical-processor counter rows by processor group. Each row contributes at most
    /// one clock (ActualFrequency, else ProcessorFrequency) and at most one load
    /// (PercentProcessorTime, else PercentProcessorUtility), and each value must pass the same
    /// range checks as sensor values.
    /// </summary>
    private static Dictionary<int, WindowsProcessorCounterGroup> ReadWindowsProcessorCounterGroups()
    {
        var groups = new Dictionary<int, WindowsProcessorCounterGroup>();

        try
        {
            using var searcher = new System.Management.ManagementObjectSearcher(
                "root\\CIMV2",
                "SELECT * FROM Win32_PerfFormattedData_Counters_ProcessorInformation");
            using var results = searcher.Get();
            foreach (System.Management.ManagementObject item in results)
            {
                using var counter = item;
                var instance = TryReadStringProperty(counter, "Name") ?? "";
                // Skips unnamed rows and the overall and per-group total rows, so that only
                // per-processor instances are collected.
                if (instance.Length == 0 ||
                    instance.Equals("_Total", StringComparison.OrdinalIgnoreCase) ||
                    instance.EndsWith(",_Total", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                // For example, "1,5" goes to group 1, while "5" or "x,2" fall back to group 0.
                var groupIndex = ParseProcessorGroupIndex(instance);
                if (!groups.TryGetValue(groupIndex, out var group))
                {
                    group = new WindowsProcessorCounterGroup();
                    groups[groupIndex] = group;
                }

                if (TryReadFloatProperty(counter, "ActualFrequency", out var actualFrequency) &&
                    IsValidClock(actualFrequency))
                {
                    group.Clocks.Add(new SensorReading($"{instance} actual clock", actualFrequency));
                }
                else if (TryReadFloatProperty(counter, "ProcessorFrequency", out var processorFrequency) &&
                         IsValidClock(processorFrequency))
                {
                    group.Clocks.Add(new SensorReading($"{instance} processor clock", processorFrequency));
                }

                if (TryReadFloatProperty(counter, "PercentProcessorTime", out var processorTime) &&
                    IsValidPercent(processorTime))
                {
                    group.Loads.Add(new SensorReading($"{instance} processor time", processorTime));
                }
                else if (TryReadFloatProperty(counter, "PercentProcessorUtility", out var processorUtility) &&
                         IsValidPercent(processorUtility))
                {
                    group.Loads.Add(new SensorReading($"{instance} processor utility", processorUtility));
                }
            }
        }
        catch
        {
            // Per-core performance counters are only fallback telemetry.
        }

        return groups;
    }

    /// <summary>
    /// Returns the exact group, or the only group when just one exists, or null, so on a
    /// single-group machine every processor index shares it.
    /// </summary>
    private static WindowsProcessorCounterGroup? FindWindowsProcessorCounterGroup(
        IReadOnlyDictionary<int, WindowsProcessorCounterGroup> groups,
        int index)
    {
        if (groups.TryGetValue(index, out var exactGroup))
        {
            return exactGroup;
        }

        return groups.Count == 1 ? groups.Values.First() : null;
    }

    private static int ParseProcessorGroupIndex(string name)
    {
        var separator = name.IndexOf(',');
        // Zero covers both a missing comma and a leading comma.
        if (separator <= 0)
        {
            return 0;
        }

        return int.TryParse(name.Substring(0, separator), out var parsed) ? parsed : 0;
    }

    /// <summary>
    /// A missing property makes the indexer throw; turning that into false keeps one absent counter
    /// from ending the whole query loop.
    /// </summary>
    private static bool TryReadFloatProperty(System.Management.ManagementBaseObject source, string name, out float result)
    {
        try
        {
            return TryReadFloat(source[name], out result);
        }
        catch
        {
            result = 0;
            return false;
        }
    }

    /// <summary>
    /// Returns null instead of throwing when the property is absent, which the caller then treats
    /// as an empty name and skips.
    /// </summary>
    private static string? TryReadStringProperty(System.Management.ManagementBaseObject source, string name)
    {
        try
        {
            return source[name]?.ToString();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Mutable holder that ReadWindowsProcessorCounterGroups fills row by row for one processor
    /// group.
    /// </summary>
    private sealed class WindowsProcessorCounterGroup
    {
        public List<SensorReading> Clocks { get; } = new();

        public List<SensorReading> Loads { get; } = new();
    }

    /// <summary>
    /// Builds one reading per AMD, Intel or NVIDIA GPU node, then merges the two fallback readers'
    /// results into the list.
    /// </summary>
    private List<GpuTemperatureReading> ReadGpuTelemetry()
    {
        var result = new List<GpuTemperatureReading>();

        foreach (var gpu in computer.Hardware.Where(IsGpu))
        {
            var temperatureSensors = GetSensors(gpu, SensorType.Temperature)
                .Where(sensor => IsValidTemperature(sensor.Value))
                .ToList();

            // If no core name matches, the first valid temperature stands in for the core; only
            // when none is valid does SensorName become "No temperature sensor".
            var core = FindPreferredSensor(temperatureSensors, "GPU Core", "GPU Temperature", "Core")
                       ?? temperatureSensors.FirstOrDefault();
            // Hot spot has no fallback, so it stays null unless one of these exact names exists.
            var hotSpot = FindPreferredSensor(temperatureSensors, "GPU Hot Spot", "Hot Spot", "GPU Junction");
            // The substring pass catches names such as "GPU Memory Hot Spot": "Memory Junction" is
            // not in it, but "Memory" is.
            var memory = FindPreferredSensor(temperatureSensors, "GPU Memory Junction", "Memory Junction", "GPU Memory", "Memory", "GPU VRAM", "VRAM")
                         ?? FindSensorContaining(temperatureSensors, "Memory Junction", "Memory", "VRAM");
            var clockSensors = GetSensors(gpu, SensorType.Clock)
                .Where(sensor => IsValidClock(sensor.Value))
                .ToList();
            // The core clock falls back to the first valid clock; the memory and shader clocks
            // require exact names.
            var coreClock = FindPreferredSensor(clockSensors, "GPU Core", "GPU Graphics", "Graphics", "Core")
                            ?? clockSensors.FirstOrDefault();
            var memoryClock = FindPreferredSensor(clockSensors, "GPU Memory", "Memory");
            var shaderClock = FindPreferredSensor(clockSensors, "GPU Shader", "Shader");
            var loadSensors = GetSensors(gpu, SensorType.Load)
                .Where(sensor => IsValidPercent(sensor.Value))
                .ToList();
            // With no exact name match, the highest valid load is used.
            var load = FindPreferredSensor(loadSensors, "GPU Core", "GPU Total", "D3D 3D", "3D")
                       ?? loadSensors.OrderByDescending(sensor => sensor.Value).FirstOrDefault();

            result.Add(new GpuTemperatureReading(
                gpu.Name,
                core?.Value,
                hotSpot?.Value,
                core?.Name ?? "No temperature sensor",
                coreClock?.Value,
                memoryClock?.Value,
                shaderClock?.Value,
                load?.Value,
                HardwareVendor(gpu),
                ToSensorReadings(temperatureSensors),
                ToSensorReadings(clockSensors),
                ToSensorReadings(loadSensors),
                memory?.Value));
        }

        // The NVIDIA reader's results are merged first, so for fields still null its values take
        // precedence over the Windows telemetry reader's.
        MergeNvidiaFallback(result, NvidiaTemperatureReader.Read());
        MergeGpuFallback(result, WindowsGpuTelemetryReader.Read());
        return result;
    }

    private static void MergeNvidiaFallback(List<GpuTemperatureReading> result, IEnumerable<GpuTemperatureReading> fallback)
    {
        MergeGpuFallback(result, fallback);
    }

    /// <summary>
    /// Appends readings that have no name match; for a match it fills only null values, empty
    /// sensor lists and an "Unknown" vendor. A later fallback can also match an entry appended by
    /// an earlier one. Two cards with the same name both match the first entry, so the second
    /// fallback reading only fills what is still null there.
    /// </summary>
    private static void MergeGpuFallback(List<GpuTemperatureReading> result, IEnumerable<GpuTemperatureReading> fallback)
    {
        foreach (var reading in fallback)
        {
            var existingIndex = result.FindIndex(existing => IsSameGpu(existing.Name, reading.Name));
            if (existingIndex < 0)
            {
                result.Add(reading);
                continue;
            }

            var existing = result[existingIndex];
            result[existingIndex] = existing with
            {
                CoreCelsius = existing.CoreCelsius ?? reading.CoreCelsius,
                HotSpotCelsius = existing.HotSpotCelsius ?? reading.HotSpotCelsius,
                SensorName = existing.CoreCelsius is null ? reading.SensorName : existing.SensorName,
                CoreClockMhz = existing.CoreClockMhz ?? reading.CoreClockMhz,
                MemoryClockMhz = existing.MemoryClockMhz ?? reading.MemoryClockMhz,
                ShaderClockMhz = existing.ShaderClockMhz ?? reading.ShaderClockMhz,
                LoadPercent = existing.LoadPercent ?? reading.LoadPercent,
                Vendor = existing.Vendor == "Unknown" ? reading.Vendor : existing.Vendor,
                TemperatureSensors = existing.TemperatureSensors?.Count > 0 ? existing.TemperatureSensors : reading.TemperatureSensors,
                ClockSensors = existing.ClockSensors?.Count > 0 ? existing.ClockSensors : reading.ClockSensors,
                LoadSensors = existing.LoadSensors?.Count > 0 ? existing.LoadSensors : reading.LoadSensors,
                MemoryCelsius = existing.MemoryCelsius ?? reading.MemoryCelsius,
                DedicatedMemoryUsedBytes = existing.DedicatedMemoryUsedBytes ?? reading.DedicatedMemoryUsedBytes,
                SharedMemoryUsedBytes = existing.SharedMemoryUsedBytes ?? reading.SharedMemoryUsedBytes
            };
        }
    }

    private static bool IsSameGpu(string first, string second)
    {
        return NormalizeGpuName(first).Equals(NormalizeGpuName(second), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Removes the vendor words with their trailing space anywhere in the name, so "NVIDIA GeForce
    /// X" and "GeForce X" compare equal.
    /// </summary>
    private static string NormalizeGpuName(string name)
    {
        return name.Replace("NVIDIA ", "", StringComparison.OrdinalIgnoreCase)
            .Replace("AMD ", "", StringComparison.OrdinalIgnoreCase)
            .Replace("Intel ", "", StringComparison.OrdinalIgnoreCase)
            .Trim();
    }

    /// <summary>
    /// Yields the node's own sensors first, then the sub-hardware sensors depth-first. The result
    /// is lazy, so it is re-walked each time it is enumerated; the callers materialize it with
    /// ToList.
    /// </summary>
    private static IEnumerable<ISensor> GetSensors(IHardware hardware, SensorType sensorType)
    {
        return hardware.Sensors
            .Where(sensor => sensor.SensorType == sensorType)
            .Concat(hardware.SubHardware.SelectMany(child => GetSensors(child, sensorType)));
    }

    private static string HardwareVendor(IHardware hardware)
    {
        return hardware.HardwareType switch
        {
            HardwareType.GpuNvidia => "NVIDIA",
            HardwareType.GpuAmd => "AMD",
            HardwareType.GpuIntel => "Intel",
            _ => hardware.HardwareType.ToString()
        };
    }

    /// <summary>
    /// Priority follows the order of preferredNames, not sensor order. The first name that has any
    /// exact case-insensitive match wins, and among sensors with the same name the first one
    /// enumerated is returned.
    /// </summary>
    private static ISensor? FindPreferredSensor(IEnumerable<ISensor> sensors, params string[] preferredNames)
    {
        foreach (var name in preferredNames)
        {
            var sensor = sensors.FirstOrDefault(sensor => sensor.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (sensor is not null)
            {
                return sensor;
            }
        }

        return null;
    }

    /// <summary>
    /// Like FindPreferredSensor, but matches substrings, with nameParts order as the priority.
    /// </summary>
    private static ISensor? FindSensorContaining(IEnumerable<ISensor> sensors, params string[] nameParts)
    {
        foreach (var namePart in nameParts)
        {
            var sensor = sensors.FirstOrDefault(sensor => sensor.Name.Contains(namePart, StringComparison.OrdinalIgnoreCase));
            if (sensor is not null)
            {
                return sensor;
            }
        }

        return null;
    }

    private static bool IsGpu(IHardware hardware)
    {
        return hardware.HardwareType is HardwareType.GpuAmd or HardwareType.GpuIntel or HardwareType.GpuNvidia;
    }

    private static bool IsValidTemperature(float? value)
    {
        // Both bounds are exclusive, so a reading of exactly 0 counts as absent; a null value
        // fails the pattern.
        return value is > 0 and < 150;
    }

    private static bool IsValidClock(float? value)
    {
        return value is > 0 and < 100000;
    }

    private static bool IsValidPercent(float? value)
    {
        // Both bounds are inclusive, so an idle 0% load is kept.
        return value is >= 0 and <= 100;
    }

    /// <summary>
    /// Convert.ToSingle throws for values it cannot convert, and those exceptions become false with
    /// result 0.
    /// </summary>
    private static bool TryReadFloat(object? value, out float result)
    {
        try
        {
            if (value is null)
            {
                result = 0;
                return false;
            }

            result = Convert.ToSingle(value);
            return true;
        }
        catch
        {
            result = 0;
            return false;
        }
    }

    /// <summary>
    /// A core clock is any clock whose name does not mark it as bus, memory, fabric or uncore.
    /// </summary>
    private static bool IsCpuCoreClockSensor(string name)
    {
        return !IsCpuBusClockSensor(name) &&
            !name.Contains("Memory", StringComparison.OrdinalIgnoreCase) &&
            !name.Contains("Fabric", StringComparison.OrdinalIgnoreCase) &&
            !name.Contains("Uncore", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsCpuBusClockSensor(string name)
    {
        return name.Contains("Bus", StringComparison.OrdinalIgnoreCase) ||
            name.Contains("BCLK", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Skips sensors without a value and returns null rather than throwing when none remain.
    /// </summary>
    private static float? AverageValue(IEnumerable<ISensor> sensors)
    {
        var values = sensors
            .Where(sensor => sensor.Value.HasValue)
            .Select(sensor => sensor.Value!.Value)
            .ToList();
        return values.Count == 0 ? null : values.Average();
    }

    private static float? MaxValue(IEnumerable<ISensor> sensors)
    {
        var values = sensors
            .Where(sensor => sensor.Value.HasValue)
            .Select(sensor => sensor.Value!.Value)
            .ToList();
        return values.Count == 0 ? null : values.Max();
    }

    /// <summary>
    /// Copies each name and its current value, so later hardware updates do not change a snapshot
    /// already returned.
    /// </summary>
    private static IReadOnlyList<SensorReading> ToSensorReadings(IEnumerable<ISensor> sensors)
    {
        return sensors
            .Where(sensor => sensor.Value.HasValue)
            .Select(sensor => new SensorReading(sensor.Name, sensor.Value!.Value))
            .ToList();
    }

    /// <summary>
    /// Runs two full update passes with a 75 ms pause after each before the constructor returns.
    /// </summary>
    private void WarmUpSensors()
    {
        for (var pass = 0; pass < 2; pass++)
        {
            foreach (var hardware in computer.Hardware)
            {
                UpdateHardware(hardware);
            }

            Thread.Sleep(75);
        }
    }

    /// <summary>
    /// Updates the parent before its children, recursing through all sub-hardware.
    /// </summary>
    private static void UpdateHardware(IHardware hardware)
    {
        hardware.Update();

        foreach (var child in hardware.SubHardware)
        {
            UpdateHardware(child);
        }
    }
}
