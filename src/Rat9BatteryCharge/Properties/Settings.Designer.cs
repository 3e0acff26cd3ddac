namespace Rat9BatteryCharge.Properties
{
    using System.Diagnostics;

    /// <summary>
    /// Generated class for the window positions.
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Defines the default instance.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Gets the default settings instance.
        /// </summary>
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Gets or sets X position of the window.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public double PosX
        {
            get
            {
                return ((double)(this["PosX"]));
            }

            set
            {
                this["PosX"] = value;
            }
        }

        /// <summary>
        /// Gets or sets Y position of the window.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1")]
        public double PosY
        {
            get
            {
                return ((double)(this["PosY"]));
            }

            set
            {
                this["PosY"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the window was last minimised.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool Minimised
        {
            get
            {
                return ((bool)(this["Minimised"]));
            }

            set
            {
                this["Minimised"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the opacity level of the window.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double Opacity
        {
            get
            {
                return ((double)(this["Opacity"]));
            }

            set
            {
                this["Opacity"] = value;
            }
        }
    }
}
