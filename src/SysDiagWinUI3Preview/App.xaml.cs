/*
 * Logs any unhandled exception to a console's standard error stream and, for exceptions that reach
 * the AppDomain, tries to shut the app down. The constructor hooks both the XAML
 * Application.UnhandledException event and AppDomain.UnhandledException. Both handlers call
 * WriteError, which opens a console, points Console.Error at that console's standard error handle,
 * writes the message and stack trace, then detaches from the console. Only the AppDomain path then
 * calls HandleFatalError.
 */
using System.Diagnostics;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Win32.SafeHandles;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.Console;
using WinRT;
namespace SysDiagWinUI3Preview;

/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Initializes the singleton application object.  This is the first line of authored code
    /// executed, and as such is the logical equivalent of main() or WinMain().
    /// </summary>
    public App()
    {
        this.InitializeComponent();
        // The XAML handler only logs the exception; it does not set Handled.
        this.UnhandledException += App_UnhandledException;
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
    }

    private void App_UnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
    {
        WriteError(e.Exception);
    }

    private void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
    {
        if (e.ExceptionObject is Exception exception)
        {
            WriteError(exception);
        }

        // Runs even when ExceptionObject is not an Exception, so the shutdown attempt happens for
        // every AppDomain-level failure.
        HandleFatalError();
    }

    private static void WriteError(Exception exception)
    {
        bool hasConsole = PInvoke.AllocConsole();
        if (hasConsole)
        {
            // A null handler with true makes the process ignore Ctrl+C, so pressing it in the new
            // console window does not end the app.
            PInvoke.SetConsoleCtrlHandler(null, true);
        }

        SafeFileHandle stdError = PInvoke.GetStdHandle_SafeHandle(STD_HANDLE.STD_ERROR_HANDLE);
        if (!stdError.IsInvalid)
        {
            // AutoFlush pushes each line out before FreeConsole runs. ASCII encoding writes any
            // non-ASCII character in the message as '?'.
            StreamWriter standardError = new StreamWriter(new FileStream(stdError, FileAccess.Write, 4096, false), System.Text.Encoding.ASCII, 4096)
            {
                AutoFlush = true
            };
            Console.SetError(standardError);
        }

        Console.Error.WriteLine($"Application error: {exception.Message}");
        if (exception.StackTrace != null)
        {
            Console.Error.WriteLine($"Stack trace: {exception.StackTrace}");
        }

        PInvoke.FreeConsole();
    }

    private static void HandleFatalError()
    {
        // CloseMainWindow returns false when there is no main window or the close message could
        // not be sent; only then does the process exit with code 1.
        if (!Process.GetCurrentProcess().CloseMainWindow())
        {
            Environment.Exit(1);
        }
    }
}
