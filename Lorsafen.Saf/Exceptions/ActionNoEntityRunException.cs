/*
 * Application exception raised with a message, optionally wrapping the exception that caused it,
 * and rebuildable from serialized data.
 */
using System;
using System.Runtime.Serialization;

using Lorsafen.Saf.Engine.Report;

namespace Lorsafen.Saf.Exceptions
{
	[Serializable]
	public class ActionNoEntityRunException : ApplicationException
	{
		IProgressReport report;
		/// <summary>
		/// rootCause becomes the InnerException.
		/// </summary>
		public ActionNoEntityRunException(string message, Exception rootCause) : base(message, rootCause)
		{
		}

		/// <summary>
		/// Used by the runtime to rebuild the exception during deserialization.
		/// </summary>
		protected ActionNoEntityRunException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{

		}

		public ActionNoEntityRunException(string message)
			: base(message)
		{

		}
	}
}
