using System;

namespace Vortex.SceneGraph.CSS
{
    /// <summary>
    /// Represents a stylesheet exception.
    /// </summary>	
    public class StyleSheetException : Exception
    {
        /// <summary>
        /// Initializes a new instance of a <see cref="StyleSheetException"/> class.
        /// </summary>
        /// <param name="cause">Inner exception.</param>
        /// <param name="format">Message format.</param>
        /// <param name="args">Format arguments.</param>
        public StyleSheetException(Exception cause, string format, params object[] args)
            : base(String.Format(format, args), cause)
        { }

        /// <summary>
        /// Initializes a new instance of a <see cref="StyleSheetException"/> class.
        /// </summary>
        /// <param name="format">Message format.</param>
        /// <param name="args">Format arguments.</param>
        public StyleSheetException(string format, params object[] args)
            : base(String.Format(format, args))
        { }
    }
}
