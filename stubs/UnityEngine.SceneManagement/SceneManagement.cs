// Stand-in for UnityEngine.SceneManagement: scenes are built by the start program's builders.
// Not Unity: written from how the game calls it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int index;
        public GameObject[] GetRootGameObjects() => Engine.Roots(index).ToArray();
    }

    public static class SceneManager
    {
        /// <summary>The scenes in build order: the start program registers a builder for each.</summary>
        public static readonly List<Action> buildScenes = new List<Action>();

        /// <summary>Builds the scene on the next frame; the operation is done from then on.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            Engine.After(Engine.FrameTime, () =>
            {
                Engine.LoadScene(sceneBuildIndex, buildScenes[sceneBuildIndex]);
                operation.isDone = true;
            });
            return operation;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene {index = buildIndex};
    }
}
