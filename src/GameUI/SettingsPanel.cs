namespace GameUI
{
    /// <summary>
    /// A panel with only UiPanelBase's Init and Show behavior.
    /// </summary>
    public class SettingsPanel : UiPanelBase
    {
    }
}
