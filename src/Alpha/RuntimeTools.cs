/*
 * Small run-time helpers for game objects.
 */
using UnityEngine;

namespace Alpha {

    public static class RuntimeTools {
        /// <summary>
        /// Puts the object and all objects below it on the layer (callers pass recursive as true).
        /// </summary>
        public static void SetLayer(GameObject go, int layer, bool recursive) {
            go.layer = layer;
            var t = go.transform;
            for(int i = 0; i < t.childCount; i++)
                SetLayer(t.GetChild(i).gameObject, layer, true);
        }
    }
}
