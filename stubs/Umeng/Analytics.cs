// Stand-in for the Umeng analytics SDK: takes the calls and sends nothing.
namespace Umeng
{
    public static class Analytics
    {
        public static void onPause() { }
        public static void onResume() { }
        public static void onKillProcess() { }
    }
}
