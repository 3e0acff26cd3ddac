/*
 * A battery gauge control that combines a progress bar (Charge), a percentage label, and a red
 * cross shown at 0%. Setting Value runs UpdateProgressBar, which marshals to the control's
 * dispatcher if needed. It maps raw values, where 101 to 200 lose 100 and 201 dims the control.
 * The bar is then coloured red or green against CautionLevel by UpdateChargeIndicator. The label
 * follows IsEnabled and is hidden while the control is disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Saitek.WPF_ControlLib
{
    /// <summary>
    /// Battery Charge Indicator control class. 
    /// Container to define the current state of the battery charge.
    /// </summary>
    public partial class BatteryChargeIndicator : UserControl
    {

        /// <summary>
        /// callback to update the progress bar.
        /// </summary>
        private ProgressBarDelegate UpdateProgressBarCallback;

        /// <summary>
        /// Gets or sets battery charge percentage.
        /// </summary>
        public double Value
        {
            get
            {
                // Returns the bar's value after mapping, so after setting 150 this reads 50.
                return this.Charge.Value;
            }

            set
            {
                //We are setting the progress bar.
                this.UpdateProgressBar(value);

                //Check to see if some one is trying to set to 0%?
                //if we are, then show the red cross.
                if (value == 0)
                {
                    this.RedCross.Visibility = Visibility.Visible;
                    this.PercentageIndicator.Content = string.Empty;
                }
                else
                {
                    // The text is taken from the bar after UpdateProgressBar has run, so setting
                    // 150 shows "50%" and setting 201 keeps the previous percentage.
                    this.PercentageIndicator.Content = string.Format("{0}%", this.Charge.Value);
                    this.RedCross.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Gets or sets the percentage level that defines the caution value, below the value
        /// and the indicator will go red.
        /// </summary>
        public double CautionLevel
        {
            get
            {
                return this.m_cautionLevel;
            }

            set
            {
                this.m_cautionLevel = value;
                // The bar is recoloured at once against the new threshold, without waiting for the
                // next value.
                this.UpdateChargeIndicator();
            }
        }

        /// <summary>
        /// Caution level set to 25% be default.
        /// </summary>
        private double m_cautionLevel = 25; //set caution at 25%

        /// <summary>
        /// Initializes a new instance of the <see cref="BatteryChargeIndicator"/> class.
        /// </summary>
        public BatteryChargeIndicator()
        {
            this.InitializeComponent();

            //create callbacks class.
            this.UpdateProgressBarCallback = new ProgressBarDelegate(this.UpdateProgressBar);

            //Hook up to the IsEnabledChanged event.
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(this.Handler_IsEnabledChanged);

        }

        /// <summary>
        /// Unhook resource usage.
        /// </summary>
        ~BatteryChargeIndicator()
        {
            this.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(this.Handler_IsEnabledChanged);
        }

        /// <summary>
        /// Handler when the control state is changed.
        /// </summary>
        /// <param name="sender">sender of the event.</param>
        /// <param name="e">arguments of the event.</param>
        private void Handler_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the percentage label follows IsEnabled; the bar and the red cross are left as
            // they are.
            if (this.IsEnabled)
            {
                this.PercentageIndicator.Visibility = Visibility.Visible;
            }
            else
            {
                this.PercentageIndicator.Visibility = Visibility.Hidden;             
            }
        }

        /// <summary>
        /// Updates the charge indicator.
        /// </summary>
        private void UpdateChargeIndicator()
        {
            // The comparison is inclusive, so a bar at exactly the caution level is drawn red.
            if (this.Charge.Value <= this.m_cautionLevel)
            {
                Charge.Foreground = Brushes.Red;
            }
            else
            {
                Charge.Foreground = Brushes.Green;
            }
        } 
        
        /// <summary>
        /// Delegate function for updating the progress bar.
        /// </summary>
        /// <param name="percentage">Percentage value for battery level.</param>
        private delegate void ProgressBarDelegate(double percentage);

        /// <summary>
        /// Updates the progress bar.
        /// </summary>
        /// <param name="percentage">Percentage to update charge to.</param>
        private void UpdateProgressBar(double percentage)
        {
            // Off the dispatcher thread the method re-enters itself through the cached callback;
            // Invoke waits until that call has finished.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(this.UpdateProgressBarCallback, percentage);
            }
            else
            {
                // Make sure the value is not negative.
                if ((percentage < 0))
                {
                    // Negative values are ignored entirely and leave the bar, colour and opacity
                    // unchanged.
                    return;
                }

                if (percentage > 100)
                {
                    if (percentage == 201)
                    {
                        // 201 dims the whole control to half opacity and keeps the previous bar
                        // value.
                        this.Opacity = 0.5;
                        return;
                    }
                    else
                    {
                        // 101 to 200 become 1 to 100, for example 150 becomes 50; values above 201
                        // pass through unchanged.
                        if (percentage > 100 && percentage < 201)
                        {
                            percentage -= 100;
                        }
                    }
                }

                // Any accepted value restores full opacity, undoing an earlier dim caused by 201.
                this.Opacity = 1;
                Charge.Value = percentage;
                this.UpdateChargeIndicator();
            }
           
        }
    }
}
