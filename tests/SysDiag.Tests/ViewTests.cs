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
