// Plain stand-in for LibreHardwareMonitorLib, which is not served here. That library reads sensors
// through a kernel driver; this one holds only the members TemperatureMonitor uses and reports no
// hardware, so TemperatureMonitor falls back to its own Windows readers.
namespace LibreHardwareMonitor.Hardware;

public enum HardwareType
{
    Motherboard,
    Cpu,
    Memory,
    GpuNvidia,
    GpuAmd,
    GpuIntel,
    Storage,
    Network,
}

public enum SensorType
{
    Clock,
    Temperature,
    Load,
}

public interface ISensor
{
    string Name { get; }

    SensorType SensorType { get; }

    float? Value { get; }
}

public interface IHardware
{
    HardwareType HardwareType { get; }

    string Name { get; }

    IHardware[] SubHardware { get; }

    ISensor[] Sensors { get; }

    void Update();
}

/// <summary>
/// The sensor host. Open finds no hardware here, so Hardware stays empty.
/// </summary>
public class Computer
{
    public bool IsCpuEnabled { get; set; }

    public bool IsGpuEnabled { get; set; }

    public bool IsMotherboardEnabled { get; set; }

    public bool IsMemoryEnabled { get; set; }

    public bool IsStorageEnabled { get; set; }

    public bool IsNetworkEnabled { get; set; }

    public bool IsControllerEnabled { get; set; }

    public bool IsPsuEnabled { get; set; }

    public bool IsBatteryEnabled { get; set; }

    public IList<IHardware> Hardware { get; } = [];

    public void Open()
    {
    }

    public void Close()
    {
    }
}
