/*
 * Exception that only forwards its message to the base Exception.
 */
using System;

namespace DataOperations.Exceptions
{
    public class IncorrectFileFormatException : Exception
    {
        public IncorrectFileFormatException(string message) : base(message)
        {
        }
    }
}
