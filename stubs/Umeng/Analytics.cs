// Stand-in for the Umeng analytics SDK: records the calls it gets and sends nothing.
using System.Collections.Generic;

namespace Umeng
{
    public static class Analytics
    {
        public static readonly List<string> Calls = new List<string>();
        public static void onPause() => Calls.Add("onPause");
        public static void onResume() => Calls.Add("onResume");
        public static void onKillProcess() => Calls.Add("onKillProcess");
    }
}
