using System;
using System.Collections.Generic;

namespace Services;

/// <summary>
/// Startup types as services.msc names them ("Automatic (Delayed Start)", "Manual", ...)
/// and their Win32_Service start modes ("Auto", "Manual", ...).
/// </summary>
public static class ServiceStartModes
{
	/// <summary>
	/// The startup types a user can choose for a service.
	/// </summary>
	public static IReadOnlyList<string> Choices { get; } = ["Automatic (Delayed Start)", "Automatic", "Manual", "Disabled"];

	/// <summary>
	/// "Auto" reads "Automatic"; delayed start (automatic services only) and trigger start are
	/// added in parentheses, e.g. "Automatic (Delayed Start, Trigger Start)". Other modes are
	/// returned as given.
	/// </summary>
	public static string Format(string startMode, bool delayedAutoStart, bool triggerStart)
	{
		string name = startMode.Equals("Auto", StringComparison.OrdinalIgnoreCase) ? "Automatic" : startMode;
		List<string> notes = [];
		if (delayedAutoStart && name.Equals("Automatic", StringComparison.OrdinalIgnoreCase))
		{
			notes.Add("Delayed Start");
		}
		if (triggerStart)
		{
			notes.Add("Trigger Start");
		}
		return notes.Count == 0 ? name : $"{name} ({string.Join(", ", notes)})";
	}

	/// <summary>
	/// The Win32_Service ChangeStartMode value of a startup type and, for automatic ones,
	/// whether delayed start is wanted (null for the other modes). Throws ArgumentException for
	/// a blank or unknown startup type.
	/// </summary>
	public static (string Mode, bool? Delayed) Parse(string? startupType)
	{
		string text = (startupType ?? string.Empty).Trim();
		if (text.StartsWith("Auto", StringComparison.OrdinalIgnoreCase))
		{
			return ("Automatic", text.Contains("Delayed", StringComparison.OrdinalIgnoreCase));
		}
		foreach (string mode in new[] { "Manual", "Disabled", "Boot", "System" })
		{
			if (text.StartsWith(mode, StringComparison.OrdinalIgnoreCase))
			{
				return (mode, null);
			}
		}
		throw new ArgumentException($"Unknown startup type: \"{text}\".", nameof(startupType));
	}
}
