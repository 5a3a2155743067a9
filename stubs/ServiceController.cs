// Stand-in for the Windows service control manager, which is a host program that Linux does not
// have (Mono's own ServiceController throws from every member there). It keeps the framework's
// namespace so FormClientApp.cs stays as it is. Its services are the keys under
// HKLM\SYSTEM\CurrentControlSet\Services, with Windows' own values Start, DisplayName and
// DependOnService; their run state is kept in this process only, automatic services (Start 2)
// running at first.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    /// <summary>
    /// Thrown when WaitForStatus runs out of time.
    /// </summary>
    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message)
        {
        }
    }

    public class ServiceController
    {
        #region Constants
        private const string REGISTRY_KEY_SERVICES = @"SYSTEM\CurrentControlSet\Services";
        private const int START_AUTOMATIC = 2;
        private const int START_DISABLED = 4;
        #endregion

        #region Private members
        private static Dictionary<string, ServiceControllerStatus> dictionaryRunStates =
            new Dictionary<string, ServiceControllerStatus>(StringComparer.OrdinalIgnoreCase);
        private string name;
        #endregion

        #region Constructors
        public ServiceController()
        {
        }

        /// <summary>
        /// The name may be the service name or its display name.
        /// </summary>
        public ServiceController(string name)
        {
            this.name = name;
        }
        #endregion

        #region Properties
        public string ServiceName
        {
            get { return (getServiceKeyName()); }
            set { name = value; }
        }

        public string DisplayName
        {
            get
            {
                string displayName = readServiceValue("DisplayName") as string;
                return (displayName ?? getServiceKeyName());
            }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                // Every get reads the shared dictionary afresh, so a change made through any
                // instance shows at once. The framework's ServiceController caches the status
                // until Refresh is called.
                string serviceName = getServiceKeyName();
                lock (dictionaryRunStates)
                {
                    if (!dictionaryRunStates.ContainsKey(serviceName))
                    {
                        dictionaryRunStates[serviceName] = (getStartMode() == START_AUTOMATIC)
                            ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
                    }
                    return (dictionaryRunStates[serviceName]);
                }
            }
        }

        public bool CanStop
        {
            get { return (Status == ServiceControllerStatus.Running); }
        }

        /// <summary>
        /// The services whose DependOnService names this one.
        /// </summary>
        public ServiceController[] DependentServices
        {
            get
            {
                string serviceName = getServiceKeyName();
                List<ServiceController> dependents = new List<ServiceController>();
                using (RegistryKey services = Registry.LocalMachine.OpenSubKey(REGISTRY_KEY_SERVICES))
                {
                    foreach (string candidate in services.GetSubKeyNames())
                    {
                        using (RegistryKey key = services.OpenSubKey(candidate))
                        {
                            string[] dependsOn = key.GetValue("DependOnService") as string[];
                            if (dependsOn != null && Array.Exists(dependsOn,
                                delegate(string s) { return (string.Equals(s, serviceName, StringComparison.OrdinalIgnoreCase)); }))
                            {
                                dependents.Add(new ServiceController(candidate));
                            }
                        }
                    }
                }
                return (dependents.ToArray());
            }
        }
        #endregion

        #region Methods
        public void Start()
        {
            if (getStartMode() == START_DISABLED)
            {
                throw new InvalidOperationException("Cannot start service " + name + ": it is disabled.");
            }
            if (Status != ServiceControllerStatus.Stopped)
            {
                throw new InvalidOperationException("An instance of the service " + name + " is already running.");
            }
            // The state becomes Running at once, and the services named in DependOnService are not
            // started. The framework's Start only sends the request to the service manager, which
            // starts those services first.
            specifyStatus(ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            if (Status != ServiceControllerStatus.Running)
            {
                throw new InvalidOperationException("The service " + name + " has not been started.");
            }
            // Only this service's state changes. The framework's Stop first stops each running
            // service in DependentServices.
            specifyStatus(ServiceControllerStatus.Stopped);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            while (Status != desiredStatus)
            {
                Thread.Sleep(250);
            }
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= end)
                {
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                }
                Thread.Sleep(250);
            }
        }
        #endregion

        #region Registry access
        /// <summary>
        /// Finds the service key by service name, then by display name. An unknown service throws
        /// InvalidOperationException, as on Windows.
        /// </summary>
        private string getServiceKeyName()
        {
            using (RegistryKey services = Registry.LocalMachine.OpenSubKey(REGISTRY_KEY_SERVICES))
            {
                if (services != null && name != null)
                {
                    foreach (string candidate in services.GetSubKeyNames())
                    {
                        if (string.Equals(candidate, name, StringComparison.OrdinalIgnoreCase))
                        {
                            return (candidate);
                        }
                    }
                    foreach (string candidate in services.GetSubKeyNames())
                    {
                        using (RegistryKey key = services.OpenSubKey(candidate))
                        {
                            if (string.Equals(key.GetValue("DisplayName") as string, name, StringComparison.OrdinalIgnoreCase))
                            {
                                return (candidate);
                            }
                        }
                    }
                }
            }
            throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
        }

        private object readServiceValue(string valueName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
                REGISTRY_KEY_SERVICES + @"\" + getServiceKeyName()))
            {
                return (key.GetValue(valueName));
            }
        }

        private int getStartMode()
        {
            object start = readServiceValue("Start");
            return (start == null ? 0 : Convert.ToInt32(start));
        }

        private void specifyStatus(ServiceControllerStatus status)
        {
            lock (dictionaryRunStates)
            {
                dictionaryRunStates[getServiceKeyName()] = status;
            }
        }
        #endregion
    }
}
