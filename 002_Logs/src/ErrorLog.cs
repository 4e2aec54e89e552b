/*
 * Shows errors to the user through one shared ErrorLog instance: each WriteError overload puts the
 * text in a message box, and if that throws, a second box shows the failure's message.
 */
using System;
using System.Windows.Forms;

namespace Logs
{
    public class ErrorLog
    {
        public static readonly ErrorLog Instance = new ErrorLog();
        private const string FileName = "logs/ErrorLog.txt";

        /// <summary>
        /// The private constructor keeps Instance as the only object.
        /// </summary>
        private ErrorLog() { }

        public void WriteError(Exception error)
        {
            try
            {
                // ToString gives the exception type, message and stack trace, not just Message.
                MessageBox.Show(error.ToString(), "Ошибка!");
            }
            catch (Exception ex)
            {
                MessageBox.Show("В ходе обращения к файлу logs/ErrorLog.txt произошла ошибка: " + ex.Message);
            }
        }

        public void WriteError(string error)
        {
            try
            {
                MessageBox.Show(error, "Ошибка!");
            }
            catch (Exception ex)
            {
                MessageBox.Show("В ходе обращения к файлу logs/ErrorLog.txt произошла ошибка: " + ex.Message);
            }
        }
    }
}
