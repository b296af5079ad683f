using UnityEngine;

namespace PolicePatrol2
{
    public partial class DatabaseManager : MonoBehaviour
    {
        public partial class ProfileDataClass
        {
            /// <summary>The HUD's driving controls: pedals, tilt, auto-gas keys or a steering wheel.</summary>
            public enum ControlTypeEnum
            {
                Default, Gyro, Simple, Steer
            }

            private const string ControlTypeKEY = "Profile_ControlType";

            /// <summary>
            /// The player's chosen controls, kept in PlayerPrefs as soon as they are set (the HUD's
            /// settings change them without a Save).
            /// </summary>
            public ControlTypeEnum ControlType
            {
                get { return (ControlTypeEnum)PlayerPrefs.GetInt(ControlTypeKEY, (int)ControlTypeEnum.Default); }
                set { PlayerPrefs.SetInt(ControlTypeKEY, (int)value); }
            }
        }
    }
}
