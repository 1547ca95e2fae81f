/*
 * Nested inside MainWindow, these records carry data for a guided tour of assistant pages: the
 * texts and target names of its start, detail and action steps, the placement of one highlighted
 * spot, and a plain rectangle. As positional records, they compare by value, and their properties
 * are set only at construction.
 */
using WinRT.Interop;
using System.Net.NetworkInformation;
using System.Text.Json;
using Microsoft.Win32;
using System.Collections.Concurrent;
using Microsoft.UI.Dispatching;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System.Diagnostics.Eventing.Reader;
using System.IO.Compression;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.UI.Popups;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Each of the three steps gets a title, a message and a hint, plus its own target string. It
    /// is internal, so the rest of the assembly can use it, unlike the two private records.
    /// </summary>
    internal sealed record AssistantPageTourNarrative(
        string StartTitle,
        string StartMessage,
        string StartHint,
        string DetailTitle,
        string DetailMessage,
        string DetailHint,
        string ActionTitle,
        string ActionMessage,
        string ActionHint,
        string StartTarget,
        string DetailTarget,
        string ActionTarget);

    /// <summary>
    /// Holds the highlighted target box, the bubble position and the end points of the line between
    /// them. The last five values have defaults, so a caller that omits them gets an image at 960,
    /// 220 with width 500 and a card at 300, 585.
    /// </summary>
    private sealed record AssistantTourSpot(
        double TargetLeft,
        double TargetTop,
        double TargetWidth,
        double TargetHeight,
        double BubbleLeft,
        double BubbleTop,
        string TargetTitle,
        string TargetLabel,
        double LineStartX,
        double LineStartY,
        double LineEndX,
        double LineEndY,
        double ImageLeft = 960,
        double ImageTop = 220,
        double ImageWidth = 500,
        double CardLeft = 300,
        double CardTop = 585);

    /// <summary>
    /// Its right edge is Left + Width and its bottom edge is Top + Height, so a box at 10, 20 sized
    /// 100 by 50 ends at 110, 70.
    /// </summary>
    private sealed record AssistantTourRect(
        double Left,
        double Top,
        double Width,
        double Height);

}
