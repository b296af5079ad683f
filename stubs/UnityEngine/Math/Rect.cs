// Stand-in for UnityEngine.Rect (Unity is not on this machine): a position and size, as the game builds and reads them.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        float xMinValue;
        float yMinValue;
        float widthValue;
        float heightValue;

        public Rect(float x, float y, float width, float height)
        {
            xMinValue = x;
            yMinValue = y;
            widthValue = width;
            heightValue = height;
        }

        public float x { get { return xMinValue; } set { xMinValue = value; } }
        public float y { get { return yMinValue; } set { yMinValue = value; } }
        public float width { get { return widthValue; } set { widthValue = value; } }
        public float height { get { return heightValue; } set { heightValue = value; } }
    }
}
