/*
 * Throws ArgumentNullException, carrying the given parameter name, when the value passed to
 * IsNotNull is null; any other value passes.
 */
using System;

namespace Sage.LANRENO.Desktop.Core.Helpers
{
    public static class ValidateParameter
    {
        /// <exception cref="ArgumentNullException">value is null.</exception>
        public static void IsNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
