// What the missing scene and prefab files would hold, registered with the engine stand-in by the names the code
// loads. Each group of scenes lives in its own Scenes.*.cs file.
namespace Host
{
    public static partial class Scenes
    {
        public static void RegisterAll()
        {
            RegisterMainMenu();
            RegisterLevel();
            RegisterWorldMap();
            RegisterTools();
        }

        static partial void RegisterMainMenu();
        static partial void RegisterLevel();
        static partial void RegisterWorldMap();
        static partial void RegisterTools();
    }
}
