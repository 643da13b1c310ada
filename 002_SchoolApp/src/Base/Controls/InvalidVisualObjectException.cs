/*
 * Exception that carries the offending Type and property name alongside the message and an
 * optional inner exception.
 */
using System;
namespace SchoolApp.Base.Controls
{
	public class InvalidVisualObjectException : Exception
	{
		public Type Type { get; set; }
		public string PropertyName { get; set; }

		public InvalidVisualObjectException(Type type, string message, string propertyName, Exception innerException = null)
			: base(message, innerException)
		{
			Type = type;
			PropertyName = propertyName;
		}
	}
}
