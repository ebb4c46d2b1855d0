using System.Collections.Generic;

namespace ETModel
{
    public static class LayerNames
    {
        private static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
            { "Background", 8 },
        };

        /// <summary>
        /// The layer number of a name, or -1 for a name that is not a layer.
        /// </summary>
        public static int GetLayerInt(string name)
        {
            return layers.TryGetValue(name, out int layer) ? layer : -1;
        }
    }
}
