namespace Hardware;

/// <summary>
/// PCI Express link state of one device, as display text.
/// </summary>
public sealed record PcieLinkInfo(
	string CurrentLink,
	string MaximumLink,
	string LinkStatus,
	string PayloadInfo,
	string ExpressSpecVersion,
	string AerCapability)
{
	/// <summary>
	/// Carried by every device that is not PCI-enumerated or whose link could not be read.
	/// </summary>
	public static PcieLinkInfo Unknown { get; } = new("Unknown", "Unknown", "Unknown", "Unknown", "Unknown", "Unknown");
}
