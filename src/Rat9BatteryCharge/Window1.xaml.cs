/*
 * Shows the charge of one supported wireless mouse in a small borderless window that can also live
 * as a system tray icon. A device list reports devices being added or removed. The first supported
 * device to arrive is opened, its level is shown at once, and a ReadBatteryCapacity poller is
 * started; each later change it reports passes through UpdateBatteryCapacityDisplay, which updates
 * the label, the tray tooltip and icon, and the indicator control. Window position, minimised
 * state and chosen opacity are written to user settings on mouse up, close, minimise and restore.
 * They are read back in OnApplyTemplate and then OnContentRendered, which WPF calls in that order.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Reflection;
using System.IO;
using System.Drawing;

//Main Saitek assembly.
using Saitek.Devices;
using Saitek.Helpers;


namespace Rat9BatteryCharge
{
    using Saitek.Battery;

    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        #region Constants
        /// <summary>
        /// device alias for the rat9.
        /// </summary>
        public const string RAT9 = "ad4560db-1749-405c-a571-b09790fd7fc4";

        /// <summary>
        /// device alias for the rat9.
        /// </summary>
        public const string RAT9_6400 = "81ccb64c-cf54-431c-886d-d101762fdc62";

        /// <summary>
        /// device alias for the rat9.
        /// </summary>
        public const string RAT9_6400_GalraZo = "0839b3fa-e3ae-40b3-ba24-2df2e2c9c9f5";

        /// <summary>
        /// Passed to ReadBatteryCapacity as the sleep in milliseconds between reads, so the device
        /// is polled every two seconds.
        /// </summary>
        private const int PollInterval = 2000;
        #endregion

        #region Private Variables
        /// <summary>
        /// Icon to show on the system tray.
        /// </summary>
        private System.Windows.Forms.NotifyIcon m_notifyIcon;

        /// <summary>
        /// Battery capacity reader.
        /// </summary>
        private ReadBatteryCapacity m_battery;

        /// <summary>
        /// List of Saitek devices.
        /// </summary>
        private DeviceList m_deviceList;

        /// <summary>
        /// Device that capacity will be read from.
        /// </summary>
        private TorontoDevice m_device;

        /// <summary>
        /// Supported device list
        /// </summary>
        private Guid[] m_supportedAliases = { new Guid(RAT9), new Guid(RAT9_6400), new Guid(RAT9_6400_GalraZo) };

        /// <summary>
        /// Store a value indicating whether the battery is low.
        /// </summary>
        private bool m_batteryLow;

        /// <summary>
        /// Stores a uri for the battery icon.
        /// </summary>
        private Uri m_batteryIconUri = new Uri("pack://application:,,,/Rat9BatteryIcon.ico");

        /// <summary>
        /// Stores a uri for the battery low icon.
        /// </summary>
        private Uri m_batteryLowIconUri = new Uri("pack://application:,,,/Rat9BatteryLowIcon.ico");

        /// <summary>
        /// Stores the opacity value.
        /// </summary>
        private double m_opacity = 1.0;

        #endregion

        /// <summary>
        /// Helper class for critical thread calls.
        /// </summary>
        private Saitek.Helpers.Threading m_threadHelper;

        #region Contructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Window1"/> class.
        /// </summary>
        public Window1()
        {
            this.InitializeComponent();

            // Created in the constructor because UpdateBatteryCapacityDisplay sets its Text and
            // Icon, and that first runs from OnApplyTemplate; the icon only appears once
            // MinimiseToSystemTray sets Visible.
            this.m_notifyIcon = new System.Windows.Forms.NotifyIcon();
            using (Stream iconStream = Application.GetResourceStream(this.m_batteryIconUri).Stream)
            {
                this.m_notifyIcon.Icon = new Icon(iconStream);
            }
            // A click with any mouse button on the tray icon brings the window back.
            this.m_notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Event_NotifyIcon_MouseClick);
            
            //Add an event handler for MouseLeftButtonUp event. 
            MouseLeftButtonUp += new MouseButtonEventHandler(Event_MouseLeftButtonUp);

            //Set window title to include version.
            this.Title = this.Title + " " + VersionString;
        }

        /// <summary>
        /// Event handler for the mouse up event.
        /// </summary>
        /// <param name="sender">Originator sending the event.</param>
        /// <param name="e">Event arguments.</param>
        private void Event_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Saving on every left button release stores the new Left and Top after a DragMove
            // drag has finished.
            this.SaveProperties();
        }

        /// <summary>
        /// Override the on closing event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Call the base class method.
            base.OnClosing(e);

            //Save window properties.
            this.SaveProperties();
        }

        /// <summary>
        /// Writes the four user settings and persists them. Minimised is taken from IsVisible, so
        /// this must run after the visibility has changed, which is why MinimiseToSystemTray and
        /// Restore call it last. Opacity stores the user's chosen level, not the value the fade
        /// animations currently hold.
        /// </summary>
        private void SaveProperties()
        {
            Properties.Settings.Default.PosX = this.Left;
            Properties.Settings.Default.PosY = this.Top;
            Properties.Settings.Default.Minimised = !this.IsVisible;
            Properties.Settings.Default.Opacity = this.OpacityLevel;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever the
        ///     effective value of this property changes.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The window is hidden here so that it does not show before OnContentRendered picks
            // between tray and window from the saved setting.
            base.OnApplyTemplate();

            //Hide to begin with.
            this.Visibility = Visibility.Hidden;

            // Threading captures Application.Current.MainWindow, so it can only be built once the
            // main window exists, as it does by the time a template is applied.
            this.m_threadHelper = new Saitek.Helpers.Threading();

            //Initialise a device list object and setup callbacks.
            this.m_deviceList = new DeviceList(TorontoDevice.InterfaceGuid);
            // Both handlers are attached before listening and enumeration begin, so any add or
            // remove event raised by those calls reaches this window.
            this.m_deviceList.OnDeviceAdded += new EventHandler<DeviceChangeEventArgs>(this.Event_OnDeviceAdded);
            this.m_deviceList.OnDeviceRemoved += new EventHandler<DeviceChangeEventArgs>(this.Event_OnDeviceRemoved);
            this.m_deviceList.StartListen();
            // Devices that were already connected are reported here, so Event_OnDeviceAdded may
            // run and open a device before this method returns.
            this.m_deviceList.EnumerateExistingDevices();

            //Fade out on start up to make minimising smooth.
            if (this.IsMouseOver == false)
            {
                // The minimise and exit buttons start fully transparent unless the pointer is
                // already over the window.
                this.Minimise.Opacity = 0.0;
                this.Exit.Opacity = 0.0;
            }

            // On first run the settings default to -1, which places the window at (-1, -1), right
            // at the top-left corner of the screen.
            this.Left = Properties.Settings.Default.PosX;
            this.Top = Properties.Settings.Default.PosY;

            // Shows 0, the disconnected state with the red cross. Any level shown by a device
            // opened during enumeration above is replaced here; the poller then restores it with
            // its first reading that differs from 0.
            this.UpdateBatteryCapacityDisplay(0);

            // Going through OpacityLevel sets both the remembered level and the window's Opacity.
            this.OpacityLevel = Properties.Settings.Default.Opacity;

            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Override the content rendered method so that the opacity can be set.
        /// </summary>
        /// <param name="e">Arguments for the event</param>
        protected override void OnContentRendered(EventArgs e)
        {
            // Both branches end in SaveProperties, so the settings are rewritten with the state
            // the window starts in.
            base.OnContentRendered(e); 

           if(Properties.Settings.Default.Minimised == true)
           {
               this.MinimiseToSystemTray();               
           }
           else
           {
               this.Restore();
           }
        }

        /// <summary>
        /// Event raised when devices are removed from the system.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Argument for the event.</param>
        private void Event_OnDeviceRemoved(object sender, DeviceChangeEventArgs e)
        {
            // Only the open device matters; removals of any other device, or any removal while
            // none is open, are ignored.
            if (this.m_device == null)
            {
                return;
            }

            // Devices are matched by LinkName, the same name that was used to open the device in
            // Event_OnDeviceAdded.
            if (this.m_device.LinkName.Equals(e.Device.LinkName) == false)
            {
                return;
            }

            if (this.m_battery != null)
            {
                // The poller is stopped and dropped before the device is closed, and m_device is
                // cleared so that the next supported device to arrive can be opened.
                this.m_battery.Stop();
                this.m_battery = null;
            }

            // A level of 0 shows the red cross, and the tray tooltip reads "0%".
            this.UpdateBatteryCapacityDisplay(0);            
                       
            if (this.m_device != null)
            {
                this.m_device.Close();
                this.m_device = null;
            }
        }

        /// <summary>
        /// Raised when a device is added to the system.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments for the event.</param>
        private void Event_OnDeviceAdded(object sender, DeviceChangeEventArgs e)
        {
            // Only one device is tracked at a time, so further supported devices are ignored while
            // one is open.
            if (this.m_device != null)
            {
                return;
            }

            if(e.Device == null)
            {
                return;
            }

            // The alias read from the link name must be one of the three GUIDs in
            // m_supportedAliases; any other device on the interface is skipped.
            Guid alias = TorontoDevice.GetAlias(e.Device.LinkName);

            if (m_supportedAliases.Contains(alias) == false)
            {
                return;
            }

            this.m_device = new TorontoDevice(e.Device.LinkName);
            //probe the device to get the battery charge time.
            this.UpdateBatteryCapacityDisplay(this.m_device.GetBatteryChargeLevel());

            this.m_battery = new ReadBatteryCapacity(this.m_device, PollInterval);
            // The handler is attached before Start so that the poller's first reported change is
            // not missed.
            this.m_battery.BatteryCapacityChanged += new EventHandler<BatteryCapacityEventArgs>(BatteryCapacityChanged);
            this.m_battery.Start();
        }

        /// <summary>
        /// Battery capacity event function argument to receipt UI thread.
        /// </summary>
        /// <param name="sender">battery capacity change event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void BatteryCapacityChanged(object sender, BatteryCapacityEventArgs e)
        {
            // Reached through ReadBatteryCapacity.ThreadSafe_SetBattery, which raises the event on
            // the dispatcher thread of the poller's Button, so the UI elements can be touched
            // here.
            this.UpdateBatteryCapacityDisplay(e.Value);
        }

        /// <summary>
        /// Updates the battery capacity display.
        /// </summary>
        /// <param name="value">battery capacity to display.</param>
        private void UpdateBatteryCapacityDisplay(int value)
        {
            // Accepted values map as follows: 0 to 100 are shown as they are; 101 to 200 are shown
            // minus 100, so 150 shows "50". Any other value, such as 201, leaves the label
            // unchanged. Negative values are first raised to 0.
            if (value < 0)
            {
                value = 0;
            }

            if ((value >= 0) && (value <= 100))
            {
                this.BatteryPercentageText.Content = value.ToString();
            }

            if ((value >= 101) && (value <= 200))
            {
                this.BatteryPercentageText.Content = (value - 100).ToString();
            }
            
            // The tray tooltip mirrors whatever the label holds, so a value of 150 gives "50%".
            this.m_notifyIcon.Text = this.BatteryPercentageText.Content + "%";

            // m_batteryLow makes the icon change only when the level crosses the caution
            // threshold, not on every update. The test uses the raw value: with a caution level of
            // 25, a value of 25 switches to the low icon and 26 switches back, while 120 counts as
            // not low even though it is shown as 20.
            if ((value <= (int)this.BatteryCharge.CautionLevel) && (this.m_batteryLow == false))
            {
                //Update the system tray icon.
                using (Stream iconStream = Application.GetResourceStream(this.m_batteryLowIconUri).Stream)
                {
                    this.m_notifyIcon.Icon = new Icon(iconStream);
                }
                this.m_batteryLow = true;
            }

            if ((value > (int)this.BatteryCharge.CautionLevel) && (this.m_batteryLow == true))
            {
                //Update the system tray icon.
                using (Stream iconStream = Application.GetResourceStream(this.m_batteryIconUri).Stream)
                {
                    this.m_notifyIcon.Icon = new Icon(iconStream);
                }
                this.m_batteryLow = false;
            }

            // The raw value is passed on unchanged; the indicator applies its own 101 to 200
            // mapping and dims itself for 201.
            this.BatteryCharge.Value = value;

            //Force garbage collection as we dont require any references.
            System.GC.Collect();
        }

        /// <summary>
        /// Event handler for exit button clicked UI event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Close runs OnClosing, which saves the window settings before the application exits.
            Close();
        }

        /// <summary>
        /// Event handler for the minimise button click event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void Minimise_Click(object sender, RoutedEventArgs e)
        {
            this.MinimiseToSystemTray();
        }

        /// <summary>
        /// Hides the window and shows the tray icon; the saved Minimised flag is taken from
        /// IsVisible after the hide.
        /// </summary>
        private void MinimiseToSystemTray()
        {            
            this.Visibility = Visibility.Hidden;
            this.m_notifyIcon.Visible = true;
            this.SaveProperties();
        }

        /// <summary>
        /// The reverse of MinimiseToSystemTray: the window is shown, the tray icon is removed, and
        /// the state is saved.
        /// </summary>
        private void Restore()
        {
            this.Visibility = Visibility.Visible;
            this.m_notifyIcon.Visible = false;
            this.SaveProperties();
        }

        /// <summary>
        /// Shows the window on notify icon single click.
        /// </summary>
        /// <param name="sender">Event originator, in this case the notify icon</param>
        /// <param name="e">Mouse event arguments.</param>
        private void Event_NotifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.Restore();
        }

        /// <summary>
        /// Change the opacity of the window.
        /// </summary>
        /// <param name="sender">Sender of the opacity click event.</param>
        /// <param name="e">Arguments from the event.</param>
        private void Event_Opacity_Click(object sender, RoutedEventArgs e)
        {
            // Only MenuItem senders are handled; the opacity level is carried in the item's Tag.
            MenuItem menuItem = sender as MenuItem;

            if (menuItem == null)
            {
                return;
            }

            double value;

            // The Tag must be a string that parses as a double in the current culture, for example
            // "0.5" giving 0.5. A Tag that fails to parse leaves the opacity unchanged.
            if (double.TryParse((string)menuItem.Tag, out value))
            {
                this.OpacityLevel = value;
                // A finished fade keeps holding the window's Opacity and masks the local value
                // that OpacityLevel just set. Running the fade-out animates Opacity to the new
                // level, so the change actually shows.
                this.FadeOutAnim();
            }

        }

        /// <summary>
        /// Event handler for mouse enter event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments from the event.</param>
        private void Event_MouseEnter(object sender, MouseEventArgs e)
        {
            // The window becomes fully opaque while the pointer is over it.
            this.FadeInAnim();
        }

        /// <summary>
        /// Event handler for mouse leave event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments from the event.</param>
        private void Event_MouseLeave(object sender, MouseEventArgs e)
        {
            // On leaving, the window fades back to the user's chosen level, not to zero.
            this.FadeOutAnim();
        }

        /// <summary>
        /// Event handler for mouse left button down.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments from the event.</param>
        private void Event_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Begin dragging the window
            this.DragMove();
        }

        /// <summary>
        /// Fades the window in.
        /// </summary>
        private void FadeInAnim()
        {
            // Create the fade in animation for the opacity property
            DoubleAnimation fadeIn = new DoubleAnimation(1.0, new Duration(TimeSpan.FromMilliseconds(400)));

            // The storyboard targets this window's Opacity directly, with 1.0 reached after 400
            // ms.
            Storyboard.SetTarget(fadeIn, this);
            Storyboard.SetTargetProperty(fadeIn, new PropertyPath(FrameworkElement.OpacityProperty));

            // Start the storyboard going
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(fadeIn);
            // With the default hold-at-end behaviour the animated value stays in effect until the
            // next fade replaces it.
            storyboard.Begin();
        }

        /// <summary>
        /// Fades out the window.
        /// </summary>
        private void FadeOutAnim()
        {
            // Create the fade out animation for the opacity property
            DoubleAnimation fadeOut = new DoubleAnimation(this.OpacityLevel, new Duration(TimeSpan.FromMilliseconds(400)));

            // The target is read from OpacityLevel when the fade starts, so a level of 0.5 fades
            // the window to 0.5 over 400 ms.
            Storyboard.SetTarget(fadeOut, this);
            Storyboard.SetTargetProperty(fadeOut, new PropertyPath(FrameworkElement.OpacityProperty));

            // Start the storyboard going
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(fadeOut);
            storyboard.Begin();
        }
        
        #endregion

        #region Public
        #region Properties

        /// <summary>
        /// Gets the version string.
        /// </summary>
        private static string VersionString
        {
            get
            {
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

                return "v" + version.Major.ToString() + "." + version.Minor.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the windows opacity level.
        /// </summary>
        private double OpacityLevel
        {
            get
            {
                return this.m_opacity;
            }

            set
            {
                // The level is kept in m_opacity as well as in Opacity because the fade animations
                // overwrite the effective Opacity; fade-outs and SaveProperties need the chosen
                // level, not the animated one.
                this.m_opacity = value;
                this.Opacity = this.m_opacity;
            }
        }
        #endregion
        #endregion

    }
}
