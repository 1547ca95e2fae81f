/*
 * Provides the PCIe devices page with its helpers: a sorted, de-duplicated list of device classes,
 * a dispatcher that maps an operation name onto one Hardware.PnpDeviceActions call, and readers
 * for a device's details and driver package. Two nested classes keep control references given at
 * construction. ResponsiveActionLayout rearranges a summary pane and an action card when the
 * layout's size changes, and DevicePropertyViewer shows the property picked in a combo box. Their
 * properties start as null!, so every init property must be set before a handler runs.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SysDiagWinUI3Preview
{
    public sealed partial class MainWindow : Window
    {
        #region PCIe Devices Page and Logic Handling

        /// <summary>
        /// Drops blank classes and the "Unknown" placeholder; each class appears once.
        /// </summary>
        private static IEnumerable<string> DetectedDeviceClasses(IEnumerable<PcieRow> devices)
        {
            // For example, classes Net, blank, Unknown, Display and Net become Display, Net;
            // OrderBy uses the default string comparer, so the order follows the current culture.
            return devices
                .Select(device => device.PnpClass)
                .Where(deviceClass => !string.IsNullOrWhiteSpace(deviceClass) && deviceClass != "Unknown")
                .Distinct()
                .OrderBy(deviceClass => deviceClass);
        }

        /// <summary>
        /// Each operation reads only the arguments it needs: device operations use DeviceId, driver
        /// export and delete use InfName, and the two install operations use only the path
        /// arguments. A name outside the list throws InvalidOperationException rather than
        /// returning a failed result.
        /// </summary>
        private static async Task<Hardware.PnpDeviceActionResult> RunDeviceOperationAsync(
            string operation,
            PcieRow device,
            string driverInfPath,
            string driverFolderPath,
            string driverExportFolder)
        {
            // A new actions object is created on every call, so no state carries over between
            // operations.
            Hardware.PnpDeviceActions actions = new();

            return operation switch
            {
                "Enable" => await actions.Enable(device.DeviceId),
                "Disable" => await actions.Disable(device.DeviceId),
                "Restart" => await actions.Restart(device.DeviceId),
                "Remove" => await actions.Remove(device.DeviceId),
                "InstallDriver" => await actions.InstallDriver(driverInfPath),
                "InstallDriversFromFolder" => await actions.InstallDriversFromFolder(driverFolderPath),
                "ExportDriver" => await actions.ExportDriver(device.InfName, driverExportFolder),
                "DeleteDriver" => await actions.DeleteDriver(device.InfName),
                "ScanDeviceSubtree" => await actions.ScanForHardwareChanges(device.DeviceId),
                "ScanForChanges" => await actions.ScanForHardwareChanges(null),
                _ => throw new InvalidOperationException("Unknown device operation: " + operation)
            };
        }

        /// <summary>
        /// Returns the reader's task directly without awaiting it, so any exception surfaces when
        /// the caller awaits.
        /// </summary>
        private static Task<Hardware.PnpDeviceDetails> ReadDeviceDetailsAsync(PcieRow device)
        {
            return new Hardware.PnpDeviceDetailsReader().Read(device.DeviceId);
        }

        /// <summary>
        /// Looks up the driver package by the device's InfName, not by its DeviceId.
        /// </summary>
        private static async Task<Hardware.PnpDriverPackageDetails> ReadDriverPackageDetailsAsync(PcieRow device)
        {
            return await new Hardware.PnpDriverPackageDetailsReader().Read(device.InfName);
        }

        /// <summary>
        /// Switches between side-by-side and stacked placement of the summary pane and the action
        /// card. The layout grid must have at least two column definitions, or the
        /// ColumnDefinitions[1] access in Apply throws.
        /// </summary>
        private sealed class ResponsiveActionLayout
        {
            public Grid Layout { get; init; } = null!;
            public ScrollViewer SummaryScroll { get; init; } = null!;
            public Border ActionCard { get; init; } = null!;

            public void Apply(double width)
            {
                // Below 720 the layout stacks. At width 640, column 1 collapses to 0, and the
                // action card moves to row 1, column 0, spanning both columns. At width 900,
                // column 1 is 260 wide and the card sits beside the summary in row 0.
                bool isNarrow = width < 720;

                // A zero width hides the second column in narrow mode, so the spanning elements
                // take the full width.
                Layout.ColumnDefinitions[1].Width = isNarrow ? new GridLength(0) : new GridLength(260);

                Grid.SetRow(SummaryScroll, 0);
                Grid.SetColumn(SummaryScroll, 0);
                Grid.SetColumnSpan(SummaryScroll, isNarrow ? 2 : 1);

                // The summary pane is reset to row 0, column 0 on every call, so only its span and
                // the card's placement depend on the width.
                Grid.SetRow(ActionCard, isNarrow ? 1 : 0);
                Grid.SetColumn(ActionCard, isNarrow ? 0 : 1);
                Grid.SetColumnSpan(ActionCard, isNarrow ? 2 : 1);
            }

            /// <summary>
            /// Meant to be attached to the layout grid's SizeChanged event; it reapplies the layout
            /// with the new width.
            /// </summary>
            public void Layout_SizeChanged(object sender, SizeChangedEventArgs args)
            {
                Apply(args.NewSize.Width);
            }
        }

        private sealed partial class DevicePropertyViewer
        {
            public ComboBox PropertyPicker { get; init; } = null!;
            public TextBlock MetadataText { get; init; } = null!;
            public TextBox ValueBox { get; init; } = null!;
            public Button CopyButton { get; init; } = null!;
            public Button CopyPropertyButton { get; init; } = null!;

            /// <summary>
            /// Anything in the picker other than a PnpDeviceDetailProperty, including no selection,
            /// clears the value and disables both copy buttons.
            /// </summary>
            public void ShowSelectedProperty()
            {
                if (PropertyPicker.SelectedItem is not Hardware.PnpDeviceDetailProperty property)
                {
                    MetadataText.Text = "No device property selected.";
                    ValueBox.Text = "";
                    CopyButton.IsEnabled = false;
                    CopyPropertyButton.IsEnabled = false;
                    return;
                }

                // A blank Type is shown as "reported value" so the metadata line never has an
                // empty middle part.
                string type = string.IsNullOrWhiteSpace(property.Type) ? "reported value" : property.Type;
                MetadataText.Text = $"{property.Key} - {type} - {property.Source}";
                ValueBox.Text = property.Value;
                // Both copy buttons are enabled only when there is a non-blank value to copy.
                CopyButton.IsEnabled = !string.IsNullOrWhiteSpace(property.Value);
                CopyPropertyButton.IsEnabled = !string.IsNullOrWhiteSpace(property.Value);
            }

            public void PropertyPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                ShowSelectedProperty();
            }
        }
        #endregion
    }
}
