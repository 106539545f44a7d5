using System;
using System.Runtime.Serialization;

namespace rsk.Exceptions
{
  /// <summary>
  /// Ошибка при проверке модели перед расчетом
  /// </summary>
  public class rskModelValidationException : Exception
  {
    /// <summary>
    /// initializes a new instance of the rskModelValidationException class without a specified error message.
    /// </summary>
    public rskModelValidationException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the rskModelValidationException class with a specified error message.
    /// </summary>
    /// <param name="message">message</param>
    public rskModelValidationException(string message) : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the rskModelValidationException class with a specified error message and a reference to the 
    /// inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message">The error message that explains the reason for the exception.</param>
    /// <param name="innerException">The exception that is the cause of the current exception. If the innerException parameter is not a null reference, thecurrent exception is raised in a catch block that handles the inner exception.</param>
    public rskModelValidationException(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the System.Exception class with serialized data.
    /// </summary>
    /// <param name="info">The object that holds the serialized object data. The info parameter is the object that holds the serialized object data. The info parameter cannot be a null reference</param>
    /// <param name="context">The contextual information about the source or destination.</param>
    protected rskModelValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
  }
}
