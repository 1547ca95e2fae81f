namespace SysDiagWinUI3Preview;

/// <summary>
/// The format options chosen in the format dialog; an empty Label clears the label.
/// </summary>
public sealed record FormatVolumeDraft(string FileSystem, string Label, bool QuickFormat);

/// <summary>
/// The new volume chosen in the simple volume dialog. A blank or empty DriveLetter means the next
/// available letter.
/// </summary>
public sealed record SimpleVolumeDraft(ulong SizeBytes, string FileSystem, string Label, string DriveLetter);
