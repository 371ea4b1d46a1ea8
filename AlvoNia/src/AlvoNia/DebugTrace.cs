/*
 * Implements the MvvmCross trace interface with method bodies that do nothing with the level, tag
 * or message, so any trace output MvvmCross sends through this class is dropped.
 */
namespace AlvoNia
{
    using System;
    using MvvmCross.Platform.Platform;

    public class DebugTrace : IMvxTrace
    {
        public void Trace(MvxTraceLevel level, string tag, Func<string> message)
        {
        }

        public void Trace(MvxTraceLevel level, string tag, string message)
        {
        }

        public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            try
            {
            }
            catch (FormatException)
            {
                Trace(MvxTraceLevel.Error, tag, "Exception during trace of {0} {1}", level, message);
            }
        }
    }
}
