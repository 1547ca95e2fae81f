namespace Hardware;

/// <summary>
/// One CPU's live clocks and load (MHz and percent); null where no source reported a value.
/// </summary>
public sealed record CpuTelemetryReading(
    string Name,
    float? AverageClockMhz,
    float? MaxClockMhz,
    float? BusClockMhz,
    float? LoadPercent,
    IReadOnlyList<SensorReading> ClockSensors,
    IReadOnlyList<SensorReading> LoadSensors)
{
    /// <summary>
    /// The average core clock, or the maximum when no average is known; null when neither is.
    /// </summary>
    public float? DisplayClockMhz => AverageClockMhz ?? MaxClockMhz;

    /// <summary>
    /// The package (or hottest) CPU temperature from the sensor library; null when none is read.
    /// </summary>
    public float? Celsius { get; init; }

    public string? TemperatureSensor { get; init; }
}

/// <summary>
/// One GPU's live temperatures (°C), clocks (MHz), load (percent) and memory in use; null where
/// no source reported a value.
/// </summary>
public sealed record GpuTemperatureReading(
    string Name,
    float? CoreCelsius,
    float? HotSpotCelsius,
    string SensorName,
    float? CoreClockMhz,
    float? MemoryClockMhz,
    float? ShaderClockMhz,
    float? LoadPercent,
    string Vendor,
    IReadOnlyList<SensorReading>? TemperatureSensors,
    IReadOnlyList<SensorReading>? ClockSensors,
    IReadOnlyList<SensorReading>? LoadSensors,
    float? MemoryCelsius)
{
    public ulong? DedicatedMemoryUsedBytes { get; init; }

    public ulong? SharedMemoryUsedBytes { get; init; }
}

public sealed record TemperatureSnapshot(
    IReadOnlyList<CpuTelemetryReading> CpuReadings,
    IReadOnlyList<GpuTemperatureReading> GpuReadings,
    DateTime SampleTime);

public sealed record SensorReading(string Name, float Value);
