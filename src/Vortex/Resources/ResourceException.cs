using System;

namespace Vortex.Resources
{
	/// <summary>
	/// Represents a resource manager exception.
	/// </summary>	
	public class ResourceException : Exception
	{
		/// <summary>
		/// Initializes a new instance of a <see cref="ResourceException"/> class.
		/// </summary>
		/// <param name="cause">Inner exception.</param>
		/// <param name="format">Message format.</param>
		/// <param name="args">Format arguments.</param>
		public ResourceException(Exception cause, string format, params object[] args)
			:base(String.Format(format, args), cause)
		{ }

		/// <summary>
		/// Initializes a new instance of a <see cref="ResourceException"/> class.
		/// </summary>
		/// <param name="format">Message format.</param>
		/// <param name="args">Format arguments.</param>
		public ResourceException(string format, params object[] args)
			:base(String.Format(format, args))
		{ }
	}

	/// <summary>
	/// Represents a resource xml file parse exception.
	/// </summary>	
	public class ResourceFileParseException : ResourceException
	{
		/// <summary>
		/// Initializes a new instance of a <see cref="ResourceFileParseException"/> class.
		/// </summary>
		/// <param name="cause">Inner exception.</param>
		/// <param name="format">Message format.</param>
		/// <param name="args">Format arguments.</param>
		public ResourceFileParseException(Exception cause, string format, params object[] args)
			:base(cause, format, args)
		{ }

		/// <summary>
		/// Initializes a new instance of a <see cref="ResourceFileParseException"/> class.
		/// </summary>
		/// <param name="format">Message format.</param>
		/// <param name="args">Format arguments.</param>
		public ResourceFileParseException(string format, params object[] args)
			:base(format, args)
		{ }
	}
}
