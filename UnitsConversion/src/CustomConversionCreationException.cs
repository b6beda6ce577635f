using System;
using System.Runtime.Serialization;

namespace UnitsConversion {
	/// <summary>
	/// The exception that is thrown during error at <see cref="XmlUnitTable"/> initialization from Xml file that has a &lt;Custom&gt; conversion element.
	/// </summary>
	[Serializable]public class CustomConversionCreationException : Exception {
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomConversionCreationException"/> class.
		/// </summary>
		public CustomConversionCreationException() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomConversionCreationException"/> class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public CustomConversionCreationException(string message) : base(message) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomConversionCreationException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception. </param>
		/// <param name="inner">The exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified. </param>
		public CustomConversionCreationException(string message, Exception inner) : base(message, inner) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomConversionCreationException"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
		protected CustomConversionCreationException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}
	}
}
