// Stand-in for the Unity engine: LayerMask, a bit mask of layers, and the project's layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Unity's built-in layers, then the game's own user layers from 8 up.
        private static readonly string[] layerNames = BuildLayerNames();

        [SerializeField] private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            if (layerName == null)
            {
                return -1;
            }
            for (int i = 0; i < layerNames.Length; i++)
            {
                if (layerNames[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The names are fixed in code here, whereas Unity's NameToLayer reads the layers set in
        /// the project's Tags and Layers settings.
        /// </summary>
        private static string[] BuildLayerNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            string[] user = { "MissionPage", "Money", "MoneyTargetArea", "Floor", "BlockMovement", "Obstacle", "Weight" };
            for (int i = 0; i < user.Length; i++)
            {
                names[8 + i] = user[i];
            }
            return names;
        }
    }
}
