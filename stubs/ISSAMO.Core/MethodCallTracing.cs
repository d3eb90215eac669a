// Replacement for the ISSAMO.Core library, which can't be had: only the members that SAMOScan calls.
using System.Runtime.CompilerServices;
using System.Threading;

namespace ISSAMO.Core
{
    /// <summary>
    /// Names one call of a method: the caller's type, the method's name and a number unique to that
    /// call.
    /// </summary>
    public class MethodID
    {
        private readonly string name;

        public MethodID(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return this.name;
        }
    }

    public static class MethodCallTracing
    {
        private static long lastID = 0;

        /// <summary>
        /// The compiler fills methodName with the name of the calling method.
        /// </summary>
        public static MethodID GetMethodNameWithID(object caller, [CallerMemberName] string methodName = "")
        {
            return new MethodID($"{caller.GetType().Name}.{methodName}#{Interlocked.Increment(ref lastID)}");
        }
    }
}
