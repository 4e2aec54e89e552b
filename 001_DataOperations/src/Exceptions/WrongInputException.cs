/*
 * Exception that forwards the message it is given to Exception and adds nothing else.
 */
using System;

namespace DataOperations.Exceptions
{
    public class WrongInputException : Exception
    {
        public WrongInputException(string message) : base(message)
        {
        }
    }
}
