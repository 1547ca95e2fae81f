/*
 * Carries a device's driver INF, provider and version, and a package query outcome; NotFound means
 * the query succeeded but matched nothing.
 */
namespace Hardware;

internal sealed record PnpDriverPackage(string InfName, string Provider, string Version);

public sealed record PnpDriverPackageDetails(bool Success, bool Found, int ExitCode, string InfName, string Details, string Error, string Command)
{
	public static PnpDriverPackageDetails NotFound(string infName, string message) => new(true, false, 0, infName, message, "", "");
}
