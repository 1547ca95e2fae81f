/*
 * Checks that GpuSnapshot.FindDriver picks the driver whose hardware id carries the adapter's
 * vendor and device ids, falls back to an exact name match when the ids differ, and returns null
 * when neither matches.
 */
using Hardware;

namespace SysDiag.Tests;

public class GpuTests
{
    /// <summary>
    /// Only the name, the ids and the dedicated memory vary. The LUID and the shared memory size
    /// are fixed.
    /// </summary>
    private static GpuAdapter Adapter(string name, uint vendor, uint device, ulong dedicated) =>
        new(name, vendor, device, GpuSnapshot.FormatLuid(0, 0xD1E5), dedicated, 0, 8UL << 30, null, null, null, null);

    [Fact]
    public void Driver_is_matched_by_vendor_and_device_id_then_by_name()
    {
        GpuDriver intel = new("Intel(R) UHD Graphics 770", @"PCI\VEN_8086&DEV_4680&SUBSYS_", "31.0.101.4502", null);
        GpuDriver nvidia = new("NVIDIA GeForce RTX 3080", @"PCI\VEN_10DE&DEV_2206&SUBSYS_", "31.0.15.3623", null);

        Assert.Same(nvidia, GpuSnapshot.FindDriver([intel, nvidia], Adapter("RTX", 0x10DE, 0x2206, 10UL << 30)));
        Assert.Same(intel, GpuSnapshot.FindDriver([intel, nvidia], Adapter("Intel(R) UHD Graphics 770", 0x8086, 0x9999, 128UL << 20)));
        Assert.Null(GpuSnapshot.FindDriver([intel], Adapter("Other", 0x1002, 0x73BF, 0)));
    }
}
