namespace Structure.Properties
{
    using System.CodeDom.Compiler;
    using System.Configuration;
    using System.Diagnostics;


    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(ApplicationSettingsBase.Synchronized(new Settings())));
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("True")]
        public bool ShowUpdatePendingWindow
        {
            get
            {
                return ((bool)(this["ShowUpdatePendingWindow"]));
            }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string Setting
        {
            get
            {
                return ((string)(this["Setting"]));
            }
            set
            {
                this["Setting"] = value;
            }
        }
    }
}
