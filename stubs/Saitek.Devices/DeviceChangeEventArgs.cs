// Stand-in for the Saitek device library: the driver is not available, so devices are simulated.
using System;

namespace Saitek.Devices
{
    /// <summary>
    /// Event arguments for a device that was added to or removed from the system.
    /// </summary>
    public class DeviceChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceChangeEventArgs"/> class.
        /// </summary>
        /// <param name="device">Device that changed.</param>
        public DeviceChangeEventArgs(TorontoDevice device)
        {
            this.Device = device;
        }

        /// <summary>
        /// Gets the device that changed.
        /// </summary>
        public TorontoDevice Device { get; private set; }
    }
}
