using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Hardware;

/// <summary>
/// Looks up one driver package in the driver store through "pnputil /enum-drivers".
/// </summary>
public sealed class PnpDriverPackageDetailsReader
{
	/// <summary>
	/// A device with no published package ("Unknown", inbox INFs) gets NotFound without running
	/// pnputil; a failed run returns its exit code, output and error text.
	/// </summary>
	public async Task<PnpDriverPackageDetails> Read(string infName)
	{
		if (!PnpDeviceActions.IsPublishedDriverPackage(infName))
		{
			return PnpDriverPackageDetails.NotFound(infName, $"{infName} is not a third-party package in the driver store, so pnputil does not list it.");
		}

		PnpUtilResult run = await PnpUtilRunner.RunAsync("/enum-drivers");
		return FromEnumDrivers(infName, run);
	}

	internal static PnpDriverPackageDetails FromEnumDrivers(string infName, PnpUtilResult run)
	{
		if (!run.Success)
		{
			return new PnpDriverPackageDetails(false, false, run.ExitCode, infName, run.Output, run.Error, run.Command);
		}

		string? block = FindPackageBlock(run.Output, infName);
		return block is null
			? PnpDriverPackageDetails.NotFound(infName, $"pnputil /enum-drivers lists no package named {infName}.")
			: new PnpDriverPackageDetails(true, true, run.ExitCode, infName, block, run.Error, run.Command);
	}

	/// <summary>
	/// pnputil prints one "Label: value" block per package, blocks split by blank lines. The block
	/// that has a value equal to the INF name is returned, whatever language the labels are in.
	/// </summary>
	internal static string? FindPackageBlock(string output, string infName)
	{
		return Regex.Split(output.Replace("\r\n", "\n"), @"\n\s*\n")
			.Select(block => block.Trim())
			.FirstOrDefault(block => block.Split('\n').Any(line =>
			{
				int colon = line.IndexOf(':');
				return colon >= 0 && line[(colon + 1)..].Trim().Equals(infName, StringComparison.OrdinalIgnoreCase);
			}));
	}
}
