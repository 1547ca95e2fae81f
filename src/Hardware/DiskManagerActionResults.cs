namespace Hardware;

/// <summary>
/// Outcome of one disk action, with the disk's state read again after it ("Unknown" when it could
/// not be read).
/// </summary>
public sealed record DiskManagerActionResult(
    bool Success,
    uint DiskNumber,
    string Operation,
    uint ReturnValue,
    string Message,
    string OperationalStatus,
    string Health,
    bool IsOffline,
    bool IsReadOnly,
    string ExtendedStatus);

/// <summary>
/// Outcome of one partition action, with the partition's state read again after it; a deleted
/// partition reads "Not found".
/// </summary>
public sealed record PartitionManagerActionResult(
    bool Success,
    uint DiskNumber,
    uint PartitionNumber,
    string Operation,
    uint ReturnValue,
    string Message,
    string Status,
    bool IsOffline,
    bool IsReadOnly,
    string DriveLetter,
    string ExtendedStatus);

/// <summary>
/// Outcome of a label or format action on one volume, with its file system and label read again
/// after it.
/// </summary>
public sealed record VolumeManagerActionResult(
    bool Success,
    string VolumePath,
    string Operation,
    uint ReturnValue,
    string Message,
    string FileSystem,
    string Label,
    string ExtendedStatus);

/// <summary>
/// Outcome of creating and formatting a partition in unallocated space. PartitionNumber is 0 when
/// no partition was created; Message names the step that failed.
/// </summary>
public sealed record SimpleVolumeManagerActionResult(
    bool Success,
    uint DiskNumber,
    uint PartitionNumber,
    string DriveLetter,
    ulong SizeBytes,
    string FileSystem,
    string Label,
    uint ReturnValue,
    string Message,
    string ExtendedStatus);
