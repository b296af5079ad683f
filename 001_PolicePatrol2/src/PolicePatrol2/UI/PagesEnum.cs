namespace PolicePatrol2.UI
{
    /// <summary>
    /// The pages UIManager switches between. None marks a page that is opened only through its own
    /// Show (dialogs, the force-update page).
    /// </summary>
    public enum PagesEnum
    {
        None,
        MainMenu,
        Garage,
        Colleague,
        Exhibition,
        Map,
        GunStore,
        Profile,
        Shop,
        HUD,
        Setting,
        MissionState,
        RegisterLogin
    }
}
