/*
 * Dialog helpers for MainWindow. A simple message dialog is passed to DialogService. A confirm
 * dialog can add a check box and a red primary button, and returns a ConfirmDialogResult. A helper
 * also tests crash records for the MACHINE_CHECK_EXCEPTION stop code.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using WinUpdates;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private static bool HasNoBatteryGuidanceStopCode(IEnumerable<MinidumpCrash> crashes)
    {
        // Comparing normalized codes lets "0x9c", "0x0000009C" and the name itself all match.
        return crashes.Any(crash => NormalizeStopCode(crash.StopCode) == "MACHINE_CHECK_EXCEPTION");
    }

    private async Task ShowSimpleDialogAsync(string title, string message)
    {
        await DialogService.ShowSimpleDialogAsync(this, title, message);
    }

    private async Task<ConfirmDialogResult> ShowConfirmDialogAsync(
        string title,
        string message,
        string primaryButtonText = "Apply",
        string? checkboxText = null,
        bool isPrimaryButtonRed = false)
    {
        // Unlike the other confirm dialogs in this window, Primary is the default button, so Enter
        // confirms.
        ContentDialog confirmDialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = title,
            PrimaryButtonText = primaryButtonText,
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Primary
        };

        StackPanel contentPanel = new StackPanel
        {
            Spacing = 12
        };

        contentPanel.Children.Add(new TextBlock
        {
            Text = message,
            TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap
        });

        CheckBox? optionCheckBox = null;
        // Whitespace or null text adds no check box, and the result's Checked is then false.
        if (!string.IsNullOrWhiteSpace(checkboxText))
        {
            optionCheckBox = new CheckBox
            {
                Content = checkboxText,
                IsChecked = false
            };

            contentPanel.Children.Add(optionCheckBox);
        }

        confirmDialog.Content = contentPanel;

        if (isPrimaryButtonRed)
        {
            Microsoft.UI.Xaml.Media.Brush redBrush = (Microsoft.UI.Xaml.Media.Brush)Microsoft.UI.Xaml.Application.Current.Resources["SystemFillColorCriticalBrush"];

            // The style sets only the background and border; the button text keeps its theme
            // colour.
            confirmDialog.PrimaryButtonStyle = new Microsoft.UI.Xaml.Style(typeof(Button));
            confirmDialog.PrimaryButtonStyle.Setters.Add(new Microsoft.UI.Xaml.Setter(Button.BackgroundProperty, redBrush));
            confirmDialog.PrimaryButtonStyle.Setters.Add(new Microsoft.UI.Xaml.Setter(Button.BorderBrushProperty, redBrush));
        }

        // Checked reports the box state even when the user cancelled; an indeterminate (null) box
        // counts as false.
        return new ConfirmDialogResult(await confirmDialog.ShowAsync() == ContentDialogResult.Primary, optionCheckBox?.IsChecked == true);
    }
}
