namespace sdoc_lib.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.8.1" +
        ".0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=db-host-a.example\\SQLEXPRESS;Initial Catalog=broker_ts;User ID=sa")]
        public string broker_tsConnectionString {
            get {
                return ((string)(this["broker_tsConnectionString"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=db-host-a.example\\SQLEXPRESS;Initial Catalog=broker_ts;Persist Security Info=T" +
            "rue;User ID=sa")]
        public string broker_tsConnectionString1 {
            get {
                return ((string)(this["broker_tsConnectionString1"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=db-host-a.example\\SQLEXPRESS;Initial Catalog=broker_ts;User ID=sa;Password=YOUR" +
            "_PASSWORD")]
        public string broker_tsConnectionString2 {
            get {
                return ((string)(this["broker_tsConnectionString2"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.ConnectionString)]
        [global::System.Configuration.DefaultSettingValueAttribute("Data Source=db-host-b.example;Initial Catalog=broker_ts;Persist Security Info=True;User ID=s" +
            "a;Password=YOUR_PASSWORD")]
        public string broker_tsConnectionString3 {
            get {
                return ((string)(this["broker_tsConnectionString3"]));
            }
        }
    }
}
