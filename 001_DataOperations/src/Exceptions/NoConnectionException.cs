/*
 * Exception that always carries one fixed message, so its constructor takes no arguments.
 */
using System;

namespace DataOperations.Exceptions
{
    public class NoConnectionException : Exception
    {
        public NoConnectionException() : base("Соединение с хранилищем данных не установлено!")
        {
        }
    }
}
