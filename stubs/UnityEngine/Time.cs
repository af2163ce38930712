// Stand-in for Unity's Time (Unity itself cannot be had here): game time, advanced by Host.Frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static float s_DeltaTime;

        public static float time
        {
            get { return (float)s_Time; }
        }

        public static float deltaTime
        {
            get { return s_DeltaTime; }
        }
    }
}
