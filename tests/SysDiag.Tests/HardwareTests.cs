/*
 * Mixes one live read of the current machine with pure helpers. For OverviewInfo the assertions
 * only check rules that hold on any hardware. The helpers cover telemetry text, memory profile
 * evaluation, TPM and Secure Boot descriptions, parsing of GPU tool CSV output and per-LUID
 * aggregation of Windows GPU performance counters.
 */
using Hardware;
using SystemServices.Overview;

namespace SysDiag.Tests;

public class HardwareTests
{
    [Fact]
    public void Overview_keeps_each_source_or_its_reason_and_lists_only_devices_with_problems()
    {
        // Reads the real machine. Each source is checked to hold either data or an error text, and
        // the problem device list may hold no device with configuration code 0.
        OverviewInfo info = new();

        Assert.Equal(info.Storage is null, info.StorageError is not null);
        Assert.Equal(info.Devices is null, info.DeviceError is not null);
        Assert.DoesNotContain(info.ProblemDevices, device => device.ConfigCode == 0);
        // The overview keeps at most eight recent events.
        Assert.InRange(info.RecentEvents.Count, 0, 8);
    }

    [Fact]
    public void Temperature_overlay_has_a_line_per_cpu_and_gpu_and_the_sample_time_or_says_there_is_no_source()
    {
        DateTime at = new(2024, 5, 1, 12, 0, 0);
        CpuTelemetryReading cpu = new("Ryzen 7", 3000, 4000, null, 12.4f, [], []) { Celsius = 61 };
        GpuTemperatureReading gpu = new("RTX 3080", 54, null, "nvidia-smi", 1710, null, null, 97, "NVIDIA", null, null, null, null);

        // A null hot-spot value prints "Not reported", and a load of 12.4 is shown as 12%. The
        // last line is the sample time in long time format.
        Assert.Equal(string.Join(Environment.NewLine, "CPU Ryzen 7: 61 °C, 3000 MHz, load 12%", "GPU RTX 3080: 54 °C (hot spot Not reported), 1710 MHz, load 97%", $"Updated {at:T}"),
            LiveTelemetryText.Overlay(new([cpu], [gpu], at)));
        Assert.StartsWith("No CPU or GPU sensor source", LiveTelemetryText.Overlay(new([], [], at)));
    }

    [Theory]
    [InlineData("DDR4", 3600, 3600, "XMP/EXPO profile active")]
    [InlineData("DDR4", 3000, 2400, "XMP/EXPO profile active")]
    [InlineData("DDR5", 4800, 6000, "Running below rated speed")]
    [InlineData("DDR4", 3200, 3200, "JEDEC default")]
    [InlineData("LPDDR5", 6400, 6400, "Fixed (soldered LPDDR)")]
    [InlineData("SDRAM", 133, 133, "Unknown")]
    [InlineData("DDR4", 0, 3200, "Unknown")]
    public void Memory_profile_compares_configured_speed_with_rated_and_JEDEC_speeds(string type, int configured, int rated, string status)
    {
        StickInfo module = new() { TypeName = type, ConfiguredSpeed = configured, ReportedSpeed = rated };

        // Two identical modules are passed, so the status comes from agreeing modules.
        Assert.Equal(status, HardwareInfo.EvaluateMemoryProfile([module, module]).Status);
    }

    [Fact]
    public void Memory_profile_without_modules_is_unknown() => Assert.Equal("Unknown", HardwareInfo.EvaluateMemoryProfile([]).Status);

    [Fact]
    public void Tpm_and_Secure_Boot_values_are_described()
    {
        Assert.Equal(("2.0", "Level 0, revision 1.38"), HardwareInfo.ParseSpecVersion("2.0, 0, 1.38"));
        Assert.Equal(("1.2", "Not reported"), HardwareInfo.ParseSpecVersion("1.2"));
        Assert.Equal("Ready for use.", HardwareInfo.DescribeReadiness(true, 0));
        // Readiness flags 0x24 yield two needed items, joined by "; " in a fixed order.
        Assert.Equal("Not ready. Needed: a restart is required; the TPM is disabled or deactivated.", HardwareInfo.DescribeReadiness(false, 0x24));
        Assert.StartsWith("Readiness not read", HardwareInfo.DescribeReadiness(null, 0));
        Assert.Equal("On", HardwareInfo.DescribeSecureBoot(1));
        Assert.StartsWith("Off", HardwareInfo.DescribeSecureBoot(0));
        Assert.StartsWith("Not supported", HardwareInfo.DescribeSecureBoot(null));
        Assert.Equal("ARM64", HardwareInfo.ArchitectureName(12));
    }

    [Fact]
    public void Nvidia_smi_csv_becomes_readings_with_missing_values_null()
    {
        // "[N/A]" fields become null and a line with too few fields is dropped. The last column,
        // given in MiB, becomes bytes, so 1024 becomes 1 GiB.
        var readings = NvidiaTemperatureReader.Parse("NVIDIA GeForce RTX 3080, 54, 1710, 9501, 1710, 12, 1024\nNVIDIA T400, [N/A], 300, 405, 300, 0, [N/A]\nbroken line\n");

        Assert.Equal(2, readings.Count);
        Assert.Equal(54f, readings[0].CoreCelsius);
        Assert.Equal(9501f, readings[0].MemoryClockMhz);
        Assert.Equal(1024UL * 1024 * 1024, readings[0].DedicatedMemoryUsedBytes);
        Assert.Null(readings[1].CoreCelsius);
        Assert.Null(readings[1].DedicatedMemoryUsedBytes);
    }

    [Fact]
    public void Windows_gpu_counters_sum_processes_per_engine_and_take_the_busiest_engine()
    {
        // Counter instance names carry the LUID in either case, so matching must ignore case, as
        // with the lowercase d1e5 in the first counter.
        const string luid = "0x00000000_0x0000D1E5";
        // The 3D engine sums across processes, 30 + 25 = 55, and that beats VideoDecode at 40.
        // Memory sums over physical adapters, 100 + 50 and 10 + 5. GPU B has no counters and gives
        // no reading.
        var readings = WindowsGpuTelemetryReader.Build(
            [("GPU A", "NVIDIA", luid), ("GPU B", "Intel", "0x00000000_0x0000AAAA")],
            [
                ("pid_1_luid_0x00000000_0x0000d1e5_phys_0_eng_0_engtype_3D", 30f),
                ("pid_2_luid_0x00000000_0x0000D1E5_phys_0_eng_0_engtype_3D", 25f),
                ("pid_2_luid_0x00000000_0x0000D1E5_phys_0_eng_3_engtype_VideoDecode", 40f),
            ],
            [("luid_0x00000000_0x0000D1E5_phys_0", 100UL, 10UL), ("luid_0x00000000_0x0000D1E5_phys_1", 50UL, 5UL)]);

        GpuTemperatureReading reading = Assert.Single(readings);
        Assert.Equal("GPU A", reading.Name);
        Assert.Equal(55f, reading.LoadPercent);
        Assert.Equal(150UL, reading.DedicatedMemoryUsedBytes);
        Assert.Equal(15UL, reading.SharedMemoryUsedBytes);
    }

    [Fact]
    public void Telemetry_texts_show_missing_values_and_temperature_levels()
    {
        CpuTelemetryReading cpu = new("CPU", 3000, 4000, null, 12.4f, [], []) { Celsius = 85, TemperatureSensor = "CPU Package" };

        TelemetryLine line = LiveTelemetryText.ForCpu(cpu);
        Assert.Equal("85 °C", line.Temperature);
        Assert.Equal("Clock: 3000 MHz (max 4000 MHz)", line.Frequency);
        Assert.Equal("Load: 12%", line.Detail);
        Assert.Equal("Not reported", LiveTelemetryText.Temperature(null));
        Assert.Equal(0, LiveTelemetryText.Level(null));
        // Levels are 0 for no reading, 1 at 85 °C and 2 at 90 °C.
        Assert.Equal(1, LiveTelemetryText.Level(85));
        Assert.Equal(2, LiveTelemetryText.Level(90));
    }
}
