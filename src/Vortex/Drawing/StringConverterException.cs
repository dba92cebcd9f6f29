using System;

namespace Vortex.Drawing
{
	/// <summary>
	/// Exception that is thrown when it's impossible to convert values
	/// </summary>
	public class StringConverterException : Exception
	{
		/// <summary>
		/// Constructs exception
		/// </summary>
		/// <param name="sourceValue">Source string value that it is not possible to convert from</param>
		/// <param name="targetType">Type that it is not possible to convert to</param>
		public StringConverterException(string sourceValue, Type targetType) :
			base(String.Format("Unable to convert string '{0}' into value of type '{1}'", sourceValue, targetType.FullName))
		{
			// The values are kept so that a handler can report or retry without parsing the
			// message text.
			SourceValue = sourceValue;
			TargetType = targetType;
		}

		/// <summary>
		/// Source string value that cannot be converted
		/// </summary>
		public string SourceValue
		{
			get { return _sourceValue; }
			private set { _sourceValue = value; }
		}

		/// <summary>
		/// Target type that string cannot be converted to
		/// </summary>
		public Type TargetType
		{
			get { return _targetType; }
			private set { _targetType = value; }
		}

		private string _sourceValue;
		private Type _targetType;
	}
}
