using System;

namespace Lorsafen.Utils
{
    /// <summary>
    /// Argument checks that throw the standard argument exceptions, named after the argument.
    /// </summary>
    public static class ValidationHelper
    {
        /// <summary>
        /// Throws when the value is null. Any other value, including an empty string, passes.
        /// </summary>
        /// <exception cref="ArgumentNullException">The value is null.</exception>
        public static void VerifyObjectArgument(object value, string argumentName)
        {
            if (value == null)
                throw new ArgumentNullException(argumentName);
        }

        /// <summary>
        /// Throws when the string is null or empty.
        /// </summary>
        /// <exception cref="ArgumentNullException">The value is null.</exception>
        /// <exception cref="ArgumentException">The value is empty.</exception>
        public static void VerifyStringArgument(string value, string argumentName)
        {
            if (value == null)
                throw new ArgumentNullException(argumentName);
            if (value.Length == 0)
                throw new ArgumentException("The value must not be empty.", argumentName);
        }

        /// <summary>
        /// Throws when the Guid is Guid.Empty.
        /// </summary>
        /// <exception cref="ArgumentException">The value is Guid.Empty.</exception>
        public static void VerifyGuidArgument(Guid value, string argumentName)
        {
            if (value == Guid.Empty)
                throw new ArgumentException("The value must not be an empty Guid.", argumentName);
        }

        /// <summary>
        /// Throws when the value is negative. Zero passes, since a port of 0 means "not given".
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The value is negative.</exception>
        public static void VerifyIntArgument(int value, string argumentName)
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException(argumentName, value, "The value must not be negative.");
        }

        /// <summary>
        /// Throws when the value's type is not serializable. A null value passes.
        /// </summary>
        /// <exception cref="ArgumentException">The value's type is not serializable.</exception>
        public static void VerifySerializableArgument(object value, string argumentName)
        {
            if (value == null)
                return;

            Type type = value.GetType();
            if (!type.IsSerializable)
                throw new ArgumentException("The type '" + type.FullName + "' is not serializable.", argumentName);
        }
    }
}
