/*
 * Covers the service manager's pure helpers, none of which touches a real service. They build
 * inventory entries from WMI values with a hint, parse dependency paths, build sc.exe arguments
 * for a target computer, and read and write start-mode text. They also decide which controls a
 * state allows, compare edited properties, shape logon and recovery settings for sc, turn sc
 * output into results, and export CSV. Inputs are literal values and text, and NoRecovery is the
 * baseline recovery setting.
 */
using Services;
using SysDiagWinUI3Preview;

namespace SysDiag.Tests;

public class ServicesTests
{
    /// <summary>
    /// All three failures take no action. The parse test shows a zero reset period with no actions
    /// reads back as exactly this value.
    /// </summary>
    private static readonly ServiceRecoverySettings NoRecovery =
        new("Spooler", "Take No Action", "Take No Action", "Take No Action", 0, 1, "", "", false);

    [Fact]
    public void Inventory_builds_a_service_from_wmi_values_with_its_hint()
    {
        var values = new Dictionary<string, object?>
        {
            ["Name"] = "Spooler", ["DisplayName"] = "Print Spooler", ["State"] = "Stopped", ["StartMode"] = "Auto",
            ["ProcessId"] = 0u, ["PathName"] = @"C:\Windows\System32\spoolsv.exe", ["AcceptStop"] = false,
        };
        // values.GetValueOrDefault serves as the lookup, so keys left out, such as Description,
        // come back null and end up as "" and false.
        var service = ServiceInventory.Create(values.GetValueOrDefault, ["RPCSS"], []);

        Assert.Equal("Print Spooler", service.DisplayName);
        Assert.Equal("", service.Description);
        Assert.False(service.DelayedAutoStart);
        Assert.Equal(["RPCSS"], service.DependsOn);
        // A stopped service whose start mode is Auto gets the not-running hint.
        Assert.Equal("Starts automatically but is not running", service.Hint);
    }

    [Fact]
    public void Hint_names_a_disabled_service_others_need_and_a_shared_host()
    {
        // Hint parts are joined with "; ", the disabled-with-dependents part first. The
        // svchost.exe path with -k marks a shared host, and the last argument is the dependent
        // count.
        Assert.Equal("Disabled, but 2 service(s) depend on it; Shares an svchost.exe host process",
            ServiceInventory.Hint("Stopped", "Disabled", false, @"C:\Windows\system32\svchost.exe -k netsvcs", 2));
        // Stopped and Auto with the third argument true and a plain executable give no hint at
        // all.
        Assert.Equal("", ServiceInventory.Hint("Stopped", "Auto", true, "x.exe", 0));
    }

    [Fact]
    public void Dependency_paths_give_the_name_key_or_null()
    {
        // The name comes from the Name key of a WMI object path, with or without a server and
        // namespace in front. Doubled backslashes are unescaped, and a path keyed on anything else
        // gives null.
        Assert.Equal("RpcSs", ServiceInventory.NameFromPath(@"\\PC\root\cimv2:Win32_Service.Name=""RpcSs"""));
        Assert.Equal(@"a\b", ServiceInventory.NameFromPath(@"Win32_SystemDriver.Name=""a\\b"""));
        Assert.Null(ServiceInventory.NameFromPath(@"Win32_Service.Id=""1"""));
    }

    [Fact]
    public void A_typed_remote_computer_leads_the_sc_arguments_and_a_blank_one_means_this_computer()
    {
        // The computer name is trimmed and put ahead of the sc verb; a blank name adds nothing.
        Assert.Equal([@"\\SERVER01", "qfailure", "Spooler"], new ServiceTarget(@" \\SERVER01 ").ScArguments("qfailure", "Spooler"));
        Assert.Equal(["qfailure"], new ServiceTarget("  ").ScArguments("qfailure"));
    }

    [Fact]
    public void Filter_matches_the_state_a_startup_type_prefix_and_searches_dependencies()
    {
        // Only name, state, start mode, delay flag and dependency text vary; the startup-type
        // column is produced by ServiceStartModes.Format.
        MainWindow.ServiceRow Row(string name, string state, string startMode, bool delayed, string dependencies) => new(name, name, "", state,
            ServiceStartModes.Format(startMode, delayed, false), startMode, delayed, "LocalSystem", 0, "", "", "Own Process", false, false, true, dependencies, "");
        MainWindow.ServiceRow[] rows = [Row("Spooler", "Stopped", "Auto", true, "RPCSS, http"), Row("W32Time", "Running", "Manual", false, "")];

        // "Automatic" matches Spooler, shown as "Automatic (Delayed Start)", so startup types
        // match by prefix. Lower-case "rpcss" finds "RPCSS" in the dependency text.
        var byDependency = new MainWindow.ServiceFilter { state = "All states", startMode = "Automatic", search = "rpcss" };
        var running = new MainWindow.ServiceFilter { state = "Running", startMode = "All startup types", search = "" };

        Assert.Equal(["Spooler"], rows.Where(byDependency.Matches).Select(row => row.Name));
        Assert.Equal(["W32Time"], rows.Where(running.Matches).Select(row => row.Name));
    }

    [Fact]
    public void Start_modes_read_as_services_msc_names_them_and_parse_back()
    {
        Assert.Equal("Automatic (Delayed Start)", ServiceStartModes.Format("Auto", true, false));
        // With both flags set, Trigger Start is shown instead of Delayed Start.
        Assert.Equal("Manual (Trigger Start)", ServiceStartModes.Format("Manual", true, true));
        // Parse accepts both display text and short names such as "Auto". The delay part is null
        // for Disabled, and unknown text throws.
        Assert.Equal(("Automatic", (bool?)true), ServiceStartModes.Parse("Automatic (Delayed Start)"));
        Assert.Equal(("Automatic", (bool?)false), ServiceStartModes.Parse("Auto"));
        Assert.Equal(("Disabled", (bool?)null), ServiceStartModes.Parse("Disabled"));
        Assert.Throws<ArgumentException>(() => ServiceStartModes.Parse("Sometimes"));
    }

    [Fact]
    public void Controls_are_offered_only_where_the_state_allows_them()
    {
        Assert.True(ServiceRuntimeController.IsAvailable("Start", "Stopped", false, false));
        // Stop is refused for this running service yet allowed for a paused one whose third
        // argument is true. Pause from Stopped and Delete while Running are refused.
        Assert.False(ServiceRuntimeController.IsAvailable("Stop", "Running", false, true));
        Assert.True(ServiceRuntimeController.IsAvailable("Stop", "Paused", true, true));
        Assert.True(ServiceRuntimeController.IsAvailable("Resume", "Paused", true, true));
        Assert.False(ServiceRuntimeController.IsAvailable("Pause", "Stopped", true, true));
        Assert.False(ServiceRuntimeController.IsAvailable("Delete", "Running", true, true));
    }

    [Fact]
    public void Properties_changes_flag_only_what_was_edited()
    {
        var model = new ServicePropertiesModel("Spooler", "Print Spooler", "Prints", @"C:\spoolsv.exe", "Automatic",
            "LocalSystem", false, "Running", "42", "Own Process", false, true, new ServiceDependencies([], []), NoRecovery);

        // Values equal to the model's raise no change flag.
        var unchanged = ServicePropertiesChanges.Compare(model, "Print Spooler", "Prints", "Automatic", true, "", "", false, NoRecovery);
        Assert.False(unchanged.DisplayNameChanged || unchanged.DescriptionChanged || unchanged.LogonChanged
            || unchanged.StartupTypeChanged || unchanged.RecoveryChanged);

        // The account text is trimmed before being stored. A new account sets both LogonChanged
        // and AccountChanged, and DesktopInteract comes out false here.
        var edited = ServicePropertiesChanges.Compare(model, "Spooler 2", "Prints", "Manual", false, @" .\svc ", "pw", true,
            NoRecovery with { FirstFailureAction = "Restart the Service" });
        Assert.True(edited.DisplayNameChanged && edited.StartupTypeChanged && edited.RecoveryChanged);
        Assert.True(edited.LogonChanged && edited.AccountChanged);
        Assert.Equal(@".\svc", edited.AccountName);
        Assert.False(edited.DesktopInteract);
    }

    [Fact]
    public void Logon_change_arguments_follow_the_account_choice()
    {
        // The LocalSystem choice yields an empty password whatever password text was passed. A
        // built-in account also gets an empty password. The .\svc case yields nulls for both, and
        // a blank account with a password throws.
        Assert.Equal(("LocalSystem", "", true),
            ServiceLogonConfiguration.BuildChange(new("S", true, "", "ignored", true, false)));
        Assert.Equal((@"NT AUTHORITY\LocalService", "", false),
            ServiceLogonConfiguration.BuildChange(new("S", false, @"NT AUTHORITY\LocalService", null, true, true)));
        Assert.Equal(((string?)null, (string?)null, false),
            ServiceLogonConfiguration.BuildChange(new("S", false, @".\svc", "", false, false)));
        Assert.Throws<ArgumentException>(() => ServiceLogonConfiguration.BuildChange(new("S", false, " ", "pw", false, true)));
    }

    [Fact]
    public void Recovery_is_read_from_sc_output_and_repeats_the_last_action()
    {
        // A reset period of 86400 seconds, a command line with a quoted path and an argument, and
        // two failure actions of 120000 ms each.
        const string qfailure = """
            [SC] QueryServiceConfig2 SUCCESS

            SERVICE_NAME: Spooler
                    RESET_PERIOD (in seconds)    : 86400
                    REBOOT_MESSAGE               :
                    COMMAND_LINE                 : "C:\Program Files\tool.exe" /notify
                    FAILURE_ACTIONS              : RESTART -- Delay = 120000 milliseconds.
                                                   RUN PROCESS -- Delay = 120000 milliseconds.
            """;
        // The two listed actions fill the first and second failures, and the last one repeats for
        // the third. 86400 seconds reads as 1 and 120000 ms as 2. The path loses its quotes,
        // "/notify" becomes the arguments, and TRUE in the non-crash text sets the final flag.
        var settings = ServiceRecoveryConfiguration.Parse("Spooler", qfailure, "FAILURE_ACTIONS_ON_NONCRASH_FAILURES: TRUE");

        Assert.Equal(new ServiceRecoverySettings("Spooler", "Restart the Service", "Run a Program", "Run a Program",
            1, 2, @"C:\Program Files\tool.exe", "/notify", true), settings);
        // A zero reset with no actions gives back exactly NoRecovery.
        Assert.Equal(NoRecovery, ServiceRecoveryConfiguration.Parse("Spooler", "RESET_PERIOD (in seconds) : 0", ""));
    }

    [Fact]
    public void Recovery_arguments_for_sc_failure()
    {
        var settings = new ServiceRecoverySettings("Spooler", "Restart the Service", "Take No Action", "Restart the Computer",
            1, 2, @"C:\Program Files\tool.exe", "/notify", false);
        // The builder reverses the units: reset 1 becomes 86400, and each action's delay becomes
        // 120000. "Take No Action" is written as an empty action with delay 0 ("//0"), and the
        // command is quoted again.
        Assert.Equal(["failure", "Spooler", "reset=", "86400", "actions=", "restart/120000//0/reboot/120000",
            "command=", "\"C:\\Program Files\\tool.exe\" /notify"], ServiceRecoveryConfiguration.BuildFailureArguments(settings));
        // With no actions at all, the value after "actions=" is empty.
        Assert.Equal("", ServiceRecoveryConfiguration.BuildFailureArguments(NoRecovery)[5]);
    }

    [Fact]
    public void Sc_results_take_the_exit_code_and_join_the_message_lines()
    {
        // Exit code 5 means failure with ReturnCode 5. The message lines are joined by single
        // spaces and blank lines are dropped.
        var result = ScCommand.ToResult(5, "[SC] OpenService FAILED 5:\r\n\r\nAccess is denied.\r\n");
        Assert.False(result.Success);
        Assert.Equal(5u, result.ReturnCode);
        Assert.Equal("[SC] OpenService FAILED 5: Access is denied.", result.Message);
        // An unknown return code falls back to a generic message that carries the number.
        Assert.Equal("Windows returned code 99.", ServiceWmi.ReturnCodeMessage(99));
    }

    [Fact]
    public void Csv_export_quotes_fields_that_need_it_and_leaves_no_pid_empty()
    {
        // The description holds quotes and a comma, the dependencies a comma, and the process id
        // is 0.
        var csv = ServiceListCsvExporter.Build([
            new ServiceExportItem("Print Spooler", "Spooler", "Queues \"jobs\", prints", "Stopped", "Manual",
                "LocalSystem", 0, "RPCSS, http", @"C:\spoolsv.exe"),
        ]);
        // Fields with a comma or quote are wrapped in quotes and inner quotes doubled. A process
        // id of 0 gives an empty field, the backslash path stays unquoted, and each line ends with
        // CRLF.
        Assert.Equal(
            "Display name,Name,Description,State,Startup type,Log on as,Process ID,Dependencies,Path\r\n" +
            "Print Spooler,Spooler,\"Queues \"\"jobs\"\", prints\",Stopped,Manual,LocalSystem,,\"RPCSS, http\",C:\\spoolsv.exe\r\n",
            csv);
    }
}
