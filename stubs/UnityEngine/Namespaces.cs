// Stand-in for Unity's UnityEngine.SceneManagement and UnityEngine.VR (Unity itself cannot be had
// here): MotionRecorder names them in `using` lines but uses nothing in them.
namespace UnityEngine.SceneManagement
{
    internal static class Empty
    {
    }
}

namespace UnityEngine.VR
{
    internal static class Empty
    {
    }
}
