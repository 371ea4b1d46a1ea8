// Stand-in for Android.Util.Log: the device log (logcat), written to standard error as "I/tag: message".
using System;

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string msg)
        {
            Console.Error.WriteLine("I/" + tag + ": " + msg);
            return 0;
        }
    }
}
