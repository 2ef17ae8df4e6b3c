// Stand-in for Unity's scene loading (not Unity itself): the host registers how each build index is
// built, and a load asked for during an event is done by the host after it, as Unity loads at the
// end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static readonly Dictionary<int, Action> buildIndexes = new Dictionary<int, Action>();
        static int? requested;

        public static void LoadScene(int sceneBuildIndex) { requested = sceneBuildIndex; }

        /// <summary>
        /// For the host: destroys the old scene's objects and builds the requested one, if any was asked for.
        /// </summary>
        public static bool LoadRequested()
        {
            if (requested == null) return false;
            int index = requested.Value;
            requested = null;
            foreach (GameObject g in GameObject.all.ToArray()) Object.Destroy(g);
            buildIndexes[index]();
            return true;
        }
    }
}
