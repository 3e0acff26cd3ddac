/*
 * Polls a device's charge level on a background thread and reports changes as
 * BatteryCapacityChanged events. Start creates the thread and Stop clears the flag its loop
 * checks. Each reading that differs from the last valid one goes through ThreadSafe_SetBattery,
 * which uses a Button created in the constructor to move the call onto that Button's dispatcher
 * thread before raising the event. A reading of -1 is never reported.
 */
using System;
using System.Linq;

namespace Saitek.Battery
{
    using System.Threading;
    using Saitek.Devices;

    /// <summary>
    /// Class implementing a mechanism to retrieve the battery capacity status.
    /// </summary>
    class ReadBatteryCapacity
    {
        /// <summary>
        /// Battery capacity control code.
        /// </summary>
        const uint BatteryIoctl = 0xBA;

        /// <summary>
        /// Event used to signal the current battery capacity.
        /// </summary>
        public event EventHandler<BatteryCapacityEventArgs> BatteryCapacityChanged;

        /// <summary>
        /// Control used for thread safe functions. 
        /// </summary>
        System.Windows.Controls.Button m_threadSafeControl;

        /// <summary>
        /// Device used for battery capacity readings. 
        /// </summary>
        TorontoDevice m_batteryDevice;

        /// <summary>
        /// Thread used for battery capacity readings.
        /// </summary>
        Thread m_readThread;

        /// <summary>
        /// Thread run status flag.
        /// </summary>
        bool m_readThreadRun = false;

        /// <summary>
        /// interval in milliseconds to check the status.
        /// </summary>
        int m_pollInterval = 1000;

        /// <summary>
        /// Delegate used to pass the battery status to the UI thread.
        /// </summary>
        SetBatteryDelegate SetBattery_Call;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadBatteryCapacity"/> class.
        /// </summary>
        /// <param name="device">Device that the capacity need to be read from.</param>
        /// <param name="pollInterval">interval in milliseconds to check for new status.</param>
        public ReadBatteryCapacity(TorontoDevice device, int pollInterval)
        {
            m_pollInterval = pollInterval;
            // The Button belongs to the thread that constructs this object, and its Dispatcher is
            // used only to marshal events back to that thread. Window1 constructs it from a
            // device-added handler.
            m_threadSafeControl = new System.Windows.Controls.Button();
            m_batteryDevice = device;
            this.SetBattery_Call = new SetBatteryDelegate(ThreadSafe_SetBattery);
        }
        #region Public Methods

        /// <summary>
        /// Starts a thread that readings.
        /// </summary>
        public void Start()
        {
            // A new thread is started when none exists yet, when the old one has stopped, or when
            // Stop has cleared the run flag. A second Start while the thread is running does
            // nothing.
            bool startThread = false;
            if (m_readThread == null)
            {
                startThread = true;
            }
            else
            {
                if ((m_readThread.ThreadState == System.Threading.ThreadState.Stopped) || (m_readThreadRun == false))
                {
                    startThread = true;
                }
            }

            if (startThread == true)
            {
                ThreadStart job = new ThreadStart(this.BatteryReadThread);
                m_readThread = new Thread(job);
                // As a background thread it does not keep the process alive once the window
                // closes.
                m_readThread.IsBackground = true;
                // The flag is set before the thread starts so that the loop's first check sees
                // true.
                m_readThreadRun = true;
                m_readThread.Start();
            }
        }

        /// <summary>
        /// Stops the thread.
        /// </summary>
        public void Stop()
        {
            // Only clears the flag; the loop notices it on its next check, after any sleep in
            // progress has finished.
            m_readThreadRun = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Read battery thread.
        /// </summary>
        void BatteryReadThread()
        {
            int battery = 100; //Set initial value to largest. 
            int lastValue = 0;

            if (m_batteryDevice == null)
            {
                // Without a device the loop below never runs and the thread ends at once.
                m_readThreadRun = false;
            }
            // The thread identity check makes an older thread exit once Start has replaced
            // m_readThread with a new one, so only one loop keeps reporting.
            while ((m_readThreadRun == true) && (m_readThread == Thread.CurrentThread))
            {
                battery = m_batteryDevice.GetBatteryChargeLevel();

                // A reading of -1 is skipped, and only a change is reported. Because lastValue
                // starts at 0, the readings 80, 80, 79 raise events for 80 and 79, while a first
                // reading of 0 raises nothing.
                if ((battery != -1) && (lastValue != battery))
                {
                    lastValue = battery;
                    ThreadSafe_SetBattery(battery);
                }

                if(m_readThreadRun == true)
                {
                    // The flag is checked again so that a loop stopped during the read ends
                    // without sleeping.
                    Thread.Sleep(m_pollInterval);
                }
            }
        }

        /// <summary>
        ///Make the call to the UI thread to change the battery status on the UI.
        /// </summary>
        /// <param name="value">Battery level to display on UI.</param>
        void ThreadSafe_SetBattery(int value)
        {
            // When called from the poll thread, it re-enters itself through SetBattery_Call on the
            // Button's dispatcher. Invoke is synchronous, so polling waits until the UI handler
            // has returned.
            if (!m_threadSafeControl.Dispatcher.CheckAccess())
            {
                m_threadSafeControl.Dispatcher.Invoke(this.SetBattery_Call, value);
            }
            else
            {
                //Raise the event, there is somebody listening.
                if (BatteryCapacityChanged != null)
                {
                    // The handler is invoked directly, on the dispatcher thread.
                    BatteryCapacityChanged(this, new BatteryCapacityEventArgs(value));
                }               
            }
        }
        #endregion

        #region Sub Classes
        #region Delegates

        /// <summary>
        /// Delegate used to write to the UI on battery status.
        /// </summary>
        /// <param name="value">Status to set on the UI.</param>
        private delegate void SetBatteryDelegate(int value);
        #endregion 
        #endregion 
    }
}
