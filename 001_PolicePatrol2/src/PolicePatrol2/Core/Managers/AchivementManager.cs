/*
 * Empty MonoBehaviour with no fields or methods, so attaching it adds nothing.
 */
using UnityEngine;
using PolicePatrol2.UI;

namespace PolicePatrol2.Core.Managers
{
    public class AchivementManager : MonoBehaviour
    {

    }
}
