// Stand-in for the CUDLR remote debug console: Log goes to the engine stand-in's log; no remote console is served.
using UnityEngine;

namespace CUDLR
{
    public static class Console
    {
        public static void Log(string str) { Debug.Log(str); }
    }
}
