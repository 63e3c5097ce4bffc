// Stand-in for Unity's Scene: a handle to a scene the stand-in's SceneManager has recorded.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(int handle, string name, string path)
        {
            this.handle = handle;
            this.name = name;
            this.path = path;
        }

        public int handle { get; }
        public string name { get; }
        public string path { get; }
        public int buildIndex { get { return -1; } }
        public bool isLoaded { get { return handle != 0 && SceneManager.IsLoaded(handle); } }
        public bool IsValid() { return handle != 0; }

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return Engine.AllObjects().OfType<GameObject>().Where(g => g.transform.parent == null && g.scene.handle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }
}
