// Stand-in for Unity's Scene: a handle to a scene the stand-in's SceneManager has recorded.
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
        public bool isLoaded { get { return handle != 0 && SceneManager.IsLoaded(handle); } }

        public override bool Equals(object other) { return other is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }
}
