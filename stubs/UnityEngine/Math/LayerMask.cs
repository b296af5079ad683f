// Stand-in for UnityEngine.LayerMask (Unity is not on this machine): a bit mask of layers that converts to and from int.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int mask;

        public int value { get { return mask; } set { mask = value; } }

        public static implicit operator int(LayerMask layerMask)
        {
            return layerMask.mask;
        }
    }
}
