using System.Configuration;

namespace LoadDVD
{
    /// <summary>
    /// The automation engine's user setting: whether automation runs. Load reads it back, so the
    /// state chosen with Turn Automation Off/On survives a restart.
    /// </summary>
    internal sealed class avdConfig : ApplicationSettingsBase
    {
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool AutoOn { get { return (bool)this["AutoOn"]; } set { this["AutoOn"] = value; } }
    }
}
