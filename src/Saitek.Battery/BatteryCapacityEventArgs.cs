/*
 * Carries a single battery reading from ReadBatteryCapacity to its BatteryCapacityChanged
 * handlers; the value is set once in the constructor and is read-only after that. It passes the
 * device's raw number through unchanged, so 101 to 200 and 201 still reach Window1 to be mapped.
 */
using System;

namespace Saitek.Battery
{
    /// <summary>
    /// Event arguments for a battery capacity change.
    /// </summary>
    class BatteryCapacityEventArgs : EventArgs
    {
        #region private variables
        /// <summary>
        /// Battery level change.
        /// </summary>
        private int m_value = 0;

        #endregion

        #region Public Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BatteryCapacityEventArgs"/> class.
        /// </summary>
        /// <param name="value">Current battery capacity.</param>
        public BatteryCapacityEventArgs(int value)
        {
            m_value = value;
        }
        #endregion

        #region Public Fucntions
        /// <summary>
        /// Gets a value indicating the current battery capacity.
        /// </summary>
        public int Value
        {
            get
            {
                return m_value;
            }
        }
        #endregion
    }
}
