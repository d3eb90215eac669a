// Replacement for the ISSAMO.Core library, which can't be had: only the members that SAMOScan calls.
using System;

namespace ISSAMO.TypeExtensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns the member of T with this exact name; any other text throws.
        /// </summary>
        public static T ParseEnum<T>(this string value) where T : struct, Enum
        {
            if (!Enum.IsDefined(typeof(T), value))
            {
                throw new ArgumentException($"'{value}' nie je hodnota {typeof(T).Name}.");
            }

            return (T)Enum.Parse(typeof(T), value);
        }
    }
}
