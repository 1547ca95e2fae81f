/*
 * Shows modal confirmation dialogs on the root grid's XamlRoot, which a WinUI 3 ContentDialog
 * needs before ShowAsync.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.Threading.Tasks;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private async Task<bool> ConfirmActionAsync(string title,SystemServices.Performance.PerformanceTraceProfile profile,string detail,string primaryButtonText)
    {
        // Close is the default button here, so pressing Enter cancels. The method returns true
        // only when the primary button is chosen.
        ContentDialog dialog=new(); dialog.XamlRoot=RootGrid.XamlRoot; dialog.Title=title; dialog.Content="Profile: "+profile.Name+"\nMode: "+profile.Mode+"\nRisk: "+profile.Risk+"\n\n"+profile.Description+"\n\n"+detail; dialog.PrimaryButtonText=primaryButtonText; dialog.CloseButtonText="Cancel"; dialog.DefaultButton=ContentDialogButton.Close;
        return await dialog.ShowAsync()==ContentDialogResult.Primary;
    }
    private async Task<ContentDialogResult> ShowConfirmationAsync(string title,string message,string primaryButtonText)
    {
        // Unlike the profile dialog, this one makes the primary button the default and returns the
        // raw result.
        ContentDialog dialog=new(); dialog.XamlRoot=RootGrid.XamlRoot; dialog.Title=title; dialog.Content=message; dialog.PrimaryButtonText=primaryButtonText; dialog.CloseButtonText="Cancel"; dialog.DefaultButton=ContentDialogButton.Primary;
        return await dialog.ShowAsync();
    }
}
