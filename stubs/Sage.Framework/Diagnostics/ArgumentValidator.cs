// Stand-in for Sage.Diagnostics.ArgumentValidator (the maker's diagnostics library): argument checks
// that throw the usual argument exceptions, naming the argument and the caller.
using System;

namespace Sage.Diagnostics
{
    public static class ArgumentValidator
    {
        /// <exception cref="ArgumentNullException">value is null.</exception>
        /// <exception cref="ArgumentException">value is empty.</exception>
        public static void ValidateNonEmptyString(string value, string argumentName, string sourceName)
        {
            ValidateNonNullReference(value, argumentName, sourceName);
            if (value.Length == 0)
            {
                throw new ArgumentException(sourceName + ": the argument must not be empty.", argumentName);
            }
        }

        /// <exception cref="ArgumentNullException">value is null.</exception>
        public static void ValidateNonNullReference(object value, string argumentName, string sourceName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(argumentName, sourceName + ": the argument must not be null.");
            }
        }

        /// <exception cref="ArgumentOutOfRangeException">value is below minimum or above maximum.</exception>
        public static void ValidateIntegerRange(int value, string argumentName, string sourceName, int minimum, int maximum)
        {
            if (value < minimum || value > maximum)
            {
                throw new ArgumentOutOfRangeException(argumentName, value,
                    string.Format("{0}: the argument must lie between {1} and {2}.", sourceName, minimum, maximum));
            }
        }
    }
}
