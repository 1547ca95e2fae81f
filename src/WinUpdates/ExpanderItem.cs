using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WinUpdates;

/// <summary>
/// A drill-down section: an expander whose content is built the first time it opens; a progress
/// ring shows meanwhile, and a failure shows its message instead of the content.
/// </summary>
public sealed class ExpanderItem : Expander
{
    public ExpanderItem(string header, Func<Task<UIElement>> createContent)
    {
        Header = header;
        HorizontalAlignment = HorizontalAlignment.Stretch;
        HorizontalContentAlignment = HorizontalAlignment.Stretch;
        Expanding += async (_, _) =>
        {
            if (Content is not null)
            {
                return;
            }

            Content = new ProgressRing { IsActive = true };
            try
            {
                Content = await createContent();
            }
            catch (Exception exception)
            {
                Content = new TextBlock { Text = $"Could not load this section: {exception.Message}", TextWrapping = TextWrapping.Wrap };
            }
        };
    }
}
