/*
 * Runs a hidden tray-icon form that binds to one server through remote COM objects, copies that
 * server's polling, email, archiving, log and blue-light state into its own fields, and sends user
 * edits back. Remote calls run on pool threads through delegate BeginInvoke, and most of their GUI
 * effects are handed to the UI thread with Control.BeginInvoke; server pushes through the change
 * interfaces take the same route. Named kernel events keep one icon per session, carry close
 * requests, report the main service stopping and starting, and gate launching the console GUI. The
 * Services menu stops, starts and reconfigures the main service and its dependents through
 * ServiceController and the registry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

using IntermecNetworkInfoServer;
using System.ServiceProcess;

using SysMonClientDialogs;
using IntermecNotifications;

namespace SysMonClientApp
{
    /// <summary>
    /// Summary description for FormClientApp.
    /// </summary>
    public class FormClientApp : System.Windows.Forms.Form, IEmailDataChange, IUpdatesChange
        , IBlueLightChange, IMonitorLogChange, INotificationLogChange
    {
        #region Constants
        /// <summary>
        /// Main compares each argument with == against these switches, so matching is exact and
        /// case-sensitive. For example "/D" or "/Show" is silently ignored and the icon starts with
        /// default flags.
        /// </summary>
        private const string STR_COMMAND_LINE_DISCOVER = "/d";
        private const string STR_COMMAND_LINE_SHOW = "/s";
        private const string STR_COMMAND_LINE_CLIENT_ONLY_MODE = "/clientonly";
        private const string STR_SHUTDOWN_ONLY = "/shutdown";
        /// <summary>
        /// Service name of the main server process. Stop, start, restart, startup-mode changes and
        /// the connected/disconnected icon state all begin from this service and walk its
        /// dependents.
        /// </summary>
        private const string IQUEUE = "iqueue";

        /// <summary>
        /// Blue light states as the server reports them through BlueLightStatus and
        /// OnBlueLightChange. updateNotificationIconBlueLightDisplay maps 2 to the blinking icon, 3
        /// to the on icon, and any other value to the off icon.
        /// </summary>
        public const int BLUE_LIGHT_OFF = 1;
        public const int BLUE_LIGHT_BLINKING = 2;
        public const int BLUE_LIGHT_ON = 3;

        /// <summary>
        /// Opened under LocalMachine. Its RootPath value is the console install folder, and the two
        /// access point flag values below live here; only their presence counts, not their data.
        /// </summary>
        private const string REGISTRY_SERVER_KEY = @"Software\Intermec\SmartSystem\Server";
        /// <summary>
        /// RootPath of this key is the folder whose Icons subfolder holds the four tray icon files
        /// the constructor loads.
        /// </summary>
        private const string REGISTRY_SOFTWARE_STORE_KEY = @"Software\Intermec\SmartSystem\Server\Software Store";
        /// <summary>
        /// The same path is used under LocalMachine for ServerAddress and under CurrentUser for the
        /// per-user icon location popup flag.
        /// </summary>
        private const string REGISTRY_CLIENT_CONFIG_KEY = @"Software\Intermec\SmartSystem\Server\IconClient";
        /// <summary>
        /// Holds "0" once the icon location popup has been shown; a missing value or any other
        /// string shows the popup again.
        /// </summary>
        private const string REGISTRY_VALUE_SHOW_ICON_LOCATION_DIALOG = "ShowIconLocationDialog";
        private const string REGISTRY_VALUE_SERVER_ADDRESS = "ServerAddress";
        private const string REGISTRY_VALUE_CISCO_AUTOCONFIG = "EnableCiscoAutoConfig";
        private const string REGISTRY_VALUE_CISCO_DISCOVERY = "EnableCiscoDiscovery";
        /// <summary>
        /// Each subkey is a menu category (Caption overrides its name); each subkey below that is
        /// one launchable tool with Caption, Command and CmdLineOptions values, read by
        /// registrySearchForApps.
        /// </summary>
        private const string REGISTRY_APPS_PATH = @"Software\Intermec\SmartSystem\Server\systray menu";
        /// <summary>
        /// Each service has a subkey here; its Start value is the startup mode and its ImagePath is
        /// the executable that killService terminates.
        /// </summary>
        private const string REGISTRY_KEY_SERVICES = @"SYSTEM\CurrentControlSet\Services";
        private const string REGISTRY_VALUE_SERVICE_STARTUP_MODE = "Start";

        /// <summary>
        /// Shared between a running tray, which waits on it, and signalShutdown, which sets it from
        /// a second process or the /shutdown switch.
        /// </summary>
        private const string EVENT_NAME_SHUTDOWN_REQUEST = @"Session\EventSmartSystemsTrayIconShutdownRequest";

        /// <summary>
        /// The server version shown in the About box is read from the VALUE_SMART value under this
        /// key.
        /// </summary>
        private const string KEY_VERSIONS = @"Software\Intermec\SmartSystem\Versions";
        private const string VALUE_SMART = "SmartSystems Server";
        /// <summary>
        /// Win32 error CreateEvent leaves behind when the named event already existed; Main reads
        /// it to detect an icon already running in this session.
        /// </summary>
        private const int ERROR_ALREADY_EXISTS = 183;
        #endregion

        #region Enumerations
        /// <summary>
        /// Values 2, 3 and 4 match the Windows service Start registry values for automatic, manual
        /// and disabled. checkCurrentServiceMode casts the raw registry number straight to this
        /// enum and returns Unknown when the value is missing.
        /// </summary>
        public enum ServiceMode
        {
            Unknown = 1,
            Automatic = 2,
            Manual = 3,
            Disabled = 4
        }
        #endregion

        #region Delegates
        /// <summary>
        /// These signatures serve two kinds of call: delegate BeginInvoke runs the target on a pool
        /// thread, and Control.BeginInvoke or Invoke runs it on the UI thread.
        /// </summary>
        private delegate void HandlerBalloonDisplay(int timeout, string title, string tooltip, ToolTipIcon icon);
        private delegate void HandlerConnectToServer(string newServer);
        private delegate void HandlerConnectionGuiUpdate(string oldServer, string newServer, DateTime connectionTime);
        private delegate void HandlerEnumerateServers();
        private delegate void HandlerMisc();
        private delegate void HandlerOperationRequests();
        private delegate void HandlerPrepareTable();
        private delegate void HandlerSendServerManualArchiveRequest();
        private delegate void HandlerSendServerNewArchivingSettings(ArchivingChangeEventArgs args);
        private delegate void HandlerSendServerNewEmailConfiguration(DataTable userEmailTable, bool emailEnabled, string mailServer, string returnAddress);
        private delegate void HandlerSendServerNewPollingValues(int newFrequency, int seconds, bool discoverAndUpdate);
        private delegate void HandlerServerBlueLightChange(int newState);
        private delegate void HandlerServerDiscoAndUpdateChange(bool bDiscover);
        private delegate void HandlerServerEmailAddressTableChange(string emailData);
        private delegate void HandlerServerEmailNotificationEnabledChange(bool bEmailNotificationEnabled);
        private delegate void HandlerServerEmailReturnAddressChange(string newEmailReturnAddress);
        private delegate void HandlerServerEmailServerChange(string newEmailServer);
        private delegate void HandlerServerMonitorArchiveConfigChange(int ArchiveMode, int ArchiveDay, int ArchiveSize, DateTime ArchiveTime);
        private delegate void HandlerServerMonitorLastArchiveTimeChange(DateTime archiveTime);
        private delegate void HandlerServerMonitorLogEntriesChange(string monitorLogData);
        private delegate void HandlerServerNotificationsArchiveConfigChange(int ArchiveMode, int ArchiveDay, int ArchiveSize, DateTime ArchiveTime);
        private delegate void HandlerServerNotificationsLastArchiveTimeChange(DateTime archiveTime);
        private delegate void HandlerServerNotificationsLogEntriesChange(string notificationsLogData);
        private delegate void HandlerServerPollingFreqChange(int newFreq);
        private delegate void HandlerShowMessageDialog();
        private delegate void HandlerSpecifyConfigTabsEnabledState(bool bEnabled);
        #endregion

        #region Native methods
        /// <summary>
        /// Used only by Main. SetLastError lets Main read ERROR_ALREADY_EXISTS from
        /// Marshal.GetLastWin32Error right after the call, even though a valid handle comes back.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateEvent", SetLastError = true)]
        private static extern Microsoft.Win32.SafeHandles.SafeWaitHandle CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);
        #endregion

        #region Private members
        /// <summary>
        /// Opened on the first writeEntryToLog call and reused by every later one; static so the
        /// static entry point could log too.
        /// </summary>
        private static EventLog eventLog = null;

        /// <summary>
        /// Kept in minutes. The server stores seconds, so pulls and pushes divide by 60 and sends
        /// multiply by 60.
        /// </summary>
        private static int pollingFrequency = FormServerConfig.DEFAULT_POLLING_FREQUENCY;
        /// <summary>
        /// True until the first pull finishes; callbackDonePullingServerData uses it so the /s and
        /// /d requests run once, not after every reconnect.
        /// </summary>
        private bool firstServerPull = true;
        /// <summary>
        /// Last state read or pushed from the server; starts off so the first icon drawn before any
        /// pull is the off icon.
        /// </summary>
        private int statusBlueLight = FormClientApp.BLUE_LIGHT_OFF;

        /// <summary>
        /// Key is category text, a backslash and item text, for example "Logs\Viewer";
        /// menuItemForARegApp_Click rebuilds the same key from the clicked item and its owner.
        /// </summary>
        private Dictionary<string, RegistryApplicationInfo> dictionaryRegistryApps = new Dictionary<string,RegistryApplicationInfo>();
        /// <summary>
        /// Category caption to its top-level menu item. Seeded in the constructor with the
        /// Configure and Logs items, so registry tools in a category with either caption land in
        /// those built-in submenus.
        /// </summary>
        private Dictionary<string, ToolStripMenuItem> dictionaryCategoriesOfRegApps = new Dictionary<string,ToolStripMenuItem>();
        /// <summary>
        /// Servers successfully connected to, offered in the config dialog; duplicates are avoided
        /// case-insensitively by addServerToServerArrayIfNotPresent.
        /// </summary>
        private List<string> listServers = new List<string>();
        /// <summary>
        /// Each of these event fields gets exactly one handler in the constructor. Delegate
        /// BeginInvoke on them requires a single target, so adding a second handler would make
        /// those calls throw.
        /// </summary>
        private event HandlerConnectToServer delegateThatConnectsToNewServer;
        private event HandlerSpecifyConfigTabsEnabledState delegateThatSpecifiesConfigTabsEnabledState;
        private event HandlerConnectionGuiUpdate delegateThatDisplaysConnectionFailure;
        private event HandlerConnectionGuiUpdate delegateThatDisplaysConnectionSuccess;
        private event HandlerMisc delegateThatShowsIconLocationPopup;
        private event HandlerMisc delegateThatUpdatesNotificationIconTooltip;
        private event HandlerMisc delegateThatUpdatesNotificationIcon;
        private event HandlerMisc delegateThatPullsAllServerData;
        private event HandlerMisc delegateThatUpdatesEmailNotificationConfigGui;
        private event HandlerMisc delegateThatUpdatesPollingGui;

        private event HandlerMisc delegateThatUpdatesEmailArchivingConfigGui;
        private event HandlerMisc delegateThatUpdatesEventsArchivingConfigGui;
        private event HandlerMisc delegateThatUpdatesServiceStartupModeMenuOption;
        /// <summary>
        /// The three listener fields block a pool thread on a wait handle; their completion
        /// callbacks react once the handle is signalled and, for the service events, start the wait
        /// again.
        /// </summary>
        private event HandlerMisc threadThatListensForIqueueShutdown;
        private event HandlerMisc threadThatListensForIqueueStart;
        private event HandlerMisc threadThatListensForTrayShutdownRequest;
        private event HandlerMisc delegateThatRespondsToIqueueShutdown;
        private event HandlerMisc delegateThatRespondsToIqueueStartup;
        private event HandlerMisc delegateThatUpdatesServerMenuEnabledState;
        private event HandlerMisc delegateThatClosesTheApp;
        private event HandlerOperationRequests delegateThatRequestsRefresh;
        private event HandlerOperationRequests delegateThatRequestsDiscovery;
        private event HandlerShowMessageDialog delegateThatShowsMessageDiscoveryLimitReached;
        private event HandlerPrepareTable delegateThatPreparesEventLog;
        private event HandlerEnumerateServers delegateThatUpdatesTheEnumeratedServerDisplay;
        private event HandlerSendServerManualArchiveRequest delegateThatSendsServerManualEmailArchiveRequest;
        private event HandlerSendServerManualArchiveRequest delegateThatSendsServerManualEventsArchiveRequest;
        private event HandlerSendServerNewArchivingSettings delegateThatSendsServerNewEmailArchivingSettings;
        private event HandlerSendServerNewArchivingSettings delegateThatSendsServerNewEventsArchivingSettings;
        private event HandlerSendServerNewEmailConfiguration delegateThatSendsServerNewEmailConfiguration;
        private event HandlerSendServerNewPollingValues delegateThatSendsServerNewPollingValues;
        private event HandlerServerPollingFreqChange delegateThatHandlesPollingFreqChange;
        private event HandlerServerDiscoAndUpdateChange delegateThatHandlesDiscoAndUpdateChange;
        private event HandlerServerBlueLightChange delegateThatHandlesBlueLightChange;
        private event HandlerServerEmailAddressTableChange delegateThatHandlesEmailAddressTableChange;
        private event HandlerServerEmailNotificationEnabledChange delegateThatHandlesEmailNotificationEnabledChange;
        private event HandlerServerMonitorArchiveConfigChange delegateThatHandlesMonitorArchiveConfigChange;
        private event HandlerServerMonitorLastArchiveTimeChange delegateThatHandlesMonitorLastArchiveTimeChange;
        private event HandlerServerMonitorLogEntriesChange delegateThatHandlesMonitorLogEntriesChange;
        private event HandlerServerNotificationsArchiveConfigChange delegateThatHandlesNotificationsArchiveConfigChange;
        private event HandlerServerNotificationsLastArchiveTimeChange delegateThatHandlesNotificationsLastArchiveTimeChange;
        private event HandlerServerNotificationsLogEntriesChange delegateThatHandlesNotificationsLogEntriesChange;
        private event HandlerServerEmailServerChange delegateThatHandlesEmailServerChange;
        private event HandlerServerEmailReturnAddressChange delegateThatHandlesEmailReturnAddressChange;
        private event HandlerBalloonDisplay delegateThatDisplaysBalloons;
        private event HandlerOperationRequests delegateThatStartsServices;
        private event HandlerOperationRequests delegateThatStopsServices;
        private event HandlerOperationRequests threadThatRestartsServices;
        private event HandlerOperationRequests delegateThatChecksExploreStatus;

        /// <summary>
        /// SMTP server and return address last read from or written to the server; copied into the
        /// dialog when it opens.
        /// </summary>
        private string smtpServer;
        private string smtpReturnAddress;
        /// <summary>
        /// Cached remote types, filled lazily by getTypeLanEnumeration and
        /// getTypeGlobalConfiguration and cleared by resetTypeObjects whenever the connected server
        /// changes.
        /// </summary>
        private Type typeLanEnumeration;
        private Type typeGlobalConfiguration;
        /// <summary>
        /// Created on first use against myServer and kept until deregisterForServerPush releases
        /// it.
        /// </summary>
        private IRegisterNotifications notificationsRegistrator;

        private FormAboutBox formAbout;
        private FormIconLocation formIconLocation;

        /// <summary>
        /// Mirrors the server's automatic discover-and-update flag; sendServerNewPollingValues
        /// compares against it to decide whether to write.
        /// </summary>
        private bool discoverAndUpdate;

        /// <summary>
        /// Stops a second restart question from opening while one is already showing, for example
        /// from a double-click during the modal box or from the explore wait thread.
        /// </summary>
        private bool displayingRestartQuestion = false;

        /// <summary>
        /// Set by Main after construction and before Application.Run, so they are in place by the
        /// time Load reads them.
        /// </summary>
        private bool clientOnlyMode;
        private bool commandLineDiscover;
        private bool commandLineShow;

        /// <summary>
        /// Raw XML strings last received for the two logs; the log forms parse them when shown or
        /// when a push replaces them.
        /// </summary>
        private string eventsLogFromServer;
        private string emailLogFromServer;
        /// <summary>
        /// Read during Load in client-only mode and used only to decide whether a registry
        /// connection is attempted.
        /// </summary>
        private string registryServer;
        private bool emailEnabled;
        private bool nowEnumerating;
        /// <summary>
        /// Copy of the email table the dialog last parsed from server XML. It is the baseline the
        /// edited table is diffed against; while it is null, email configuration changes are not
        /// sent at all.
        /// </summary>
        private DataTable dataTableEmailAddrFromServer;
        /// <summary>
        /// XML form of the email recipient table as received from the server.
        /// </summary>
        private string emailAddressesFromServer;
        private ToolStripMenuItem regAppMenuItem;
        /// <summary>
        /// Machine name of the connected server; null until connectToServer succeeds and passes the
        /// version check. Most remote calls pass it as the target host.
        /// </summary>
        private string myServer;
        /// <summary>
        /// Archive settings for the notification (email) and monitoring (events) logs; they hold
        /// defaults until the first pull replaces them from the server.
        /// </summary>
        private FormServerConfig.LogArchiveBasis emailLogArchiveBasis;
        private FormServerConfig.LogArchiveBasis eventsLogArchiveBasis;
        private int emailLogMaxSize = 100;
        private int eventsLogMaxSize = 100;
        private DateTime emailLogArchiveTime = new DateTime(2003, 10, 22, 0, 0, 0, 0);
        private DateTime eventsLogArchiveTime = new DateTime(2003, 10, 22, 0, 0, 0, 0);
        private DateTime emailLogLastArchivedOn = new DateTime(1900, 1, 1, 0, 0, 0);
        private DateTime eventsLogLastArchivedOn = new DateTime(1900, 1, 1, 0, 0, 0);
        /// <summary>
        /// Archive days only matter for weekly (day of week) or monthly (day of month) bases; the
        /// other day keeps whatever it last held.
        /// </summary>
        private int emailLogArchiveDayOfWeek = 1;
        private int eventsLogArchiveDayOfWeek = 1;
        private int emailLogArchiveDayOfMonth;
        private int eventsLogArchiveDayOfMonth;
        private FormEventLog formLogEvents;
        private FormEmailLog formLogEmails;
        private FormServerConfig formServerConfig;
        private SplashScreenSysMon splashScreen;
        /// <summary>
        /// File names looked up in the Icons folder under the software store RootPath.
        /// </summary>
        private string iconOnFilename = "ALL_SystemReadyOn_v1.ico";
        private string iconBlinkFileName = "ALL_SystemNotReadyBlinking_v1.ico";
        private string iconOffFileName = "ALL_SystemNotReadyOff_v1.ico";
        private string iconDisconnectedFileName = "ALL_SystemNotReadyOffline_v1.ico";
        /// <summary>
        /// iconOffBlink serves both as the steady off icon and as the dark phase of blinking;
        /// timerBlink_Tick compares against it by reference.
        /// </summary>
        private Icon iconOn;
        private Icon iconBlinkState;
        private Icon iconOffBlink;
        private Icon iconDisconnected;

        /// <summary>
        /// Named, machine-wide events opened in the constructor; the two service events are reset
        /// by their responders, the shutdown one by its callback.
        /// </summary>
        private EventWaitHandle ewhIqShutdown = null;
        private EventWaitHandle ewhIqStartup = null;
        private EventWaitHandle ewhTrayShutdownRequest = null;
        /// <summary>
        /// True while the main service is not running; it overrides the blue light and forces the
        /// disconnected icon.
        /// </summary>
        private bool iqueueDisconnected = false;

        /// <summary>
        /// Set by waitForExplorePermission after the ready event is signalled, after its wait times
        /// out, or after any failure there.
        /// </summary>
        private bool bAllowExploring;
        /// <summary>
        /// Records that a launch was refused, so waitForExplorePermission launches the console
        /// itself once permission arrives.
        /// </summary>
        private bool bExplorerLaunchDenied;
        /// <summary>
        /// Out value from the last attempt to open the ready event. True means this process created
        /// it, so no service had yet; displayMyIntermec reads it to choose between a restart
        /// question and a starting-up balloon.
        /// </summary>
        private bool createdNewEventWaitHandle;
        #endregion

        #region Designer members
        private System.Windows.Forms.NotifyIcon notifyIconClient;
        private System.Windows.Forms.ContextMenuStrip contextMenuForIcon;
        private System.Windows.Forms.ToolStripMenuItem menuItemClientExit;
        private System.Windows.Forms.Timer timerBlink;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem menuItemRefresh;
        private System.Windows.Forms.ToolStripMenuItem menuItemExplore;
        private System.Windows.Forms.ToolStripMenuItem menuItemConfigGroup;
        private System.Windows.Forms.ToolStripMenuItem menuItemServer;
        private System.Windows.Forms.ToolStripMenuItem menuItemDiscover;
        private System.Windows.Forms.ToolStripMenuItem menuItemLogGroup;
        private System.Windows.Forms.ToolStripMenuItem menuItemEventLog;
        private System.Windows.Forms.ToolStripMenuItem menuItemEmailLog;
        private System.Windows.Forms.ToolStripMenuItem menuItemSep2;
        private System.Windows.Forms.ToolTip toolTipProvider;
        private System.Windows.Forms.ToolStripMenuItem menuItemAboutBox;
        private System.Windows.Forms.ToolStripMenuItem menuItemHelp;
        private System.Windows.Forms.ToolStripMenuItem menuItemStopServices;
        private System.Windows.Forms.ToolStripMenuItem menuItemStartServices;
        private System.Windows.Forms.ToolStripSeparator menuItemSepHelp;
        private System.Windows.Forms.ToolStripMenuItem enableCiscoAutoConfigurationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem enableCiscoDiscoveryToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorBeforeRegApps;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorAfterRegApps;
        private System.Windows.Forms.ToolStripMenuItem servicesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem startToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toggleStartupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem restartToolStripMenuItem;
        #endregion

        #region Constructors
        /// <summary>
        /// Must finish before Load: it opens the event handles, binds every delegate field, loads
        /// the icons and adds the registry menu items. Main sets the mode flags afterwards.
        /// </summary>
        public FormClientApp()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Create globally permitted EventWaitHandles for knowing
            // when the intermec services are stopped and started.
            bool bNewIqShutdown = false;
            bool bNewIqStartup = false;
            bool bNewTrayShutdownRequest = false;
            // Grants interactive users and Local Service full control, so both the desktop tray
            // and a service account can open and signal the same named events.
            EventWaitHandleSecurity ewhSecurity = new EventWaitHandleSecurity();
            ewhSecurity.AddAccessRule(new EventWaitHandleAccessRule(
                new SecurityIdentifier(WellKnownSidType.InteractiveSid, null),
                EventWaitHandleRights.FullControl, AccessControlType.Allow));
            ewhSecurity.AddAccessRule(new EventWaitHandleAccessRule(
                new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null),
                EventWaitHandleRights.FullControl, AccessControlType.Allow));
            // Global\ puts the name in the machine-wide namespace so a service and every user
            // session see one event. Manual reset keeps it signalled until a responder calls
            // Reset.
            ewhIqShutdown = new EventWaitHandle(false, EventResetMode.ManualReset,
                @"Global\EventIqueueServiceStopped", out bNewIqShutdown, ewhSecurity);
            ewhIqStartup = new EventWaitHandle(false, EventResetMode.ManualReset,
                @"Global\EventIqueueServiceStarted", out bNewIqStartup, ewhSecurity);
            // If this open is denied, ewhTrayShutdownRequest stays null; the listener then returns
            // at once and its callback ignores the null handle, so the tray simply never hears
            // close requests.
            try
            {
                // Don't change the name of this EventWaitHandle because it is still being
                // signaled by older installers.
                ewhTrayShutdownRequest = new EventWaitHandle(false, EventResetMode.ManualReset,
                    EVENT_NAME_SHUTDOWN_REQUEST, out bNewTrayShutdownRequest, ewhSecurity);
                // Clears any signal left set from earlier so the newly started tray does not close
                // itself as soon as its listener starts.
                ewhTrayShutdownRequest.Reset();
            }
            catch (UnauthorizedAccessException)
            {
                // If the EventWaitHandle could not be accessed that means one of the following:
                // 1. The user attempted to launch the tray application twice, and the global
                //    event wait handle was already created the first time around.
                // 2. The application was just uninstalled, and the installer process signaled
                //    the event wait handle to shutdown the tray menu.
            }

            // Every field below is bound here once; the rest of the class only invokes them,
            // either on a pool thread or marshalled to the UI thread.
            delegateThatHandlesDiscoAndUpdateChange = new HandlerServerDiscoAndUpdateChange(
                FormClientApp_delegateThatHandlesDiscoAndUpdateChange);
            delegateThatHandlesPollingFreqChange = new HandlerServerPollingFreqChange(
                FormClientApp_delegateThatHandlesPollingFreqChange);
            delegateThatHandlesBlueLightChange = new HandlerServerBlueLightChange(
                FormClientApp_delegateThatHandlesBlueLightChange);
            delegateThatHandlesEmailAddressTableChange = new HandlerServerEmailAddressTableChange(
                updateStoredEmailAddressTableAndGui);
            delegateThatHandlesEmailNotificationEnabledChange = new
                HandlerServerEmailNotificationEnabledChange(
                FormClientApp_delegateThatHandlesEmailNotificationEnabledChange);
            delegateThatHandlesEmailServerChange = new HandlerServerEmailServerChange(
                updateEmailServer);
            delegateThatHandlesEmailReturnAddressChange = new HandlerServerEmailReturnAddressChange(
                updateEmailReturnAddress);
            delegateThatHandlesMonitorArchiveConfigChange = new
                HandlerServerMonitorArchiveConfigChange(
                FormClientApp_delegateThatHandlesMonitorArchiveConfigChange);
            delegateThatHandlesMonitorLastArchiveTimeChange = new
                HandlerServerMonitorLastArchiveTimeChange(
                FormClientApp_delegateThatHandlesMonitorLastArchiveTimeChange);
            delegateThatHandlesMonitorLogEntriesChange = new
                HandlerServerMonitorLogEntriesChange(
                updateEventsLogWithNewTableData);
            delegateThatHandlesNotificationsArchiveConfigChange = new
                HandlerServerNotificationsArchiveConfigChange(
                FormClientApp_delegateThatHandlesNotificationsArchiveConfigChange);
            delegateThatHandlesNotificationsLastArchiveTimeChange = new
                HandlerServerNotificationsLastArchiveTimeChange(
                FormClientApp_delegateThatHandlesNotificationsLastArchiveTimeChange);
            delegateThatHandlesNotificationsLogEntriesChange = new
                HandlerServerNotificationsLogEntriesChange(
                updateEmailLogWithNewTableData);
            delegateThatSendsServerNewPollingValues = new
                HandlerSendServerNewPollingValues(sendServerNewPollingValues);
            delegateThatSendsServerNewEmailConfiguration = new
                HandlerSendServerNewEmailConfiguration(
                sendServerNewEmailConfigurationSettings);
            delegateThatSendsServerNewEmailArchivingSettings = new
                HandlerSendServerNewArchivingSettings(
                sendServerNewEmailArchivingSettings);
            delegateThatSendsServerNewEventsArchivingSettings = new
                HandlerSendServerNewArchivingSettings(
                sendServerNewEventsArchivingSettings);
            delegateThatSendsServerManualEmailArchiveRequest = new
                HandlerSendServerManualArchiveRequest(
                requestManualEmailLogArchiveOperation);
            delegateThatSendsServerManualEventsArchiveRequest = new
                HandlerSendServerManualArchiveRequest(
                requestManualEventsLogArchiveOperation);
            delegateThatUpdatesTheEnumeratedServerDisplay = new
                HandlerEnumerateServers(updateServerDisplayWithEnumeratedServers);
            delegateThatPreparesEventLog = new
                HandlerPrepareTable(displayAndThenFillEventsLog);
            delegateThatShowsMessageDiscoveryLimitReached = new
                    HandlerShowMessageDialog(showMessageDiscoveryLimitReached);
            delegateThatRequestsDiscovery = new
                HandlerOperationRequests(requestDiscovery);
            delegateThatRequestsRefresh = new
                HandlerOperationRequests(requestRefresh);
            delegateThatUpdatesNotificationIcon = new HandlerMisc(
                updateNotificationIconBlueLightDisplay);
            delegateThatPullsAllServerData = new HandlerMisc(
                pullAllDataFromServer);
            delegateThatUpdatesPollingGui = new HandlerMisc(
                updatePollingFrequencyDisplay);
            delegateThatUpdatesEmailNotificationConfigGui = new HandlerMisc(
                updateEmailNotificationConfigDisplay);
            delegateThatUpdatesEmailArchivingConfigGui = new HandlerMisc(
                updateEmailArchivingDisplay);
            delegateThatUpdatesEventsArchivingConfigGui = new HandlerMisc(
                updateEventsArchivingDisplay);
            delegateThatDisplaysConnectionFailure = new
                HandlerConnectionGuiUpdate(informUserOfConnectionFailure);
            delegateThatDisplaysConnectionSuccess = new
                HandlerConnectionGuiUpdate(informUserOfConnectionSuccess);
            delegateThatSpecifiesConfigTabsEnabledState = new
                HandlerSpecifyConfigTabsEnabledState(specifyConfigTabsEnabledState);
            delegateThatConnectsToNewServer = new
                HandlerConnectToServer(connectToServer);
            delegateThatUpdatesNotificationIconTooltip = new
                HandlerMisc(updateNotificationIconTooltipText);
            delegateThatShowsIconLocationPopup = new
                HandlerMisc(showIconLocationPopupIfNeeded);
            // Bound straight to NotifyIcon.ShowBalloonTip; callers pass timeout in milliseconds,
            // title, text and icon through Control.BeginInvoke.
            delegateThatDisplaysBalloons = new
                HandlerBalloonDisplay(notifyIconClient.ShowBalloonTip);
            // Stop, start and restart run on pool threads so waiting on the service controller
            // does not freeze the menu.
            delegateThatStopsServices = new HandlerOperationRequests(
                stopSmartSystemsServices);
            delegateThatStartsServices = new HandlerOperationRequests(
                startSmartSystemsServices);
            threadThatRestartsServices = new HandlerOperationRequests(
                FormClientApp_threadThatRestartsServices);
            // Runs on a pool thread from Load and blocks until the console GUI may be launched.
            delegateThatChecksExploreStatus = new HandlerOperationRequests(
                waitForExplorePermission);
            delegateThatUpdatesServiceStartupModeMenuOption = new HandlerMisc(
                FormClientApp_delegateThatUpdatesServiceStartupModeMenuOption);
            // Each listener blocks on one event; its paired responder runs on the UI thread after
            // the event fires and re-arms the listener.
            threadThatListensForIqueueShutdown = new HandlerMisc(
                FormClientApp_threadThatListensForIqueueShutdown);
            threadThatListensForIqueueStart = new HandlerMisc(
                FormClientApp_threadThatListensForIqueueStart);
            threadThatListensForTrayShutdownRequest = new HandlerMisc(
                FormClientApp_threadThatListensForTrayShutdownRequest);
            delegateThatRespondsToIqueueShutdown = new HandlerMisc(
                FormClientApp_delegateThatRespondsToIqueueShutdown);
            delegateThatRespondsToIqueueStartup = new HandlerMisc(
                FormClientApp_delegateThatRespondsToIqueueStartup);
            delegateThatUpdatesServerMenuEnabledState = new HandlerMisc(
                FormClientApp_delegateThatUpdatesServerMenuEnabledState);
            // Used by the shutdown-request callback, which runs on a pool thread, to close the
            // form on the UI thread.
            delegateThatClosesTheApp = new HandlerMisc(
                FormClientApp_delegateThatClosesTheApp);

            // Prepare the mapping of dynamic menu categories for registry launchable applications
            dictionaryCategoriesOfRegApps.Add(menuItemConfigGroup.Text, menuItemConfigGroup);
            // Seeding both built-in groups by their visible text lets
            // addMenuCategoryForThisKeyIfNeeded find them, so registry categories named Configure
            // or Logs reuse these submenus.
            dictionaryCategoriesOfRegApps.Add(menuItemLogGroup.Text, menuItemLogGroup);

            // prepare the icons from the key
            string softwareStoreDir = determineSoftwareStoreDirectory() + @"\Icons\";

            // Paths are the store RootPath plus \Icons\ plus the file name; a missing RootPath
            // concatenates as empty text.
            iconOn = new Icon(softwareStoreDir + this.iconOnFilename);
            iconBlinkState = new Icon(softwareStoreDir + this.iconBlinkFileName);
            iconOffBlink = new Icon(softwareStoreDir + this.iconOffFileName);
            iconDisconnected = new Icon(softwareStoreDir + this.iconDisconnectedFileName);

            // Registry tools are added to the context menu before the form is shown.
            registrySearchForApps();

        }

        /// <summary>
        /// Runs on the UI thread, queued by callbackTrayShutdownRequest; Close raises Closed, which
        /// deregisters from server pushes.
        /// </summary>
        private void FormClientApp_delegateThatClosesTheApp()
        {
            Close();
        }

        /// <summary>
        /// Runs on a pool thread and returns when any process sets the shutdown event; returning
        /// fires callbackTrayShutdownRequest. With a null handle it returns at once.
        /// </summary>
        private void FormClientApp_threadThatListensForTrayShutdownRequest()
        {
            if (ewhTrayShutdownRequest != null)
            {
                ewhTrayShutdownRequest.WaitOne();
            }
        }

        /// <summary>
        /// FormClientApp_delegateThatUpdatesServerMenuEnabledState
        /// </summary>
        private void FormClientApp_delegateThatUpdatesServerMenuEnabledState()
        {
            // Re-enable the services menu.
            servicesToolStripMenuItem.Enabled = true;
        }
        #endregion


        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Hiding the NotifyIcon before disposing the container removes the icon from the
            // notification area immediately instead of leaving a stale image until the mouse
            // passes over it.
            if( disposing && components != null )
            {
                // hide the tray icon
                notifyIconClient.Visible = false;
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormClientApp));
            this.notifyIconClient = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuForIcon = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemExplore = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemConfigGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemServer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSep2 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDiscover = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemLogGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEventLog = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemEmailLog = new System.Windows.Forms.ToolStripMenuItem();
            this.servicesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.startToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toggleStartupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemStartServices = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemStopServices = new System.Windows.Forms.ToolStripMenuItem();
            this.enableCiscoDiscoveryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.enableCiscoAutoConfigurationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSepHelp = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAboutBox = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorBeforeRegApps = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparatorAfterRegApps = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemClientExit = new System.Windows.Forms.ToolStripMenuItem();
            this.timerBlink = new System.Windows.Forms.Timer(this.components);
            this.toolTipProvider = new System.Windows.Forms.ToolTip(this.components);
            this.restartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuForIcon.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIconClient
            // 
            this.notifyIconClient.ContextMenuStrip = this.contextMenuForIcon;
            this.notifyIconClient.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconClient.Icon")));
            this.notifyIconClient.Text = "SmartSystems Console";
            this.notifyIconClient.Visible = true;
            this.notifyIconClient.DoubleClick += new System.EventHandler(this.notifyIconClient_DoubleClick);
            // 
            // contextMenuForIcon
            // 
            this.contextMenuForIcon.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemExplore,
            this.menuItemConfigGroup,
            this.menuItemLogGroup,
            this.servicesToolStripMenuItem,
            this.menuItemRefresh,
            this.menuItemStartServices,
            this.menuItemStopServices,
            this.enableCiscoDiscoveryToolStripMenuItem,
            this.enableCiscoAutoConfigurationToolStripMenuItem,
            this.menuItemSepHelp,
            this.menuItemHelp,
            this.menuItemAboutBox,
            this.toolStripSeparatorBeforeRegApps,
            this.toolStripSeparatorAfterRegApps,
            this.menuItemClientExit});
            this.contextMenuForIcon.Name = "contextMenuForIcon";
            this.contextMenuForIcon.Size = new System.Drawing.Size(240, 308);
            // 
            // menuItemExplore
            // 
            this.menuItemExplore.MergeIndex = 0;
            this.menuItemExplore.Name = "menuItemExplore";
            this.menuItemExplore.Size = new System.Drawing.Size(239, 22);
            this.menuItemExplore.Text = "Explore";
            this.menuItemExplore.Click += new System.EventHandler(this.menuItemExplore_Click);
            // 
            // menuItemConfigGroup
            // 
            this.menuItemConfigGroup.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemServer,
            this.menuItemSep2,
            this.menuItemDiscover});
            this.menuItemConfigGroup.MergeIndex = 1;
            this.menuItemConfigGroup.Name = "menuItemConfigGroup";
            this.menuItemConfigGroup.Size = new System.Drawing.Size(239, 22);
            this.menuItemConfigGroup.Text = "Configure";
            // 
            // menuItemServer
            // 
            this.menuItemServer.MergeIndex = 0;
            this.menuItemServer.Name = "menuItemServer";
            this.menuItemServer.Size = new System.Drawing.Size(194, 22);
            this.menuItemServer.Text = "SmartSystems Console";
            this.menuItemServer.Click += new System.EventHandler(this.menuItemServer_Click);
            // 
            // menuItemSep2
            // 
            this.menuItemSep2.MergeIndex = 1;
            this.menuItemSep2.Name = "menuItemSep2";
            this.menuItemSep2.Size = new System.Drawing.Size(194, 22);
            this.menuItemSep2.Text = "-";
            this.menuItemSep2.Visible = false;
            // 
            // menuItemDiscover
            // 
            this.menuItemDiscover.MergeIndex = 2;
            this.menuItemDiscover.Name = "menuItemDiscover";
            this.menuItemDiscover.Size = new System.Drawing.Size(194, 22);
            this.menuItemDiscover.Text = "Discover";
            this.menuItemDiscover.Visible = false;
            this.menuItemDiscover.Click += new System.EventHandler(this.menuItemDiscover_Click);
            // 
            // menuItemLogGroup
            // 
            this.menuItemLogGroup.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemEventLog,
            this.menuItemEmailLog});
            this.menuItemLogGroup.MergeIndex = 2;
            this.menuItemLogGroup.Name = "menuItemLogGroup";
            this.menuItemLogGroup.Size = new System.Drawing.Size(239, 22);
            this.menuItemLogGroup.Text = "Logs";
            this.menuItemLogGroup.Visible = false;
            // 
            // menuItemEventLog
            // 
            this.menuItemEventLog.MergeIndex = 0;
            this.menuItemEventLog.Name = "menuItemEventLog";
            this.menuItemEventLog.Size = new System.Drawing.Size(139, 22);
            this.menuItemEventLog.Text = "Monitoring";
            this.menuItemEventLog.Click += new System.EventHandler(this.menuItemEventLog_Click);
            // 
            // menuItemEmailLog
            // 
            this.menuItemEmailLog.MergeIndex = 1;
            this.menuItemEmailLog.Name = "menuItemEmailLog";
            this.menuItemEmailLog.Size = new System.Drawing.Size(139, 22);
            this.menuItemEmailLog.Text = "Notification";
            this.menuItemEmailLog.Click += new System.EventHandler(this.menuItemEmailLog_Click);
            // 
            // servicesToolStripMenuItem
            // 
            this.servicesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.restartToolStripMenuItem,
            this.startToolStripMenuItem,
            this.stopToolStripMenuItem,
            this.toggleStartupToolStripMenuItem});
            this.servicesToolStripMenuItem.Name = "servicesToolStripMenuItem";
            this.servicesToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
            this.servicesToolStripMenuItem.Text = "Services";
            // 
            // startToolStripMenuItem
            // 
            this.startToolStripMenuItem.Name = "startToolStripMenuItem";
            this.startToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.startToolStripMenuItem.Text = "Start";
            this.startToolStripMenuItem.Click += new System.EventHandler(this.startToolStripMenuItem_Click);
            // 
            // stopToolStripMenuItem
            // 
            this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
            this.stopToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.stopToolStripMenuItem.Text = "Stop";
            this.stopToolStripMenuItem.Click += new System.EventHandler(this.stopToolStripMenuItem_Click);
            // 
            // toggleStartupToolStripMenuItem
            // 
            this.toggleStartupToolStripMenuItem.Name = "toggleStartupToolStripMenuItem";
            this.toggleStartupToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.toggleStartupToolStripMenuItem.Text = "Toggle Startup";
            this.toggleStartupToolStripMenuItem.Click += new System.EventHandler(this.toggleStartupToolStripMenuItem_Click);
            // 
            // menuItemRefresh
            // 
            this.menuItemRefresh.MergeIndex = 3;
            this.menuItemRefresh.Name = "menuItemRefresh";
            this.menuItemRefresh.Size = new System.Drawing.Size(239, 22);
            this.menuItemRefresh.Text = "Refresh";
            this.menuItemRefresh.Click += new System.EventHandler(this.menuItemRefresh_Click);
            // 
            // menuItemStartServices
            // 
            this.menuItemStartServices.MergeIndex = 5;
            this.menuItemStartServices.Name = "menuItemStartServices";
            this.menuItemStartServices.Size = new System.Drawing.Size(239, 22);
            this.menuItemStartServices.Text = "Start Services";
            this.menuItemStartServices.Visible = false;
            this.menuItemStartServices.Click += new System.EventHandler(this.menuItemStartServices_Click);
            // 
            // menuItemStopServices
            // 
            this.menuItemStopServices.MergeIndex = 4;
            this.menuItemStopServices.Name = "menuItemStopServices";
            this.menuItemStopServices.Size = new System.Drawing.Size(239, 22);
            this.menuItemStopServices.Text = "Stop Services";
            this.menuItemStopServices.Visible = false;
            this.menuItemStopServices.Click += new System.EventHandler(this.menuItemStopServices_Click);
            // 
            // enableCiscoDiscoveryToolStripMenuItem
            // 
            this.enableCiscoDiscoveryToolStripMenuItem.CheckOnClick = true;
            this.enableCiscoDiscoveryToolStripMenuItem.MergeIndex = 6;
            this.enableCiscoDiscoveryToolStripMenuItem.Name = "enableCiscoDiscoveryToolStripMenuItem";
            this.enableCiscoDiscoveryToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
            this.enableCiscoDiscoveryToolStripMenuItem.Text = "Enable Cisco Discovery";
            this.enableCiscoDiscoveryToolStripMenuItem.Click += new System.EventHandler(this.enableCiscoDiscoveryToolStripMenuItem_Click);
            // 
            // enableCiscoAutoConfigurationToolStripMenuItem
            // 
            this.enableCiscoAutoConfigurationToolStripMenuItem.CheckOnClick = true;
            this.enableCiscoAutoConfigurationToolStripMenuItem.MergeIndex = 7;
            this.enableCiscoAutoConfigurationToolStripMenuItem.Name = "enableCiscoAutoConfigurationToolStripMenuItem";
            this.enableCiscoAutoConfigurationToolStripMenuItem.Size = new System.Drawing.Size(239, 22);
            this.enableCiscoAutoConfigurationToolStripMenuItem.Text = "Enable Cisco Auto Configuration";
            this.enableCiscoAutoConfigurationToolStripMenuItem.Click += new System.EventHandler(this.enableCiscoAutoConfigurationToolStripMenuItem_Click);
            // 
            // menuItemSepHelp
            // 
            this.menuItemSepHelp.MergeIndex = 8;
            this.menuItemSepHelp.Name = "menuItemSepHelp";
            this.menuItemSepHelp.Size = new System.Drawing.Size(236, 6);
            // 
            // menuItemHelp
            // 
            this.menuItemHelp.MergeIndex = 9;
            this.menuItemHelp.Name = "menuItemHelp";
            this.menuItemHelp.Size = new System.Drawing.Size(239, 22);
            this.menuItemHelp.Text = "Help";
            this.menuItemHelp.Click += new System.EventHandler(this.menuItemHelp_Click);
            // 
            // menuItemAboutBox
            // 
            this.menuItemAboutBox.MergeIndex = 10;
            this.menuItemAboutBox.Name = "menuItemAboutBox";
            this.menuItemAboutBox.Size = new System.Drawing.Size(239, 22);
            this.menuItemAboutBox.Text = "About";
            this.menuItemAboutBox.Click += new System.EventHandler(this.menuItemAboutBox_Click);
            // 
            // toolStripSeparatorBeforeRegApps
            // 
            this.toolStripSeparatorBeforeRegApps.MergeIndex = 11;
            this.toolStripSeparatorBeforeRegApps.Name = "toolStripSeparatorBeforeRegApps";
            this.toolStripSeparatorBeforeRegApps.Size = new System.Drawing.Size(236, 6);
            // 
            // toolStripSeparatorAfterRegApps
            // 
            this.toolStripSeparatorAfterRegApps.MergeIndex = 12;
            this.toolStripSeparatorAfterRegApps.Name = "toolStripSeparatorAfterRegApps";
            this.toolStripSeparatorAfterRegApps.Size = new System.Drawing.Size(236, 6);
            this.toolStripSeparatorAfterRegApps.Visible = false;
            // 
            // menuItemClientExit
            // 
            this.menuItemClientExit.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.menuItemClientExit.MergeIndex = 13;
            this.menuItemClientExit.Name = "menuItemClientExit";
            this.menuItemClientExit.Size = new System.Drawing.Size(239, 22);
            this.menuItemClientExit.Text = "Close Tray Icon";
            this.menuItemClientExit.Click += new System.EventHandler(this.menuItemClientExit_Click);
            // 
            // timerBlink
            // 
            this.timerBlink.Interval = 1000;
            this.timerBlink.Tick += new System.EventHandler(this.timerBlink_Tick);
            // 
            // restartToolStripMenuItem
            // 
            this.restartToolStripMenuItem.Name = "restartToolStripMenuItem";
            this.restartToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
            this.restartToolStripMenuItem.Text = "Restart";
            this.restartToolStripMenuItem.Click += new System.EventHandler(this.restartToolStripMenuItem_Click);
            // 
            // FormClientApp
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(94, 76);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(100, 100);
            this.MinimizeBox = false;
            this.Name = "FormClientApp";
            this.Opacity = 0;
            this.ShowInTaskbar = false;
            this.Text = "SmartSystems Console";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Closed += new System.EventHandler(this.FormClientApp_Closed);
            this.Load += new System.EventHandler(this.FormClientApp_Load);
            this.contextMenuForIcon.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code

        #region main - Main function
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main( string[] args )
        {
            // Defaults when no switch is given: full mode connecting to the local host, with no
            // automatic show or discovery.
            bool clientOnlyMode=false;
            bool commandLineDiscover=false;
            bool commandLineShow = false;

            // Switches are checked in order; /shutdown returns immediately, so any switch given
            // with it has no effect.
            foreach (string arg in args)
            {
                if (arg == FormClientApp.STR_COMMAND_LINE_DISCOVER)
                {
                    commandLineDiscover = true;
                }
                else if (arg == FormClientApp.STR_COMMAND_LINE_SHOW)
                {
                    commandLineShow = true;
                }
                else if (arg == FormClientApp.STR_COMMAND_LINE_CLIENT_ONLY_MODE)
                {
                    clientOnlyMode = true;
                }
                else if (arg == FormClientApp.STR_SHUTDOWN_ONLY)
                {
                    // Asks an already running tray in this session to close, then exits without
                    // starting a new one.
                    try
                    {
                        signalShutdown();
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // The EventWaitHandle probably did not exist since the tray icon may not be started.
                    }
                    return;
                }
            }

            // This wrapper exists only to own the raw handle from CreateEvent so the named event
            // stays open for the life of the process.
            AutoResetEvent autoReset = new AutoResetEvent(false);
            // Local\ keeps the name per session, so each logged-on session can run its own icon
            // while a second launch in the same session is detected.
            Microsoft.Win32.SafeHandles.SafeWaitHandle hEvent = CreateEvent(IntPtr.Zero, false, false, @"Local\IntermecSmartSystemsConsoleClient");
            // An invalid handle means CreateEvent failed outright; Win32Exception picks up the
            // last error for its message.
            if (hEvent.IsInvalid)
            {
                throw new Win32Exception();
            }
            // Read right after CreateEvent so no later call can overwrite the last error.
            int errCode = Marshal.GetLastWin32Error();
            // Close releases the handle the AutoResetEvent made for itself; the CreateEvent handle
            // then takes its place.
            autoReset.Close();
            autoReset.SafeWaitHandle = hEvent;
            // Close suppressed finalization, so re-registering lets the finalizer release the
            // swapped-in handle if it is ever collected.
            GC.ReRegisterForFinalize(autoReset);

            // The named event already existed, so another icon in this session is assumed to be
            // running; the user is asked whether to replace it.
            if (errCode == ERROR_ALREADY_EXISTS)
            {
                DialogResult dialogResult = MessageBox.Show("The SmartSystems Console tray icon reports that it is running.  However, if you do not see the SmartSystems icon in the notification icon area near the clock, it may need to be restarted.  \r\n\r\nRestart the SmartSystems Console tray icon now?",
                    "Restart the SmartSystems Console tray icon?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                // On Yes, every live process of this executable in the same session is asked to
                // close, and then a fresh form starts in this process.
                if (dialogResult == DialogResult.Yes)
                {
                    // Get the current process and its session (user).
                    Process currentProcess = Process.GetCurrentProcess();
                    
                    // Find processes named SysMonClientApp to figure out whether a SysMonClientApp
                    //  from the current user session is already running.
                    foreach (Process process in Process.GetProcessesByName("SysMonClientApp"))
                    {
                        // See if the process is in the same session as the currently running process.
                        // If it has the same session and therefore the same user account, then
                        // request that it shuts down.
                        if (process.SessionId == currentProcess.SessionId)
                        {
                            // Refresh the running process to see if it is still running.
                            process.Refresh();
                            // Refresh re-reads process state so one that exited since enumeration
                            // is skipped.
                            if (process.HasExited == false)
                            {
                                try
                                {
                                    signalShutdown();
                                }
                                catch (UnauthorizedAccessException exception)
                                {
                                    // Raised when the shutdown event exists with rights this user
                                    // lacks; the restart is abandoned and no new form starts.
                                    string sMsg = "You do not have sufficient rights to request the application to restart.  You will instead need to reboot your computer at your convenience.";
                                    MessageBox.Show(sMsg, exception.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                    return;
                                }
                                // Gives the signalled instance a second to close before the next
                                // process is checked or the new form starts.
                                Thread.Sleep(1000);
                            }
                        }
                    }

                    // Flags are copied onto the form after construction and before Run, as in the
                    // normal path below.
                    FormClientApp formRestarted = new FormClientApp();
                    formRestarted.clientOnlyMode = clientOnlyMode;
                    formRestarted.commandLineDiscover = commandLineDiscover;
                    formRestarted.commandLineShow = commandLineShow;
                    // Visual styles are enabled before any window is created so the menus use
                    // themed rendering.
                    Application.EnableVisualStyles();
                    Application.DoEvents();
                    Application.Run(formRestarted);
                }
            }
            else
            {
                // Normal path: first icon in this session.
                FormClientApp form = new FormClientApp();
                form.clientOnlyMode = clientOnlyMode;
                form.commandLineDiscover = commandLineDiscover;
                form.commandLineShow = commandLineShow;
                Application.EnableVisualStyles();
                Application.DoEvents();
                Application.Run(form);
            }
            // Keeps the wrapper reachable until Run returns, so its finalizer cannot close the
            // named event while the form is running and let a second instance start.
            GC.KeepAlive(autoReset);
        }

        /// <summary>
        /// Opens or creates the named shutdown event and sets it. Throws
        /// UnauthorizedAccessException when an existing event's ACL denies this user, which both
        /// callers catch.
        /// </summary>
        private static void signalShutdown()
        {
            bool bCreatedNewEventWaitHandle = false;
            // Same ACL as the constructor uses, so whichever side creates the event first, the
            // other can still open it.
            EventWaitHandleSecurity ewhSecurity = new EventWaitHandleSecurity();
            ewhSecurity.AddAccessRule(new EventWaitHandleAccessRule(
                new SecurityIdentifier(WellKnownSidType.InteractiveSid, null),
                EventWaitHandleRights.FullControl, AccessControlType.Allow));
            ewhSecurity.AddAccessRule(new EventWaitHandleAccessRule(
                new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null),
                EventWaitHandleRights.FullControl, AccessControlType.Allow));
            // Don't change the name of this EventWaitHandle because it is still being
            // signaled by older installers.
            EventWaitHandle ewhTrayShutdownRequest = new EventWaitHandle(false,
                EventResetMode.ManualReset, EVENT_NAME_SHUTDOWN_REQUEST,
                out bCreatedNewEventWaitHandle, ewhSecurity);
            // Wakes the running tray's listener thread, whose callback resets the event and closes
            // that tray.
            ewhTrayShutdownRequest.Set();
        }
        #endregion main - Main function

        #region FormClientApp.cs event handlers and methods
        #region Load and close

        /// <summary>
        /// Close raises Closed, which deregisters push callbacks before the process ends.
        /// </summary>
        private void menuItemClientExit_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// FormClientApp_Load
        /// </summary>
        private void FormClientApp_Load(object sender, System.EventArgs e)
        {
            // Shown first, before any server work, and only until the per-user flag records it.
            showIconLocationPopupIfNeeded();
            // Reads the main service status now so the first icon drawn reflects whether it is
            // running.
            updateIqueueConnectionState();

            // If the current user is not a SmartSystems Manager or if they are only
            // a SmartSystems Manager, then adjust the visibility of the services
            // menu options.
            if ((isUserSmartSystemsManager() == false) && (isUserSmartSystemsAdmin() == false))
            {
                // Neither role: the whole Services submenu is hidden. Manager without admin: only
                // the startup toggle is hidden. Admins see every item.
                servicesToolStripMenuItem.Visible = false;
            }
            else
            {
                // If the user is not a SmartSystems Admin, then hide the toggle startup option.
                if (isUserSmartSystemsAdmin() == false)
                {
                    toggleStartupToolStripMenuItem.Visible = false;
                }
            }

            // See if the registry has the flag setup to allow Cisco
            // access point discovery.
            try
            {
                // A missing server key throws here, which hides the discovery item.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_SERVER_KEY))
                {
                    // Only the value's presence counts; the empty string the click handler writes
                    // still reads as enabled.
                    if (key.GetValue(REGISTRY_VALUE_CISCO_DISCOVERY) != null)
                    {
                        enableCiscoDiscoveryToolStripMenuItem.Checked = true;
                    }
                    else
                    {
                        enableCiscoDiscoveryToolStripMenuItem.Checked = false;
                    }
                }
            }
            catch (Exception)
            {
                // Hide the menu options for enabling/disabling Cisco AP configurations.
                enableCiscoDiscoveryToolStripMenuItem.Visible = false;
            }

            // See if the registry has the flag setup to allow automatic Cisco
            // access point network configuration.
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_SERVER_KEY))
                {
                    // Same rule as for discovery: present means enabled, missing means disabled,
                    // and a missing server key hides the item.
                    if (key.GetValue(REGISTRY_VALUE_CISCO_AUTOCONFIG) != null)
                    {
                        enableCiscoAutoConfigurationToolStripMenuItem.Checked = true;
                    }
                    else
                    {
                        enableCiscoAutoConfigurationToolStripMenuItem.Checked = false;
                    }
                }
            }
            catch (Exception)
            {
                // Hide the menu options for enabling/disabling Cisco AP configurations.
                enableCiscoAutoConfigurationToolStripMenuItem.Visible = false;
            }

            // Asynchronously the program waits until the possible explore launching status is allowed.
            // This blocking is used to make sure that the icon related service is up and running if the
            // user directly decides to right away explore his/her intermec devices.
            this.delegateThatChecksExploreStatus.BeginInvoke(
                new AsyncCallback(callbackDoneCheckingExploreStatus), this.delegateThatChecksExploreStatus);

            // Run the delegate synchronously to make sure that the
            // service menu options are initially showing the right checkbox
            FormClientApp_delegateThatUpdatesServiceStartupModeMenuOption();

            // Draws the icon and tooltip from the state known so far; pulls and pushes update them
            // later.
            updateNotificationIconBlueLightDisplay();
            this.updateNotificationIconTooltipText();

            // Show the splash screen while the form is finishing loading.
            showSplashScreen();

            // Run the client only (old client) code or the main server running code.
            if (clientOnlyMode)
            {
                // read the server address from registry
                registryServer = readServerAddressFromRegistry();
                // Client-only mode connects only when a nonblank address is stored; otherwise the
                // icon stays Not Connected and nothing is pulled.
                if (registryServer != null && registryServer != "")
                {
                    // Runs on the UI thread, so the Invoke inside connectToServer executes inline
                    // and remote object creation blocks Load until it returns.
                    beginRegistryServerConnectionAttempt();
                }
            }
            else
            {
                // connect to the local server by default
                beginConnectionAttemptToLocalMachine();
            }

            // Begin the threads that listen for changes to the intermec services
            this.threadThatListensForIqueueShutdown.BeginInvoke(
                new AsyncCallback(callbackIqueueShutdown),
                this.threadThatListensForIqueueShutdown);
            // The service listeners start after the connection attempt; each waits on a pool
            // thread for the first stop or start signal.
            this.threadThatListensForIqueueStart.BeginInvoke(
                new AsyncCallback(callbackIqueueStartup),
                this.threadThatListensForIqueueStart);

            // Begin listening for external signals to shutdown this process
            this.threadThatListensForTrayShutdownRequest.BeginInvoke(
                new AsyncCallback(callbackTrayShutdownRequest),
                this.threadThatListensForTrayShutdownRequest);
        }

        /// <summary>
        /// The registry is read again inside, so the address just read into registryServer is not
        /// passed along.
        /// </summary>
        private void beginRegistryServerConnectionAttempt()
        {
            connectToServerInRegistryIfAvailable();
        }

        /// <summary>
        /// Connects to this machine by host name.
        /// </summary>
        private void beginConnectionAttemptToLocalMachine()
        {
            connectToLocalServer();
        }
        #endregion

        #region Timers
        /// <summary>
        /// Resources for timerBlink
        /// </summary>
        private void timerBlink_Tick(object sender, System.EventArgs e)
        {
            // Alternates between the off and on icons every timer interval (1000 ms); starting
            // from the blink icon, the first tick shows off.
            if (notifyIconClient.Icon != iconOffBlink)
            {
                notifyIconClient.Icon = iconOffBlink;
            }
            else
            {
                notifyIconClient.Icon = iconOn;
            }
        }
        #endregion

        #region Notify icon blue light display
        /// <summary>
        /// Disconnected when the main service is not running, otherwise the icon for
        /// statusBlueLight. timerBlink runs only while the light is blinking.
        /// </summary>
        private void updateNotificationIconBlueLightDisplay()
        {
            // Stopping first means leaving the blinking state halts the alternation; only the
            // blinking branch restarts the timer. Disconnected outranks every blue light state.
            timerBlink.Stop();
            if(iqueueDisconnected)
            {
                notifyIconClient.Icon = iconDisconnected;
            }
            else if (statusBlueLight == FormClientApp.BLUE_LIGHT_BLINKING)
            {
                notifyIconClient.Icon = iconBlinkState;
                timerBlink.Start();
            }
            else if (statusBlueLight == FormClientApp.BLUE_LIGHT_ON)
            {
                notifyIconClient.Icon = iconOn;
            }
            else
            {
                notifyIconClient.Icon = iconOffBlink;
            }
        }

        #endregion

        #region Splash Screen
        /// <summary>
        /// showSplashScreen
        /// </summary>
        private void showSplashScreen()
        {
            // create the splash screen instance
            try
            {
                // A failure is only logged; the form keeps loading without a splash screen.
                splashScreen = new SplashScreenSysMon();
            }
            catch (System.Exception e)
            {
                string message = "Exception creating splashScreen object: " + e + " " + e.Message + " " + e.StackTrace;
                writeEntryToLog(message, EventLogEntryType.Error);
            }

            // check if the specified splashScreen instance was created
            if (splashScreen == null)
            {
                writeEntryToLog("splashScreen object was not created", EventLogEntryType.Error);
            }
            else
            {
                // The splash screen's own code decides how long it stays up.
                splashScreen.ShowAsSplashScreen(true);
            }
        }
        #endregion

        #region Server Configuration Popup
        private void menuItemServer_Click(object sender, System.EventArgs args)
        {
            // Opening the dialog copies cached server values into it rather than pulling them
            // again.
            displayServerConfigDialog();
        }

        /// <summary>
        /// The dialog may be brand new because getFormServerConfig recreates it after it was
        /// closed, so every cached server value is copied in before showing. Exceptions are
        /// swallowed so a dialog fault cannot end the tray.
        /// </summary>
        private void displayServerConfigDialog()
        {
            try
            {
                getFormServerConfig().MyServer = myServer;
                getFormServerConfig().updateServerList(listServers);
                // Only set true here; updateServerDisplayWithEnumeratedServers clears it.
                if (nowEnumerating)
                {
                    getFormServerConfig().NowEnumerating = true;
                }

                // The dialog rebuilds its email table from the cached XML each time it opens.
                updateEmailAddressTable();
                updatePollingFrequencyDisplay();

                getFormServerConfig().SmtpMailServer = smtpServer;
                getFormServerConfig().SmtpReturnAddress = smtpReturnAddress;
                getFormServerConfig().EmailNotificationEnabled = emailEnabled;
                getFormServerConfig().EmailArchiveBasis = emailLogArchiveBasis;
                getFormServerConfig().EventsArchiveBasis = eventsLogArchiveBasis;
                getFormServerConfig().EmailMaxArchiveSize = emailLogMaxSize;
                getFormServerConfig().EventsMaxArchiveSize = eventsLogMaxSize;
                getFormServerConfig().EmailArchiveTime = emailLogArchiveTime;
                getFormServerConfig().EventsArchiveTime = eventsLogArchiveTime;
                getFormServerConfig().EmailArchiveDayOfWeek = emailLogArchiveDayOfWeek;
                getFormServerConfig().EventsArchiveDayOfWeek = eventsLogArchiveDayOfWeek;
                getFormServerConfig().EmailArchiveDayOfMonth = emailLogArchiveDayOfMonth;
                getFormServerConfig().EventsArchiveDayOfMonth = eventsLogArchiveDayOfMonth;
                getFormServerConfig().EmailLastArchivedOn = emailLogLastArchivedOn;
                getFormServerConfig().EventsLastArchivedOn = eventsLogLastArchivedOn;

                // Restores a minimized dialog before bringing it forward.
                getFormServerConfig().WindowState = FormWindowState.Normal;
                getFormServerConfig().Show();
                getFormServerConfig().BringToFront();
            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Parses the cached XML into the dialog's table; a null string is passed on as is.
        /// </summary>
        private void updateEmailAddressTable()
        {
            getFormServerConfig().populateEmailTableFromXml(emailAddressesFromServer);
        }

        /// <summary>
        /// Pushes the cached minutes and discover flag into the dialog.
        /// </summary>
        private void updatePollingFrequencyDisplay()
        {
            getFormServerConfig().PollFrequency = pollingFrequency;
            getFormServerConfig().DiscoverAndUpdate = discoverAndUpdate;
        }

        private void formServerConfig_OnPollingFreqChange(object sender, PollingFrequencyEventArgs args)
        {
            // notify the client of the configuration update
            bool discoAndUpdate = args.discoAndUpdate;
            // The dialog reports minutes; the server stores seconds, so the second argument is
            // minutes times 60, for example 5 gives 300.
            int discoveryFrequencyInMinutes = args.newFrequency;

            // The remote write runs on a pool thread so a slow or unreachable server does not
            // freeze the dialog.
            this.delegateThatSendsServerNewPollingValues.BeginInvoke(
                discoveryFrequencyInMinutes,
                discoveryFrequencyInMinutes * 60,
                discoAndUpdate,
                new AsyncCallback(callbackSentServerNewPollingValues),
                this.delegateThatSendsServerNewPollingValues);
        }

        private void callbackSentServerNewPollingValues(IAsyncResult iar)
        {
        }

        /// <summary>
        /// Runs on a pool thread. Only values that differ from the cache are written, and the
        /// remote object is created only when at least one differs. Errors are swallowed, leaving
        /// the cache as far as it got.
        /// </summary>
        private void sendServerNewPollingValues(int newFreq, int seconds, bool discoAndUpdate)
        {
            object obj = null;
            IGlobalConfiguration globalConfig = null;
            IGlobalConfiguration2 globalConfig2 = null;

            try
            {
                // When both match the cache, nothing is created and neither block below runs.
                if (pollingFrequency != newFreq || discoverAndUpdate != discoAndUpdate)
                {
                    // obtain global configuration type
                    Type type = getTypeGlobalConfiguration(myServer);

                    // create remote instance of global configuration object
                    obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                }

                if (pollingFrequency != newFreq)
                {
                    // The same remote object is cast to both configuration interfaces.
                    globalConfig = (IGlobalConfiguration)obj;
                    // The server receives seconds, while the cache keeps the minutes the dialog
                    // sent.
                    globalConfig.PollingFrequency = seconds;
                    pollingFrequency = newFreq;
                }

                if (discoverAndUpdate != discoAndUpdate)
                {
                    globalConfig2 = (IGlobalConfiguration2)obj;
                    // The cached flag is updated before the remote write.
                    discoverAndUpdate = discoAndUpdate;
                    globalConfig2.Discover = discoverAndUpdate;
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Dropping the references leaves release of the remote object to garbage
                // collection.
                obj = null;
                globalConfig = null;
                globalConfig2 = null;
            }
        }
        #endregion

        #region Event Log Popup
        private void menuItemEventLog_Click(object sender, System.EventArgs e)
        {
            // Queued with BeginInvoke so the log window opens after the context menu has closed.
            this.BeginInvoke(delegateThatPreparesEventLog);
        }

        private void displayAndThenFillEventsLog()
        {
            // Showing first creates the form's handle, which populateEventsLog needs before it
            // will fill the table.
            this.getFormLogEvents().WindowState = FormWindowState.Normal;
            this.getFormLogEvents().Show();
            this.getFormLogEvents().BringToFront();
            // Paints the empty form before the XML is parsed, so the window appears promptly.
            this.getFormLogEvents().Refresh();
            // Fills from the cached XML; newer entries arrive through server pushes.
            populateEventsLog();
        }
        #endregion

        #region Email Log Popup
        private void menuItemEmailLog_Click(object sender, System.EventArgs e)
        {
            // Runs directly on the UI thread, unlike the monitoring log, which is queued.
            displayAndThenFillEmailLog();
        }
        /// <summary>
        /// Show before populate for the same handle reason as the monitoring log.
        /// </summary>
        private void displayAndThenFillEmailLog()
        {
            this.getFormLogEmails().WindowState = FormWindowState.Normal;
            this.getFormLogEmails().Show();
            this.getFormLogEmails().BringToFront();
            this.getFormLogEmails().Refresh();
            populateEmailLog();
        }
        #endregion

        #region My Intermec Explore Appication
        private void notifyIconClient_DoubleClick(object sender, System.EventArgs e)
        {
            displayMyIntermec();
        }

        /// <summary>
        /// Three outcomes: no server opens Windows Explorer; permission granted starts the console
        /// GUI; otherwise the user is told why the launch waits. It can run on the UI thread or on
        /// the explore wait thread.
        /// </summary>
        private void displayMyIntermec()
        {
            // With no connected server there is no console to show, so Explorer opens instead.
            if (myServer != null)
            {
                if ( bAllowExploring == true )
                {
                    // The file name is appended straight to RootPath, so the stored path must end
                    // with a separator.
                    String consolePath = determineConsoleInstallDirectory() + "SmartSystemsConsoleGui.exe";
                    Process.Start(consolePath);
                }
                else
                {
                    // Check if they are because the services are being restarted from a previous
                    // installation and the EventWaitHandle was not disposed of properly.
                    if (createdNewEventWaitHandle == true)
                    {
                        // Marked denied so the explore wait thread launches the console itself if
                        // permission arrives later.
                        bExplorerLaunchDenied = true;
                        // Only one restart question at a time; a repeat request while it is open
                        // does nothing.
                        if (displayingRestartQuestion == false)
                        {
                            displayingRestartQuestion = true;
                            DialogResult result = MessageBox.Show("A necessary SmartSystems service is currently not " +
                                "running.  Would you like to restart the SmartSystems services now?  Otherwise you may restart " +
                                "the services later by right clicking on the SmartSystems Console tray icon and selecting " +
                                "Restart from the Services menu.", "Restart SmartSystems Services?",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button1);
                            if (result == DialogResult.Yes)
                            {
                                // Restart the services
                                servicesToolStripMenuItem.Enabled = false;
                                // Restart runs on a pool thread; its callback refreshes the icon
                                // and re-enables the Services menu.
                                this.threadThatRestartsServices.BeginInvoke(
                                    new AsyncCallback(this.callbackDoneRestartingServices),
                                        this.threadThatRestartsServices);
                            }
                            // Cleared whichever answer was given, so a later launch attempt can
                            // ask again.
                            displayingRestartQuestion = false;
                        }
                    }
                    else
                    {
                        // The ready event exists but is not signalled yet, so the services are
                        // still starting; the console opens automatically once they finish.
                        String ServerStarting = "SmartSystems Server is currently starting up.  When loading is complete, it will display your SmartSystems components.";
                        // BeginInvoke because this method may be running on the explore wait
                        // thread; the balloon asks for 60 seconds.
                        this.BeginInvoke(this.delegateThatDisplaysBalloons, 60000, "SmartSystems Server Starting Up", ServerStarting, ToolTipIcon.Info);
                        bExplorerLaunchDenied = true;
                    }
                }
            }
            else
            {
                // Explorer is started by name and found through the normal executable search.
                Process.Start("explorer.exe");
            }
        }

        private void menuItemExplore_Click(object sender, System.EventArgs e)
        {
            displayMyIntermec();
        }
        #endregion

        #region Email Log Archiving
        private void formServerConfig_OnEmailArchivingChange(object sender, ArchivingChangeEventArgs args)
        {
            // Sends on a pool thread; the empty callback only completes the asynchronous call.
            this.delegateThatSendsServerNewEmailArchivingSettings.BeginInvoke(
                args,
                new AsyncCallback(callbackSentServerNewEmailArchivingSettings),
                this.delegateThatSendsServerNewEmailArchivingSettings);
        }
        private void callbackSentServerNewEmailArchivingSettings(IAsyncResult iar)
        {
        }

        /// <summary>
        /// Runs on a pool thread. The local cache is updated first, then the server's notification
        /// log object, and finally other clients are told. Any failure is swallowed, so the cache
        /// may then hold values the server never received.
        /// </summary>
        private void sendServerNewEmailArchivingSettings(ArchivingChangeEventArgs args)
        {
            object obj = null;
            INotificationLog notificationLog = null;

            try
            {
                // update local configuration for email log archiving
                emailLogArchiveBasis = args.logArchiveBasis;
                // These five values are replaced even if the remote update below fails.
                emailLogMaxSize = args.maxLogSize;
                emailLogArchiveTime = args.logTime;
                emailLogArchiveDayOfWeek = args.logDayOfWeek;
                emailLogArchiveDayOfMonth = args.logDayOfMonth;

                // notify remote server of new email log archiving configuration
                Type typeNotificationLog = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.NotificationLog", myServer, true);
                // The true argument makes the lookup throw for an unknown ProgID, which ends in
                // the catch before anything reaches the server.
                obj = ComHelpers.CreateRemoteInstance(typeNotificationLog.GUID, myServer);
                notificationLog = (INotificationLog)obj;

                // Maps the dialog basis to the server's mode; a basis matching none of these
                // leaves the server's mode unchanged.
                if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.Never)
                {
                    notificationLog.ArchiveMode = NotificationArchiveMode.Never;
                }
                else if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.MaxLogSize)
                {
                    notificationLog.ArchiveMode = NotificationArchiveMode.MaxLogSize;
                }
                else if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.Weekly)
                {
                    notificationLog.ArchiveMode = NotificationArchiveMode.Weekly;
                }
                else if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.Daily)
                {
                    notificationLog.ArchiveMode = NotificationArchiveMode.Daily;
                }
                else if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.Monthly)
                {
                    notificationLog.ArchiveMode = NotificationArchiveMode.Monthly;
                }

                // Size and time are written for every basis. The notify call below reads mode,
                // day, size and time back from the server object, so clients hear what the server
                // holds after these writes.
                notificationLog.ArchiveSize = emailLogMaxSize;
                notificationLog.ArchiveTime = emailLogArchiveTime;

                // check whether to specify the archive day
                if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.Weekly)
                {
                    // The day is written only for weekly and monthly bases; the server's stored
                    // day is left alone otherwise.
                    notificationLog.ArchiveDay = emailLogArchiveDayOfWeek;
                }
                else if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.Monthly)
                {
                    notificationLog.ArchiveDay = emailLogArchiveDayOfMonth;
                }

                // notify remote IQueue components (command line clients) of the new archiving settings
                notifyClientsOfNotificationArchivingChanges((int) notificationLog.ArchiveMode,
                    notificationLog.ArchiveDay, notificationLog.ArchiveSize, notificationLog.ArchiveTime);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Releases the references only; the caught exception is not reported.
                obj = null;
                notificationLog = null;
            }
        }
        #endregion

        #region Event Log Archiving
        private void formServerConfig_OnEventsArchivingChange(object sender, ArchivingChangeEventArgs args)
        {
            // Same asynchronous pattern as email archiving, aimed at the monitor log.
            this.delegateThatSendsServerNewEventsArchivingSettings.BeginInvoke(
                args,
                new AsyncCallback(callbackSentServerNewEventsArchivingSettings),
                this.delegateThatSendsServerNewEventsArchivingSettings);
        }
        private void callbackSentServerNewEventsArchivingSettings(IAsyncResult iar)
        {
        }

        /// <summary>
        /// Mirror of sendServerNewEmailArchivingSettings for the monitoring log: cache first, then
        /// the server's monitor log, then other clients. Errors are swallowed.
        /// </summary>
        private void sendServerNewEventsArchivingSettings(ArchivingChangeEventArgs args)
        {
            object obj = null;
            IMonitorLog monitorLog = null;

            try
            {
                // update local configuration for events log archiving
                eventsLogArchiveBasis = args.logArchiveBasis;
                // Cached before the remote call, so they survive a failed server update.
                eventsLogMaxSize = args.maxLogSize;
                eventsLogArchiveTime = args.logTime;
                eventsLogArchiveDayOfWeek = args.logDayOfWeek;
                eventsLogArchiveDayOfMonth = args.logDayOfMonth;

                // notify remote server of new events log archiving configuration
                Type typeMonitorLog = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.MonitorLog", myServer, true);
                // Created against myServer; the ProgID lookup throws if the class is unknown
                // there.
                obj = ComHelpers.CreateRemoteInstance(typeMonitorLog.GUID, myServer);
                monitorLog = (IMonitorLog)obj;

                // Unmatched bases leave the server's mode unchanged.
                if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.Never)
                {
                    monitorLog.ArchiveMode = MonitorArchiveMode.Never;
                }
                else if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.MaxLogSize)
                {
                    monitorLog.ArchiveMode = MonitorArchiveMode.MaxLogSize;
                }
                else if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.Weekly)
                {
                    monitorLog.ArchiveMode = MonitorArchiveMode.Weekly;
                }
                else if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.Daily)
                {
                    monitorLog.ArchiveMode = MonitorArchiveMode.Daily;
                }
                else if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.Monthly)
                {
                    monitorLog.ArchiveMode = MonitorArchiveMode.Monthly;
                }

                // Size and time are sent for every basis; the day only for weekly or monthly.
                monitorLog.ArchiveSize = eventsLogMaxSize;
                monitorLog.ArchiveTime = eventsLogArchiveTime;

                // check whether to specify the archive day
                if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.Weekly)
                {
                    // Day of week for weekly; the monthly branch sends day of month.
                    monitorLog.ArchiveDay = eventsLogArchiveDayOfWeek;
                }
                else if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.Monthly)
                {
                    monitorLog.ArchiveDay = eventsLogArchiveDayOfMonth;
                }

                // notify remote IQueue components (command line clients) of the new archiving settings
                notifyClientsOfMonitorArchivingChanges((int) monitorLog.ArchiveMode,
                    monitorLog.ArchiveDay, monitorLog.ArchiveSize, monitorLog.ArchiveTime);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                obj = null;
                monitorLog = null;
            }
        }
        #endregion

        #region Server Enumeration
        private void callbackDoneEnumeratingServers(IAsyncResult iar)
        {
        }

        /// <summary>
        /// Runs on the UI thread; clears the busy flag once the list has been handed to the dialog.
        /// </summary>
        private void updateServerDisplayWithEnumeratedServers()
        {
            getFormServerConfig().updateServerList(listServers);
            getFormServerConfig().NowEnumerating = false;
        }
        #endregion

        #region Server Connection
        /// <summary>
        /// Uses the local host name, not a DNS lookup, and skips the attempt if it is blank. Any
        /// exception, including a failed connect that escapes, is swallowed.
        /// </summary>
        private void connectToLocalServer()
        {
            try
            {
                // Use the host name rather than DNS because DNS may be down.
                string hostName = Dns.GetHostName();
                // A null or whitespace host name means no connection is tried.
                if ((hostName != null) && (hostName.Trim() != String.Empty))
                {
                    connectToServer(hostName);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads ServerAddress under LocalMachine and connects only to a trimmed, nonblank value; a
        /// missing key or value does nothing.
        /// </summary>
        private void connectToServerInRegistryIfAvailable()
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey( REGISTRY_CLIENT_CONFIG_KEY );
                if (key != null)
                {
                    string hostName = (string) key.GetValue( REGISTRY_VALUE_SERVER_ADDRESS );
                    if (hostName != null)
                    {
                        // Trimmed so an address stored with stray spaces still resolves, for
                        // example " host1 " becomes "host1".
                        hostName = hostName.Trim();
                        if( hostName != String.Empty )
                        {
                            connectToServer( hostName );
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the trimmed address, or null when the key or value is missing or the read fails;
        /// an empty string can come back when the stored value is blank.
        /// </summary>
        private string readServerAddressFromRegistry()
        {
            // search the client config key from the registry
            string serverAddress = null;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey( REGISTRY_CLIENT_CONFIG_KEY );
                if (key != null)
                {
                    // A non-string value makes the cast throw, leaving the result null.
                    serverAddress = (string) key.GetValue( REGISTRY_VALUE_SERVER_ADDRESS );
                    if( serverAddress != null )
                    {
                        serverAddress = serverAddress.Trim();
                    }
                }
            }
            catch (Exception)
            {
            }
            // The caller still checks for empty text before connecting.
            return serverAddress;
        }

        /// <summary>
        /// Stores the current server as the LocalMachine default so client-only mode can reconnect
        /// to it. Writing there needs write rights to that hive; failure is swallowed and the
        /// connection stands.
        /// </summary>
        private void updateRegistryServerAddress()
        {
            // search the client config key from the registry
            try
            {
                // Opened writable; null means the key does not exist yet.
                RegistryKey key = Registry.LocalMachine.OpenSubKey( REGISTRY_CLIENT_CONFIG_KEY, true );
                if (key == null)
                {
                    // CreateSubKey returns a key, but it is discarded and the key reopened
                    // writable.
                    Registry.LocalMachine.CreateSubKey( REGISTRY_CLIENT_CONFIG_KEY );
                    key = Registry.LocalMachine.OpenSubKey( REGISTRY_CLIENT_CONFIG_KEY, true );
                }

                // search the registry for the server address
                string serverAddress = (string) key.GetValue( REGISTRY_VALUE_SERVER_ADDRESS );
                // Written when missing or when it differs; the comparison is case-sensitive, so
                // "HOST1" replaces "host1".
                if (serverAddress == null)
                {
                    key.SetValue( REGISTRY_VALUE_SERVER_ADDRESS, myServer );
                }
                else if(serverAddress != myServer)
                {
                    key.SetValue( REGISTRY_VALUE_SERVER_ADDRESS, myServer );
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Central connect path. A remote LAN enumeration object is created as a reachability
        /// probe, config tabs are disabled, and versions are compared. Only a matching server
        /// becomes myServer, is remembered, starts a background pull, and is registered for pushes.
        /// </summary>
        private void connectToServer(string newServer)
        {
            // Captured before the switch so both success and failure reports can name the previous
            // server.
            string oldServer = myServer;
            // Time of the attempt, shown in the dialog's success or failure message.
            DateTime now = DateTime.Now;
            object objectLanEnumeration = null;
            ILanEnumeration enumerator = null;
            try
            {
                // create an instance of the server LAN enumeration object.
                Type typeLanEnumeration = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.LanEnumeration", newServer, true);

                // Throws when the host is unreachable or the class is not registered there, which
                // leads to the failure report.
                objectLanEnumeration = ComHelpers.CreateRemoteInstance(typeLanEnumeration.GUID, newServer);
                
                // The enumerator is cast but not called; only its creation proves the server
                // answers.
                enumerator = (ILanEnumeration)objectLanEnumeration;
    
                //display
                this.Invoke(this.delegateThatSpecifiesConfigTabsEnabledState, false);

                // check if the client and server are the same version
                if (areClientAndServerTheSameVersion(newServer))
                {
                    // The only place myServer changes, and only after the version check passes.
                    myServer = newServer;
                    // Cached types belong to the previous server and must be looked up again
                    // against the new one.
                    resetTypeObjects();
                    // Added case-insensitively, so reconnecting under another letter case keeps
                    // one entry.
                    addServerToServerArrayIfNotPresent(myServer);
                    getFormServerConfig().MyServer = myServer;
                    // Persists the new default server; failure is ignored.
                    this.updateRegistryServerAddress();
                    // pull all the data
                    this.delegateThatPullsAllServerData.BeginInvoke(
                        new AsyncCallback(callbackDonePullingServerData),
                        this.delegateThatPullsAllServerData);

                    // display
                    this.BeginInvoke(delegateThatDisplaysConnectionSuccess, oldServer, newServer, now);
                    // Unregistering first releases the registrator, so the next registration
                    // creates one against the new myServer.
                    deregisterForServerPush();
                    registerForServerPush();
                }
            }
            catch (System.Exception)
            {
                // Queued to the UI thread; the dialog shows the failure with old and new names.
                this.BeginInvoke(delegateThatDisplaysConnectionFailure, oldServer, newServer, now);
            }
            finally
            {
                // The tooltip is refreshed whatever the outcome, since myServer may or may not
                // have changed.
                this.BeginInvoke(delegateThatUpdatesNotificationIconTooltip);
                enumerator = null;
                objectLanEnumeration = null;
            }
        }

        private void callbackDoneWithServerConnectionAttempt(IAsyncResult iar)
        {
        }
        #endregion

        #region Server Data Pulling
        /// <summary>
        /// Runs after every pull, including pulls after a reconnect. The command-line discover and
        /// show requests are carried out only after the first pull. The pull calls back on a pool
        /// thread, so the callback is passed on to the UI thread first.
        /// </summary>
        private void callbackDonePullingServerData(IAsyncResult iar)
        {
            if (this.InvokeRequired)
            {
                // The pull queued its GUI updates with BeginInvoke before finishing; re-queuing
                // this callback places it after them, so the flags below are cleared only after
                // the pulled values are on screen.
                this.BeginInvoke(new AsyncCallback(callbackDonePullingServerData), iar);
                return;
            }

            // now that the server data has been pulled, the groupboxes
            // can be enabled and the changed configuration flags can be set to false
            getFormServerConfig().specifyTabsEnabledState(true);
            // Pulled values were written into the dialog by code; clearing the changed flags keeps
            // them from counting as user edits.
            getFormServerConfig().initializeChangedConfigurationFlagsToFalse();

            // Later pulls after reconnects skip the one-time command-line requests.
            if (firstServerPull)
            {
                firstServerPull = false;
        
                carryOutDiscoverAndShowRequests();
            }
        }

        /// <summary>
        /// Creates each of the five remote classes and casts it to the interface this client
        /// expects; nothing is called on them. InvalidCastException means the server exposes other
        /// interfaces and is reported as a version mismatch. Any other failure returns false
        /// silently.
        /// </summary>
        private bool areClientAndServerTheSameVersion(string server)
        {
            object objLanEnum = null;
            object objGlobal = null;
            object objMon = null;
            object objNot = null;
            object objEmail = null;

            try
            {
                // instantiate a remote LAN enumaration object
                Type typeLanEnumeration = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.LanEnumeration", server, true);
                // Each creation can throw for an unreachable host or an unregistered class, which
                // returns false.
                objLanEnum = ComHelpers.CreateRemoteInstance(typeLanEnumeration.GUID, server);
                ILanEnumeration lanEnum = (ILanEnumeration)objLanEnum;

                // instantiate a remote global configuration object
                Type typeGlobalConfig = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.GlobalConfiguration", server, true);
                objGlobal = ComHelpers.CreateRemoteInstance(typeGlobalConfig.GUID, server);
                IGlobalConfiguration globalConfig = (IGlobalConfiguration)objGlobal;

                // instantiate a remote monitor log object
                Type typeMonitorLog = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.MonitorLog", server, true);
                objMon = ComHelpers.CreateRemoteInstance(typeMonitorLog.GUID, server);
                IMonitorLog monitorLog = (IMonitorLog)objMon;

                // instantiate a remote notification log object
                Type typeNotificationLog = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.NotificationLog", server, true);
                objNot = ComHelpers.CreateRemoteInstance(typeNotificationLog.GUID, server);
                INotificationLog notificationLog = (INotificationLog)objNot;

                // instantiate a remote email notification data object
                Type typeEmailData = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.EmailNotificationData", server, true);
                objEmail = ComHelpers.CreateRemoteInstance(typeEmailData.GUID, server);
                IEmailNotificationData emailData = (IEmailNotificationData)objEmail;

                // All five casts succeeded.
                return (true);
            }
            catch (InvalidCastException)
            {
                // Shown only for interface mismatch; connectToServer then leaves the old server in
                // place.
                MessageBox.Show("SmartSystems Console's client component cannot communicate with " +
                    "its server component because they are different versions.  " +
                    "Please reinstall SmartSystems Console to fix this problem.",
                    "SmartSystems Console Installation Was Not Successful");
                return (false);
            }
            catch (Exception)
            {
                return (false);
            }
            finally
            {
                objLanEnum = null;
                objGlobal = null;
                objMon = null;
                objNot = null;
                objEmail = null;
            }
        }

        /// <summary>
        /// Runs on a pool thread. Each pull catches its own errors, so one failing pull does not
        /// stop the rest; each stores fields and queues its GUI update to the UI thread.
        /// </summary>
        private void pullAllDataFromServer()
        {
            pullPollingFrequencyFromServer();
            pullEmailConfigurationDataFromServer();
            pullEmailArchivingDataFromServer();
            pullEventsArchivingDataFromServer();
            pullEmailLogFromServer();
            pullEventsLogFromServer();
            // Blue light goes last; it is skipped while myServer is null.
            pullBlueLightStatusFromServer();
        }
        #endregion

        #region Notification icon tooltip

        private void updateNotificationIconTooltipText()
        {
            try
            {
                // Null or empty server shows the Not Connected text.
                if (myServer == null || myServer == "")
                {
                    notifyIconClient.Text = "SmartSystems Console\nNot Connected";
                }
                else
                {
                    string tooltipText = "SmartSystems Console\nConnected to " + myServer;
                    // NotifyIcon.Text accepts at most 63 characters. The prefix is 34 characters,
                    // so server names longer than 29 are cut; a 40-character name keeps its first
                    // 29.
                    if ( tooltipText.Length > 63 )
                    {
                        tooltipText = tooltipText.Substring(0, 63);
                    }
                    notifyIconClient.Text = tooltipText;
                }
            }
            catch (System.Exception)
            {
            }
        }

        #endregion

        #region Registry Search for Additional GUI Apps
        /// <summary>
        /// this method will search the registry for additional applications
        /// to launch from the Intermec My Systems group
        /// </summary>
        private void registrySearchForApps()
        {
            // Get the Local Machine Registry base Key
            RegistryKey localMachine = Microsoft.Win32.Registry.LocalMachine;

            // Get the key for the Systray Menu Applications
            RegistryKey regKeyApps = localMachine.OpenSubKey(REGISTRY_APPS_PATH);

            // Iterate through the keys (which represents application groups of the same category)
            if (regKeyApps != null)
            {
                // Holds the subkey name until Caption replaces it for menu display.
                string currentAppGroup = null;
                // Each subkey is one category; a failure inside one is caught below and skips only
                // the rest of that category.
                foreach (String appGroup in regKeyApps.GetSubKeyNames())
                {
                    // search each applicationGroup subkey and determine what is
                    // subkeys of the menu item contain application icons/menu items
                    // this method will add the menu items specified to the associated
                    // intermec presentation layer menu item group
                    try
                    {
                        // The subkey name is the category unless a nonblank Caption overrides it.
                        currentAppGroup = appGroup;

                        // figure out if this app group has a subkey that contains a defined name for the item
                        RegistryKey appGroupKey = regKeyApps.OpenSubKey(currentAppGroup);
                        // A Caption that is not a string makes the cast throw, skipping the whole
                        // category.
                        string menuDescription = (string)appGroupKey.GetValue("Caption");

                        // check if we found a non-blank menu description
                        if (menuDescription != null && menuDescription.Trim() != "")
                        {
                            // overwrite the app group with the description
                            currentAppGroup = menuDescription;
                        }


                        // Each subkey of the category is one tool.
                        foreach (String appFolder in appGroupKey.GetSubKeyNames())
                        {
                            // get the key for this appgroups first subkey
                            RegistryKey appGroup_AppFolderKey = appGroupKey.OpenSubKey(appFolder);

                            // search subkey for app name
                            string appName = (string)appGroup_AppFolderKey.GetValue("Caption");

                            // search subkey for registry app Execute
                            string appExec = (string)appGroup_AppFolderKey.GetValue("Command");

                            // solicit a possible command line to pass to the executable at application launch
                            string cmdLine = (string)appGroup_AppFolderKey.GetValue("CmdLineOptions");

                            // check if we have an app exec specified for this subkey
                            if (appExec != null && appExec.Trim() != "")
                            {
                                // check that the app name is not null or blank
                                if (appName != null && appName.Trim() != "")
                                {
                                    // create an associated menu data mapping for this registry entry
                                    addMenuCategoryForThisKeyIfNeeded(currentAppGroup);
                                    // A tool needs a nonblank Command; without a nonblank Caption
                                    // its subkey name becomes the menu text.
                                    addRegistryMenuItem(currentAppGroup, appName, appExec, cmdLine);
                                }
                                else
                                {
                                    // use the folder name as the app name
                                    addMenuCategoryForThisKeyIfNeeded(currentAppGroup);
                                    // The category is created before the item so
                                    // addRegistryMenuItem can find it.
                                    addRegistryMenuItem(currentAppGroup, appFolder, appExec, cmdLine);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
        /// <summary>
        /// addRegistryMenuItem
        /// this method will add a child menu item
        /// to the specified parent menu item category
        /// it also adds a registry application exec value to a lookup
        /// to be used upon application selection
        /// </summary>
        /// <param name="appCategory"></param>
        /// <param name="appName"></param>
        /// <param name="appExec"></param>
        private void addRegistryMenuItem(string appCategory, string appName, string appExec, string cmdLine)
        {
            // Looks up the category item; callers create it first, so it is normally found.
            ToolStripMenuItem menuCategory = null;
            if (dictionaryCategoriesOfRegApps.ContainsKey(appCategory))
            {
                menuCategory = dictionaryCategoriesOfRegApps[appCategory];
            }

            // If the category is missing, the item is silently not added.
            if (menuCategory != null)
            {
                // add the sub menu item to its override category
                regAppMenuItem = new ToolStripMenuItem(appName);
                // Menu text is the display name; the click handler relies on it matching the
                // dictionary key.
                regAppMenuItem.Text = appName;
                // Dictionary Add throws on a repeated category and name, which the caller's catch
                // turns into skipping the rest of that category.
                menuCategory.DropDownItems.AddRange(
                    new ToolStripMenuItem[] { regAppMenuItem}
                );

                // add the registry exec string to the app text lookup
                dictionaryRegistryApps.Add(appCategory + "\\" + appName, new RegistryApplicationInfo(appExec,cmdLine));

                // add a click event handler
                regAppMenuItem.Click += new System.EventHandler(this.menuItemForARegApp_Click);
            }
        }

        private void menuItemForARegApp_Click(object sender, System.EventArgs args)
        {
            // Only registry tool items are wired to this handler, so the sender is always a
            // ToolStripMenuItem.
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;
            // The tool is found by its category's and its own visible text, so both must match
            // the dictionary key exactly.
            string appName = menuItem.Text;
            // OwnerItem is the category item, so the key has the same category\name shape used
            // when the item was added.
            string appKey = menuItem.OwnerItem.Text + "\\" + appName;
            RegistryApplicationInfo appExec = null;
            if (dictionaryRegistryApps.ContainsKey(appKey))
            {
                appExec = dictionaryRegistryApps[appKey];
            }

            // An item whose key is missing does nothing.
            if (appExec != null)
            {
                string appPath = appExec.getExecutable();
                string appCommandLine = appExec.getCommandLineOptions();

                try
                {
                    // check if command line was specified
                    if (appCommandLine == null || appCommandLine.Trim() == "")
                    {
                        // Blank or missing options start the executable with no arguments.
                        Process.Start(appPath);
                    }
                    else
                    {
                        // Options are passed as one argument string, unparsed.
                        Process.Start(appPath, appCommandLine);
                    }
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // Win32Exception is what Process.Start raises when the executable cannot be
                    // found or started; other failures are silently ignored.
                    MessageBox.Show("SmartSystems Console could not find " + appName + " at " + appPath, "Application Not Found");
                }
                catch (Exception)
                {

                }
            }
        }
        #endregion

        #region Email Notification Configuration
        /// <summary>
        /// Copies the dialog's values and sends them on a pool thread.
        /// </summary>
        private void formServerConfig_OnEmailConfigChange(object sender, EmailConfigEventArgs args)
        {
            // collect changes and send to server
            DataTable clientDataTable = args.emailDataTable;
            bool enableEmail = args.enableEmail;
            // This local shadows the smtpServer field; the field is updated only after the server
            // accepts the value.
            string smtpServer = args.smtpServer;
            string returnAddress = args.returnAddress;

            // send the configuration change data to the server
            this.delegateThatSendsServerNewEmailConfiguration.BeginInvoke(
                clientDataTable,
                enableEmail,
                smtpServer,
                returnAddress,
                new AsyncCallback(callbackSentServerNewEmailConfiguration),
                this.delegateThatSendsServerNewEmailConfiguration);
        }

        private void callbackSentServerNewEmailConfiguration(IAsyncResult iar)
        {
        }

        private void sendServerNewEmailConfigurationSettings(DataTable emailTable,
            bool enableEmail, string newSmtpServer, string newReturnAddress)
        {

            // check that the change table exists
            if (dataTableEmailAddrFromServer != null)
            {
                // obtain a client type for the email notification data
                object obj = null;
                // Used only while the baseline table exists; nothing is sent before the dialog has
                // parsed the server's table.
                IGlobalConfiguration globalConfig = null;

                try
                {
                    // Cached type, looked up again only after a server change.
                    Type type = getTypeGlobalConfiguration(myServer);

                    // create remote instance of global configuration object
                    obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                    globalConfig = (IGlobalConfiguration)obj;

                    // Each field is updated right after its remote write, so after a failure the
                    // fields reflect what the server accepted so far.
                    globalConfig.EmailNotificationEnabled = enableEmail;
                    emailEnabled = enableEmail;

                    globalConfig.SMTPServer = newSmtpServer;
                    smtpServer = newSmtpServer;

                    globalConfig.SMTPReturnAddress = newReturnAddress;
                    smtpReturnAddress = newReturnAddress;
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    if (globalConfig != null)
                    {
                        ((IDisposable)globalConfig).Dispose();
                    }
                    // The table diff below runs even if the global settings write failed.
                    obj = null;
                    globalConfig = null;
                }

                // compare the new table and shared table
                compareEmailDataTablesAndUpdateServer(dataTableEmailAddrFromServer, emailTable);
            }
        }

        private void formServerConfig_OnEmailAddrTableSuccessfullyParsed(object sender, EmailConfigEventArgs e)
        {
            // A copy, so later edits in the dialog's table cannot alter the baseline used for
            // diffing.
            dataTableEmailAddrFromServer = e.emailDataTable.Copy();
        }

        /// <summary>
        /// Column 0 is the active flag, column 1 the address. Pass one finds server rows missing
        /// from the client (removed) or with a different flag (state change); pass two finds client
        /// rows missing on the server (added). Example: server {a on, b on}, client {a off, c on}
        /// gives change a, remove b, add c.
        /// </summary>
        private void compareEmailDataTablesAndUpdateServer(DataTable serverTable, DataTable clientTable)
        {
            // obtain a client type for the email notification data
            object obj = null;
            IEmailNotificationData emailNotificationData = null;

            // implement a dumb email change which makes no assumptions
            // about what is different in the data sets
            bool bEmailAddressTableChangesMade = false;
            // Any remote failure aborts the remaining changes; those already made stay on the
            // server.
            try
            {
                // create remote instance of email notification data object
                Type type = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.EmailNotificationData", myServer, true);


                // check for email removal or email status change
                foreach (DataRow serverRow in serverTable.Rows)
                {
                    // Address comparison is exact and case-sensitive, so "A@x" against "a@x"
                    // becomes a removal plus an addition.
                    string storedEmailAddr = (string)serverRow.ItemArray[1];
                    bool storedActiveVal = (bool)serverRow.ItemArray[0];

                    // Set on the first match; the inner loop keeps iterating but ignores later
                    // rows.
                    bool getOut = false;
                    foreach (DataRow clientRow in clientTable.Rows)
                    {
                        if (!getOut)
                        {
                            string emailAddr = (string)clientRow.ItemArray[1];
                            if (storedEmailAddr == emailAddr)
                            {
                                getOut = true;
                                bool activeVal = (bool)clientRow.ItemArray[0];

                                // check if the email has had its status changed
                                if (storedActiveVal != activeVal)
                                {
                                    // The remote object is created only when the first real change
                                    // is found, so an unchanged table makes no remote call.
                                    if (obj == null)
                                    {
                                        obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                                        emailNotificationData = (IEmailNotificationData)obj;
                                    }

                                    // Sent with the client's new flag.
                                    emailNotificationData.ChangeNotificationState(storedEmailAddr, activeVal);
                                    bEmailAddressTableChangesMade = true;
                                }
                            }
                        }
                    }

                    // check if we need to remove the email address
                    if (!getOut)
                    {
                        // No client row matched, so the address was deleted in the dialog.
                        if (obj == null)
                        {
                            obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                            emailNotificationData = (IEmailNotificationData)obj;
                        }

                        // remove email from server
                        emailNotificationData.RemoveNotification(storedEmailAddr);
                        bEmailAddressTableChangesMade = true;
                    }
                }

                // check for addition of emails to the server table
                foreach (DataRow clientRow in clientTable.Rows)
                {
                    string emailAddr = (string)clientRow.ItemArray[1];

                    // Same first-match flag, this time to detect addresses new on the client.
                    bool getOut = false;
                    foreach (DataRow serverRow in serverTable.Rows)
                    {
                        if (!getOut)
                        {
                            string serverEmailAddr = (string)serverRow.ItemArray[1];
                            if (emailAddr == serverEmailAddr)
                            {
                                getOut = true;
                            }
                        }
                    }

                    // email did not already exist so we will add it
                    if (!getOut)
                    {
                        // Same lazy creation; it may already exist from pass one.
                        if (obj == null)
                        {
                            obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                            emailNotificationData = (IEmailNotificationData)obj;
                        }

                        // add email to server
                        emailNotificationData.AddNotification(emailAddr);
                        bEmailAddressTableChangesMade = true;
                    }
                }

                // Only a diff with at least one change tells the server to reload its recipients.
                if (bEmailAddressTableChangesMade == true)
                {
                    // Uses a separate remote object created inside that method.
                    this.informServerOfChangesToEmailAddressTable();
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                if (emailNotificationData != null)
                {
                    ((IDisposable)emailNotificationData).Dispose();
                }
                obj = null;
                emailNotificationData = null;
            }
        }

        /// <summary>
        /// informServerOfChangesToEmailAddressTable
        /// Uses the IEmailNotificationData2 interface to indicate the
        /// completion of email address table operations to the
        /// IQueue engine
        /// </summary>
        private void informServerOfChangesToEmailAddressTable()
        {
            object obj = null;
            IEmailNotificationData2 emailNotificationData = null;

            try
            {
                // create remote instance of email notification data object
                Type type = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.EmailNotificationData", myServer, true);

                // A new remote object, separate from the one used for the diff.
                obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                emailNotificationData = (IEmailNotificationData2)obj;
                // Tells the server engine that a batch of address changes is complete.
                emailNotificationData.NotificationDataUpdated();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                if (emailNotificationData != null)
                {
                    ((IDisposable)emailNotificationData).Dispose();
                }
                obj = null;
                emailNotificationData = null;
            }
        }

        /// <summary>
        /// Runs on a pool thread within the full pull. Global settings are stored and their GUI
        /// update queued first; the recipient XML follows and goes through the same handler server
        /// pushes use.
        /// </summary>
        private void pullEmailConfigurationDataFromServer()
        {
            object obj = null;
            IGlobalConfiguration globalConfig = null;

            object objEmailData = null;
            IEmailNotificationData emailNotificationData = null;

            try
            {
                // obtain a client type for the global configuration data
                Type type = getTypeGlobalConfiguration(myServer);

                // create remote instance of global configuration object
                obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                // Creation or cast failure skips the rest, including the recipient table.
                globalConfig = (IGlobalConfiguration)obj;

                // obtain and parse the email notification value
                emailEnabled = globalConfig.EmailNotificationEnabled;
                smtpServer = globalConfig.SMTPServer;
                smtpReturnAddress = globalConfig.SMTPReturnAddress;
                // Queued to the UI thread; the update is skipped there if the dialog has no handle
                // yet.
                this.BeginInvoke(delegateThatUpdatesEmailNotificationConfigGui);

                // obtain a client type for the email notification data
                Type typeEmailData = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.EmailNotificationData", myServer, true);
                // A separate remote object for recipient data.
                objEmailData = ComHelpers.CreateRemoteInstance(typeEmailData.GUID, myServer);
                emailNotificationData = (IEmailNotificationData)objEmailData;

                // pull the email data xml string
                emailAddressesFromServer = emailNotificationData.NotificationData;
                // A null XML string is not passed on; the dialog keeps its earlier table.
                if (emailAddressesFromServer != null)
                {
                    // Marshals the XML to updateStoredEmailAddressTableAndGui on the UI thread.
                    this.BeginInvoke(delegateThatHandlesEmailAddressTableChange,
                        emailAddressesFromServer);
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                obj = null;
                globalConfig = null;
                objEmailData = null;
                emailNotificationData = null;
            }
        }

        /// <summary>
        /// Writes into the dialog directly without marshalling, so it may only run on the UI
        /// thread.
        /// </summary>
        private void pullEmailEnabledSettingFromServer()
        {
            object obj = null;
            IGlobalConfiguration globalConfig = null;

            try
            {
                // obtain a client type for the global configuration
                Type type = getTypeGlobalConfiguration(myServer);

                // create remote instance of global configuration object
                obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                globalConfig = (IGlobalConfiguration)obj;

                // Cached and shown together so the dialog matches the server.
                emailEnabled = globalConfig.EmailNotificationEnabled;

                // update the email notification button on the server config dialog
                getFormServerConfig().EmailNotificationEnabled = emailEnabled;
            }
            catch (System.Exception)
            {
            }
            finally
            {
                obj = null;
                globalConfig = null;
            }
        }
        #endregion

        #region Registry Search for Additional GUI Apps - pt 2
        /// <summary>
        /// addMenuCategoryIfNeeded
        /// this method will check the menu category dictionary and
        /// attempt to add the menu category to the context menu base if
        /// it does not exist
        /// </summary>
        /// <param name="menuCategory"></param>
        private void addMenuCategoryForThisKeyIfNeeded(string menuCategory)
        {
            ToolStripMenuItem catMenuItem = null;

            // Lookup is case-sensitive, so "Tools" and "tools" become two categories.
            if (dictionaryCategoriesOfRegApps.ContainsKey(menuCategory))
            {
                catMenuItem = dictionaryCategoriesOfRegApps[menuCategory];
            }

            if (catMenuItem == null)
            {
                // The after-separator is hidden until the first registry category appears, so an
                // unused block leaves no extra line.
                if (toolStripSeparatorAfterRegApps.Visible == false)
                { toolStripSeparatorAfterRegApps.Visible = true; }

                catMenuItem = new ToolStripMenuItem(menuCategory);
                // Insert merge action matches the other top-level items.
                catMenuItem.MergeAction = MergeAction.Insert;

                // Inserting at the separator's current index puts each new category just above it,
                // so categories appear in discovery order between the two separators.
                contextMenuForIcon.Items.Insert(contextMenuForIcon.Items.IndexOf(toolStripSeparatorAfterRegApps), catMenuItem);
                dictionaryCategoriesOfRegApps.Add(menuCategory, catMenuItem);
            }
        }
        #endregion

        #region Solicitation of Additional Servers
        private void formServerConfig_OnServerConnectRequest(object form, ManageServerAddressEventArgs args)
        {
            // Runs on the thread raising the dialog event, normally the UI thread, so the
            // connection attempt is synchronous.
            string addr = args.serverAddress;
            connectToServer(addr);
        }

        /// <summary>
        /// this method adds an incoming server address string
        /// to the list of servers (if the server address was not already in the list)
        /// </summary>
        /// <param name="serverToAdd"></param>
        private void addServerToServerArrayIfNotPresent(string serverToAdd)
        {
            // Recreated if null, so callers never see a missing list.
            if (listServers == null)
            {
                listServers = new List<string>();
            }

            bool found = false;
            foreach (string server in listServers)
            {
                // Case-insensitive, so "HOST1" and "host1" count as one server; the spelling first
                // added is kept.
                if (!found && serverToAdd.ToLower() == server.ToLower())
                { found = true; }
            }

            // New servers go to the end, keeping the order of first connection.
            if (!found)
            { listServers.Add(serverToAdd); }
        }
        #endregion

        #region Form Accessors
        /// <summary>
        /// Recreates the dialog when it has never existed or was closed and disposed, subscribing
        /// every handler again; a new dialog event must be subscribed here or it is lost after the
        /// first close.
        /// </summary>
        private FormServerConfig getFormServerConfig()
        {
            // Callers invoke this repeatedly, and each call checks again, so a dialog closed
            // between two calls is replaced mid-sequence.
            if ((formServerConfig == null) || (formServerConfig.IsDisposed))
            {
                formServerConfig = new FormServerConfig();
                formServerConfig.OnPollingFreqChange += new
                    FormServerConfig.PollingFrequencyChangeHandler(
                    formServerConfig_OnPollingFreqChange);
                formServerConfig.OnEmailArchivingChange += new
                    FormServerConfig.ArchivingChangeHandler(
                    formServerConfig_OnEmailArchivingChange);
                formServerConfig.OnEventsArchivingChange += new
                    FormServerConfig.ArchivingChangeHandler(
                    formServerConfig_OnEventsArchivingChange);
                formServerConfig.OnEmailConfigChange += new
                    FormServerConfig.EmailConfigChangeHandler(
                    formServerConfig_OnEmailConfigChange);
                formServerConfig.OnEmailAddrTableSuccessfullyParsed += new
                    FormServerConfig.EmailConfigChangeHandler(
                    formServerConfig_OnEmailAddrTableSuccessfullyParsed);
                formServerConfig.OnServerConnectRequest += new
                    FormServerConfig.ServerConnectionChangeHandler(
                    formServerConfig_OnServerConnectRequest);
                formServerConfig.OnBuildServerListRequest += new
                    FormServerConfig.BuildServerListRequestHandler(
                    formServerConfig_OnBuildServerListRequest);
            }
            return (formServerConfig);
        }
        #endregion

        #region Pulling Polling Frequency
        private void pullPollingFrequencyFromServer()
        {
            object obj = null;
            IGlobalConfiguration globalConfig = null;
            IGlobalConfiguration2 globalConfig2 = null;

            try
            {
                // obtain a client type for the general config (for polling)
                Type type = getTypeGlobalConfiguration(myServer);

                // create remote instance of global configuration object
                obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                globalConfig = (IGlobalConfiguration)obj;

                // obtain and parse the polling frequency value
                // The server stores seconds and the dialog shows whole minutes. Integer
                // division drops the rest: 300 gives 5, 90 gives 1, 59 gives 0.
                pollingFrequency = globalConfig.PollingFrequency / 60; // In minutes; the server stores the polling frequency in seconds

                // The same remote object supplies the discover flag through its second interface.
                globalConfig2 = (IGlobalConfiguration2)obj;
                discoverAndUpdate = globalConfig2.Discover; 

                // Queued to the UI thread so the dialog is touched there.
                this.BeginInvoke(delegateThatUpdatesPollingGui);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                obj = null;
                globalConfig = null;
                globalConfig2 = null;
            }
        }

        #endregion

        #region Pulling Blue Light Status
        /// <summary>
        /// Skipped while not connected. The stored status picks the icon shown.
        /// </summary>
        private void pullBlueLightStatusFromServer()
        {
            if (myServer != null)
            {
                // obtain the type and create an instance of the LAN Enumeration object on the server
                object objectLanEnumeration = null;
                ILanEnumeration enumerator = null;

                try
                {
                    // Uses the cached LAN enumeration type, looked up again after a server change.
                    objectLanEnumeration = ComHelpers.CreateRemoteInstance(getTypeLanEnumeration(myServer).GUID, myServer);
                    enumerator = (ILanEnumeration)objectLanEnumeration;
                    // Stored on the pool thread, then drawn on the UI thread.
                    statusBlueLight = enumerator.BlueLightStatus;

                    this.BeginInvoke(delegateThatUpdatesNotificationIcon);
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    objectLanEnumeration = null;
                    enumerator = null;
                }
            }
        }

        #endregion

        #region Pulling Archiving Properties
        /// <summary>
        /// Runs on a pool thread. Maps the server's archive mode to the dialog basis and reads
        /// size, time, day and last archive date, then queues the GUI update. Errors leave earlier
        /// values in place.
        /// </summary>
        private void pullEmailArchivingDataFromServer()
        {
            object obj = null;
            INotificationLog notificationLog = null;

            try
            {
                // create remote instance of notification log object specified in registry
                Type type = System.Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.NotificationLog", myServer, true);
                obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                // Every property below is a separate remote read.
                notificationLog = (INotificationLog)obj;

                // obtain and parse the ArchiveMode
                if (notificationLog.ArchiveMode == NotificationArchiveMode.Never)
                {
                    emailLogArchiveBasis = FormServerConfig.LogArchiveBasis.Never;
                }
                else if (notificationLog.ArchiveMode == NotificationArchiveMode.MaxLogSize)
                {
                    emailLogArchiveBasis = FormServerConfig.LogArchiveBasis.MaxLogSize;
                }
                else if (notificationLog.ArchiveMode == NotificationArchiveMode.Weekly)
                {
                    emailLogArchiveBasis = FormServerConfig.LogArchiveBasis.Weekly;
                }
                else if (notificationLog.ArchiveMode == NotificationArchiveMode.Daily)
                {
                    emailLogArchiveBasis = FormServerConfig.LogArchiveBasis.Daily;
                }
                else if (notificationLog.ArchiveMode == NotificationArchiveMode.Monthly)
                {
                    emailLogArchiveBasis = FormServerConfig.LogArchiveBasis.Monthly;
                }

                // Size and time are stored for every mode.
                emailLogMaxSize = notificationLog.ArchiveSize;
                emailLogArchiveTime = notificationLog.ArchiveTime;

                // check whether to specify the archive day
                if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.Weekly)
                {
                    // Only weekly and monthly modes set a day; the other day field keeps its
                    // previous value.
                    emailLogArchiveDayOfWeek = notificationLog.ArchiveDay;
                }
                else if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.Monthly)
                {
                    emailLogArchiveDayOfMonth = notificationLog.ArchiveDay;
                }

                // check for last archive date
                emailLogLastArchivedOn = notificationLog.LastArchiveDate;

                // Handed to the UI thread because the dialog must only be touched there.
                this.BeginInvoke(delegateThatUpdatesEmailArchivingConfigGui);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // clean up memory now that we cannot depend on the reference counter
                obj = null;
                notificationLog = null;
            }
        }

        /// <summary>
        /// Skips a dialog whose handle does not exist yet; displayServerConfigDialog fills such a
        /// dialog from these same fields when it opens.
        /// </summary>
        private void updateEmailArchivingDisplay()
        {
            // only update the config menu display if the config form
            // handle has been created.
            if (getFormServerConfig().IsHandleCreated)
            {
                // Values come from the cached fields the pull just set.
                getFormServerConfig().EmailArchiveBasis = emailLogArchiveBasis;
                getFormServerConfig().EmailMaxArchiveSize = emailLogMaxSize;
                getFormServerConfig().EmailArchiveTime = emailLogArchiveTime;

                if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.Weekly)
                {
                    getFormServerConfig().EmailArchiveDayOfWeek = emailLogArchiveDayOfWeek;
                }
                else if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.Monthly)
                {
                    getFormServerConfig().EmailArchiveDayOfMonth = emailLogArchiveDayOfMonth;
                }

                getFormServerConfig().EmailLastArchivedOn = emailLogLastArchivedOn;

                // Marks these fields unchanged so the pulled values are not treated as user edits.
                getFormServerConfig().specifyChangedEmailArchiveConfigStatus(false);
            }
        }

        /// <summary>
        /// Monitoring log counterpart of pullEmailArchivingDataFromServer, with the same mapping
        /// and the same day rule.
        /// </summary>
        private void pullEventsArchivingDataFromServer()
        {
            object obj = null;
            IMonitorLog monitorLog = null;

            try
            {
                // create remote instance of monitor log object specified in registry
                Type type = System.Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.MonitorLog", myServer, true);
                obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                monitorLog = (IMonitorLog)obj;

                // obtain and parse the ArchiveMode
                if (monitorLog.ArchiveMode == MonitorArchiveMode.Never)
                {
                    eventsLogArchiveBasis = FormServerConfig.LogArchiveBasis.Never;
                }
                else if (monitorLog.ArchiveMode == MonitorArchiveMode.MaxLogSize)
                {
                    eventsLogArchiveBasis = FormServerConfig.LogArchiveBasis.MaxLogSize;
                }
                else if (monitorLog.ArchiveMode == MonitorArchiveMode.Weekly)
                {
                    eventsLogArchiveBasis = FormServerConfig.LogArchiveBasis.Weekly;
                }
                else if (monitorLog.ArchiveMode == MonitorArchiveMode.Daily)
                {
                    eventsLogArchiveBasis = FormServerConfig.LogArchiveBasis.Daily;
                }
                else if (monitorLog.ArchiveMode == MonitorArchiveMode.Monthly)
                {
                    eventsLogArchiveBasis = FormServerConfig.LogArchiveBasis.Monthly;
                }

                // Size and time are stored for every mode.
                eventsLogMaxSize = monitorLog.ArchiveSize;
                eventsLogArchiveTime = monitorLog.ArchiveTime;

                // check whether to specify the archive day
                if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.Weekly)
                {
                    // Weekly sets day of week and monthly sets day of month; other modes leave
                    // both as they were.
                    eventsLogArchiveDayOfWeek = monitorLog.ArchiveDay;
                }
                else if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.Monthly)
                {
                    eventsLogArchiveDayOfMonth = monitorLog.ArchiveDay;
                }

                // check for last archive date
                eventsLogLastArchivedOn = monitorLog.LastArchiveDate;
                // Handed to the UI thread.
                this.BeginInvoke(delegateThatUpdatesEventsArchivingConfigGui);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // clean up memory now that the reference counter is moot
                obj = null;
                monitorLog = null;
            }
        }

        /// <summary>
        /// Same handle check as the email variant.
        /// </summary>
        private void updateEventsArchivingDisplay()
        {
            // only update the config menu display if the config form
            // handle has been created.
            if (getFormServerConfig().IsHandleCreated)
            {
                // Copied from the cached fields set by the pull.
                getFormServerConfig().EventsArchiveBasis = eventsLogArchiveBasis;
                getFormServerConfig().EventsMaxArchiveSize = eventsLogMaxSize;
                getFormServerConfig().EventsArchiveTime = eventsLogArchiveTime;

                if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.Weekly)
                {
                    getFormServerConfig().EventsArchiveDayOfWeek = eventsLogArchiveDayOfWeek;
                }
                else if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.Monthly)
                {
                    getFormServerConfig().EventsArchiveDayOfMonth = eventsLogArchiveDayOfMonth;
                }

                // Clears the events changed flag before the last archive date is set.
                getFormServerConfig().specifyChangedEventsArchiveConfigStatus(false);
                getFormServerConfig().EventsLastArchivedOn = eventsLogLastArchivedOn;
            }
        }
        #endregion

        #region BuildServerListRequest
        private void formServerConfig_OnBuildServerListRequest(object form, EventArgs e)
        {
        }
        #endregion

        #region Discovery Request / Refresh
        private void menuItemDiscover_Click(object sender, System.EventArgs args)
        {
            // Discovery runs on a pool thread; errors are logged or shown from there.
            this.delegateThatRequestsDiscovery.BeginInvoke(
                new AsyncCallback(callbackDoneRequestingDiscovery),
                this.delegateThatRequestsDiscovery);
        }

        private void callbackDoneRequestingDiscovery(IAsyncResult iar)
        {
        }

        private void menuItemRefresh_Click(object sender, System.EventArgs args)
        {
            // The refresh blocks a pool thread, not the menu.
            this.delegateThatRequestsRefresh.BeginInvoke(
                new AsyncCallback(callbackDoneRequestingRefresh),
                this.delegateThatRequestsRefresh);
        }

        private void callbackDoneRequestingRefresh(IAsyncResult iar)
        {
        }

        /// <summary>
        /// Asks the server to update every LAN, then rereads the blue light. With no server it does
        /// nothing; errors are swallowed.
        /// </summary>
        private void requestRefresh()
        {
            if (myServer != null)
            {

                // obtain the type and create an instance of the LAN Enumeration object on the server
                object objectLanEnumeration = null;
                ILanEnumeration enumerator = null;

                try
                {
                    // The cached type belongs to myServer.
                    objectLanEnumeration = ComHelpers.CreateRemoteInstance(getTypeLanEnumeration(myServer).GUID, myServer);
                    enumerator = (ILanEnumeration)objectLanEnumeration;
                    // Synchronous remote call; the thread waits until the server returns.
                    enumerator.UpdateAllLans();
                    // Read after the update so the icon reflects the refreshed devices.
                    statusBlueLight = enumerator.BlueLightStatus;

                    BeginInvoke( delegateThatUpdatesNotificationIcon );
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    objectLanEnumeration = null;
                    enumerator = null;
                }
            }
        }

        #endregion

        #region Email Manual Archiving Request (FormLogEmails)
        /// <summary>
        /// formLogEmails_OnEmailManualArchiveRequest
        /// </summary>
        private void formLogEmails_OnEmailManualArchiveRequest(object sender, EventArgs args)
        {
            // The archive request runs on a pool thread.
            this.delegateThatSendsServerManualEmailArchiveRequest.BeginInvoke(
                new AsyncCallback(callbackSentServerManualEmailLogArchiveRequest),
                this.delegateThatSendsServerManualEmailArchiveRequest);
        }

        private void callbackSentServerManualEmailLogArchiveRequest(IAsyncResult iar)
        {
        }
        #endregion

        #region Events Manual Archiving Request (FormLogEvents)
        /// <summary>
        /// formLogEvents_OnEventsLogManualArchiveRequest
        /// </summary>
        private void formLogEvents_OnEventsLogManualArchiveRequest(object sender, EventArgs args)
        {
            // Same pattern for the monitoring log.
            this.delegateThatSendsServerManualEventsArchiveRequest.BeginInvoke(
                new AsyncCallback(callbackSentServerManualEventsLogArchiveRequest),
                this.delegateThatSendsServerManualEventsArchiveRequest);
        }

        private void callbackSentServerManualEventsLogArchiveRequest(IAsyncResult iar)
        {
        }
        #endregion

        #region Form Accessors for Email and Events Log
        /// <summary>
        /// Recreated after the window was closed and disposed; the manual archive handler is
        /// attached again each time.
        /// </summary>
        private FormEmailLog getFormLogEmails()
        {
            if ((formLogEmails == null) || (this.formLogEmails.IsDisposed))
            {
                formLogEmails = new FormEmailLog();
                formLogEmails.OnEmailManualArchiveRequest +=
                    new FormEmailLog.EmailArchiveRequestHandler(
                    formLogEmails_OnEmailManualArchiveRequest);
            }
            return (formLogEmails);
        }

        /// <summary>
        /// Same recreate-and-resubscribe rule as the email log form.
        /// </summary>
        private FormEventLog getFormLogEvents()
        {
            if ((formLogEvents == null) || (this.formLogEvents.IsDisposed))
            {
                formLogEvents = new FormEventLog();
                formLogEvents.OnEventsLogManualArchiveRequest +=
                    new FormEventLog.EventsLogArchiveRequestHandler(
                    formLogEvents_OnEventsLogManualArchiveRequest);
            }
            return (formLogEvents);
        }
        #endregion

        #region Pull Log and Populate GUI
        /// <summary>
        /// Runs on a pool thread. Stores the entries XML and last archive date, then hands the XML
        /// to the UI thread through the same handler pushes use.
        /// </summary>
        private void pullEmailLogFromServer()
        {
            object obj = null;
            INotificationLog notificationLog = null;

            try
            {
                // create remote instance of notification log object specified in registry
                Type type = System.Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.NotificationLog", myServer, true);
                obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                notificationLog = (INotificationLog)obj;

                // XML text; the form parses it.
                emailLogFromServer = notificationLog.NotificationEntries;
                // Stored without updating the dialog here.
                emailLogLastArchivedOn = notificationLog.LastArchiveDate;
                // The array wraps one string argument for the delegate.
                this.BeginInvoke(this.delegateThatHandlesNotificationsLogEntriesChange,
                    new object[] { emailLogFromServer });
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // clean up memory now that the reference counter is moot
                obj = null;
                notificationLog = null;
            }
        }

        /// <summary>
        /// Monitoring counterpart of pullEmailLogFromServer.
        /// </summary>
        private void pullEventsLogFromServer()
        {
            object obj = null;
            IMonitorLog monitorLog = null;

            try
            {
                // create remote instance of monitor log object specified in registry
                Type type = System.Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.MonitorLog", myServer, true);
                obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                monitorLog = (IMonitorLog)obj;

                // XML text parsed by the events form.
                eventsLogFromServer = monitorLog.MonitorEntries;
                eventsLogLastArchivedOn = monitorLog.LastArchiveDate;
                // Goes through the same path as a pushed monitor log update.
                this.BeginInvoke(this.delegateThatHandlesMonitorLogEntriesChange,
                    new object[] { eventsLogFromServer });
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // clean up memory now that the reference counter is moot
                obj = null;
                monitorLog = null;
            }
        }
        #endregion

        #region Request Scope
        /// <summary>
        /// Runs on the UI thread after the first pull. Show is carried out first, then discovery on
        /// a pool thread; both need a connected server.
        /// </summary>
        private void carryOutDiscoverAndShowRequests()
        {
            if (myServer != null)
            {
                // check if we need to display via the command line parameter
                if (commandLineShow)
                {
                    // May show the restart question or a waiting balloon instead of the console.
                    displayMyIntermec();
                }

                if (commandLineDiscover)
                {
                    // Discovery goes to a pool thread so the first pull's UI thread is not
                    // blocked.
                    this.delegateThatRequestsDiscovery.BeginInvoke(
                        new AsyncCallback(callbackDoneRequestingDiscovery),
                        this.delegateThatRequestsDiscovery);
                }
            }
        }
        #endregion

        #region Request Discovery
        /// <summary>
        /// Runs on a pool thread. Asks the server's access point discovery object to discover; a
        /// missing server skips the call.
        /// </summary>
        private void requestDiscovery()
        {
            object obj = null;
            IAPWizardDiscovery apWizardDiscovery = null;

            try
            {
                if (myServer != null)
                {
                    // obtain the type and create an instance of the AP wizard discovery object on the server
                    Type type = Type.GetTypeFromProgID(
                        "IntermecNetworkInfoServer.APWizardDiscovery", myServer, true);
                    obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                    apWizardDiscovery = (IAPWizardDiscovery)obj;
                    // A remote failure surfacing as InvalidOperationException is read as the
                    // device limit being reached, and a message is queued to the UI thread.
                    apWizardDiscovery.Discover();
                }
            }
            catch (System.InvalidOperationException)
            {
                // show a message when we reach out device limit
                this.BeginInvoke(delegateThatShowsMessageDiscoveryLimitReached);

            }
            catch (System.Exception ex)
            {
                // Other failures are written to the event log only.
                writeEntryToLog("Error in requestDiscovery: " + ex + " " + ex.Message, EventLogEntryType.Error);
            }
            finally
            {
                obj = null;
                apWizardDiscovery = null;
            }
        }

        private void showMessageDiscoveryLimitReached()
        {
            // Runs on the UI thread from a queued BeginInvoke.
            MessageBox.Show("SmartSystems Console has reached the limit on the " +
                "number of devices it can discover.  You may refresh the devices you " +
                "have already discovered by right clicking on the SmartSystems icon in the " +
                "system tray and selecting Refresh.",
                "Database Full");
        }
        #endregion

        #region Manual Archiving Requests
        /// <summary>
        /// Runs on a pool thread; asks the server to archive the monitoring log now. Failures are
        /// silent.
        /// </summary>
        private void requestManualEventsLogArchiveOperation()
        {
            object obj = null;
            IMonitorLog monitorLog = null;

            try
            {
                // obtain the type and create an instance of the monitor log object on the server
                Type type = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.MonitorLog", myServer, true);
                obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                monitorLog = (IMonitorLog)obj;
                monitorLog.Archive();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                obj = null;
                monitorLog = null;
            }
        }

        /// <summary>
        /// Notification log counterpart, also on a pool thread.
        /// </summary>
        private void requestManualEmailLogArchiveOperation()
        {
            object obj = null;
            INotificationLog notificationLog = null;

            try
            {
                // obtain the type and create an instance of the notification log object on the server
                Type type = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.NotificationLog", myServer, true);
                obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                notificationLog = (INotificationLog)obj;
                notificationLog.Archive();
            }
            catch (System.Exception)
            {
            }
            finally
            {
                obj = null;
                notificationLog = null;
            }
        }
        #endregion

        #region Restart operation
        /// <summary>
        /// Stops a running service, waiting without a time limit, then starts it if stopped, again
        /// waiting without a limit. A service in any other state, such as paused, is left alone and
        /// true is returned.
        /// </summary>
        public bool RestartService(string sServiceName)
        {
            try
            {
                bool bRestartSucceeded = true;
                // Create the object
                ServiceController sc = new ServiceController();
                // Set the name of the service
                sc.ServiceName = sServiceName;

                // Status is read here; the Stopped check below reads it again after the wait.
                if (sc.Status == ServiceControllerStatus.Running)
                {
                    // Stop the service
                    try
                    {
                        sc.Stop();
                        // Avoiding an error at restart too quickly
                        sc.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                    catch (System.InvalidOperationException)
                    {
                        // A stop that fails marks the result but still goes on to the start check.
                        bRestartSucceeded = false;
                    }
                }
                if (sc.Status == ServiceControllerStatus.Stopped)
                {
                    // Start the service
                    try
                    {
                        // Only reached when the service is stopped.
                        sc.Start();
                        // Wait a bit for starting the service no to cause restart errors
                        sc.WaitForStatus(ServiceControllerStatus.Running);
                    }
                    catch (System.InvalidOperationException)
                    {
                        bRestartSucceeded = false;
                    }
                }
                return (bRestartSucceeded);
            }
            catch (System.Exception)
            {
                // A failure outside the two inner attempts, such as an unknown service name,
                // returns false.
                return (false);
            }
        }
        #endregion

        #region Form Closed
        private void FormClientApp_Closed(object sender, System.EventArgs e)
        {
            // Unregisters this form from the server's push callbacks and releases the registrator.
            deregisterForServerPush();
        }
        #endregion

        #region Pull Log Last Archived Date
        /// <summary>
        /// Writes into the dialog directly, so it may only run on the UI thread.
        /// </summary>
        private void pullEmailLogLastArchivedDateFromServer()
        {
            object obj = null;
            INotificationLog notificationLog = null;

            try
            {
                // create remote instance of notification log object specified in registry
                Type type = System.Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.NotificationLog", myServer, true);
                obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                notificationLog = (INotificationLog)obj;

                // Stored and shown together.
                emailLogLastArchivedOn = notificationLog.LastArchiveDate;
                getFormServerConfig().EmailLastArchivedOn = emailLogLastArchivedOn;
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // clean up memory now that the reference counter is moot
                obj = null;
                notificationLog = null;
            }
        }

        /// <summary>
        /// Monitoring counterpart; also UI thread only.
        /// </summary>
        private void pullEventsLogLastArchivedDateFromServer()
        {
            object obj = null;
            IMonitorLog monitorLog = null;

            try
            {
                // create remote instance of monitor log object specified in registry
                Type type = System.Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.MonitorLog", myServer, true);
                obj = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                monitorLog = (IMonitorLog)obj;

                eventsLogLastArchivedOn = monitorLog.LastArchiveDate;
                getFormServerConfig().EventsLastArchivedOn = eventsLogLastArchivedOn;
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // clean up memory now that the reference counter is moot
                obj = null;
                monitorLog = null;
            }
        }

        #endregion

        #region Registry Access Methods
        /// <summary>
        /// Returns null when the key or RootPath value is missing; callers concatenate file names
        /// straight onto the result.
        /// </summary>
        private string determineConsoleInstallDirectory()
        {
            string rootPath = null;

            // Disposed by using, so the handle closes even when RootPath is missing.
            using (RegistryKey myRegKey = Registry.LocalMachine.OpenSubKey(REGISTRY_SERVER_KEY))
            {
                if (myRegKey != null)
                {
                    rootPath = (string)myRegKey.GetValue("RootPath");
                }
            }

            return rootPath;
        }
        
        /// <summary>
        /// Same lookup under the software store key; the Icons folder sits below this root.
        /// </summary>
        private string determineSoftwareStoreDirectory()
        {
            string rootPath = null;

            using (RegistryKey myRegKey = Registry.LocalMachine.OpenSubKey(REGISTRY_SOFTWARE_STORE_KEY))
            {
                if (myRegKey != null)
                {
                    rootPath = (string)myRegKey.GetValue("RootPath");
                }
            }

            return rootPath;
        }
        #endregion

        #region Form accessor method (FormAboutBox)
        /// <summary>
        /// Recreated after the About box was closed and disposed.
        /// </summary>
        private FormAboutBox getFormAboutBox()
        {
            if ((formAbout == null) || (formAbout.IsDisposed))
            {
                formAbout = new FormAboutBox();
            }
            return (formAbout);
        }
        #endregion

        #region Version number
        /// <summary>
        /// Reads the server version through the LAN enumeration object's version interface; returns
        /// null with no server or on any failure.
        /// </summary>
        private string pullServerVersionNumber()
        {
            string serverVersion = null;
            if (myServer != null)
            {
                // obtain the type and create an instance of the LAN Enumeration object on the server
                object objectLanEnumeration = null;
                IVersionInfo enumerator = null;

                try
                {
                    objectLanEnumeration = ComHelpers.CreateRemoteInstance(getTypeLanEnumeration(myServer).GUID, myServer);
                    // The same class is cast to a second interface.
                    enumerator = (IVersionInfo)objectLanEnumeration;
                    serverVersion = enumerator.ServerVersion;
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    objectLanEnumeration = null;
                    enumerator = null;
                }
            }
            return serverVersion;
        }
        #endregion

        #region menuItemAbout
        private void menuItemAboutBox_Click(object sender, System.EventArgs args)
        {
            // Stays "Unknown" when the key or value is missing or not a string; the failed cast is
            // caught below.
            string serverVersion = "Unknown";
            try
            {
                RegistryKey myRegKey = Registry.LocalMachine.OpenSubKey(KEY_VERSIONS);
                if (myRegKey != null)
                {
                    object oVersion = myRegKey.GetValue(VALUE_SMART);
                    if (oVersion != null)
                    {
                        serverVersion = (string)oVersion;
                    }
                }
            }
            catch (System.Exception)
            {
            }

            getFormAboutBox().specifyServerVersion(serverVersion);
            // Built with a leading backslash on RootPath.
            string browseVersionsPath = determineConsoleInstallDirectory() + @"\BrowseSmartSystemComponentVersions.exe";
            getFormAboutBox().specifyBrowseVersionsPath(browseVersionsPath);

            // Restores a minimized About box before bringing it forward.
            getFormAboutBox().WindowState = FormWindowState.Normal;
            getFormAboutBox().Show();
            getFormAboutBox().BringToFront();
        }
        #endregion
        #endregion FormClientApp.cs event handlers and methods

        #region Sever Side Activity Support
        #region Callback Implementation - IUpdatesChange
        /// <summary>
        /// Callback for IUpdatesChange interface - OnDeleteAllRepliesChange method
        /// </summary>
        public void OnDeleteAllRepliesChange(bool DeleteAllReplies)
        {
            // this action does not pop up balloons
        }

        /// <summary>
        /// OnEmailNotificationEnabledChange - callback for IUpdatesChange interface
        /// </summary>
        /// <param name="EmailNotificationEnabled">bool specifying whether to send emails</param>
        public void OnEmailNotificationEnabledChange(bool EmailNotificationEnabled)
        {
            // Called by the server on a COM thread; BeginInvoke hands the value to the UI thread,
            // and the array wraps the single argument.
            this.BeginInvoke(this.delegateThatHandlesEmailNotificationEnabledChange, new object[] { EmailNotificationEnabled });
        }

        /// <summary>
        /// OnEmailDataChange - callback for IUpdatesChange interface
        /// </summary>
        /// <param name="email">an xml string representation of the email table data</param>
        public void OnEmailDataChange(string email)
        {
            // The XML reaches updateStoredEmailAddressTableAndGui on the UI thread.
            this.BeginInvoke(this.delegateThatHandlesEmailAddressTableChange, new object[] { email });
        }

        /// <summary>
        /// OnEmailServerChange - callback for IUpdatesChange interface
        /// </summary>
        /// <param name="newEmailServer">the string of the new email server address to use</param>
        public void OnEmailServerChange(string newEmailServer)
        {
            // Marshalled to updateEmailServer, which also clears the dialog's changed flag.
            this.BeginInvoke(this.delegateThatHandlesEmailServerChange, new object[] { newEmailServer });
        }

        /// <summary>
        /// OnEmailReturnAddressChange - callback for IUpdatesChange interface
        /// </summary>
        /// <param name="newEmailReturnAddress">the string of the new email return address to use</param>
        public void OnEmailReturnAddressChange(string newEmailReturnAddress)
        {
            // Marshalled to updateEmailReturnAddress.
            this.BeginInvoke(this.delegateThatHandlesEmailReturnAddressChange, new object[] { newEmailReturnAddress });
        }

        /// <summary>
        /// OnPollingDiscoverChange - callback for IUpdatesChange interface
        /// </summary>
        /// <param name="bDiscover">a bool representing the boolean setting for automatic discovery and update</param>
        public void OnPollingDiscoverChange(bool bDiscover)
        {
            // Marshalled to updatePollingDiscoverBool through the disco-and-update handler.
            this.BeginInvoke(this.delegateThatHandlesDiscoAndUpdateChange, new object[] { bDiscover });
        }

        /// <summary>
        /// OnPollingFrequencyChange - callback for IUpdatesChange interface
        /// </summary>
        /// <param name="PollingFrequency">updated polling frequency in seconds</param>
        public void OnPollingFrequencyChange(int PollingFrequency)
        {
            // The value arrives in seconds; updatePollingSeconds divides by 60 on the UI thread.
            this.BeginInvoke(this.delegateThatHandlesPollingFreqChange, new object[] { PollingFrequency });
        }

        /// <summary>
        /// OnBlueLightChange - callback for IUpdatesChange interface
        /// </summary>
        /// <param name="NewState">the new blue light state</param>
        public void OnBlueLightChange(int NewState)
        {
            // The new state is stored and the icon redrawn on the UI thread.
            this.BeginInvoke(this.delegateThatHandlesBlueLightChange, new object[] {NewState} );
        }
        #endregion

        #region Callback Implementation - IMonitorLogChange and INotificationLogChange
        /// <summary>
        /// OnMonitorArchiveDataChange - callback for IMonitorLogChange interface
        /// </summary>
        /// <param name="ArchiveMode">int representing the new archive mode to use</param>
        /// <param name="ArchiveDay">int representing the new archive day to use</param>
        /// <param name="ArchiveSize">int representing the new archive size to use</param>
        /// <param name="ArchiveTime">DateTime struct representing the new archive time to use (not a valid DateTime time)</param>
        public void OnMonitorArchiveDataChange(int ArchiveMode, int ArchiveDay, int ArchiveSize, DateTime ArchiveTime)
        {
            // Four arguments, unpacked by the delegate in this order on the UI thread.
            this.BeginInvoke(this.delegateThatHandlesMonitorArchiveConfigChange, new object[] { ArchiveMode, ArchiveDay, ArchiveSize, ArchiveTime });
        }

        /// <summary>
        /// OnMonitorLogEntriesChange - callback for IMonitorLogChange interface
        /// </summary>
        /// <param name="Entries">a string of XML representing the monitor log</param>
        public void OnMonitorLogEntriesChange(string Entries)
        {
            // Replaces the cached XML and refills the monitoring log window if it has a handle.
            this.BeginInvoke(this.delegateThatHandlesMonitorLogEntriesChange, new object[] { Entries });
        }

        /// <summary>
        /// OnMonitorLastUpdateTimeChange - callback for IMonitorLogChange interface
        /// </summary>
        /// <param name="UpdateTime">DateTime struct representing the time of the last archive (not a valid DateTime time)</param>
        public void OnMonitorLastUpdateTimeChange(DateTime UpdateTime)
        {
            // Updates the cache and the dialog's last archive date.
            this.BeginInvoke(this.delegateThatHandlesMonitorLastArchiveTimeChange, new object[] { UpdateTime });
        }

        /// <summary>
        /// OnNotificationLogEntriesChange - callback for INotificationLogChange interface
        /// </summary>
        /// <param name="Entries">a string of XML representing the notification log</param>
        public void OnNotificationLogEntriesChange(string Entries)
        {
            // Replaces the cached notification XML on the UI thread.
            this.BeginInvoke(this.delegateThatHandlesNotificationsLogEntriesChange,new object[]{Entries});
        }

        /// <summary>
        /// OnNotificationArchiveDataChange - callback for INotificationLogChange interface
        /// </summary>
        /// <param name="ArchiveMode">int representing the new archive mode to use</param>
        /// <param name="ArchiveDay">int representing the new archive day to use</param>
        /// <param name="ArchiveSize">int representing the new archive size to use</param>
        /// <param name="ArchiveTime">DateTime struct representing the new archive time to use (not a valid DateTime time)</param>
        public void OnNotificationArchiveDataChange(int ArchiveMode, int ArchiveDay, int ArchiveSize, DateTime ArchiveTime)
        {
            // Same unpacking as the monitoring variant.
            this.BeginInvoke(this.delegateThatHandlesNotificationsArchiveConfigChange, new object[] { ArchiveMode, ArchiveDay, ArchiveSize, ArchiveTime });
        }

        /// <summary>
        /// OnNotificationLastUpdateTimeChange - callback for INotificationLogChange interface
        /// </summary>
        /// <param name="UpdateTime">DateTime struct representing the time of the last archive (not a valid DateTime time)</param>
        public void OnNotificationLastUpdateTimeChange(DateTime UpdateTime)
        {
            // Marshalled to updateEmailLogLastArchivedDate.
            this.BeginInvoke(this.delegateThatHandlesNotificationsLastArchiveTimeChange, new object[] { UpdateTime });
        }
        #endregion

        #region Message Pump Method Implementations
        /// <summary>
        /// Runs on the UI thread; storing first means the redraw picks up the new state.
        /// </summary>
        private void updateBlueLightStatus(int newState)
        {
            statusBlueLight = newState;
            updateNotificationIconBlueLightDisplay();
        }

        /// <summary>
        /// Runs on the UI thread; touches the dialog directly.
        /// </summary>
        private void updatePollingDiscoverBool(bool discover)
        {
            discoverAndUpdate = discover;
            getFormServerConfig().DiscoverAndUpdate = discoverAndUpdate;
        }

        private void updatePollingSeconds(int newNumPollingSeconds)
        {
            // Integer division, so 300 seconds gives 5 minutes and 90 gives 1.
            pollingFrequency = newNumPollingSeconds / 60; //Polling from IQueue is in seconds - Polling in GUI is in minutes
            updatePollingFrequencyDisplay();
        }

        /// <summary>
        /// A log form never shown has no handle and is skipped; displayAndThenFillEmailLog fills it
        /// from the cache when it opens.
        /// </summary>
        private void populateEmailLog()
        {
            // only populate the log form if its handle has been created.
            if (this.getFormLogEmails().IsHandleCreated)
            {
                // Parses the cached XML; null is passed on unchanged.
                getFormLogEmails().populateEmailLogTableFromXml(emailLogFromServer);
            }
        }

        /// <summary>
        /// Same handle rule as the email log.
        /// </summary>
        private void populateEventsLog()
        {
            // only populate the log form if its handle has been created.
            if (this.getFormLogEvents().IsHandleCreated)
            {
                getFormLogEvents().populateEventLogTableFromXml(eventsLogFromServer);
            }
        }

        /// <summary>
        /// UI thread only; writes the dialog directly.
        /// </summary>
        private void updateEmailLogLastArchivedDate(DateTime lastArchive)
        {
            emailLogLastArchivedOn = lastArchive;
            getFormServerConfig().EmailLastArchivedOn = emailLogLastArchivedOn;
        }

        /// <summary>
        /// UI thread only.
        /// </summary>
        private void updateEventsLogLastArchivedDate(DateTime lastArchive)
        {
            eventsLogLastArchivedOn = lastArchive;
            getFormServerConfig().EventsLastArchivedOn = eventsLogLastArchivedOn;
        }

        /// <summary>
        /// Runs on the UI thread from a server push. Stores each value and writes it into the
        /// dialog, then clears the changed flag so pushed values do not count as user edits.
        /// </summary>
        private void updateEmailLogArchivingSettings(int archiveMode, int archiveDay, int archiveSize, DateTime archiveTime)
        {
            // Any other mode from a server push leaves the previous basis in place.
            if (archiveMode == (int)NotificationArchiveMode.Never)
            {
                emailLogArchiveBasis = FormServerConfig.LogArchiveBasis.Never;
            }
            else if (archiveMode == (int)NotificationArchiveMode.MaxLogSize)
            {
                emailLogArchiveBasis = FormServerConfig.LogArchiveBasis.MaxLogSize;
            }
            else if (archiveMode == (int)NotificationArchiveMode.Weekly)
            {
                emailLogArchiveBasis = FormServerConfig.LogArchiveBasis.Weekly;
            }
            else if (archiveMode == (int)NotificationArchiveMode.Daily)
            {
                emailLogArchiveBasis = FormServerConfig.LogArchiveBasis.Daily;
            }
            else if (archiveMode == (int)NotificationArchiveMode.Monthly)
            {
                emailLogArchiveBasis = FormServerConfig.LogArchiveBasis.Monthly;
            }

            // Written even when the mode matched no branch, re-sending the unchanged basis.
            getFormServerConfig().EmailArchiveBasis = emailLogArchiveBasis;

            // Size and time are applied for every mode.
            emailLogMaxSize = archiveSize;
            getFormServerConfig().EmailMaxArchiveSize = emailLogMaxSize;

            emailLogArchiveTime = archiveTime;
            getFormServerConfig().EmailArchiveTime = emailLogArchiveTime;

            // Only weekly and monthly update a day; the other day field is left as it was.
            if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.Weekly)
            {
                emailLogArchiveDayOfWeek = archiveDay;
                getFormServerConfig().EmailArchiveDayOfWeek = emailLogArchiveDayOfWeek;
            }
            else if (emailLogArchiveBasis == FormServerConfig.LogArchiveBasis.Monthly)
            {
                emailLogArchiveDayOfMonth = archiveDay;
                getFormServerConfig().EmailArchiveDayOfMonth = emailLogArchiveDayOfMonth;
            }

            // Clears the email archive changed flag after the server's values are in place.
            getFormServerConfig().specifyChangedEmailArchiveConfigStatus(false);
        }

        /// <summary>
        /// Monitoring log counterpart of updateEmailLogArchivingSettings with the same rules.
        /// </summary>
        private void updateEventsArchivingSettings(int archiveMode, int archiveDay, int archiveSize, DateTime archiveTime)
        {

            // Same mapping as the notification log.
            if (archiveMode == (int)MonitorArchiveMode.Never)
            {
                eventsLogArchiveBasis = FormServerConfig.LogArchiveBasis.Never;
            }
            else if (archiveMode == (int)MonitorArchiveMode.MaxLogSize)
            {
                eventsLogArchiveBasis = FormServerConfig.LogArchiveBasis.MaxLogSize;
            }
            else if (archiveMode == (int)MonitorArchiveMode.Weekly)
            {
                eventsLogArchiveBasis = FormServerConfig.LogArchiveBasis.Weekly;
            }
            else if (archiveMode == (int)MonitorArchiveMode.Daily)
            {
                eventsLogArchiveBasis = FormServerConfig.LogArchiveBasis.Daily;
            }
            else if (archiveMode == (int)MonitorArchiveMode.Monthly)
            {
                eventsLogArchiveBasis = FormServerConfig.LogArchiveBasis.Monthly;
            }

            // Set whether or not the mode matched, like the email variant.
            getFormServerConfig().EventsArchiveBasis = eventsLogArchiveBasis;

            eventsLogMaxSize = archiveSize;
            getFormServerConfig().EventsMaxArchiveSize = eventsLogMaxSize;

            eventsLogArchiveTime = archiveTime;
            getFormServerConfig().EventsArchiveTime = eventsLogArchiveTime;

            if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.Weekly)
            {
                eventsLogArchiveDayOfWeek = archiveDay;
                getFormServerConfig().EventsArchiveDayOfWeek = eventsLogArchiveDayOfWeek;
            }
            else if (eventsLogArchiveBasis == FormServerConfig.LogArchiveBasis.Monthly)
            {
                eventsLogArchiveDayOfMonth = archiveDay;
                getFormServerConfig().EventsArchiveDayOfMonth = eventsLogArchiveDayOfMonth;
            }

            // Marks the dialog's events archive fields unchanged.
            getFormServerConfig().specifyChangedEventsArchiveConfigStatus(false);

        }

        /// <summary>
        /// Creates the notifications class events object on myServer and reports the new monitor
        /// archive settings; any failure is swallowed.
        /// </summary>
        private void notifyClientsOfMonitorArchivingChanges(int archiveMode, int archiveDay, int archiveSize, DateTime archiveTime)
        {
            object objClientEvents = null;
            IClientEvents clientEvents = null;
            try
            {
                // create remote instance of the client events object
                Type typeClientEvents = Type.GetTypeFromProgID(
                    "IntermecNotifications.ClientEvents", myServer, true);
                objClientEvents = ComHelpers.CreateRemoteInstance(typeClientEvents.GUID, myServer);
                clientEvents = (IClientEvents)objClientEvents;

                // Arguments are passed as read back from the server object by the caller.
                clientEvents.MonitorArchiveDataChanged(archiveMode, archiveDay, archiveSize, archiveTime);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // clean up memory now that the reference counter is moot
                objClientEvents = null;
                clientEvents = null;
            }
        }

        /// <summary>
        /// Notification log variant of the client broadcast above.
        /// </summary>
        private void notifyClientsOfNotificationArchivingChanges(int archiveMode, int archiveDay, int archiveSize, DateTime archiveTime)
        {
            object objClientEvents = null;
            IClientEvents clientEvents = null;
            try
            {
                // create remote instance of the client events object
                Type typeClientEvents = Type.GetTypeFromProgID(
                    "IntermecNotifications.ClientEvents", myServer, true);
                objClientEvents = ComHelpers.CreateRemoteInstance(typeClientEvents.GUID, myServer);
                clientEvents = (IClientEvents)objClientEvents;

                // Also swallowed on failure, after the server itself was already updated.
                clientEvents.NotificationArchiveDataChanged(archiveMode, archiveDay, archiveSize, archiveTime);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // clean up memory now that the reference counter is moot
                objClientEvents = null;
                clientEvents = null;
            }
        }
        #endregion

        #region Custom Window Message Pump Functions

        private IRegisterNotifications getNotificationsRegistratorObject()
        {
            // Because this monitor object is used often, it would be unneccessary to
            // create a new object every time.  Therefore it is not wrapped with using clauses
            // or released manually.  This will cause a slight leak in memory.
            object objectRegister = null;
            // Created only when nothing is cached; deregisterForServerPush releases and clears it.
            if (notificationsRegistrator == null)
            {
                Type typeRegister = System.Type.GetTypeFromProgID(
                    "IntermecNotifications.RegisterNotificat", myServer, true);
                // Created through Activator from a type looked up against myServer, unlike the
                // other objects, which use ComHelpers.
                objectRegister = Activator.CreateInstance(typeRegister);
                notificationsRegistrator = (IRegisterNotifications)objectRegister;
            }
            return notificationsRegistrator;
        }

        /// <summary>
        /// Registers this form as the callback sink for email data and update changes. Failure is
        /// swallowed, so the connection still counts but pushes do not arrive.
        /// </summary>
        private void registerForServerPush()
        {
            try
            {
                // Each call reuses the cached registrator.
                getNotificationsRegistratorObject().RegisterEmailDataChange(this);
                getNotificationsRegistratorObject().RegisterUpdatesChange(this);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing until something has been registered, since the registrator exists only
        /// after a registration attempt.
        /// </summary>
        private void deregisterForServerPush()
        {
            if (notificationsRegistrator != null)
            {
                try
                {
                    getNotificationsRegistratorObject().UnRegisterEmailDataChange(this);
                    getNotificationsRegistratorObject().UnRegisterUpdatesChange(this);
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    // The registrator is non-null here, so this returns the cached object rather
                    // than creating one; it is released even if unregistering failed.
                    Marshal.ReleaseComObject(getNotificationsRegistratorObject());
                    // Cleared so the next registration creates a fresh object against the current
                    // server.
                    notificationsRegistrator = null;
                }
            }
        }

        /// <summary>
        /// UI-thread target of OnPollingDiscoverChange.
        /// </summary>
        private void FormClientApp_delegateThatHandlesDiscoAndUpdateChange(bool bDiscover)
        {
            updatePollingDiscoverBool(bDiscover);
        }

        private void callbackDoneUpdatingDiscoverAndUpdate(IAsyncResult iar)
        {
            // don't worry about the result
        }

        /// <summary>
        /// UI-thread target of OnPollingFrequencyChange; the value is in seconds.
        /// </summary>
        private void FormClientApp_delegateThatHandlesPollingFreqChange(int newFreq)
        {
            updatePollingSeconds(newFreq);
        }

        private void callbackDoneUpdatingPollingFreq(IAsyncResult iar)
        {
            // don't do anything .. handle this variable assignment
            // to avoid the compiler warning message
            HandlerServerPollingFreqChange waste = (HandlerServerPollingFreqChange)iar.AsyncState;
        }

        /// <summary>
        /// UI-thread target of OnBlueLightChange.
        /// </summary>
        private void FormClientApp_delegateThatHandlesBlueLightChange(int newState)
        {
            updateBlueLightStatus(newState);
        }

        private void callbackDoneUpdatingBlueLightState(IAsyncResult iar)
        {
            // don't worry about the result
        }

        /// <summary>
        /// Runs on the UI thread for both pulls and pushes; stores the XML, rebuilds the dialog
        /// table, then clears the recipients changed flag. Errors are swallowed.
        /// </summary>
        private void updateStoredEmailAddressTableAndGui(string emailData)
        {
            try
            {
                emailAddressesFromServer = emailData;
                updateEmailAddressTable();
                // Cleared after the table is rebuilt so server data is not treated as a user edit.
                getFormServerConfig().specifyChangedEmailRecipientsTable(false);
            }
            catch (System.Exception)
            {
            }
        }

        private void callbackDoneUpdatingEmailAddrTable(IAsyncResult iar)
        {
            // don't worry about the result
        }

        /// <summary>
        /// UI-thread target of OnEmailNotificationEnabledChange; it updates cache and dialog and
        /// clears the changed flag.
        /// </summary>
        private void FormClientApp_delegateThatHandlesEmailNotificationEnabledChange(bool bEmailNotificationEnabled)
        {
            emailEnabled = bEmailNotificationEnabled;
            getFormServerConfig().EmailNotificationEnabled = emailEnabled;
            getFormServerConfig().specifyChangedEmailNotificationEnabledSetting(false);
        }

        private void callbackDoneUpdatingEmailNotificationEnabled(IAsyncResult iar)
        {
            // don't worry about the result
        }

        /// <summary>
        /// UI-thread target of the monitor archive push; the extra clear repeats one already made
        /// inside the update.
        /// </summary>
        private void FormClientApp_delegateThatHandlesMonitorArchiveConfigChange(int ArchiveMode, int ArchiveDay, int ArchiveSize, DateTime ArchiveTime)
        {
            updateEventsArchivingSettings(ArchiveMode,ArchiveDay,ArchiveSize,ArchiveTime);
            getFormServerConfig().specifyChangedEventsArchiveConfigStatus(false);
        }

        private void callbackDoneUpdatingMonitorArchiveConfiguration(IAsyncResult iar)
        {
            // don't worry about the result
        }

        /// <summary>
        /// UI-thread target of OnMonitorLastUpdateTimeChange.
        /// </summary>
        private void FormClientApp_delegateThatHandlesMonitorLastArchiveTimeChange(DateTime archiveTime)
        {
            updateEventsLogLastArchivedDate(archiveTime);
        }

        private void callbackDoneUpdatingLastMonitorArchiveTime(IAsyncResult iar)
        {
            // don't worry about the result
        }

        /// <summary>
        /// Replaces the cached XML, then refills the events window if it has a handle.
        /// </summary>
        private void updateEventsLogWithNewTableData(string monitorLogData)
        {
            eventsLogFromServer = monitorLogData;

            // now that we know the table has changed, we need to notify our GUI
            populateEventsLog();
        }

        private void callbackDoneUpdatingMonitorLogEntries(IAsyncResult iar)
        {
            // don't worry about the result
        }

        /// <summary>
        /// UI-thread target of the notification archive push.
        /// </summary>
        private void FormClientApp_delegateThatHandlesNotificationsArchiveConfigChange(int ArchiveMode, int ArchiveDay, int ArchiveSize, DateTime ArchiveTime)
        {
            updateEmailLogArchivingSettings(ArchiveMode, ArchiveDay, ArchiveSize, ArchiveTime);
            getFormServerConfig().specifyChangedEmailArchiveConfigStatus(false);
        }

        private void callbackDoneUpdatingNotificationsArchiveConfiguration(IAsyncResult iar)
        {
            // don't worry about the result
        }

        private Type getTypeGlobalConfiguration(string server)
        {
            // It is not obvious that this type is constant and could potentially break if
            // the user tries to network with two servers of different versions.
            // For that reason the global configuration type is set to null when connecting
            // to a new server.
            if (typeGlobalConfiguration == null && server != null)
            {
                // Looked up by a fixed class id instead of a ProgID. With a null server and
                // nothing cached this returns null, and callers' catch blocks absorb the failure
                // on .GUID.
                typeGlobalConfiguration = Type.GetTypeFromCLSID(
                    new Guid("3F99B713-ABB9-3175-A218-2C2F0F5BFC0E"), server, true);
            }
            // Stays cached until resetTypeObjects runs on a server switch.
            return typeGlobalConfiguration;
        }

        private Type getTypeLanEnumeration(string server)
        {
            // It is not obvious that this type is constant and could potentially break if
            // the user tries to network with two servers of different versions.
            // For that reason the LAN enumeration type is set to null when connecting
            // to a new server.
            if (typeLanEnumeration == null && server != null)
            {
                // Looked up by ProgID on the given server and cached until the next switch.
                typeLanEnumeration = Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.LanEnumeration", server, true);
            }
            return typeLanEnumeration;
        }

        /// <summary>
        /// Called by connectToServer only after a new server passes the version check.
        /// </summary>
        private void resetTypeObjects()
        {
            typeGlobalConfiguration = null;
            typeLanEnumeration = null;
        }

        /// <summary>
        /// UI-thread target of OnNotificationLastUpdateTimeChange.
        /// </summary>
        private void FormClientApp_delegateThatHandlesNotificationsLastArchiveTimeChange(DateTime archiveTime)
        {
            updateEmailLogLastArchivedDate(archiveTime);
        }

        private void callbackDoneUpdatingNotificationsLastArchiveTime(IAsyncResult iar)
        {
            // don't worry about the result
        }

        /// <summary>
        /// Replaces the cached XML, then refills the notification window if it has a handle.
        /// </summary>
        private void updateEmailLogWithNewTableData(string notificationsLogData)
        {
            emailLogFromServer = notificationsLogData;

            // now that we know the table has changed, we need to notify our GUI
            populateEmailLog();
        }

        private void callbackDoneUpdatingNotificationsLogEntries(IAsyncResult iar)
        {
            // don't worry about the result
        }

        /// <summary>
        /// Runs on the UI thread after the pull; a dialog without a handle is filled later when it
        /// opens.
        /// </summary>
        private void updateEmailNotificationConfigDisplay()
        {
            // only update the display if the config form handle has been created.
            if (getFormServerConfig().IsHandleCreated)
            {
                getFormServerConfig().EmailNotificationEnabled = emailEnabled;
                getFormServerConfig().SmtpMailServer = smtpServer;
                getFormServerConfig().SmtpReturnAddress = smtpReturnAddress;
            }
        }

        /// <summary>
        /// UI thread; hands the message to the dialog.
        /// </summary>
        private void informUserOfConnectionFailure(string oldServer, string newServer, DateTime time)
        {
            getFormServerConfig().FormClientApp_OnServerConnectionFailure(oldServer, newServer, time);
        }

        /// <summary>
        /// After a successful connect the service state is read again and the icon redrawn.
        /// </summary>
        private void informUserOfConnectionSuccess(string oldServer, string newServer, DateTime time)
        {
            getFormServerConfig().FormClientApp_OnServerConnectionSuccess(oldServer, newServer, time);
            updateIqueueConnectionState();
            updateNotificationIconBlueLightDisplay();
        }

        /// <summary>
        /// UI thread; connectToServer reaches it through Invoke.
        /// </summary>
        private void specifyConfigTabsEnabledState(bool bEnabled)
        {
            getFormServerConfig().specifyTabsEnabledState(bEnabled);
        }

        /// <summary>
        /// Created on first use and reused afterwards.
        /// </summary>
        private FormIconLocation getFormIconLocation()
        {
            if (formIconLocation == null)
            {
                formIconLocation = new FormIconLocation();
            }
            return (formIconLocation);
        }

        /// <summary>
        /// Per-user popup shown once. The flag lives under CurrentUser, so each user sees it once;
        /// any value other than "0", for example "1", shows it and resets it to "0". A non-string
        /// value fails the cast and the popup is skipped.
        /// </summary>
        private void showIconLocationPopupIfNeeded()
        {
            try
            {
                // Opened writable so the flag can be written after showing.
                RegistryKey key = Registry.CurrentUser.OpenSubKey( REGISTRY_CLIENT_CONFIG_KEY, true );
                if (key == null)
                {
                    // Created on first run; reopened writable because the returned key is not
                    // kept.
                    Registry.CurrentUser.CreateSubKey( REGISTRY_CLIENT_CONFIG_KEY );
                    key = Registry.CurrentUser.OpenSubKey( REGISTRY_CLIENT_CONFIG_KEY, true );
                }

                // search the registry for the show setting
                string showIconLocationPopup =
                    (string)key.GetValue(REGISTRY_VALUE_SHOW_ICON_LOCATION_DIALOG);

                // check if the popup has not been shown yet
                if (showIconLocationPopup == null || showIconLocationPopup != "0")
                {
                    // show the popup
                    getFormIconLocation().WindowState = FormWindowState.Normal;
                    getFormIconLocation().Show();
                    getFormIconLocation().BringToFront();
                    getFormIconLocation().Refresh();
                    // Written after showing, so a failure to show leaves the flag unset and the
                    // popup is tried again next launch.
                    key.SetValue(REGISTRY_VALUE_SHOW_ICON_LOCATION_DIALOG, "0");
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// UI thread; stores the pushed server and clears the dialog's changed flag.
        /// </summary>
        private void updateEmailServer(string newEmailServer)
        {
            this.smtpServer = newEmailServer;
            this.getFormServerConfig().SmtpMailServer = this.smtpServer;
            this.getFormServerConfig().specifyChangedSmtpServer(false);
        }

        /// <summary>
        /// UI thread; same pattern for the return address.
        /// </summary>
        private void updateEmailReturnAddress(string newEmailReturnAddress)
        {
            this.smtpReturnAddress = newEmailReturnAddress;
            this.getFormServerConfig().SmtpReturnAddress = this.smtpReturnAddress;
            this.getFormServerConfig().specifyChangedSmtpReturnAddress(false);
        }

        /// <summary>
        /// Reads the LAN id list from the server's LAN enumeration object; null on any failure.
        /// </summary>
        private int[] getIds()
        {
            // obtain the type and create an instance of the lan object on the server
            object objectLanEnumeration = null;
            ILanList iLanList = null;
            int[] ids = null;

            try
            {
                Type type = System.Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.LanEnumeration", myServer, true);
                objectLanEnumeration = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                iLanList = (ILanList)objectLanEnumeration;
                // Returned as the server gave it.
                ids = iLanList.LanList;
            }
            catch (System.Exception)
            {
            }
            finally
            {
                objectLanEnumeration = null;
                iLanList = null;
            }
            return ids;
        }

        /// <summary>
        /// Device names for one LAN id; null on any failure.
        /// </summary>
        private string[] getDevices(int id)
        {
            // obtain the type and create an instance of the lan object on the server
            object objectLan = null;
            ILan iLan = null;
            string[] devices = null;

            try
            {
                Type type = System.Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.Lan", myServer, true);
                objectLan = ComHelpers.CreateRemoteInstance(type.GUID, myServer);
                iLan = (ILan)objectLan;
                devices = iLan.GetDeviceList(id);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                objectLan = null;
                iLan = null;
            }
            return devices;
        }

        /// <summary>
        /// Device type as an int, or -1 when the lookup fails.
        /// </summary>
        private int getDeviceType(string device)
        {
            // obtain the type and create an instance of the NetworkDevice
            // object on the server
            object objectNetDevice = null;
            INetworkDevice2 iNetDevice = null;
            int type = -1;

            try
            {
                Type t = System.Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.NetworkDevice", myServer, true);
                objectNetDevice = ComHelpers.CreateRemoteInstance(t.GUID, myServer);
                iNetDevice = (INetworkDevice2)objectNetDevice;
                // Cast through the enum the interface returns.
                type = (int)iNetDevice.GetDeviceType(device);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                objectNetDevice = null;
                iNetDevice = null;
            }

            return type;
        }

        /// <summary>
        /// Device state as an int, or -1 on failure.
        /// </summary>
        private int getDeviceState(string device)
        {
            // obtain the type and create an instance of the NetworkDevice
            // object on the server
            object objectNetDevice = null;
            INetworkDevice3 iNetDevice = null;
            int state = -1;

            try
            {
                Type t = System.Type.GetTypeFromProgID(
                    "IntermecNetworkInfoServer.NetworkDevice", myServer, true);
                objectNetDevice = ComHelpers.CreateRemoteInstance(t.GUID, myServer);
                iNetDevice = (INetworkDevice3)objectNetDevice;
                state = (int)iNetDevice.GetState(device);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                objectNetDevice = null;
                iNetDevice = null;
            }

            return state;
        }
        #endregion

        #region Event Log
        /// <summary>
        /// Static so it can be used anywhere. Opens the event log on first use, creating the source
        /// under its own log if needed; creating a source needs administrative rights. Any failure
        /// is swallowed, so logging never throws to its caller.
        /// </summary>
        public static void writeEntryToLog(string message, EventLogEntryType type)
        {
            try
            {
                // Opened once and kept in the static field for every later write.
                if (eventLog == null)
                {
                    // set the event source
                    string source = "SSB Icon GUI Client";

                    // set the event log
                    string log = "SmartSystems (Intermec)";

                    // check if be need to create the event log
                    if (EventLog.SourceExists(source, Environment.MachineName) == false)
                    {
                        EventSourceCreationData data = new EventSourceCreationData(source, log);
                        EventLog.CreateEventSource(data);
                    }

                    // open the event log
                    eventLog = new EventLog(log, Environment.MachineName, source);
                    // Caps the log at 1024 KB; with OverwriteAsNeeded the oldest entries are
                    // replaced when it is full.
                    eventLog.MaximumKilobytes = 1024;
                    eventLog.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 0);
                }

                // write the information to the log
                eventLog.WriteEntry(message, type);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Help
        private void menuItemHelp_Click(object sender, EventArgs e)
        {
            // A relative file name, resolved by the shell against the current directory.
            Process.Start("Home.chm");
        }
        #endregion

        #region Services
        /// <summary>
        /// On ClickStopServices stop all the services.
        /// </summary>
        /// <param name="sender">Contextual menu</param>
        /// <param name="e">Arguments containing the associated data</param>
        private void menuItemStopServices_Click(object sender, EventArgs e)
        {
            // Disable the service menu so the user may not make a request to
            // stop services multiple times concurrently.
            servicesToolStripMenuItem.Enabled = false;
            // Stop runs on a pool thread; its callback refreshes state and re-enables the menu.
            this.delegateThatStopsServices.BeginInvoke(
                new AsyncCallback(this.callbackDoneStoppingServices),
                    this.delegateThatStopsServices);
        }

        /// <summary>
        /// Function that stops in a secure way the IQueue service
        /// </summary>
        private void stopSmartSystemsServices()
        {
            // Notify the user that the stop may take a while.
            this.BeginInvoke(this.delegateThatDisplaysBalloons, 30000, "Stopping SmartSystems Services", "Stopping the SmartSystems services...", ToolTipIcon.Info);

            // Compose the stack of services from the given service and in a dependency order.
            Stack<string> stackService = this.composeStackOfServices();
            // The stack has the main service at the bottom and dependents above it, so popping
            // stops dependents before the service they depend on. Example: main A with dependents
            // B (which has D) and C is pushed A, B, D, C and stopped C, D, B, A.
            int iTotalStopsRequested = stackService.Count;
            int iTotalStopsSucceeded = 0, iTotalStopsUnsucceeded = 0;

            // While the list is not empty, take the last dependent from the stack
            // because it has to be shutdown first, and after that pop the stack.
            while (stackService.Count > 0)
            {
                // Popped one at a time, so each stop finishes or fails before the next begins.
                string sService = stackService.Pop();

                // Create the object
                ServiceController sc = new ServiceController();
                // Set the name of the service
                try
                {
                    // Setting the name can throw for an unknown service, which the catches below
                    // handle like a failed stop.
                    sc.ServiceName = sService;
                    // notify the user of the specific service currently shutting down
                    this.BeginInvoke(this.delegateThatDisplaysBalloons, 30000, "Stopping SmartSystems Services", "Stopping " + sc.DisplayName + "...", ToolTipIcon.Info);
                    // Check if it is running (stop only when running)
                    if (sc.CanStop && sc.Status != ServiceControllerStatus.Stopped)
                    {
                        // Stop the service and wait for stopped state
                        sc.Stop();
                        // Waits up to 30 seconds; on timeout, WaitForStatus throws and the process
                        // is killed below.
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 30));
                        // Rechecked after the wait; only Stopped counts as success.
                        if (sc.Status == ServiceControllerStatus.Stopped)
                        {
                            iTotalStopsSucceeded++;
                            // notify the user of the specific service stopping
                            this.BeginInvoke(this.delegateThatDisplaysBalloons, 10000, "Stopping SmartSystems Services", "Stopped " + sc.DisplayName, ToolTipIcon.Info);
                        }
                    }
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    // The process behind the service is killed with taskkill, then the thread
                    // pauses 10 seconds to let it exit before the next service.
                    writeEntryToLog(sc.DisplayName + " did not shutdown properly.  The service process will be killed to stop the service.", EventLogEntryType.Warning);
                    killService(sc.ServiceName);
                    iTotalStopsUnsucceeded++;
                    Thread.Sleep(10000);
                }
                catch (System.InvalidOperationException ex)
                {
                    // Same kill and 10-second pause as the timeout case.
                    writeEntryToLog(ex.GetType() + " while shutting down " + sc.DisplayName + ".\r\n" + ex, EventLogEntryType.Error);
                    killService(sc.ServiceName);
                    iTotalStopsUnsucceeded++;
                    Thread.Sleep(10000);
                }
                catch (System.Exception ex)
                {
                    // Any other failure is handled the same way.
                    writeEntryToLog(ex.GetType() + " while shutting down " + sc.DisplayName + ".\r\n" + ex, EventLogEntryType.Error);
                    killService(sc.ServiceName);
                    iTotalStopsUnsucceeded++;
                    Thread.Sleep(10000);
                }
            }

            // Both counts zero means nothing needed stopping. Otherwise the success balloon
            // appears, even when some services had to be killed.
            if ((iTotalStopsUnsucceeded == 0) && (iTotalStopsSucceeded == 0))
            {
                this.BeginInvoke(this.delegateThatDisplaysBalloons, 10000, "SmartSystems Services Already Stopped", "The SmartSystems services were already stopped.", ToolTipIcon.Info);
            }
            else
            {
                // Notify the user that the services were shutdown successfully.
                this.BeginInvoke(this.delegateThatDisplaysBalloons, 10000, "Stopped SmartSystems Services", "Successfully stopped the SmartSystems services.", ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// Starts from the main service; dependents are added recursively.
        /// </summary>
        private Stack<string> composeStackOfServices()
        {
            Stack<string> stackService = new Stack<string>();
            // Stopping and the startup-mode change both use this order.
            this.addServiceToStack(FormClientApp.IQUEUE, stackService);
            return stackService;
        }

        /// <summary>
        /// Pushes the service, then recurses into each dependent. A disabled service is skipped
        /// together with all its dependents.
        /// </summary>
        private void addServiceToStack(string service, Stack<string> stack)
        {
            if (!this.isServiceDisabled(service))
            {
                // Used only to read the canonical name and the dependents.
                ServiceController sc = new ServiceController(service);

                string serviceName = sc.ServiceName;

                // A dependent shared by two branches is pushed only once, at its first visit,
                // though its subtree is walked again.
                if (!stack.Contains(serviceName))
                {
                    stack.Push(serviceName);
                }

                foreach (ServiceController dependent in sc.DependentServices)
                {
                    // The service name, because isServiceDisabled looks the service up by it in
                    // the registry.
                    this.addServiceToStack(dependent.ServiceName, stack);
                }
            }
        }

        /// <summary>
        /// Same walk as the stack, but a queue keeps the main service first so it starts before its
        /// dependents.
        /// </summary>
        private Queue<string> composeQueueOfServices()
        {
            Queue<string> queueService = new Queue<string>();
            // Example: main A with dependents B (which has D) and C is queued A, B, D, C and
            // started in that order.
            this.addServiceToQueue(FormClientApp.IQUEUE, queueService);
            return queueService;
        }

        /// <summary>
        /// Enqueues the service, then its dependents; disabled services and their subtrees are left
        /// out.
        /// </summary>
        private void addServiceToQueue(string service, Queue<string> queue)
        {
            if (!this.isServiceDisabled(service))
            {
                ServiceController sc = new ServiceController(service);

                string serviceName = sc.ServiceName;

                if (!queue.Contains(serviceName))
                {
                    // Shared dependents are queued only at their first visit.
                    queue.Enqueue(serviceName);
                }

                foreach (ServiceController dependent in sc.DependentServices)
                {
                    this.addServiceToQueue(dependent.ServiceName, queue);
                }
            }
        }
        /// <summary>
        /// On ClickStartServices start all the services.
        /// </summary>
        private void menuItemStartServices_Click(object sender, EventArgs e)
        {
            // Disable the service menu so the user may not make a request to
            // start services multiple times concurrently.
            servicesToolStripMenuItem.Enabled = false;
            // Start runs on a pool thread; its callback refreshes state and re-enables the menu.
            this.delegateThatStartsServices.BeginInvoke(
                new AsyncCallback(this.callbackDoneStartingServices),
                    this.delegateThatStartsServices);
        }

        /// <summary>
        /// True only when Start equals 4, the disabled value; a missing key or value, a non-int
        /// value, or any failure gives false.
        /// </summary>
        private bool isServiceDisabled(string serviceName)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
                    FormClientApp.REGISTRY_KEY_SERVICES + @"\" + serviceName))
                {
                    if (key != null)
                    {
                        // The cast throws when the value is missing or not a DWORD, which the
                        // catch turns into false.
                        int myServiceMode = (int)key.GetValue(
                            FormClientApp.REGISTRY_VALUE_SERVICE_STARTUP_MODE);
                        // A missing key or any read failure counts as not disabled.
                        if (myServiceMode == (int)ServiceMode.Disabled)
                        {
                            return (true);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return (false);
        }

        /// <summary>
        /// Runs on a pool thread. Refuses with an error balloon if the main service is disabled;
        /// otherwise issues Start to every stopped, enabled service in queue order without waiting,
        /// then waits for each in turn and reports the result.
        /// </summary>
        private void startSmartSystemsServices()
        {
            // If the main service is disabled, then report as much to the user.
            if (this.isServiceDisabled(FormClientApp.IQUEUE) == true)
            {
                // Used only to read the display name and status for the balloon.
                ServiceController sc = new ServiceController(FormClientApp.IQUEUE);
                this.BeginInvoke(this.delegateThatDisplaysBalloons, 10000, "Cannot Start SmartSystems Services",
                    "The " + sc.DisplayName + " service cannot be started because its status is " + sc.Status,
                    ToolTipIcon.Error);
            }
            else
            {
                // Notify the user that the start may take a while.
                this.BeginInvoke(this.delegateThatDisplaysBalloons, 30000, "Starting SmartSystems Services", "Starting the SmartSystems services...", ToolTipIcon.Info);

                // Compose the queue of services starting with the main service.
                // The others of the queue are its dependents.
                Queue<string> queueService = this.composeQueueOfServices();
                // An empty queue means even the main service was left out, so nothing can start.
                int iTotalStartsRequested = queueService.Count;
                if (iTotalStartsRequested == 0)
                {
                    this.BeginInvoke(this.delegateThatDisplaysBalloons, 10000, "Cannot Start SmartSystems Services", "Unable to start the SmartSystems services.  They may all be disabled.", ToolTipIcon.Error);
                    return;
                }

                // While the queue is not empty, take the first service from the queue
                // because its dependents will be started after.
                List<ServiceController> scStarted = new List<ServiceController>();
                ServiceController service = null;
                // Starts are issued back to back; waiting happens only after all are issued.
                while (queueService.Count > 0)
                {
                    string serviceName = queueService.Dequeue();

                    // Create the object
                    service = new ServiceController();
                    // Set the name of the service
                    try
                    {
                        service.ServiceName = serviceName;
                        // Already running services are skipped and do not count as started;
                        // disabled dependents are checked again here.
                        if (service.Status == ServiceControllerStatus.Stopped && !this.isServiceDisabled(serviceName))
                        {
                            // Added before Start, so a service whose Start call throws is still
                            // waited on below.
                            scStarted.Add(service);
                            service.Start();
                        }
                    }
                    catch (System.InvalidOperationException ex)
                    {
                        // Start failures are logged and the remaining services still get their
                        // turn.
                        writeEntryToLog(ex.GetType() + " while starting " + service.DisplayName + ".\r\n" + ex, EventLogEntryType.Error);
                    }
                    catch (System.Exception ex)
                    {
                        writeEntryToLog(ex.GetType() + " while starting " + service.DisplayName + ".\r\n" + ex, EventLogEntryType.Error);
                    }
                }

                // Nothing was issued, so every service was already running or could not be
                // started.
                if (scStarted.Count == 0)
                {
                    this.BeginInvoke(this.delegateThatDisplaysBalloons, 15000, "SmartSystems Services Already Started",
                        "The SmartSystems services were already started.", ToolTipIcon.Info);
                }
                else
                {
                    // Go now through the started services and check their running state.
                    List<ServiceController> scTimeout = new List<ServiceController>();
                    // Iterates a copy because Remove inside a foreach over the same List would
                    // throw.
                    foreach (ServiceController current in new List<ServiceController>(scStarted))
                    {
                        try
                        {
                            // Waits up to one minute per service, one after another, so three
                            // stuck services take about three minutes in total.
                            current.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 1, 0));
                            // A wait that ends without Running is treated as a timeout.
                            if (current.Status != ServiceControllerStatus.Running)
                            {
                                scStarted.Remove(current);
                                scTimeout.Add(current);
                            }
                        }
                        catch (System.ServiceProcess.TimeoutException)
                        {
                            scStarted.Remove(current);
                            scTimeout.Add(current);
                        }
                    }
                    // Success only when every issued start reached Running.
                    if (scTimeout.Count == 0)
                    {
                        this.BeginInvoke(this.delegateThatDisplaysBalloons, 15000, "SmartSystems Services Started",
                            "The SmartSystems services were started successfully.", ToolTipIcon.Info);
                    }
                    else
                    {
                        string sMessage = string.Empty;
                        if (scTimeout.Count > 0)
                        {
                            sMessage += "The attempt to start the following services timed out:\r\n";
                            foreach (ServiceController scObj in scTimeout)
                            {
                                string sDisplay = scObj.DisplayName;
                                // Falls back to the internal name when a display name is empty.
                                if (sDisplay == string.Empty)
                                {
                                    sDisplay = scObj.ServiceName;
                                }
                                sMessage += sDisplay + "\r\n";
                            }
                        }
                        // The summary names only timed-out services; failed Start calls are in the
                        // event log.
                        this.BeginInvoke(this.delegateThatDisplaysBalloons, 30000, "Service Summary",
                            sMessage, ToolTipIcon.Warning);
                    }
                }
            }
        }

        /// <summary>
        /// Runs both steps on one pool thread, so starting begins only after every stop has
        /// finished, timed out or been killed.
        /// </summary>
        private void FormClientApp_threadThatRestartsServices()
        {
            this.stopSmartSystemsServices();
            this.startSmartSystemsServices();
        }

        /// <summary>
        /// Runs on a pool thread: service state is read here, and the icon redraw and menu
        /// re-enable are queued to the UI thread.
        /// </summary>
        private void callbackDoneStoppingServices(IAsyncResult iar)
        {
            updateIqueueConnectionState();
            this.BeginInvoke(this.delegateThatUpdatesNotificationIcon);
            this.BeginInvoke(this.delegateThatUpdatesServerMenuEnabledState);
        }

        /// <summary>
        /// Same follow-up as after stopping.
        /// </summary>
        private void callbackDoneStartingServices(IAsyncResult iar)
        {
            updateIqueueConnectionState();
            this.BeginInvoke(this.delegateThatUpdatesNotificationIcon);
            this.BeginInvoke(this.delegateThatUpdatesServerMenuEnabledState);
        }

        /// <summary>
        /// Same follow-up after a restart.
        /// </summary>
        private void callbackDoneRestartingServices(IAsyncResult iar)
        {
            updateIqueueConnectionState();
            this.BeginInvoke(this.delegateThatUpdatesNotificationIcon);
            this.BeginInvoke(this.delegateThatUpdatesServerMenuEnabledState);
        }
        #endregion

        #region Explore
        private void callbackDoneCheckingExploreStatus(IAsyncResult iar)
        {
            // any additional information can be obtained from the callback
        }

        /// <summary>
        /// Runs on a pool thread from Load. Polls every second until some other process has created
        /// the ready event, then waits up to 240000 ms, four minutes, for its signal; the console
        /// is allowed afterwards whether it was signalled or the wait timed out.
        /// </summary>
        private void waitForExplorePermission()
        {
            EventWaitHandle eventWaitHandle = null;
            try
            {
                // Open the shared event that is signaled once the services
                // are up and running, waiting until it has been created.
                EventWaitHandleSecurity ewhSecurity = new EventWaitHandleSecurity();
                ewhSecurity.AddAccessRule(new EventWaitHandleAccessRule(
                    new SecurityIdentifier(WellKnownSidType.InteractiveSid, null),
                    EventWaitHandleRights.FullControl, AccessControlType.Allow));
                ewhSecurity.AddAccessRule(new EventWaitHandleAccessRule(
                    new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null),
                    EventWaitHandleRights.FullControl, AccessControlType.Allow));

                // The out value goes straight into the field that displayMyIntermec reads.
                eventWaitHandle = new EventWaitHandle(false,
                    EventResetMode.ManualReset,
                    @"Global\IntermecIconInformationEvent", out createdNewEventWaitHandle, ewhSecurity);

                // True means this process created the event, so no service holds it yet; it is
                // closed and opened again a second later until another process owns it.
                while (createdNewEventWaitHandle == true)
                {
                    // Closing ensures this process does not keep the event alive while it polls.
                    eventWaitHandle.Close();
                    Thread.Sleep(1000);

                    eventWaitHandle = new EventWaitHandle(false,
                    EventResetMode.ManualReset,
                    @"Global\IntermecIconInformationEvent", out createdNewEventWaitHandle, ewhSecurity);
                }

                // The wait result is ignored, so a timeout also grants permission.
                eventWaitHandle.WaitOne(240000, false);
                bAllowExploring = true;

                // check to see if the processes where not in the running state
                // and the user was not able to launch the explore program
                if (bExplorerLaunchDenied == true)
                {
                    // A launch refused earlier is carried out now, with a short balloon first.
                    this.BeginInvoke(this.delegateThatDisplaysBalloons, 3000, "Launching Console",
                        "SmartSystems will now display your components.", ToolTipIcon.Info);

                    // Called on this pool thread; permission is already set, so the console
                    // starts.
                    displayMyIntermec();
                }
            }
            catch (System.Exception)
            {
                // Don't prevent the user from launching SmartSystems Console
                bAllowExploring = true;
            }
            finally
            {
                try
                {
                    // The handle may be null if creation failed; the empty catch absorbs that.
                    eventWaitHandle.Close();
                }
                catch
                {
                }
            }
        }
        #endregion

        #region Enable/Disable Automatic Cisco AP Setup
        /// <summary>
        /// CheckOnClick flips Checked before Click fires, so Checked is the wanted state and the
        /// registry value's presence is the current one. Enabled and now unchecked deletes the
        /// value; disabled and now checked asks, then writes it. Other pairs change nothing.
        /// </summary>
        private void enableCiscoAutoConfigurationToolStripMenuItem_Click(object sender, EventArgs args)
        {
            // See if the feature is supported in the registry
            bool bFeatureIsAvailable = false;
            // Read-only open to learn the current state.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_SERVER_KEY))
             {
                 if (key.GetValue(REGISTRY_VALUE_CISCO_AUTOCONFIG) != null)
                 {
                     bFeatureIsAvailable = true;
                 }
             }

            // Present value: only an uncheck has work to do.
            if (bFeatureIsAvailable == true)
            {
                // Remove the key if the menu item is not checked.
                if (enableCiscoAutoConfigurationToolStripMenuItem.Checked == false)
                {
                    try
                    {
                        // Opened writable under LocalMachine, which needs administrative rights;
                        // denial lands in the catch.
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_SERVER_KEY, true))
                        {
                            if (key.GetValue(REGISTRY_VALUE_CISCO_AUTOCONFIG) != null)
                            {
                                key.DeleteValue(REGISTRY_VALUE_CISCO_AUTOCONFIG);
                            }

                            // Shown even when the value had already gone.
                            this.BeginInvoke(this.delegateThatDisplaysBalloons, 3000, "Disabled",
                                 "Disabled Cisco Auto Configuration.", ToolTipIcon.Info);
                        }
                    }
                    catch (Exception exception)
                    {
                        this.BeginInvoke(this.delegateThatDisplaysBalloons, 5000, "Warning",
                             "Unable to disable this feature.  You may not have the necessary user permissions.", ToolTipIcon.Warning);
                        // The check is restored so the menu matches the unchanged registry.
                        enableCiscoAutoConfigurationToolStripMenuItem.Checked = true;
                        writeEntryToLog(exception.GetType() + " when attempting to disable Cisco auto configuration.\r\n" +
                            exception, EventLogEntryType.Warning);
                    }
                }
            }
            else
            {
                // If the menu item is checked, display a warning and allow the user to either
                // accept or cancel the change.  If the user proceeds, create the appropriate
                // registry key to indicate as much.
                if (enableCiscoAutoConfigurationToolStripMenuItem.Checked == true)
                {
                    try
                    {
                        // Opened before the question, so a rights failure shows the warning
                        // without asking.
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_SERVER_KEY, true))
                        {
                            DialogResult dialogResult = MessageBox.Show("Enabling this function will attempt to configure all the Cisco wireless access " +
                                "points visible in your network. This function has been identified by some networks with particularly sensitive network " +
                                "monitoring although there is no impact to the network from using the function. You should inform your network management " +
                                "team before activating this function. It will only allow modification of access points you have permission to access.",
                                "Are You Sure You Wish to Enable Cisco Auto Configuration?",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                            if (dialogResult == DialogResult.Yes)
                            {
                                // Empty data is enough; only presence is checked.
                                key.SetValue(REGISTRY_VALUE_CISCO_AUTOCONFIG, string.Empty);

                                // Notify the user that the feature is enabled.
                                this.BeginInvoke(this.delegateThatDisplaysBalloons, 3000, "Enabled",
                                     "Enabled Cisco Auto Configuration.", ToolTipIcon.Info);
                            }
                            else
                            {
                                // Declined, so the check is undone to match the registry.
                                enableCiscoAutoConfigurationToolStripMenuItem.Checked = false;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        this.BeginInvoke(this.delegateThatDisplaysBalloons, 5000, "Warning",
                             "Unable to enable this feature.  You may not have the necessary user permissions.", 
                             ToolTipIcon.Warning);
                        // The check is cleared to match the unchanged registry.
                        enableCiscoAutoConfigurationToolStripMenuItem.Checked = false;
                        writeEntryToLog(exception.GetType() + " when attempting to enable Cisco auto configuration.\r\n" +
                            exception, EventLogEntryType.Warning);
                    }
                }
            }
        }
        #endregion

        #region Enable/Disable Cisco Discovery
        /// <summary>
        /// Same logic as the auto configuration handler, with the discovery value and a shorter
        /// confirmation text.
        /// </summary>
        private void enableCiscoDiscoveryToolStripMenuItem_Click(object sender, EventArgs args)
        {
            // See if the feature is supported in the registry
            bool bFeatureIsAvailable = false;
            // Read-only open; the current state is the value's presence.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_SERVER_KEY))
            {
                if (key.GetValue(REGISTRY_VALUE_CISCO_DISCOVERY) != null)
                {
                    bFeatureIsAvailable = true;
                }
            }

            // Present value: only an uncheck removes it.
            if (bFeatureIsAvailable == true)
            {
                // Remove the key if the menu item is not checked.
                if (enableCiscoDiscoveryToolStripMenuItem.Checked == false)
                {
                    try
                    {
                        // Writable open needs rights to LocalMachine.
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_SERVER_KEY, true))
                        {
                            if (key.GetValue(REGISTRY_VALUE_CISCO_DISCOVERY) != null)
                            {
                                key.DeleteValue(REGISTRY_VALUE_CISCO_DISCOVERY);
                            }

                            this.BeginInvoke(this.delegateThatDisplaysBalloons, 5000, "Disabled",
                                 "Disabled Cisco Discovery.", ToolTipIcon.Info);
                        }
                    }
                    catch (Exception exception)
                    {
                        this.BeginInvoke(this.delegateThatDisplaysBalloons, 5000, "Warning",
                             "Unable to disable this feature.  You may not have the necessary user permissions.", ToolTipIcon.Warning);
                        // Restores the check after a failed disable.
                        enableCiscoDiscoveryToolStripMenuItem.Checked = true;
                        writeEntryToLog(exception.GetType() + " when attempting to disable Cisco discovery.\r\n" +
                            exception, EventLogEntryType.Warning);
                    }
                }
            }
            else
            {
                // If the menu item is checked, display a warning and allow the user to either
                // accept or cancel the change.  If the user proceeds, create the appropriate
                // registry key to indicate as much.
                if (enableCiscoDiscoveryToolStripMenuItem.Checked == true)
                {
                    try
                    {
                        // Opened before asking, so a rights problem shows the warning directly.
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(REGISTRY_SERVER_KEY, true))
                        {
                            DialogResult dialogResult = MessageBox.Show("This function will identify Cisco wireless access " +
                                "points visible in the network. You will only be able to modify new access points and those you have permission to access.",
                                "Are You Sure You Wish to Enable Cisco Discovery?",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);

                            if (dialogResult == DialogResult.Yes)
                            {
                                // Empty data; presence means enabled.
                                key.SetValue(REGISTRY_VALUE_CISCO_DISCOVERY, string.Empty);

                                // Notify the user that the feature is enabled.
                                this.BeginInvoke(this.delegateThatDisplaysBalloons, 5000, "Enabled",
                                     "Enabled Cisco Discovery.", ToolTipIcon.Info);
                            }
                            else
                            {
                                // Declined, so the check is undone.
                                enableCiscoDiscoveryToolStripMenuItem.Checked = false;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        this.BeginInvoke(this.delegateThatDisplaysBalloons, 5000, "Warning",
                             "Unable to enable this feature.  You may not have the necessary user permissions.",
                             ToolTipIcon.Warning);
                        // Cleared to match the unchanged registry.
                        enableCiscoDiscoveryToolStripMenuItem.Checked = false;
                        writeEntryToLog(exception.GetType() + " when attempting to enable Cisco discovery.\r\n" +
                            exception, EventLogEntryType.Warning);
                    }
                }
            }
        }
        #endregion

        #region Kill Service
        /// <summary>
        /// Reads the executable from ImagePath: the quoted part when it starts with a quote, else
        /// everything up to and including ".exe", so arguments after it are dropped.
        /// </summary>
        private void killService(string serviceName)
        {
            // A missing key or ImagePath does nothing.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(
                REGISTRY_KEY_SERVICES + @"\" + serviceName);
            if (key != null)
            {
                object obj = key.GetValue("ImagePath");
                if (obj != null)
                {
                    // The path is read as a string.
                    string uri = obj as string;

                    // uri should be something like this:
                    // "C:\Program Files\Intermec\My Intermec\Sm Bus Device Agent\SmBusMessenger.exe"
                    if (uri.StartsWith("\""))
                    {
                        // Quoted form keeps the text between the first and second quote, for
                        // example "C:\Svc A\agent.exe" -k gives C:\Svc A\agent.exe.
                        uri = uri.Substring(1, uri.IndexOf('"', 1) - 1);
                    }
                    else if (uri.ToLower().IndexOf(".exe") >= 0)
                    {
                        // Unquoted form keeps text up to the first ".exe" in any case, for example
                        // C:\Svc\agent.exe -run gives C:\Svc\agent.exe.
                        uri = uri.Substring(0, uri.ToLower().IndexOf(".exe") + 4);
                    }

                    // Only the file name part is used below.
                    FileInfo execFile = new FileInfo(uri);
                    if (execFile != null)
                    {
                        String execFileName = execFile.Name;

                        // /F forces termination and /IM matches by image name, so every process
                        // with that executable name is killed, not just the service.
                        Process.Start("taskkill.exe", "/F /IM \"" + execFileName + "\"");
                    }
                }
            }
        }
        #endregion

        #region Startup Mode
        /// <summary>
        /// Runs on the UI thread from the menu click. Writes the new Start value for the main
        /// service and its enabled dependents, then queues a menu text refresh.
        /// </summary>
        private void setServicesStartupMode(ServiceMode mode)
        {
            // Notify the user that the start mode is being changed.
            this.BeginInvoke(this.delegateThatDisplaysBalloons, 10000,
                "Changing SmartSystems services start mode...",
                "Setting SmartSystems services to " + mode.ToString(),
                ToolTipIcon.Info);

            // Uses the stop-order stack; order does not matter for registry writes.
            Stack<string> stackService = this.composeStackOfServices();
            while (stackService.Count > 0)
            {
                string service = stackService.Pop();
                // Each service is updated on its own; disabled ones are skipped inside.
                this.updateServiceStartupModeInRegistry(service, (int)mode);
            }

            // Notify the user that the start mode was changed.
            this.BeginInvoke(this.delegateThatDisplaysBalloons, 5000, mode + " Startup",
                "The SmartSystems services are now set to " + mode.ToString() + " startup.",
                ToolTipIcon.Info);

            // Queued so the menu text is updated after the balloons.
            this.BeginInvoke(this.delegateThatUpdatesServiceStartupModeMenuOption);
        }

        /// <summary>
        /// Writes the registry directly rather than through the service controller; the key is
        /// opened writable, which needs administrative rights.
        /// </summary>
        private void updateServiceStartupModeInRegistry(string serviceName, int mode)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
                FormClientApp.REGISTRY_KEY_SERVICES + @"\" + serviceName, true))
            {
                if (key != null)
                {
                    // A missing Start value is left alone.
                    object obj = key.GetValue(REGISTRY_VALUE_SERVICE_STARTUP_MODE);
                    if (obj != null)
                    {
                        int actualMode = Convert.ToInt32(obj);
                        // Disabled stays disabled and equal values are not rewritten; for example
                        // actual 4 with mode 2 changes nothing.
                        if (actualMode != mode && actualMode != (int)ServiceMode.Disabled)
                        {
                            // An int is written as a DWORD, the same kind as the existing value.
                            key.SetValue(REGISTRY_VALUE_SERVICE_STARTUP_MODE, mode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks membership in a local group by name for the current Windows identity.
        /// </summary>
        internal static bool isUserSmartSystemsAdmin()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            bool isAdmin = principal.IsInRole("SmartSystems Administrators");

            return isAdmin;
        }

        /// <summary>
        /// Same check for the managers group.
        /// </summary>
        internal static bool isUserSmartSystemsManager()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            bool isManager = principal.IsInRole("SmartSystems Managers");

            return isManager;
        }

        /// <summary>
        /// Automatic becomes Manual and Manual becomes Automatic; disabled, unknown or any other
        /// mode changes nothing.
        /// </summary>
        private void toggleServicesStartupMode()
        {
            // The main service's mode decides for all of them.
            ServiceMode mode = this.checkCurrentServiceMode(FormClientApp.IQUEUE);

            if (mode == ServiceMode.Automatic)
            {
                this.setServicesStartupMode(ServiceMode.Manual);
            }
            else if (mode == ServiceMode.Manual)
            {
                this.setServicesStartupMode(ServiceMode.Automatic);
            }
        }

        /// <summary>
        /// Returns Unknown when the key or value is missing; otherwise casts the raw number, so
        /// Start 4 gives Disabled.
        /// </summary>
        private ServiceMode checkCurrentServiceMode(string serviceName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
                    REGISTRY_KEY_SERVICES + @"\" + serviceName))
            {
                if (key != null)
                {
                    object obj = key.GetValue(REGISTRY_VALUE_SERVICE_STARTUP_MODE);
                    if (obj != null)
                    {
                        return (ServiceMode)Convert.ToInt32(obj);
                    }
                }
            }
            return (ServiceMode.Unknown);
        }
        #endregion

        #region Intermec Unexpected Connectivity Failure Listening
        /// <summary>
        /// Runs on a pool thread and returns when the stop event is signalled; returning fires
        /// callbackIqueueShutdown.
        /// </summary>
        private void FormClientApp_threadThatListensForIqueueShutdown()
        {
            this.ewhIqShutdown.WaitOne();
        }
        #endregion

        #region Intermec Unexpected Connectivity Failure Detected
        /// <summary>
        /// Runs on the UI thread: marks disconnected, redraws, resets the event and starts the next
        /// wait.
        /// </summary>
        private void FormClientApp_delegateThatRespondsToIqueueShutdown()
        {
            this.iqueueDisconnected = true;
            this.updateNotificationIconBlueLightDisplay();
            // Without this reset the manual-reset event would stay signalled and the new wait
            // would return at once, looping without pause.
            this.ewhIqShutdown.Reset();
            // Re-arms the listener so the next stop is also seen.
            this.threadThatListensForIqueueShutdown.BeginInvoke(
                new AsyncCallback(this.callbackIqueueShutdown),
                this.threadThatListensForIqueueShutdown);
        }

        private void callbackIqueueShutdown(IAsyncResult iar)
        {
            // Runs on a pool thread when the wait ends, so the response is handed to the UI
            // thread.
            this.BeginInvoke(this.delegateThatRespondsToIqueueShutdown);
        }
        #endregion

        #region Intermec Unexpected Connectivity Failure Restoration Listening
        /// <summary>
        /// Pool-thread wait for the start event; returning fires callbackIqueueStartup.
        /// </summary>
        private void FormClientApp_threadThatListensForIqueueStart()
        {
            this.ewhIqStartup.WaitOne();
        }
        #endregion

        #region Intermec Unexpected Connectivity Failure Restoration Detected
        /// <summary>
        /// Runs on the UI thread: marks connected, redraws, resets and re-arms, mirroring the stop
        /// responder.
        /// </summary>
        private void FormClientApp_delegateThatRespondsToIqueueStartup()
        {
            this.iqueueDisconnected = false;
            this.updateNotificationIconBlueLightDisplay();
            // Reset before re-arming for the same reason as the stop event.
            this.ewhIqStartup.Reset();
            this.threadThatListensForIqueueStart.BeginInvoke(
                new AsyncCallback(this.callbackIqueueStartup),
                this.threadThatListensForIqueueStart);
        }

        /// <summary>
        /// Hands the response to the UI thread.
        /// </summary>
        private void callbackIqueueStartup(IAsyncResult iar)
        {
            this.BeginInvoke(this.delegateThatRespondsToIqueueStartup);
        }
        #endregion



        #region Callback for Tray Application Shutdown Request
        /// <summary>
        /// Runs on a pool thread after the listener returns; with no handle the listener returned
        /// at once and nothing happens here.
        /// </summary>
        private void callbackTrayShutdownRequest(IAsyncResult iar)
        {
            if (ewhTrayShutdownRequest != null)
            {
                // The EventWaitHandle signals that a process was unable to shutdown
                // the SmartSystems service.  It instead signaled that this tray
                // application should shutdown.
                this.ewhTrayShutdownRequest.Reset();
                // Close must run on the UI thread, so it is queued.
                this.BeginInvoke(this.delegateThatClosesTheApp);
            }
        }
        #endregion



        #region FormClientApp_delegateThatUpdatesServiceStartupModeMenuOption
        /// <summary>
        /// Handle the update to the given menu item which shows
        /// the current state of the operating mode for the Intermec services.
        /// </summary>
        private void FormClientApp_delegateThatUpdatesServiceStartupModeMenuOption()
        {
            // Read on the UI thread from the registry at Load and after each startup-mode change.
            ServiceMode mode = this.checkCurrentServiceMode(FormClientApp.IQUEUE);

            // Set the menu option to the opposite of the current mode
            if (mode == ServiceMode.Automatic)
            {
                // The menu offers the opposite of the current mode.
                this.toggleStartupToolStripMenuItem.Text = "Switch to Manual Startup";
            }
            else if (mode == ServiceMode.Manual)
            {
                this.toggleStartupToolStripMenuItem.Text = "Switch to Automatic Startup";
            }
            else
            {
                // Disabled or unknown shows neutral text; toggling then does nothing.
                this.toggleStartupToolStripMenuItem.Text = "Toggle Startup Mode";
            }
        }
        #endregion

        /// <summary>
        /// Same start path as the top-level Start Services item.
        /// </summary>
        private void startToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Disable the service menu so the user may not make a request to
            // start services multiple times concurrently.
            servicesToolStripMenuItem.Enabled = false;
            // The Services menu stays disabled until callbackDoneStartingServices re-enables it.
            this.delegateThatStartsServices.BeginInvoke(
                new AsyncCallback(this.callbackDoneStartingServices),
                    this.delegateThatStartsServices);
        }

        /// <summary>
        /// Same stop path as the top-level Stop Services item.
        /// </summary>
        private void stopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Disable the service menu so the user may not make a request to
            // stop services multiple times concurrently.
            servicesToolStripMenuItem.Enabled = false;
            this.delegateThatStopsServices.BeginInvoke(
                new AsyncCallback(this.callbackDoneStoppingServices),
                    this.delegateThatStopsServices);
        }

        /// <summary>
        /// Runs synchronously on the UI thread.
        /// </summary>
        private void toggleStartupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.toggleServicesStartupMode();
        }

        /// <summary>
        /// Any status other than Running, such as StartPending or Stopped, counts as disconnected.
        /// </summary>
        private void updateIqueueConnectionState()
        {
            ServiceController iqueue = new ServiceController(FormClientApp.IQUEUE);
            // Status queries the service control manager for the main service by name.
            if (iqueue.Status == ServiceControllerStatus.Running)
            {
                iqueueDisconnected = false;
            }
            else
            {
                iqueueDisconnected = true;
            }
        }

        /// <summary>
        /// Same restart path the restart question in displayMyIntermec uses.
        /// </summary>
        private void restartToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Disable the service menu so the user may not make a request to
            // restart services multiple times concurrently.
            servicesToolStripMenuItem.Enabled = false;
            // Stop then start on one pool thread; callbackDoneRestartingServices re-enables the
            // menu.
            this.threadThatRestartsServices.BeginInvoke(
                new AsyncCallback(this.callbackDoneRestartingServices),
                    this.threadThatRestartsServices);
        }
        #endregion
    }
}
