namespace EllaRel.DataAccess.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.13.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DynamicScMainPos {
            get {
                return ((int)(this["DynamicScMainPos"]));
            }
            set {
                this["DynamicScMainPos"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DynamicScLhsPos {
            get {
                return ((int)(this["DynamicScLhsPos"]));
            }
            set {
                this["DynamicScLhsPos"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DynamicScRhsPos {
            get {
                return ((int)(this["DynamicScRhsPos"]));
            }
            set {
                this["DynamicScRhsPos"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Size DynamicFwlSize {
            get {
                return ((global::System.Drawing.Size)(this["DynamicFwlSize"]));
            }
            set {
                this["DynamicFwlSize"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int StaticScMainPos {
            get {
                return ((int)(this["StaticScMainPos"]));
            }
            set {
                this["StaticScMainPos"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int StaticScLhsPos {
            get {
                return ((int)(this["StaticScLhsPos"]));
            }
            set {
                this["StaticScLhsPos"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int StaticScRhsPos {
            get {
                return ((int)(this["StaticScRhsPos"]));
            }
            set {
                this["StaticScRhsPos"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
        public global::System.Drawing.Size StaticFwlSize {
            get {
                return ((global::System.Drawing.Size)(this["StaticFwlSize"]));
            }
            set {
                this["StaticFwlSize"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("xxx")]
        public string xxx {
            get {
                return ((string)(this["xxx"]));
            }
            set {
                this["xxx"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PCodex {
            get {
                return ((string)(this["PCodex"]));
            }
            set {
                this["PCodex"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string AdjustmentSettingsz {
            get {
                return ((string)(this["AdjustmentSettingsz"]));
            }
            set {
                this["AdjustmentSettingsz"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public string PaddingSettingsz {
            get {
                return ((string)(this["PaddingSettingsz"]));
            }
            set {
                this["PaddingSettingsz"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int LeftColumnOne {
            get {
                return ((int)(this["LeftColumnOne"]));
            }
            set {
                this["LeftColumnOne"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int LeftColumnTwo {
            get {
                return ((int)(this["LeftColumnTwo"]));
            }
            set {
                this["LeftColumnTwo"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int RightColumnOne {
            get {
                return ((int)(this["RightColumnOne"]));
            }
            set {
                this["RightColumnOne"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int RightColumnTwo {
            get {
                return ((int)(this["RightColumnTwo"]));
            }
            set {
                this["RightColumnTwo"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WLLMainColOne {
            get {
                return ((int)(this["WLLMainColOne"]));
            }
            set {
                this["WLLMainColOne"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WLLMainColTwo {
            get {
                return ((int)(this["WLLMainColTwo"]));
            }
            set {
                this["WLLMainColTwo"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WLLMainColThree {
            get {
                return ((int)(this["WLLMainColThree"]));
            }
            set {
                this["WLLMainColThree"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WLLMainColZero_Checkbox {
            get {
                return ((int)(this["WLLMainColZero_Checkbox"]));
            }
            set {
                this["WLLMainColZero_Checkbox"] = value;
            }
        }
    }
}
