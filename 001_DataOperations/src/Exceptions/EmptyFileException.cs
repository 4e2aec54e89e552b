/*
 * Exception type whose message is passed straight to the base Exception.
 */
using System;

namespace DataOperations.Exceptions
{
    public class EmptyFileException : Exception
    {
        public EmptyFileException(string message) : base(message)
        {
        }
    }
}
