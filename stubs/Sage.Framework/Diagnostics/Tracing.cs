// Stand-in for Sage.Diagnostics.Assertions, InfoTrace and ErrorTrace (the maker's diagnostics
// library): trace lines written to the System.Diagnostics trace listeners, named by the writer's type.
using System;
using System.Diagnostics;

namespace Sage.Diagnostics
{
    public static class Assertions
    {
        [ThreadStatic]
        private static bool _disabledForThisThread;

        public static bool AreAssertionsEnabledForThisThread
        {
            get { return !_disabledForThisThread; }
            set { _disabledForThisThread = !value; }
        }
    }

    public static class InfoTrace
    {
        public static void WriteLine(object source, string message)
        {
            Trace.TraceInformation("{0}: {1}", source == null ? "" : source.GetType().Name, message);
        }
    }

    public static class ErrorTrace
    {
        public static void WriteLine(object source, string message)
        {
            Trace.TraceError("{0}: {1}", source == null ? "" : source.GetType().Name, message);
        }
    }
}
