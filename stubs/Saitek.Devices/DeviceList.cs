// Stand-in for the Saitek device library: the driver is not available, so devices are
// simulated by files in the folder named by SAITEK_DEVICES, else %TEMP%\SaitekDevices.
using System;
using System.IO;
using System.Threading;

namespace Saitek.Devices
{
    /// <summary>
    /// List of the devices of one interface, with notifications when they come and go.
    /// </summary>
    public class DeviceList
    {
        /// <summary>
        /// Folder that holds the simulated devices.
        /// </summary>
        private readonly string m_folder;

        /// <summary>
        /// Context of the thread that created the list; events are raised through it.
        /// </summary>
        private readonly SynchronizationContext m_context;

        /// <summary>
        /// Watches the folder for devices plugged in or out.
        /// </summary>
        private FileSystemWatcher m_watcher;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceList"/> class.
        /// </summary>
        /// <param name="interfaceGuid">Interface GUID of the devices to list.</param>
        public DeviceList(Guid interfaceGuid)
        {
            this.m_folder = Environment.GetEnvironmentVariable("SAITEK_DEVICES");
            if (string.IsNullOrEmpty(this.m_folder))
            {
                this.m_folder = Path.Combine(Path.GetTempPath(), "SaitekDevices");
            }

            Directory.CreateDirectory(this.m_folder);
            this.m_context = SynchronizationContext.Current ?? new SynchronizationContext();
        }

        /// <summary>
        /// Raised when a device is added to the system.
        /// </summary>
        public event EventHandler<DeviceChangeEventArgs> OnDeviceAdded;

        /// <summary>
        /// Raised when a device is removed from the system.
        /// </summary>
        public event EventHandler<DeviceChangeEventArgs> OnDeviceRemoved;

        /// <summary>
        /// Starts listening for devices that are added or removed.
        /// </summary>
        public void StartListen()
        {
            this.m_watcher = new FileSystemWatcher(this.m_folder);
            this.m_watcher.Created += (sender, e) => this.Raise(this.OnDeviceAdded, e.FullPath);
            this.m_watcher.Deleted += (sender, e) => this.Raise(this.OnDeviceRemoved, e.FullPath);
            this.m_watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Raises the device added event for each device already present.
        /// </summary>
        public void EnumerateExistingDevices()
        {
            foreach (string linkName in Directory.GetFiles(this.m_folder))
            {
                this.Raise(this.OnDeviceAdded, linkName);
            }
        }

        /// <summary>
        /// Raises an event on the thread that created the list.
        /// </summary>
        /// <param name="handler">Event to raise.</param>
        /// <param name="linkName">Link name of the device.</param>
        private void Raise(EventHandler<DeviceChangeEventArgs> handler, string linkName)
        {
            if (handler != null)
            {
                this.m_context.Post(state => handler(this, new DeviceChangeEventArgs(new TorontoDevice(linkName))), null);
            }
        }
    }
}
