using System.Globalization;

namespace Hardware;

/// <summary>
/// One live reading as the telemetry lists show it; Celsius decides the colour.
/// </summary>
public sealed record TelemetryLine(string Name, float? Celsius, string Frequency, string Detail, string SensorLine)
{
    public string Temperature => LiveTelemetryText.Temperature(Celsius);
}

/// <summary>
/// Display texts of live CPU and GPU readings for the Hardware and GPU pages and the
/// temperature overlay.
/// </summary>
public static class LiveTelemetryText
{
    public static string Temperature(float? celsius) => celsius is float value ? $"{value:0} °C" : "Not reported";

    private static string Clock(float? mhz) => mhz is float value ? $"{value:0} MHz" : "not reported";

    private static string Percent(float? value) => value is float percent ? $"{percent:0}%" : "not reported";

    /// <summary>
    /// 0 below 80 °C or no reading, 1 from 80 °C (warm), 2 from 90 °C (hot).
    /// </summary>
    public static int Level(float? celsius) => celsius >= 90 ? 2 : celsius >= 80 ? 1 : 0;

    public static TelemetryLine ForCpu(CpuTelemetryReading reading) => new(
        reading.Name,
        reading.Celsius,
        $"Clock: {Clock(reading.DisplayClockMhz)}" + (reading.MaxClockMhz is float max ? $" (max {max:0} MHz)" : ""),
        $"Load: {Percent(reading.LoadPercent)}",
        reading.TemperatureSensor is { } sensor
            ? $"Temperature from {sensor}"
            : $"No CPU temperature sensor; {reading.ClockSensors.Count} clock and {reading.LoadSensors.Count} load readings");

    public static TelemetryLine ForGpu(GpuTemperatureReading reading) => new(
        reading.Name,
        reading.CoreCelsius,
        $"Core: {Clock(reading.CoreClockMhz)}, memory: {Clock(reading.MemoryClockMhz)}",
        $"Load: {Percent(reading.LoadPercent)}, hot spot: {Temperature(reading.HotSpotCelsius)}, memory: {Temperature(reading.MemoryCelsius)}"
            + (reading.DedicatedMemoryUsedBytes is ulong used ? $", VRAM used: {used / 1048576.0:0} MB" : ""),
        $"{reading.Vendor} · {reading.SensorName}");

    /// <summary>
    /// One line per CPU and GPU (temperature, clock, load) and the sample time.
    /// </summary>
    public static string Overlay(TemperatureSnapshot snapshot)
    {
        IEnumerable<string> lines = snapshot.CpuReadings
            .Select(cpu => $"CPU {cpu.Name}: {Temperature(cpu.Celsius)}, {Clock(cpu.DisplayClockMhz)}, load {Percent(cpu.LoadPercent)}")
            .Concat(snapshot.GpuReadings.Select(gpu =>
                $"GPU {gpu.Name}: {Temperature(gpu.CoreCelsius)} (hot spot {Temperature(gpu.HotSpotCelsius)}), {Clock(gpu.CoreClockMhz)}, load {Percent(gpu.LoadPercent)}"))
            .DefaultIfEmpty("No CPU or GPU sensor source");
        return string.Join(Environment.NewLine, lines) + Environment.NewLine + $"Updated {snapshot.SampleTime.ToString("T", CultureInfo.CurrentCulture)}";
    }
}
