// Replacement for the ISSAMO.Core library, which can't be had: only the members that SAMOScan calls.
using System;
using System.Collections.Generic;

namespace ISSAMO.Core
{
    /// <summary>
    /// The recognised startup arguments, each under its listed spelling, with no value.
    /// </summary>
    public class StartupArgumentsCollection : Dictionary<string, string>
    {
    }

    public static class StartupArgumentsParser
    {
        /// <summary>
        /// Keeps each argument that is one of the parameters, compared ignoring case; others are
        /// left out.
        /// </summary>
        public static StartupArgumentsCollection Parse(string[] args, List<string> parameters)
        {
            StartupArgumentsCollection arguments = new StartupArgumentsCollection();

            foreach (string argument in args)
            {
                string parameter = parameters.Find(p => string.Equals(p, argument, StringComparison.OrdinalIgnoreCase));
                if (parameter != null)
                {
                    arguments[parameter] = null;
                }
            }

            return arguments;
        }
    }
}
