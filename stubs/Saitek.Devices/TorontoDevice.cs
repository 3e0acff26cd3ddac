// Stand-in for the Saitek device library: the driver is not available, so a simulated
// mouse is a text file whose name is its alias GUID and whose content is its charge level.
using System;
using System.IO;

namespace Saitek.Devices
{
    /// <summary>
    /// A simulated Saitek device, read from the file named by its link name.
    /// </summary>
    public class TorontoDevice
    {
        /// <summary>
        /// Interface GUID of the devices handled by this class; an arbitrary one for the simulation.
        /// </summary>
        public static readonly Guid InterfaceGuid = new Guid("5a5b16a8-4dc6-4c2c-8a4b-1d3f6e0f9b21");

        /// <summary>
        /// Set once the device is closed.
        /// </summary>
        private bool m_closed;

        /// <summary>
        /// Initializes a new instance of the <see cref="TorontoDevice"/> class.
        /// </summary>
        /// <param name="linkName">Full path of the file that simulates the device.</param>
        public TorontoDevice(string linkName)
        {
            this.LinkName = linkName;
        }

        /// <summary>
        /// Gets the link name of the device.
        /// </summary>
        public string LinkName { get; private set; }

        /// <summary>
        /// Gets the alias GUID of a device from its link name.
        /// </summary>
        /// <param name="linkName">Link name of the device.</param>
        /// <returns>The alias, or Guid.Empty when the file name is not a GUID.</returns>
        public static Guid GetAlias(string linkName)
        {
            Guid alias;
            return Guid.TryParse(Path.GetFileNameWithoutExtension(linkName), out alias) ? alias : Guid.Empty;
        }

        /// <summary>
        /// Reads the battery charge level that the device reports.
        /// </summary>
        /// <returns>0-100, 101-200 while charging, 201; -1 when it cannot be read.</returns>
        public int GetBatteryChargeLevel()
        {
            int level;

            try
            {
                if (!this.m_closed && int.TryParse(File.ReadAllText(this.LinkName).Trim(), out level))
                {
                    return level;
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

            return -1;
        }

        /// <summary>
        /// Closes the device.
        /// </summary>
        public void Close()
        {
            this.m_closed = true;
        }
    }
}
