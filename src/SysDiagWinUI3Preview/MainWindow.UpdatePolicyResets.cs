/*
 * Handlers for the update page's reset buttons. Each handler asks for confirmation in a dialog
 * whose default button is Cancel, runs the matching reset on a worker thread and reports the
 * outcome in the settings status bar. It then clears the card's loaded flag and awaits that card's
 * loader, so the card shows the post-reset values. The cache reset differs: it shows a busy state,
 * refreshes service health and turns exceptions into a failed result. It also shows a result
 * dialog before the status line.
 */
#nullable disable warnings
using System;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Text.Json;
using System.Threading.Tasks;
using LibreHardwareMonitor.Hardware;
using Microsoft.Win32;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using DXGI = Vortice.DXGI;
using WinRT.Interop;
using Windows.Graphics;
using Point = Windows.Foundation.Point;
using WinUpdates;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Resets the page-level update policy values and then reloads the policy card.
    /// </summary>
    private async void ResetUpdatePolicyButton_Click(object sender, RoutedEventArgs e)
    {
        // Setting DefaultButton to Close makes Enter choose Cancel, so a stray keypress does not
        // start a reset.
        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Reset SysDiag update policies?",
            Content = "Only the Windows Update policy values managed on this page will be removed. Domain and MDM policy are not changed.",
            PrimaryButtonText = "Reset",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        // Any result other than Primary (Cancel, Escape or a dismissed dialog) leaves the policy
        // untouched.
        if (await dialog.ShowAsync() == ContentDialogResult.Primary)
        {
            // Task.Run moves the reset off the UI thread. The await resumes on the UI thread, so
            // the status bar and loader below can touch controls.
            var result = await Task.Run(() => new UpdatePolicyConfiguration().Reset());
            // The message comes from result.Result and the severity from result.Success, so a
            // failed reset is still shown, as an error.
            ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
            // The loaded flag is cleared before the reload, so the card is marked stale rather
            // than keeping its pre-reset values.
            updatePolicyLoaded = false;
            await LoadUpdatePolicyAsync();
        }
    }

    /// <summary>
    /// Resets the classic update experience policy, which feeds two cards.
    /// </summary>
    private async void ResetUpdateExperiencePolicyButton_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Reset classic update experience policy?",
            Content = "This removes only the classic Windows Update experience policy values managed by this card.",
            PrimaryButtonText = "Reset",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await dialog.ShowAsync() == ContentDialogResult.Primary)
        {
            var result = await Task.Run(() => new UpdateExperiencePolicyConfiguration().Reset());
            ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
            updateExperiencePolicyLoaded = false;
            // Both flags are cleared and both loaders are awaited in turn, so the automatic-update
            // settings card is also re-read after this reset.
            updateSettingsLoaded = false;
            await LoadUpdateExperiencePolicyAsync();
            await LoadAutomaticUpdateSettingsAsync();
        }
    }

    /// <summary>
    /// Resets the WSUS, update source and detection frequency policy values, then reloads that
    /// card.
    /// </summary>
    private async void ResetUpdateServerPolicyButton_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Reset WSUS/source policy?",
            Content = "This removes only the WSUS, update source and detection frequency values managed by this card.",
            PrimaryButtonText = "Reset",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await dialog.ShowAsync() == ContentDialogResult.Primary)
        {
            var result = await Task.Run(() => new UpdateServerPolicyConfiguration().Reset());
            ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
            updateServerPolicyLoaded = false;
            await LoadUpdateServerPolicyAsync();
        }
    }

    /// <summary>
    /// Resets the restart notification policy values, then reloads that card.
    /// </summary>
    private async void ResetRestartNotificationPolicyButton_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Reset restart notification policy?",
            Content = "This removes only the restart-notification policy values managed by this card.",
            PrimaryButtonText = "Reset",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        if (await dialog.ShowAsync() == ContentDialogResult.Primary)
        {
            var result = await Task.Run(() => new UpdateRestartNotificationPolicyConfiguration().Reset());
            ShowUpdateSettingsStatus(result.Result, result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
            updateRestartNotificationPolicyLoaded = false;
            await LoadUpdateRestartNotificationPolicyAsync();
        }
    }

    /// <summary>
    /// Renames the update cache folders while the services are stopped, then reports service health
    /// and the operation result.
    /// </summary>
    private async void ResetUpdateComponentsButton_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new ContentDialog
        {
            XamlRoot = RootGrid.XamlRoot,
            Title = "Reset Windows Update cache?",
            Content = "SysDiag will stop Windows Update services, rename the SoftwareDistribution and catroot2 cache folders to backup names, then start the services again.\n\nThis does not uninstall installed updates, but Windows may need to rebuild update history/cache information afterward.",
            PrimaryButtonText = "Reset cache",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close
        };

        // Returning early on cancel means the busy state is never set, so there is nothing to
        // undo.
        if (await dialog.ShowAsync() != ContentDialogResult.Primary)
        {
            return;
        }

        // Starts as null so the catch block and the check after finally can tell whether the reset
        // produced a result.
        UpdateOperationResult result = null;
        try
        {
            // The busy state is set before any work, and finally clears it on every path,
            // including exceptions.
            SetUpdateOperationBusy(true, "Resetting Windows Update cache...");
            result = await Task.Run(() => new UpdateComponentRepair().ResetUpdateCache());
            // A new UpdateServices object runs CheckStatus on a worker thread and is returned, so
            // its Services list reflects the state after the reset.
            var services = await Task.Run(() =>
            {
                var manager = new UpdateServices();
                manager.CheckStatus();
                return manager;
            });
            // Runs after the await, back on the UI thread, because it updates the service health
            // display.
            ApplyUpdateServiceHealth(services.Services);
        }
        catch (Exception ex)
        {
            // An exception from the reset becomes a failed result carrying its HResult, so it is
            // reported like any other failure; one from the status refresh keeps the reset's result.
            result ??= new UpdateOperationResult(false, ex.Message, false, ex.HResult, 0);
        }
        finally
        {
            SetUpdateOperationBusy(false);
        }

        // Covers a reset that completes without an exception but returns null: result is still
        // null here and becomes a failure with codes 0 and 0.
        result ??= new UpdateOperationResult(false, "Windows Update cache reset did not return a result.", false, 0, 0);
        // The detailed dialog is awaited before the one-line status is posted, so the status line
        // appears only after the dialog closes.
        await ShowUpdateOperationResultAsync("Windows Update cache reset", result);
        ShowUpdateSettingsStatus(result.Success ? "Windows Update cache reset completed." : "Windows Update cache reset failed.", result.Success ? InfoBarSeverity.Success : InfoBarSeverity.Error);
    }

}
