// Stand-in for the Unity engine's Screen: a fixed 800x1280 portrait screen at 320 dpi.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 800; } }
        public static int height { get { return 1280; } }
        public static float dpi { get { return 320f; } }
    }
}
