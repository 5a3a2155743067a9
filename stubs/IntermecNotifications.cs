// Stand-in for the server's notification interfaces. The real server is a Windows DCOM server
// that cannot be had here, and Mono has no COM activation: only the members that FormClientApp
// calls or implements are declared, and nothing here implements the server side.
using System;

namespace IntermecNotifications
{
    /// <summary>
    /// Registered with IRegisterNotifications.RegisterEmailDataChange. FormClientApp's callbacks
    /// name no method of this interface.
    /// </summary>
    public interface IEmailDataChange
    {
    }

    /// <summary>
    /// Implemented by FormClientApp. Its callbacks name no method of this interface.
    /// </summary>
    public interface IBlueLightChange
    {
    }

    public interface IUpdatesChange
    {
        void OnDeleteAllRepliesChange(bool DeleteAllReplies);
        void OnEmailNotificationEnabledChange(bool EmailNotificationEnabled);
        void OnEmailDataChange(string email);
        void OnEmailServerChange(string newEmailServer);
        void OnEmailReturnAddressChange(string newEmailReturnAddress);
        void OnPollingDiscoverChange(bool bDiscover);
        void OnPollingFrequencyChange(int PollingFrequency);
        void OnBlueLightChange(int NewState);
    }

    public interface IMonitorLogChange
    {
        void OnMonitorArchiveDataChange(int ArchiveMode, int ArchiveDay, int ArchiveSize, DateTime ArchiveTime);
        void OnMonitorLogEntriesChange(string Entries);
        void OnMonitorLastUpdateTimeChange(DateTime UpdateTime);
    }

    public interface INotificationLogChange
    {
        void OnNotificationLogEntriesChange(string Entries);
        void OnNotificationArchiveDataChange(int ArchiveMode, int ArchiveDay, int ArchiveSize, DateTime ArchiveTime);
        void OnNotificationLastUpdateTimeChange(DateTime UpdateTime);
    }

    public interface IRegisterNotifications
    {
        void RegisterEmailDataChange(IEmailDataChange client);
        void UnRegisterEmailDataChange(IEmailDataChange client);
        void RegisterUpdatesChange(IUpdatesChange client);
        void UnRegisterUpdatesChange(IUpdatesChange client);
    }

    public interface IClientEvents
    {
        void MonitorArchiveDataChanged(int ArchiveMode, int ArchiveDay, int ArchiveSize, DateTime ArchiveTime);
        void NotificationArchiveDataChanged(int ArchiveMode, int ArchiveDay, int ArchiveSize, DateTime ArchiveTime);
    }
}
