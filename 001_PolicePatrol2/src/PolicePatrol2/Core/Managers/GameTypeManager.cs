/*
 * Empty abstract MonoBehaviour base that game type components can derive from.
 */
using UnityEngine;

namespace PolicePatrol2.Core.Managers
{
    public abstract class GameTypeManager : MonoBehaviour { }
}
