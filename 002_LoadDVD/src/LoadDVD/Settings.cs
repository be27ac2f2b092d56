using System.Configuration;

namespace LoadDVD
{
    /// <summary>
    /// The plug-in's user settings. Every instance reads and writes the same per-user store, so a
    /// Save in one place is seen by the others after their Reload.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Mono writes a setting that is still at its default as an empty value, which reads back
        /// as "" (a blank DefaultCapacity, DefaultChanger...): each value is set to itself first,
        /// so that it is written as it is.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsPropertyValue v in PropertyValues) v.PropertyValue = v.PropertyValue;
            base.Save();
        }

        /// <summary>Device used when a disc has no Location; "(none)" for no changer.</summary>
        [UserScopedSetting, DefaultSettingValue("(none)")]
        public string DefaultChanger { get { return (string)this["DefaultChanger"]; } set { this["DefaultChanger"] = value; } }
        /// <summary>Slot count of the default changer, a whole number.</summary>
        [UserScopedSetting, DefaultSettingValue("400")]
        public string DefaultCapacity { get { return (string)this["DefaultCapacity"]; } set { this["DefaultCapacity"] = value; } }
        /// <summary>Program run for a profile that has no disc location and no changer.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string DefaultPath { get { return (string)this["DefaultPath"]; } set { this["DefaultPath"] = value; } }
        /// <summary>True plays the stored slot, false the collection number.</summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool PlayValue { get { return (bool)this["PlayValue"]; } set { this["PlayValue"] = value; } }
        /// <summary>Which text names the disc: Title, Sort Title, Disc Label - SideA/B, Disc ID - SideA/B.</summary>
        [UserScopedSetting, DefaultSettingValue("Title")]
        public string Play5Value { get { return (string)this["Play5Value"]; } set { this["Play5Value"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool PlayAV { get { return (bool)this["PlayAV"]; } set { this["PlayAV"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AssumeOn { get { return (bool)this["AssumeOn"]; } set { this["AssumeOn"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UseAltIR { get { return (bool)this["UseAltIR"]; } set { this["UseAltIR"] = value; } }
        /// <summary>Command line of the alternate IR program, "x.exe args" with %irc%.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string alternateIR { get { return (string)this["alternateIR"]; } set { this["alternateIR"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UsePlayer { get { return (bool)this["UsePlayer"]; } set { this["UsePlayer"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool mediaplayeronly { get { return (bool)this["mediaplayeronly"]; } set { this["mediaplayeronly"] = value; } }
        /// <summary>Disc items go to the context menu; else to the main menu; neither puts them under DVD.</summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ContextMenu { get { return (bool)this["ContextMenu"]; } set { this["ContextMenu"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool MainMenu { get { return (bool)this["MainMenu"]; } set { this["MainMenu"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ToolbarGlyph { get { return (bool)this["ToolbarGlyph"]; } set { this["ToolbarGlyph"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool checknetflix { get { return (bool)this["checknetflix"]; } set { this["checknetflix"] = value; } }
        /// <summary>Port of the TCP command server.</summary>
        [UserScopedSetting, DefaultSettingValue("4747")]
        public int cmdPort { get { return (int)this["cmdPort"]; } set { this["cmdPort"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool DacalMapFromDisk { get { return (bool)this["DacalMapFromDisk"]; } set { this["DacalMapFromDisk"] = value; } }
        /// <summary>Image mount command line, %d the drive, %f the image file.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string mountCmd { get { return (string)this["mountCmd"]; } set { this["mountCmd"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string unmountCmd { get { return (string)this["unmountCmd"]; } set { this["unmountCmd"] = value; } }
        /// <summary>Drive letter of the mounted image, without a colon.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string mountDrive { get { return (string)this["mountDrive"]; } set { this["mountDrive"] = value; } }
        [UserScopedSetting, DefaultSettingValue(@"%MyDocuments%\LoadDVD\Scene Photos")]
        public string scenephotos { get { return (string)this["scenephotos"]; } set { this["scenephotos"] = value; } }
        [UserScopedSetting, DefaultSettingValue(@"%MyDocuments%\LoadDVD\Credit Photos")]
        public string creditphotos { get { return (string)this["creditphotos"]; } set { this["creditphotos"] = value; } }
        [UserScopedSetting, DefaultSettingValue(@"%MyDocuments%\LoadDVD\Headshots")]
        public string headshots { get { return (string)this["headshots"]; } set { this["headshots"] = value; } }
        [UserScopedSetting, DefaultSettingValue(@"%MyDocuments%\LoadDVD\Documents")]
        public string profilerdocs { get { return (string)this["profilerdocs"]; } set { this["profilerdocs"] = value; } }
        [UserScopedSetting, DefaultSettingValue(@"%MyDocuments%\LoadDVD\Trailers")]
        public string trailerPark { get { return (string)this["trailerPark"]; } set { this["trailerPark"] = value; } }
        /// <summary>File extensions skipped when folders are scanned, ";" or space separated.</summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string excludes { get { return (string)this["excludes"]; } set { this["excludes"] = value; } }
    }
}
