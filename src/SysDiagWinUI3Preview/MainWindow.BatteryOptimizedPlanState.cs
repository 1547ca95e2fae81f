/*
 * Whether the Battery Optimized plan is currently active and whether it is selected.
 */
using Microsoft.UI.Xaml;
namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    private bool isPowerConfPlanActive;
    private bool isPowerConfPlanSelected;
}
