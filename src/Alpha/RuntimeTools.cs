/*
 * Small run-time helpers for game objects.
 */
using UnityEngine;

namespace Alpha {

    public static class RuntimeTools {
        /// <summary>
        /// Puts the object on the layer and, when recursive, all objects below it too.
        /// </summary>
        public static void SetLayer(GameObject go, int layer, bool recursive) {
            go.layer = layer;
            if(!recursive)
                return;
            var t = go.transform;
            for(int i = 0; i < t.childCount; i++)
                SetLayer(t.GetChild(i).gameObject, layer, true);
        }
    }
}
