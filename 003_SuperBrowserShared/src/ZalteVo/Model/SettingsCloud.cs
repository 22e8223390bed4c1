using SuperBrowserShared.Config;

namespace ZalteVo.Model
{
    /// <summary>
    /// The account's settings kept for ZalteVo in the client's settings file (settings.cfg).
    /// </summary>
    public class SettingsCloud
    {
        public static SettingsCloud Instance { get; } = new SettingsCloud();

        /// <summary>"true" when the login names may be uploaded.</summary>
        public string UploadLoginUsername => Settings.GetValue<string>("UploadLoginUsername", null);
    }
}
