namespace PolicePatrol2.UI
{
    /// <summary>
    /// The settings page the HUD's pause menu opens (PagesEnum.Setting). Its quality buttons set the
    /// profile's quality level, which the HUD applies when the game is resumed.
    /// </summary>
    public class SettingPageController : MonoBehaviourUI<SettingPageController>
    {
        /// <summary>
        /// The quality buttons: 0 Low, 1 Normal, 2 High.
        /// </summary>
        public void SetQuality(int quality)
        {
            DatabaseManager.Instance.ProfileData.SetQualityType((DatabaseManager.ProfileDataClass.QualityTypeEnum)quality);
        }
    }
}
