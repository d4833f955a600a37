// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene) and UnityEngine.AsyncOperation (engine stand-in, see DESIGN.md).
namespace UnityEngine
{
    /// <summary>
    /// Progress here stays 0 until the operation is finished, then becomes 1, while Unity also
    /// reports values in between.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        internal void Finish()
        {
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string activeName = "";

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.RequestScene(sceneName, op);
            return op;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = activeName };
        }
    }
}
