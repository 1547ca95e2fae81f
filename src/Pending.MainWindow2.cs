// Placeholders for what no issue has written yet (see PLAN.md, "Pending.cs").
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow
    {
    }
}
