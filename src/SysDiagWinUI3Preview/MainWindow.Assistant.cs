/*
 * Toggles the assistant panel, answers questions from the pages' tour narratives and runs a
 * three-step tour of the page on screen. Answers gather each page's narrative and target element
 * names, let AssistantQuestionMatcher.FindPage pick a page, and fall back to the page on screen.
 * The tour keeps its page tag, step and spot in fields. ShowAssistantTourStep sets them, fills the
 * card and then calls LayoutAssistantTour, which also reruns when the overlay is resized while
 * visible. The layout dims the canvas around the target and places the bubble, pointer line, card
 * and image around it.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Foundation;

namespace SysDiagWinUI3Preview;

/// <summary>
/// The assistant panel, which answers from the pages' tour narratives, and the three-step tour of
/// the page on screen.
/// </summary>
public sealed partial class MainWindow : Window
{
    private const double AssistantTourImageWidth = 140;

    /// <summary>
    /// The page the tour narrates. Restart copies currentPageTag here, and every step reads it.
    /// </summary>
    private string assistantTourTag = "Overview";
    /// <summary>
    /// Always 0, 1 or 2, because ShowAssistantTourStep clamps it.
    /// </summary>
    private int assistantTourStep;
    /// <summary>
    /// Null until the first step is shown; LayoutAssistantTour does nothing while it is null.
    /// </summary>
    private AssistantTourSpot? assistantTourSpot;

    /// <summary>
    /// Opens the panel with the introduction of the page on screen, or closes it.
    /// </summary>
    private void AssistantButton_Click(object sender, RoutedEventArgs e)
    {
        if (AssistantPanel.Visibility == Visibility.Visible)
        {
            AssistantPanel.Visibility = Visibility.Collapsed;
            return;
        }

        // Opening the panel always shows the start texts of the page on screen with the wave pose.
        AssistantPageTourNarrative narrative = GetAssistantPageTourNarrative(currentPageTag);
        SetAssistantPanelPose(AssistantPoseWave);
        AssistantReplyTitle.Text = narrative.StartTitle;
        AssistantReplyText.Text = Explain(narrative.StartMessage, narrative.StartHint);
        AssistantPanel.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// A tap on the button also raises Click, which toggles the panel; the tap is only marked
    /// handled so one press does not toggle twice.
    /// </summary>
    private void AssistantButton_Tapped(object sender, TappedRoutedEventArgs e) => e.Handled = true;

    private void AssistantClosePanel_Click(object sender, RoutedEventArgs e) => AssistantPanel.Visibility = Visibility.Collapsed;

    private void AssistantOpenOverviewButton_Click(object sender, RoutedEventArgs e) => SelectNavigationItem("Overview");

    /// <summary>
    /// Answers with the narrative of the page the question is about and names that page; a
    /// question that matches no page gets the narrative of the page on screen.
    /// </summary>
    private AssistantAnswer BuildAssistantAnswer(string question)
    {
        // A page whose narrative equals the one for an empty tag has no text of its own, so it is
        // left out and cannot be matched.
        AssistantPageTourNarrative generic = GetAssistantPageTourNarrative("");
        List<AssistantPageText> pages = [];
        // The tag is the page type name with its last four characters cut off, so "OverviewPage"
        // gives "Overview".
        foreach (string tag in Pages().Select(page => page.Name[..^"Page".Length]))
        {
            AssistantPageTourNarrative n = GetAssistantPageTourNarrative(tag);
            if (n != generic)
            {
                // The tag and the three tour target element names go into Names, which FindPage
                // weighs twice as much as the narrative.
                string names = string.Join(" ", tag, GetAssistantTourTargetElementName(tag, 0), GetAssistantTourTargetElementName(tag, 1), GetAssistantTourTargetElementName(tag, 2));
                pages.Add(new AssistantPageText(tag, names, string.Join(" ", n.StartTitle, n.StartMessage, n.StartHint, n.DetailTitle, n.DetailMessage, n.DetailHint, n.ActionTitle, n.ActionMessage, n.ActionHint, n.StartTarget, n.DetailTarget, n.ActionTarget)));
            }
        }

        string? match = AssistantQuestionMatcher.FindPage(question, pages);
        // With no match, the page on screen supplies the answer text, and the returned page tag is
        // empty.
        AssistantPageTourNarrative narrative = GetAssistantPageTourNarrative(match ?? currentPageTag);
        return new AssistantAnswer(
            narrative.StartTitle,
            Explain(narrative.StartMessage + " " + narrative.DetailMessage, string.Join(" ", narrative.StartTarget, narrative.DetailTarget, narrative.ActionTarget)),
            match ?? "",
            match is null ? AssistantPoseThinking : AssistantPoseExplain);
    }

    /// <summary>
    /// A blank line separates the message from the examples.
    /// </summary>
    private static string Explain(string message, string examples) => message + Environment.NewLine + Environment.NewLine + examples;

    /// <summary>
    /// Shows the pose on the panel, the assistant button and the tour.
    /// </summary>
    private void SetAssistantPanelPose(string poseFile)
    {
        BitmapImage image = CreatePoseImage(poseFile);
        AssistantPanelImage.Source = image;
        AssistantButtonImage.Source = image;
        AssistantTourImage.Source = image;
    }

    private void AssistantTourRestartButton_Click(object sender, RoutedEventArgs e)
    {
        // The tour is pinned to the page on screen at the moment of restart.
        AssistantPanel.Visibility = Visibility.Collapsed;
        assistantTourTag = currentPageTag;
        ShowAssistantTourStep(0);
    }

    /// <summary>
    /// Back from step 0 stays on step 0 through the clamp; the button is disabled there anyway.
    /// </summary>
    private void AssistantTourBackButton_Click(object sender, RoutedEventArgs e) => ShowAssistantTourStep(assistantTourStep - 1);

    private void AssistantTourNextButton_Click(object sender, RoutedEventArgs e)
    {
        // Next on the last step ends the tour instead of advancing.
        if (assistantTourStep >= 2)
        {
            AssistantTourOverlay.Visibility = Visibility.Collapsed;
            return;
        }

        ShowAssistantTourStep(assistantTourStep + 1);
    }

    private void AssistantTourSkipButton_Click(object sender, RoutedEventArgs e) => AssistantTourOverlay.Visibility = Visibility.Collapsed;

    private void AssistantTourOverlay_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (AssistantTourOverlay.Visibility == Visibility.Visible)
        {
            LayoutAssistantTour();
        }
    }

    /// <summary>
    /// Shows step 0, 1 or 2 of the tour: the narrative's title, message and hint on the card, and
    /// its summary line in the bubble at the step's target, scrolled into view.
    /// </summary>
    private void ShowAssistantTourStep(int step)
    {
        // Out-of-range steps are clamped, so -1 becomes 0 and 3 becomes 2.
        assistantTourStep = Math.Clamp(step, 0, 2);
        AssistantPageTourNarrative n = GetAssistantPageTourNarrative(assistantTourTag);
        (string title, string message, string hint, string summary) = assistantTourStep switch
        {
            0 => (n.StartTitle, n.StartMessage, n.StartHint, n.StartTarget),
            1 => (n.DetailTitle, n.DetailMessage, n.DetailHint, n.DetailTarget),
            _ => (n.ActionTitle, n.ActionMessage, n.ActionHint, n.ActionTarget)
        };
        // The step picks the spot, which gives the fallback target rectangle, the card position
        // and the image width used by the layout.
        assistantTourSpot = assistantTourStep switch
        {
            0 => CreateAssistantTourTopSpot(title, summary),
            1 => CreateAssistantTourMiddleSpot(title, summary),
            _ => CreateAssistantTourLowerSpot(title, summary)
        };
        AssistantTourTitle.Text = title;
        AssistantTourMessage.Text = message;
        AssistantTourHint.Text = hint;
        AssistantTourTargetTitle.Text = assistantTourSpot.TargetTitle;
        AssistantTourTargetText.Text = assistantTourSpot.TargetLabel;
        AssistantTourProgress.Text = $"{assistantTourStep + 1} / 3";
        AssistantTourBackButton.IsEnabled = assistantTourStep > 0;
        SetAssistantPanelPose(AssistantPosePointing);
        (RootGrid.FindName(GetAssistantTourTargetElementName(assistantTourTag, assistantTourStep)) as FrameworkElement)
            ?.StartBringIntoView(new BringIntoViewOptions { AnimationDesired = false });
        // The overlay must be visible and laid out first, so the canvas has an actual size when
        // LayoutAssistantTour reads it.
        AssistantTourOverlay.Visibility = Visibility.Visible;
        AssistantTourOverlay.UpdateLayout();
        LayoutAssistantTour();
    }

    /// <summary>
    /// Dims all but the target (the step's element where it is shown, else the spot's rectangle),
    /// puts the bubble below it (above when there is no room) with a line to it, and the card with
    /// the image on the half of the window away from the target.
    /// </summary>
    private void LayoutAssistantTour()
    {
        if (assistantTourSpot is not { } spot)
        {
            return;
        }

        double width = AssistantTourCanvas.ActualWidth, height = AssistantTourCanvas.ActualHeight;
        // The step's element is used when its clipped rectangle has area. Otherwise the spot's
        // rectangle is used. An element at (-20, 50, 100, 30) on an 800×600 canvas clips to (0,
        // 50, 80, 30).
        AssistantTourRect target = ClipAssistantTourRect(GetAssistantTourTargetRect(), width, height) is { Width: > 0, Height: > 0 } shown
            ? shown
            : ClipAssistantTourRect(new AssistantTourRect(spot.TargetLeft, spot.TargetTop, spot.TargetWidth, spot.TargetHeight), width, height);
        double right = target.Left + target.Width, bottom = target.Top + target.Height;
        // The top and bottom strips span the full width. The left and right strips cover only the
        // target's rows, so the four strips leave exactly the target undimmed.
        PlaceOnTourCanvas(AssistantTourDimTop, 0, 0, width, target.Top);
        PlaceOnTourCanvas(AssistantTourDimBottom, 0, bottom, width, height - bottom);
        PlaceOnTourCanvas(AssistantTourDimLeft, 0, target.Top, target.Left, target.Height);
        PlaceOnTourCanvas(AssistantTourDimRight, right, target.Top, width - right, target.Height);
        PlaceOnTourCanvas(AssistantTourTargetHighlight, target.Left, target.Top, target.Width, target.Height);

        AssistantTourTargetBubble.Measure(new Size(width, height));
        Size bubble = AssistantTourTargetBubble.DesiredSize;
        // The bubble goes below only if it fits with a 24-pixel gap. With height 600, bottom 500
        // and a 90-high bubble, 614 exceeds 600, so it goes above at target.Top - 114, but not
        // above 0.
        bool below = bottom + 24 + bubble.Height <= height;
        // The bubble starts 24 pixels right of the target's left edge and is pulled back so that
        // it does not run past the right edge.
        double bubbleLeft = Math.Max(0, Math.Min(target.Left + 24, width - bubble.Width));
        double bubbleTop = below ? bottom + 24 : Math.Max(0, target.Top - 24 - bubble.Height);
        PlaceOnTourCanvas(AssistantTourTargetBubble, bubbleLeft, bubbleTop);
        // The vertical pointer runs at x = bubbleLeft + 16, from the target's nearer edge to the
        // bubble's nearer edge.
        AssistantTourPointerLine.X1 = AssistantTourPointerLine.X2 = bubbleLeft + 16;
        AssistantTourPointerLine.Y1 = below ? bottom : target.Top;
        AssistantTourPointerLine.Y2 = below ? bubbleTop : bubbleTop + bubble.Height;

        AssistantTourCard.Measure(new Size(width, height));
        Size card = AssistantTourCard.DesiredSize;
        // The card is clamped so that the card and the image beside it fit in the width.
        double cardLeft = Math.Max(0, Math.Min(spot.CardLeft, width - card.Width - spot.ImageWidth));
        // A target centred in the upper half puts the card 24 pixels above the bottom. Otherwise
        // the card is placed 24 pixels from the top.
        double cardTop = target.Top + target.Height / 2 < height / 2 ? Math.Max(0, height - card.Height - 24) : 24;
        PlaceOnTourCanvas(AssistantTourCard, cardLeft, cardTop);
        PlaceOnTourCanvas(AssistantTourImage, cardLeft + card.Width, cardTop, spot.ImageWidth);
    }

    private AssistantTourRect? GetAssistantTourTargetRect()
    {
        // A missing element, or one with zero width, gives null, and the layout falls back to the
        // spot's rectangle.
        if (RootGrid.FindName(GetAssistantTourTargetElementName(assistantTourTag, assistantTourStep)) is not FrameworkElement { ActualWidth: > 0 } element)
        {
            return null;
        }

        // The element's top-left corner is converted into canvas coordinates, so it matches the
        // dim strips.
        Point origin = element.TransformToVisual(AssistantTourCanvas).TransformPoint(new Point(0, 0));
        return new AssistantTourRect(origin.X, origin.Y, element.ActualWidth, element.ActualHeight);
    }

    /// <summary>
    /// A null rectangle becomes an empty one at the origin. Edges are clamped into the canvas, so a
    /// rectangle wholly outside it gets zero width or height.
    /// </summary>
    private static AssistantTourRect ClipAssistantTourRect(AssistantTourRect? rect, double width, double height)
    {
        if (rect is null)
        {
            return new AssistantTourRect(0, 0, 0, 0);
        }

        double left = Math.Clamp(rect.Left, 0, width), top = Math.Clamp(rect.Top, 0, height);
        return new AssistantTourRect(left, top, Math.Clamp(rect.Left + rect.Width, left, width) - left, Math.Clamp(rect.Top + rect.Height, top, height) - top);
    }

    /// <summary>
    /// The NaN defaults leave the width or height unset, so the element keeps its own size.
    /// </summary>
    private static void PlaceOnTourCanvas(FrameworkElement element, double left, double top, double width = double.NaN, double height = double.NaN)
    {
        Canvas.SetLeft(element, left);
        Canvas.SetTop(element, top);
        element.Width = width;
        element.Height = height;
    }
}
