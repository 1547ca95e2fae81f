using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Services;

/// <summary>
/// One service as written to the CSV export.
/// </summary>
public sealed record ServiceExportItem(
	string DisplayName,
	string Name,
	string Description,
	string State,
	string StartMode,
	string StartName,
	uint ProcessId,
	string Dependencies,
	string PathName);

/// <summary>
/// Builds the CSV text of a service list.
/// </summary>
public static class ServiceListCsvExporter
{
	/// <summary>
	/// A header line and one line per service, CRLF-separated. A field holding a comma, quote
	/// or line break is quoted with its quotes doubled; a process ID of 0 (not running) is
	/// left empty.
	/// </summary>
	public static string Build(IEnumerable<ServiceExportItem> services)
	{
		StringBuilder csv = new("Display name,Name,Description,State,Startup type,Log on as,Process ID,Dependencies,Path\r\n");
		foreach (ServiceExportItem service in services)
		{
			string[] fields =
			[
				service.DisplayName, service.Name, service.Description, service.State, service.StartMode,
				service.StartName, service.ProcessId == 0 ? string.Empty : service.ProcessId.ToString(),
				service.Dependencies, service.PathName,
			];
			csv.Append(string.Join(",", fields.Select(Quote))).Append("\r\n");
		}
		return csv.ToString();
	}

	private static string Quote(string field) =>
		field.IndexOfAny([',', '"', '\r', '\n']) < 0 ? field : "\"" + field.Replace("\"", "\"\"") + "\"";
}
