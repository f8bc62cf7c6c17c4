namespace BravaVan.Sage50c.Forms.Settings
{
    /// <summary>
    /// A settings form that the host's parameters window saves through SettingsPanel.Save.
    /// </summary>
    public interface ISettingsSave
    {
        void SaveFromHost();
    }
}
