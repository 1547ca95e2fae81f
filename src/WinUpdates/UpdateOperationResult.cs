namespace WinUpdates;

/// <summary>
/// Outcome of one Windows Update operation. Result is the text shown to the user; ResultCode is
/// the Windows Update Agent OperationResultCode, 0 when the operation never reached the agent.
/// </summary>
public record UpdateOperationResult(
    bool Success,
    string Result,
    bool RestartRequired,
    int HResult,
    int ResultCode)
{
    /// <summary>
    /// A failure that never reached the agent: no restart, HResult 0, result code 0. The text
    /// reads "operation: message".
    /// </summary>
    public static UpdateOperationResult Failure(string operation, string message) =>
        new(false, $"{operation}: {message}", false, 0, 0);

    /// <summary>
    /// A failure from an exception: the text reads "operation failed: message", followed by the
    /// issue catalog's explanation of the exception's HResult when it knows one.
    /// </summary>
    public static UpdateOperationResult FromException(string operation, Exception error) =>
        new(false, $"{operation} failed: {error.Message}{UpdateIssueCatalog.Explain(error.HResult)}", false, error.HResult, 0);

    /// <summary>
    /// Text of an agent OperationResultCode: 0 not started, 1 in progress, 2 succeeded,
    /// 3 succeeded with errors, 4 failed, 5 aborted.
    /// </summary>
    public static string ResultCodeText(int resultCode) => resultCode switch
    {
        0 => "Not started",
        1 => "In progress",
        2 => "Succeeded",
        3 => "Succeeded with errors",
        4 => "Failed",
        5 => "Aborted",
        _ => $"Unknown result ({resultCode})"
    };
}
