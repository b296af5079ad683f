namespace PolicePatrol2.UI
{
    /// <summary>
    /// The settings page (PagesEnum.Setting), opened from the pause menu's settings button. Its
    /// controls are wired in the inspector (the control layout to the HUD's ChangeControllerInHUD);
    /// back returns to the pause menu.
    /// </summary>
    public class SettingPageController : MonoBehaviourUI<SettingPageController>
    {
    }
}
