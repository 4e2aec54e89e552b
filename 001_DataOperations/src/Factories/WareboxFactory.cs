/*
 * Turns a connection-type string into a Warebox. Problems are reported by message box or error
 * log, and null is returned instead of throwing.
 */
using System;
using System.Windows.Forms;
using DataOperations.Enumerables;
using Logs;

namespace DataOperations.Factories
{
    public class WareboxFactory
    {
        public static readonly WareboxFactory Instance = new WareboxFactory();
        /// <summary>
        /// Returns null for Db and on any failure. Enum.Parse accepts "5" as (eConnectionType)5,
        /// which hits default and shows the error box. An unknown name such as "Xml" throws
        /// ArgumentException, which is only logged.
        /// </summary>
        public Warebox Connect(string type, int priority)
        {
            Warebox wareBox = null;
            try
            {
                switch ((eConnectionType)Enum.Parse(typeof(eConnectionType), type))
                {
                    case eConnectionType.Db:
                        MessageBox.Show("Not supported yet");
                        break;

                    case eConnectionType.Ld:
                        wareBox = new Warebox(new LdTablesFactory(), priority);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                MessageBox.Show("Неверный тип подключения к хранилищу данных!\n Возможно, файл конфигурации был повреждён", "Ошибка!");
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            return wareBox;
        }

    }
}
