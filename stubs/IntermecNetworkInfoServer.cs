// Stand-in for the server's interface types. The real server is a Windows DCOM server that
// cannot be had here, and Mono has no COM activation, so no class behind these interfaces
// exists in this repository: only the members that FormClientApp calls, with the types its
// calls imply.
using System;

namespace IntermecNetworkInfoServer
{
    /// <summary>
    /// Archive modes of the monitor log, numbered as the server pushes them.
    /// </summary>
    public enum MonitorArchiveMode
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        MaxLogSize = 3,
        Never = 4
    }

    /// <summary>
    /// Archive modes of the notification log, numbered as the server pushes them.
    /// </summary>
    public enum NotificationArchiveMode
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        MaxLogSize = 3,
        Never = 4
    }

    public interface ILanEnumeration
    {
        int BlueLightStatus { get; }
        void UpdateAllLans();
    }

    public interface IGlobalConfiguration
    {
        /// <summary>
        /// Polling frequency in seconds.
        /// </summary>
        int PollingFrequency { get; set; }
        bool EmailNotificationEnabled { get; set; }
        string SMTPServer { get; set; }
        string SMTPReturnAddress { get; set; }
    }

    public interface IGlobalConfiguration2
    {
        bool Discover { get; set; }
    }

    public interface IMonitorLog
    {
        MonitorArchiveMode ArchiveMode { get; set; }
        int ArchiveDay { get; set; }
        int ArchiveSize { get; set; }
        DateTime ArchiveTime { get; set; }
        DateTime LastArchiveDate { get; }
        string MonitorEntries { get; }
        void Archive();
    }

    public interface INotificationLog
    {
        NotificationArchiveMode ArchiveMode { get; set; }
        int ArchiveDay { get; set; }
        int ArchiveSize { get; set; }
        DateTime ArchiveTime { get; set; }
        DateTime LastArchiveDate { get; }
        string NotificationEntries { get; }
        void Archive();
    }

    public interface IEmailNotificationData
    {
        /// <summary>
        /// The recipients table as XML.
        /// </summary>
        string NotificationData { get; }
        void AddNotification(string emailAddress);
        void RemoveNotification(string emailAddress);
        void ChangeNotificationState(string emailAddress, bool active);
    }

    public interface IEmailNotificationData2
    {
        void NotificationDataUpdated();
    }

    public interface IVersionInfo
    {
        string ServerVersion { get; }
    }

    public interface IAPWizardDiscovery
    {
        void Discover();
    }

    public interface ILanList
    {
        int[] LanList { get; }
    }

    public interface ILan
    {
        string[] GetDeviceList(int lanId);
    }

    public interface INetworkDevice2
    {
        int GetDeviceType(string device);
    }

    public interface INetworkDevice3
    {
        int GetState(string device);
    }

    public static class ComHelpers
    {
        /// <summary>
        /// Activates the class with the given CLSID on the given server.
        /// </summary>
        public static object CreateRemoteInstance(Guid clsid, string server)
        {
            Type type = Type.GetTypeFromCLSID(clsid, server, true);
            return Activator.CreateInstance(type);
        }
    }
}
