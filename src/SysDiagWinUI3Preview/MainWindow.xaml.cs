/*
 * Supplies the main window's assistant page tour and its question box.
 * GetAssistantTourTargetElementName turns a navigation tag and a step index into the name of an
 * element to point at. GetAssistantPageTourNarrative returns the twelve text pieces for the same
 * tag, so both switches must list a page under the same tag for its targets and text to line up.
 * The three CreateAssistantTour*Spot factories build AssistantTourSpot values that share most of
 * their numbers and differ in a few arguments plus the caller's title and label.
 * AssistantSendButton_Click reads the question box, then either shows a fixed prompt or asks
 * BuildAssistantAnswer, and writes the reply, pose and optional page selection back into the
 * panel.
 */
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Automation;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
using Microsoft.UI.Windowing;
using LibreHardwareMonitor.Hardware;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Graphics;
using Windows.Graphics.DirectX;
using Vortice.Direct3D;
using Vortice.DXGI;
using WinRT.Interop;

namespace SysDiagWinUI3Preview;

public sealed partial class MainWindow : Window
{
    /// <summary>
    /// Resolves which named element a tour step should point at. Only step indices 0, 1 and 2 have
    /// their own targets; every other index, including negative ones, falls back to the page's own
    /// element. A tag that matches no arm, including one that differs only in letter case, falls
    /// back to tag + "Page" for every step. For example, ("Gpu", 1) gives "GpuMemoryCard", ("Gpu",
    /// 7) gives "GpuPage" and ("Disks", 0) gives "DisksPage". A null tag reaches the discard arm
    /// and returns "Page", because concatenating null yields the other operand. Only the string is
    /// returned; nothing here checks that such an element exists.
    /// </summary>
    internal static string GetAssistantTourTargetElementName(string navigationTag, int stepIndex)
    {
        // Every listed page's own fallback name equals its tag plus "Page", the same rule the
        // outer discard arm applies. A new tag therefore only needs an arm here when its steps
        // should target specific cards. Some pages return one element for several steps: Storage
        // gives StorageDiskLayoutCard for steps 0 and 2, Pcie and Services repeat their list for
        // steps 1 and 2, and Events gives EventList for all three. Different steps can therefore
        // resolve to the same element.
        return navigationTag switch
        {
            "Overview" => stepIndex switch
            {
                0 => "OverviewUpdateCard",
                1 => "OverviewSystemEventsCard",
                2 => "OverviewRecentEventsCard",
                _ => "OverviewPage"
            },
            "Hardware" => stepIndex switch
            {
                0 => "HardwarePlatformIdentityGrid",
                1 => "HardwarePlatformSecurityCard",
                2 => "HardwareLivePerformanceCard",
                _ => "HardwarePage"
            },
            "Gpu" => stepIndex switch
            {
                0 => "GpuAdapterIdentityCard",
                1 => "GpuMemoryCard",
                2 => "GpuLiveTelemetryCard",
                _ => "GpuPage"
            },
            "Storage" => stepIndex switch
            {
                0 => "StorageDiskLayoutCard",
                1 => "StoragePhysicalDisksCard",
                2 => "StorageDiskLayoutCard",
                _ => "StoragePage"
            },
            "Pcie" => stepIndex switch
            {
                0 => "PcieSummaryGrid",
                1 => "PcieDeviceTableViewport",
                2 => "PcieDeviceTableViewport",
                _ => "PciePage"
            },
            "Services" => stepIndex switch
            {
                0 => "ServiceSummaryGrid",
                1 => "ServiceList",
                2 => "ServiceList",
                _ => "ServicesPage"
            },
            "Updates" => stepIndex switch
            {
                0 => "UpdateSummaryGrid",
                1 => "UpdateTabs",
                2 => "UpdateAutomaticBehaviorCard",
                _ => "UpdatesPage"
            },
            "Repair" => stepIndex switch
            {
                0 => "RepairSummaryGrid",
                1 => "RepairActionList",
                2 => "RepairResultText",
                _ => "RepairPage"
            },
            "Security" => stepIndex switch
            {
                0 => "SecuritySummaryGrid",
                1 => "SecurityFindingList",
                2 => "SecurityActionList",
                _ => "SecurityPage"
            },
            "Network" => stepIndex switch
            {
                0 => "NetworkSummaryGrid",
                1 => "NetworkAdapterList",
                2 => "NetworkRepairActionsPanel",
                _ => "NetworkPage"
            },
            "Performance" => stepIndex switch
            {
                0 => "PerformanceSummaryGrid",
                1 => "PerformanceSummaryGrid",
                2 => "PerformanceTraceCard",
                _ => "PerformancePage"
            },
            "Power" => stepIndex switch
            {
                0 => "PowerSummaryGrid",
                1 => "PowerFindingList",
                2 => "PowerEventList",
                _ => "PowerPage"
            },
            "Startup" => stepIndex switch
            {
                0 => "StartupSummaryGrid",
                1 => "StartupEntryList",
                2 => "StartupFindingList",
                _ => "StartupPage"
            },
            "Dumps" => stepIndex switch
            {
                0 => "DumpDebuggerStatus",
                1 => "DumpList",
                2 => "AnalyzeDumpsButton",
                _ => "DumpsPage"
            },
            "Events" => stepIndex switch
            {
                0 => "EventList",
                1 => "EventList",
                2 => "EventList",
                _ => "EventsPage"
            },
            "Timeline" => stepIndex switch
            {
                0 => "TimelineSummaryGrid",
                1 => "TimelineEventList",
                2 => "TimelineInsightList",
                _ => "TimelinePage"
            },
            "Reliability" => stepIndex switch
            {
                0 => "ReliabilitySummaryGrid",
                1 => "ReliabilityFindingList",
                2 => "ReliabilityRecordList",
                _ => "ReliabilityPage"
            },
            "Support" => stepIndex switch
            {
                0 => "SupportBundleOptionsGrid",
                1 => "SupportBundleEntryList",
                2 => "SupportBundleOptionsGrid",
                _ => "SupportPage"
            },
            "Remote" => stepIndex switch
            {
                0 => "RemoteSummaryText",
                1 => "RemoteSummaryGrid",
                2 => "RemoteBundleSectionList",
                _ => "RemotePage"
            },
            "Plugins" => stepIndex switch
            {
                0 => "PluginSummaryGrid",
                1 => "PluginList",
                2 => "PluginOutputText",
                _ => "PluginsPage"
            },
            _ => navigationTag + "Page"
        };
    }

    /// <summary>
    /// Builds the tour text for one page as an AssistantPageTourNarrative made of twelve positional
    /// strings. In every arm the first, fourth and seventh strings read as short headings, each
    /// followed by two strings of detail, and the last three are one-line recaps. The three heading
    /// groups follow the same order as the step 0, 1 and 2 targets from
    /// GetAssistantTourTargetElementName. For Gpu, they cover adapter identity, memory and live
    /// readings, matching GpuAdapterIdentityCard, GpuMemoryCard and GpuLiveTelemetryCard. Because
    /// the arguments are positional, swapping two strings moves text into the wrong slot without
    /// any compile error.
    /// </summary>
    internal static AssistantPageTourNarrative GetAssistantPageTourNarrative(string navigationTag)
    {
        // Tags are matched exactly and case-sensitively, just as in
        // GetAssistantTourTargetElementName, and both switches name the same twenty pages. A tag
        // with no arm, or a null tag, gets the generic narrative from the discard arm, so the
        // result is never null. A page added to only one of the two switches gets specific targets
        // with generic text, or the reverse. Each call constructs a new instance, so callers never
        // share one.
        return navigationTag switch
        {
            "Overview" => new AssistantPageTourNarrative(
                "Your starting dashboard",
                "This page is the quick health check. It collects the biggest clues in one place so you do not have to guess where to start.",
                "If a card looks bad, open the matching page. For example: update trouble goes to Windows Update, device trouble goes to Device Manager, and crashes go to Crash dumps.",
                "Read the cards like road signs",
                "The cards are not the full diagnosis. They are shortcuts that tell you which area deserves attention first.",
                "Look for red, orange, missing, or unknown values. Green usually means that area is not the first suspect.",
                "Follow the newest clues",
                "Recent notable events show what Windows complained about most recently. They help connect symptoms to time.",
                "Start with the newest serious item, then open the related page for deeper proof.",
                "Update, hardware, storage, events, security, and device health are summarized here.",
                "Cards point to the deeper page instead of making you read every detail at once.",
                "Use recent events as the first timeline clue."),
            "Hardware" => new AssistantPageTourNarrative(
                "This is the machine identity page",
                "Hardware tells you what kind of computer you are diagnosing: CPU, RAM, motherboard, BIOS, TPM, Secure Boot, and memory profile.",
                "Before blaming Windows, check whether the platform itself looks normal.",
                "Start with platform basics",
                "CPU, memory size, BIOS version, and security readiness explain what this machine supports.",
                "Old firmware, missing TPM readiness, disabled Secure Boot, or odd RAM speed can change the meaning of other errors.",
                "Use live signals as context",
                "Live readings help answer whether the system is under pressure right now.",
                "High load during a problem matters. Normal load means the problem may be somewhere else.",
                "Processor and motherboard identity explain what this machine is.",
                "Firmware, TPM, Secure Boot, and memory profile affect what Windows can safely use.",
                "Live CPU and GPU readings show current pressure."),
            "Gpu" => new AssistantPageTourNarrative(
                "This page is for graphics problems",
                "The GPU page starts with the adapters Windows is actually using: name, driver version, driver date, and the dedicated memory reported by DXGI.",
                "Use this first when display, game, rendering, or driver problems are part of the story.",
                "Understand graphics memory",
                "The memory section separates dedicated VRAM, shared system memory, live memory budget, and Windows' broad memory class.",
                "If GDDR or HBM type says it is not exposed, that means normal Windows APIs did not provide the exact memory technology.",
                "Watch live behavior",
                "Live GPU load, memory use, clocks, and temperature tell you whether the card is under pressure right now.",
                "A driver mismatch explains many graphics issues; live pressure explains whether the issue is happening now.",
                "Adapter name, driver version, driver date, and dedicated memory are the first graphics clues.",
                "Dedicated memory is not the same as shared memory, and Windows usually does not reveal exact GDDR generation.",
                "Live readings show whether the GPU is struggling in this moment."),
            "Storage" => new AssistantPageTourNarrative(
                "Storage is built in layers",
                "A disk, partition, volume, drive letter, and file system are different things. SysDiag keeps those layers together so actions make sense.",
                "This helps prevent dangerous clicks on boot, recovery, or system areas.",
                "Start with physical disk health",
                "If the physical disk is unhealthy, every volume on it can become unreliable.",
                "Check health, bus type, media type, capacity, and whether Windows sees the disk normally.",
                "Only act on the right layer",
                "Formatting, extending, assigning letters, and changing partitions touch different parts of storage.",
                "SysDiag should explain why an action is safe, risky, disabled, or aimed at the wrong object.",
                "Disk, partition, volume, and drive letter are separate layers.",
                "Physical disk health comes before volume actions.",
                "Actions need clear safety rules before they run."),
            "Pcie" => new AssistantPageTourNarrative(
                "This replaces Device Manager thinking",
                "Windows gives each device a class, driver, service, status, and problem code. SysDiag puts those clues together.",
                "Use this when hardware is missing, broken, disabled, or using the wrong driver.",
                "Start with warning and error rows",
                "Healthy devices are usually background noise. Red or warning rows deserve attention first.",
                "Problem codes can mean missing driver, failed startup, disabled device, resource conflict, or hardware that disappeared.",
                "Use details before taking action",
                "Driver version, service name, hardware IDs, and PCI link data explain what Windows thinks the device is.",
                "A device action should match the current state: disabled devices can be enabled, broken drivers need driver work.",
                "Warnings and errors are the fastest route.",
                "Device details explain why Windows is unhappy.",
                "Actions should match the device state."),
            "Services" => new AssistantPageTourNarrative(
                "This replaces services.msc",
                "Services are background programs controlled by Windows. This page shows what they are, whether they are running, and how Windows starts them.",
                "Use it when an app, update, driver, network, or security feature depends on a service.",
                "Start with state and startup type",
                "State tells you what is happening now. Startup type tells you what Windows plans to do after restart.",
                "A stopped service is not always bad. A disabled service that something needs is more interesting.",
                "Right-click for safe choices",
                "SysDiag should only show actions Windows can reasonably attempt, like start, stop, restart, or startup type changes.",
                "Some services are protected and may refuse changes even when you are administrator.",
                "State means now; startup type means after reboot.",
                "Rows show state, startup type, logon account, dependencies, and process ID.",
                "Right-click actions should explain what will change."),
            "Updates" => new AssistantPageTourNarrative(
                "Windows Update has several moving parts",
                "Updates depend on scans, services, policies, hidden updates, history, pending restart state, and component health.",
                "This page separates those layers so a failed update is not just a mystery error code.",
                "Start with available and pending updates",
                "Recommended, optional, hidden, installed, and history are different views of the same update system.",
                "A pending restart or hidden update can change what Windows offers next.",
                "Check policy and services when scans fail",
                "If scanning does not work, the issue may be services, WSUS policy, Delivery Optimization, or the component store.",
                "Repair actions should explain what they restart, reset, or clear before doing it.",
                "Available updates are only one part of update health.",
                "Tabs separate recommended, optional, hidden, installed, history, and settings.",
                "Repair should target the broken layer."),
            "Repair" => new AssistantPageTourNarrative(
                "This is the safe repair area",
                "Repair actions run Windows tools that can fix system files, update components, drivers, caches, or common broken settings.",
                "The goal is to explain what each repair changes before anything runs.",
                "Start with the problem category",
                "Pick the repair group that matches the symptom: updates, system files, networking, drivers, storage, or restore points.",
                "Running random repairs can waste time or hide the real clue.",
                "Read the risk label first",
                "Every repair row says if it needs administrator rights, may restart services, may need reboot, or tries to create a restore point.",
                "A good repair tool tells you what it can and cannot fix.",
                "Elevation and health cards show whether repair actions can run.",
                "Risk labels explain what changes.",
                "Command output is evidence, not decoration."),
            "Security" => new AssistantPageTourNarrative(
                "This is security posture, not antivirus",
                "This page checks important Windows security settings like Secure Boot, TPM, BitLocker, Defender, firewall, UAC, Remote Desktop, SMB, and VBS.",
                "It explains configuration risk. It does not claim to detect every malware infection.",
                "Use findings as a checklist",
                "Findings explain why a setting matters and what to check next.",
                "A critical finding means a protection layer is missing or incomplete. A warning means the setting deserves attention before you rely on the machine.",
                "Open Actions before changing security",
                "The Actions tab is where SysDiag can update Defender, change firewall profiles, adjust UAC, manage BitLocker, or open safer Windows settings paths.",
                "Security changes can lock people out or affect recovery, so every action shows risk and asks for confirmation before changing anything.",
                "Secure Boot, TPM, Defender, firewall, and BitLocker are summarized first.",
                "Findings explain risk in plain language.",
                "The Actions tab is for guarded security changes."),
            "Network" => new AssistantPageTourNarrative(
                "Network is several layers",
                "A network problem can be adapter, IP address, DNS, proxy, firewall, route, port, or local device discovery. This page separates them.",
                "That prevents treating every network issue like a Wi-Fi problem.",
                "Start with adapter and IP basics",
                "If the adapter has no good IP address or gateway, DNS and websites cannot work correctly.",
                "DHCP, DNS servers, gateway, and adapter state are the first checks.",
                "Use repair tools by layer",
                "Network repair buttons target specific layers: DNS cache, DHCP leases, system proxy, Winsock, TCP/IP, and firewall state.",
                "Only run the repair that matches the broken layer. For example, DNS trouble is not the same as a bad adapter address.",
                "Adapter, IP, DNS, proxy, firewall, routes, ports, and local devices are separated.",
                "The first clue is often IP/gateway/DNS.",
                "Repair buttons should match the broken layer."),
            "Performance" => new AssistantPageTourNarrative(
                "This page watches the machine live",
                "Performance is about what is happening right now: CPU, memory, disk, network, packet loss, GPU, and top processes.",
                "Use it while the computer feels slow, not hours later if possible.",
                "Start with pressure cards",
                "The top cards tell you which resource is under stress.",
                "High CPU, low memory, disk latency, packet loss, or GPU pressure point to different causes.",
                "Use traces for deeper proof",
                "When normal counters are not enough, a trace records deeper evidence for later analysis.",
                "A trace is useful when a slowdown is repeatable and you need proof of what happened.",
                "Live cards show current pressure.",
                "Top process lists show who is using resources.",
                "Trace recording is for deeper performance evidence."),
            "Power" => new AssistantPageTourNarrative(
                "This page explains sleep and battery behavior",
                "Power problems usually involve battery health, power plans, sleep states, wake timers, power requests, or recent shutdown events.",
                "Use it when the laptop drains fast, wakes by itself, refuses sleep, or shuts down unexpectedly.",
                "Start with battery and sleep support",
                "Battery health tells you capacity loss. Sleep support tells you what power modes this machine can use.",
                "A missing sleep mode can be normal for the hardware, not necessarily a bug.",
                "Find what kept the machine awake",
                "Wake timers, power requests, and last-wake data show what blocked sleep or woke the computer.",
                "Recent power events help connect the symptom to time.",
                "Battery, sleep support, and plan state come first.",
                "Wake blockers explain sleep problems.",
                "Events show when power trouble happened."),
            "Startup" => new AssistantPageTourNarrative(
                "This page explains what launches with Windows",
                "Startup items can come from registry keys, Startup folders, scheduled tasks, automatic services, and other autostart locations.",
                "Use it when sign-in is slow or apps keep opening by themselves.",
                "Start with impact and broken entries",
                "Items with high impact or missing paths are good first suspects.",
                "A broken startup entry may do nothing useful but still slow down sign-in.",
                "Separate apps, tasks, and services",
                "Not every startup item is an app. Scheduled tasks and services can run without a visible window.",
                "Disable choices should explain what will stop launching.",
                "Startup apps, tasks, services, and broken paths are grouped.",
                "Impact helps you sort the noisy list.",
                "Disable actions should be reversible."),
            "Dumps" => new AssistantPageTourNarrative(
                "Crash dumps are crash evidence",
                "After a blue screen, Windows can write a dump file with the stop code and crash context.",
                "SysDiag reads quick facts first, then can use debugger tools for deeper clues.",
                "Start with stop code and likely cause",
                "The stop code tells the crash type. The likely module or driver is a lead, not final proof.",
                "Always compare the crash time with events, drivers, updates, and storage warnings.",
                "Use deep analysis when needed",
                "Deep analysis can show process, driver, bucket ID, and debugger key values.",
                "This makes the result closer to WhoCrashed, but still needs careful interpretation.",
                "Stop code and crash time are the first clues.",
                "Likely driver is a suspect, not a verdict.",
                "Deep analysis adds debugger evidence."),
            "Events" => new AssistantPageTourNarrative(
                "Event logs are Windows' timeline",
                "Windows records warnings, errors, crashes, service failures, update events, storage issues, and driver messages over time.",
                "Use this page to understand what happened before and after a symptom.",
                "Start near the failure time",
                "The most useful event is often just before the crash, failed update, or service problem.",
                "Repeated errors matter more than one random warning.",
                "Use provider and event ID as clues",
                "Provider tells who reported it. Event ID tells which kind of message it is.",
                "The message explains the symptom, but the timing explains the story.",
                "Time order matters most.",
                "Provider and event ID identify the source.",
                "Search and filters help remove noise."),
            "Timeline" => new AssistantPageTourNarrative(
                "This page connects clues across Windows",
                "The timeline puts events, crashes, updates, services, devices, and other changes into one order.",
                "Use it to answer: what changed before the problem started?",
                "Start with the sequence",
                "Look at what happened first, not just what looks most dramatic.",
                "A driver install, update, service failure, or disk warning before a crash can be the real clue.",
                "Use insights as leads",
                "Insights summarize suspicious patterns so you do not have to read every raw event first.",
                "They are starting points for deeper pages, not final answers.",
                "Timeline order shows cause-and-effect clues.",
                "Insights summarize patterns.",
                "Open deeper pages to prove the lead."),
            "Reliability" => new AssistantPageTourNarrative(
                "Reliability shows stability over time",
                "This page tracks app crashes, Windows crashes, failed updates, hardware errors, and install failures.",
                "Use it to see when the machine started becoming unstable.",
                "Use findings to group the pattern",
                "The findings list turns many raw reliability records into a smaller set of problem categories.",
                "Repeated categories matter because they show what keeps failing, instead of making you chase one random crash.",
                "Use records for detail",
                "The Records tab lets you search and filter grouped entries by app, source, category, message, and time.",
                "Use grouped counts to spot repeats, then expand raw records when you need proof.",
                "Trend first, individual record second.",
                "Repeated categories are more useful than one random failure.",
                "Grouped records connect reliability to updates and drivers."),
            "Support" => new AssistantPageTourNarrative(
                "This page creates a shareable evidence package",
                "Support bundles collect useful diagnostic files so someone else can review the machine without remote access.",
                "Use privacy options before sharing anything outside your own device.",
                "Start with what will be included",
                "A good support ZIP should include enough evidence to help, but not more private data than needed.",
                "Review sections before exporting.",
                "Use redaction and optional sections",
                "Redaction removes or reduces identity details. Optional sections should be chosen based on who receives the bundle.",
                "The goal is useful, local-first sharing.",
                "Bundle contents should be visible before export.",
                "Privacy controls matter.",
                "Export is for sharing evidence safely."),
            "Remote" => new AssistantPageTourNarrative(
                "Remote diagnostics is local-first",
                "This page creates a portable collector for another PC, then inspects the returned ZIP here.",
                "Nothing is uploaded automatically. The other person controls whether they send the bundle back.",
                "Start by creating a fresh collector",
                "The collector package includes the scripts and files needed for that version of SysDiag.",
                "Old collectors can miss newer sections, so create a fresh one when the app changes.",
                "Inspect the returned bundle",
                "SysDiag checks whether expected sections are present and previews key summaries.",
                "Missing sections mean the collector could not gather something or was from an older package.",
                "Create package, run on other PC, inspect returned ZIP.",
                "Fresh collector packages avoid version mismatch.",
                "Missing sections explain collection gaps."),
            "Plugins" => new AssistantPageTourNarrative(
                "Plugins extend diagnostics",
                "Custom collectors let trusted manifests add extra checks without changing the main app.",
                "Use this for specialized diagnostics, but keep risk visible.",
                "Start with trust and risk",
                "A collector should clearly say what it runs, why it runs, and whether it is read-only or risky.",
                "Unknown scripts should not be treated as harmless.",
                "Review output and timeouts",
                "Timeouts, command visibility, and validation prevent plugins from becoming hidden black boxes.",
                "Good plugins explain themselves.",
                "Collectors should be transparent.",
                "Risk labels tell the user what kind of command may run.",
                "Output should be easy to inspect."),
            _ => new AssistantPageTourNarrative(
                "This page has its own guide",
                "Elara explains one page at a time so the app does not become one giant tour.",
                "Start with the top summary, then move into the detailed list or action area.",
                "Start with the summary",
                "The top section usually tells you whether anything needs attention.",
                "If it looks normal, the issue may be somewhere else.",
                "Use details and actions carefully",
                "Detailed rows explain the evidence. Actions should only run when the explanation matches the symptom.",
                "When in doubt, read first and change later.",
                "The top section gives direction.",
                "The middle section gives evidence.",
                "The lower/action area is where changes need care.")
        };
    }

    /// <summary>
    /// Builds the spot the name calls the top one from the caller's title and label. Every other
    /// argument is a literal or the shared AssistantTourImageWidth. Every top spot therefore
    /// carries identical numbers and differs only in its text.
    /// </summary>
    private static AssistantTourSpot CreateAssistantTourTopSpot(string title, string label)
    {
        // Across the top, middle and lower factories, only the second, fourth, sixth, fourteenth
        // and last arguments differ; here they are 116, 170, 140, 280 and 600. The 286, 1154,
        // 1030, the four zeros, 1010, the image width and 300 are identical in all three
        // factories. A change to one of those shared values has to be repeated in each factory to
        // keep them alike.
        return new AssistantTourSpot(286, 116, 1154, 170, 1030, 140, title, label, 0, 0, 0, 0, 1010, 280, AssistantTourImageWidth, 300, 600);
    }

    /// <summary>
    /// Middle counterpart of CreateAssistantTourTopSpot: it takes the same title and label inputs,
    /// and only its varying numeric arguments differ.
    /// </summary>
    private static AssistantTourSpot CreateAssistantTourMiddleSpot(string title, string label)
    {
        // The varying arguments here are 285, 285, 270, 410 and 110, so the second and fourth
        // values are equal in this spot only. Across top, middle and lower, the second argument
        // rises 116, 285, 560, and the sixth rises 140, 270, 510.
        return new AssistantTourSpot(286, 285, 1154, 285, 1030, 270, title, label, 0, 0, 0, 0, 1010, 410, AssistantTourImageWidth, 300, 110);
    }

    /// <summary>
    /// Lower counterpart of the top and middle factories, with the same fixed arguments and its own
    /// five varying values.
    /// </summary>
    private static AssistantTourSpot CreateAssistantTourLowerSpot(string title, string label)
    {
        // The varying arguments here are 560, 250, 510, 210 and 130. Of the three factories, this
        // one has the largest second and sixth values and the smallest fourteenth value. Its last
        // value, 130, sits between the middle spot's 110 and the top spot's 600.
        return new AssistantTourSpot(286, 560, 1154, 250, 1030, 510, title, label, 0, 0, 0, 0, 1010, 210, AssistantTourImageWidth, 300, 130);
    }

    /// <summary>
    /// Handles the assistant's send button and ignores both sender and e. The question is trimmed
    /// first. Empty input shows a fixed prompt and stops. Any other input goes to
    /// BuildAssistantAnswer, and the result sets the pose, title and text and may change the
    /// selected page. Nothing in this handler clears the question box or keeps earlier replies.
    /// </summary>
    private void AssistantSendButton_Click(object sender, RoutedEventArgs e)
    {
        // Trim makes a question of only spaces, tabs or line breaks count as empty.
        // BuildAssistantAnswer receives the trimmed text rather than the raw box contents, so "
        // dumps\n" is sent as "dumps". The box itself keeps whatever the user typed.
        var question = AssistantQuestionBox.Text.Trim();
        // Empty-input branch: the title, pose and text are replaced with a fixed prompt, no answer
        // is built, and the current page selection is left alone.
        if (question.Length == 0)
        {
            // This fixed title replaces whatever a previous answer had set, so pressing send on an
            // empty box always resets the heading.
            AssistantReplyTitle.Text = "Ask me anything in SysDiag";
            // Uses the AssistantPoseWave constant with the same SetAssistantPanelPose call that
            // the answered path uses with answer.PoseFile, so both paths leave the panel in a
            // defined pose.
            SetAssistantPanelPose(AssistantPoseWave);
            // The prompt is passed to Explain as two separate strings. The first says what can be
            // asked; the second lists sample questions, each wrapped in escaped double quotes.
            AssistantReplyText.Text = Explain(
                "Ask me what a page means, how a feature works, or what you should look at next.",
                "Examples: \"how do crash dumps work?\", \"why would Windows Update fail?\", \"what does services.msc do?\", or \"how does disk manager decide what is safe?\"");
            // Returning here keeps BuildAssistantAnswer from running on an empty question and
            // skips the navigation step below.
            return;
        }

        // Everything BuildAssistantAnswer decides about the question reaches the window only
        // through the four members read below: PoseFile, Title, Message and NavigationTag.
        var answer = BuildAssistantAnswer(question);
        // The pose is set before the text, and both replace whatever the previous question or the
        // empty-input prompt had left.
        SetAssistantPanelPose(answer.PoseFile);
        // The title comes straight from the answer, with no fallback here if it is empty.
        AssistantReplyTitle.Text = answer.Title;
        // Message replaces the whole reply text, so only the latest answer is shown.
        AssistantReplyText.Text = answer.Message;
        // IsNullOrWhiteSpace skips navigation for a null, empty or blank tag, so an answer that
        // names no page keeps the current selection. A tag such as "Gpu" passes through.
        if (!string.IsNullOrWhiteSpace(answer.NavigationTag))
        {
            // The tag is passed on unchanged, so it has to use the same spelling as the navigation
            // tags, such as those matched in the tour switches above. Selection runs last, after
            // the reply title and text are already set.
            SelectNavigationItem(answer.NavigationTag);
        }
    }
}
