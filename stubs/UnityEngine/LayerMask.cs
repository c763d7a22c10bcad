// Stand-in for part of Unity: LayerMask and the project's layer names.
namespace UnityEngine
{
    public struct LayerMask
    {
        // The builtin layers plus the project's user layers (from the names the game's code asks for).
        private static readonly string[] s_LayerNames = new string[32];

        private int m_Mask;

        static LayerMask()
        {
            s_LayerNames[0] = "Default";
            s_LayerNames[1] = "TransparentFX";
            s_LayerNames[2] = "Ignore Raycast";
            s_LayerNames[4] = "Water";
            s_LayerNames[5] = "UI";
        }

        /// <summary>Layer index of a name; a name not known yet takes the next free user layer (8..31), as the project's tag manager would have it.</summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
            {
                if (s_LayerNames[i] == layerName)
                {
                    return i;
                }
            }
            for (int i = 8; i < 32; i++)
            {
                if (s_LayerNames[i] == null)
                {
                    s_LayerNames[i] = layerName;
                    return i;
                }
            }
            return -1;
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }
    }
}
