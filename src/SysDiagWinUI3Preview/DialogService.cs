using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.UI;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The text colours for results: green for success, amber for warnings, red for errors.
/// </summary>
public static class AppColors
{
    public static Color SuccessText { get; } = Color.FromArgb(255, 22, 163, 74);

    public static Color WarningText { get; } = Color.FromArgb(255, 217, 119, 6);

    public static Color ErrorText { get; } = Color.FromArgb(255, 220, 38, 38);
}

/// <summary>
/// The choice made in a confirmation dialog and the state of its optional check box.
/// </summary>
public sealed record ConfirmDialogResult(bool Confirmed, bool Checked);

public static class DialogService
{
    /// <summary>
    /// Shows a message with a single Close button over the owner window's content and returns
    /// when it is dismissed.
    /// </summary>
    public static async Task ShowSimpleDialogAsync(Window owner, string title, string message)
    {
        var dialog = new ContentDialog
        {
            XamlRoot = owner.Content.XamlRoot,
            Title = title,
            Content = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, IsTextSelectionEnabled = true },
            CloseButtonText = "Close",
            DefaultButton = ContentDialogButton.Close
        };
        await dialog.ShowAsync();
    }
}
