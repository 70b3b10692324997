using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace Lorsafen.Utils
{
    /// <summary>
    /// Writes trace lines through System.Diagnostics.Trace when the given switch allows the level.
    /// Method entry and exit are traced at Verbose, exceptions at Error. No method here throws.
    /// </summary>
    public class TraceHelper
    {
        #region Variables
        private readonly string ownerClassName;
        private readonly TraceSwitch ownerSwitch;
        #endregion

        #region Constructors
        /// <summary>
        /// Labels the instance methods' output with the given class name.
        /// </summary>
        public TraceHelper(string ownerClassName, TraceSwitch traceSwitch)
        {
            this.ownerClassName = ownerClassName;
            this.ownerSwitch = traceSwitch;
        }

        /// <summary>
        /// Labels the instance methods' output with the full name of the owner's type.
        /// </summary>
        public TraceHelper(object ownerClass, TraceSwitch traceSwitch)
            : this(ownerClass.GetType().FullName, traceSwitch)
        {
        }
        #endregion

        #region Instance Methods
        public void TraceMethodStart(string methodName)
        {
            TraceMethodStart(ownerSwitch, ownerClassName, methodName);
        }

        public void TraceMethodEnd(string methodName)
        {
            TraceMethodEnd(ownerSwitch, ownerClassName, methodName);
        }

        public void TraceVerbose(string format, params object[] args)
        {
            TraceVerbose(ownerSwitch, ownerClassName, format, args);
        }

        public void TraceInfo(string format, params object[] args)
        {
            TraceInfo(ownerSwitch, ownerClassName, format, args);
        }

        public void TraceWarning(string format, params object[] args)
        {
            TraceWarning(ownerSwitch, ownerClassName, format, args);
        }

        public void TraceError(string format, params object[] args)
        {
            TraceError(ownerSwitch, ownerClassName, format, args);
        }

        public void TraceException(string methodName, Exception ex)
        {
            TraceException(ownerSwitch, ownerClassName, methodName, ex);
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Writes a method entry line at Verbose. Starts and ends need not be paired.
        /// </summary>
        public static void TraceMethodStart(TraceSwitch traceSwitch, string className, string methodName)
        {
            Write(traceSwitch, TraceLevel.Verbose, className, "Start {0}", methodName);
        }

        /// <summary>
        /// Writes a method exit line at Verbose.
        /// </summary>
        public static void TraceMethodEnd(TraceSwitch traceSwitch, string className, string methodName)
        {
            Write(traceSwitch, TraceLevel.Verbose, className, "End {0}", methodName);
        }

        public static void TraceVerbose(TraceSwitch traceSwitch, string className, string format, params object[] args)
        {
            Write(traceSwitch, TraceLevel.Verbose, className, format, args);
        }

        public static void TraceInfo(TraceSwitch traceSwitch, string className, string format, params object[] args)
        {
            Write(traceSwitch, TraceLevel.Info, className, format, args);
        }

        public static void TraceWarning(TraceSwitch traceSwitch, string className, string format, params object[] args)
        {
            Write(traceSwitch, TraceLevel.Warning, className, format, args);
        }

        public static void TraceError(TraceSwitch traceSwitch, string className, string format, params object[] args)
        {
            Write(traceSwitch, TraceLevel.Error, className, format, args);
        }

        /// <summary>
        /// Writes the exception (type, message, stack and inner exceptions) at Error.
        /// </summary>
        public static void TraceException(TraceSwitch traceSwitch, string className, string methodName, Exception ex)
        {
            Write(traceSwitch, TraceLevel.Error, className, "Exception in {0}: {1}", methodName, ex);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Formats and writes one line when the switch allows the level; swallows every failure.
        /// </summary>
        private static void Write(TraceSwitch traceSwitch, TraceLevel level, string className, string format, params object[] args)
        {
            try
            {
                if (traceSwitch == null || traceSwitch.Level < level)
                    return;

                string message = FormatMessage(format, args);
                Trace.WriteLine(level.ToString() + " " + className + ": " + message);
            }
            catch
            {
                // Tracing must never break the caller.
            }
        }

        /// <summary>
        /// Formats the text with the args. Text that is not a valid format string is used as is,
        /// and args that no placeholder names are appended, so nothing is lost and nothing throws.
        /// </summary>
        private static string FormatMessage(string format, object[] args)
        {
            string text = format ?? string.Empty;
            if (args == null || args.Length == 0)
                return text;

            string formatted = null;
            try
            {
                formatted = string.Format(CultureInfo.InvariantCulture, text, args);
            }
            catch (FormatException)
            {
                // Stray braces: keep the raw text and append every arg.
            }

            StringBuilder builder = new StringBuilder(formatted ?? text);
            for (int i = 0; i < args.Length; i++)
            {
                if (formatted == null || text.IndexOf("{" + i, StringComparison.Ordinal) < 0)
                    builder.Append(' ').Append(Convert.ToString(args[i], CultureInfo.InvariantCulture));
            }
            return builder.ToString();
        }
        #endregion
    }
}
