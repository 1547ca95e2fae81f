using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SysDiag.Tests;

/// <summary>
/// The view is loaded at run time and Connect casts each element by its connection id, so a
/// missing, doubled or mistyped id would fail only on Windows when the window opens.
/// </summary>
public class ViewTests
{
    private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

    [Fact]
    public void Every_connection_id_stands_once_in_the_view_on_an_element_of_the_type_Connect_casts_to()
    {
        string folder = Path.Combine(FindRoot(), "src", "SysDiagWinUI3Preview");
        var expected = Regex.Matches(File.ReadAllText(Path.Combine(folder, "MainWindow.g.cs")),
                @"case (\d+):\s*\{[^;]*?As<global::[\w.]+\.(\w+)>\(target\)")
            .ToDictionary(match => match.Groups[1].Value, match => match.Groups[2].Value);
        var found = XDocument.Load(Path.Combine(folder, "MainWindow.xaml")).Descendants()
            .Where(element => element.Attribute(Xaml + "ConnectionId") is not null)
            .Select(element => (Id: element.Attribute(Xaml + "ConnectionId")!.Value, Type: element.Name.LocalName))
            .ToList();

        Assert.NotEmpty(expected);
        Assert.Empty(found.GroupBy(item => item.Id).Where(group => group.Count() > 1).Select(group => group.Key));
        Assert.Empty(expected.Keys.Except(found.Select(item => item.Id)));
        Assert.Empty(found.Where(item => !expected.TryGetValue(item.Id, out string? type) || type != item.Type));
    }

    /// <summary>A row record that does not override ToString shows as its type name and all its fields.</summary>
    [Fact]
    public void No_item_template_shows_a_row_record_as_a_whole()
    {
        var wholeRecord = XDocument.Load(Path.Combine(FindRoot(), "src", "SysDiagWinUI3Preview", "MainWindow.xaml")).Descendants()
            .Attributes()
            .Where(attribute => attribute.Name.LocalName != "Tag" && Regex.IsMatch(attribute.Value, @"^\{Binding(\s+\w+=[^}]*)?\}$"))
            .Select(attribute => attribute.Parent!.Ancestors().Select(element => element.Attribute(Xaml + "Name")?.Value).First(name => name != null));

        Assert.Empty(wholeRecord);
    }

    /// <summary>
    /// The code looks up the elements that Connect does not know, and the tour targets, by name
    /// once the view is loaded; a name missing from the view leaves a field null or a tour step
    /// without its element.
    /// </summary>
    [Fact]
    public void Every_name_the_code_looks_up_after_loading_stands_in_the_view()
    {
        string folder = Path.Combine(FindRoot(), "src", "SysDiagWinUI3Preview");
        var lookedUp = Directory.GetFiles(folder, "*.cs")
            .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"Find<\w+>\(nameof\((\w+)\)\)|(?m)^\s*\d+ => ""(\w+)"",?\r?$"))
            .Select(match => match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value)
            .ToHashSet();
        var named = XDocument.Load(Path.Combine(folder, "MainWindow.xaml")).Descendants()
            .Select(element => element.Attribute(Xaml + "Name")?.Value)
            .OfType<string>();

        Assert.Contains("NotificationContainer", lookedUp);
        Assert.Contains("OverviewUpdateCard", lookedUp);
        Assert.Empty(lookedUp.Except(named));
    }

    private static string FindRoot()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(directory.FullName, "SysDiag.sln")))
        {
            directory = directory.Parent!;
        }

        return directory.FullName;
    }
}
