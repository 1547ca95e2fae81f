/*
 * Immutable record holding one command run's success flag, exit code, output, error text and
 * command.
 */
namespace Hardware;

internal sealed record PnpUtilResult(
    bool Success,
    int ExitCode,
    string Output,
    string Error,
    string Command
    );
