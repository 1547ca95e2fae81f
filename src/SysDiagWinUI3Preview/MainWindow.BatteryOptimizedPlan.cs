/*
 * Constants for the "Battery Optimized" power plan: a restore-plan prefix string, standby and
 * display refresh minutes with separate AC and DC values, fixed outcome and assessment texts, and
 * tags that identify two UI elements by name.
 */
using Microsoft.UI.Xaml;
using WinUpdates;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private const string PowerConfPlanName = "Battery Optimized";
    private const string PowerConfRestoreBalancedPlanPrefix = "3fd8b85c-ee6e-4f5e-93df-684d383e1c3a";
    private const double PowerConfAcStandbyRefreshMinutes = 10;
    private const double PowerConfDcStandbyRefreshMinutes = 8;
    private const double PowerConfAcDisplayRefreshMinutes = 4.5;
    private const double PowerConfDcDisplayRefreshMinutes = 3;
    private const string PowerConfOutcome = "Expected outcome.";
    private const string PowerConfAssessment = "Battery-first power profile targeting lower idle power and later display/standby transitions.";
    private const string PowerConfHiddenProcessorPowerTag = "SystemPowerConfProcessorPowerHidden";
    private const string PowerConfOverlayTag = "SystemPowerConfOverlay";
}
