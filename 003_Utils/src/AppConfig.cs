using System;
using System.Collections.Generic;
using System.Configuration;

namespace Utils
{
    public class AppConfig
    {
        /// <summary>
        /// Singleton объекта AppConfig , доступ к параметрам config
        /// </summary>
       public  static readonly AppConfig Instance = new AppConfig();
        /// <summary>
        /// Поиск ldap пути,в конфиге через ключ Ld
        /// </summary>
        public string GetLdPath()
        {
            
            if (string.IsNullOrEmpty(_ldString)&&!TryGetConnectionString<string>("Ld", ref _ldString))
            
            {
                Logs.ErrorLog.Instance.WriteError("Ошибка конфигурации , не найден ключ - Ld");
            }
            return _ldString;
        }

        private string _ldString = "";

        /// <summary>
        /// Строки подключения из AppSetting (appConfig) , строки подключения разделяются разделителем - ','
        /// </summary>
        public List<string> GetConntections()
        {
            List<string> op = new List<string>();

            try
            {
                string connectionString = "";
                if (!TryGetKeyApp<string>("connections", ref connectionString))
                {
                    Logs.ErrorLog.Instance.WriteError("Ошибка конфигурации, не найден ключ connections");
                }
                else
                {

                    // Parts are trimmed and empty ones skipped, so "a, b," yields "a" and "b".
                    string[] cnSplit = connectionString.Split(',');
                    foreach (string s in cnSplit)
                    {
                        if (!string.IsNullOrWhiteSpace(s))
                        {
                            op.Add(s.Trim());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logs.ErrorLog.Instance.WriteError(e);

            }

            // An empty list means the key was missing or reading failed; the error is already
            // logged.
            return op;

        }

        /// <summary>
        /// Поиск строки по ключу
        /// </summary>
        public string TryGetAppSettingsKey(string str)
        {

            string najd = "";
            try
            {
                 TryGetKeyApp<string>(str, ref najd);
               

            }
            catch (Exception e)
            {

                Logs.ErrorLog.Instance.WriteError(e);
            }
            // Returns an empty string both for a missing key and for a key whose value is empty.
            return najd;
        }

        /// <summary>
        /// App.Config// "Key"
        /// Получить значение ключа
        /// </summary>
        /// <typeparam name="T"> Тип значения</typeparam>
        /// <param name="nameKey"> Имя ключа</param>
        /// <param name="valueKey"> Возвращаемое результирующие значение</param>
        /// <returns>true-если ключ найден, если не найден false</returns>
        public static bool TryGetKeyApp<T>(string nameKey, ref T valueKey) where T : IConvertible
        {
            var appSettings = ConfigurationManager.AppSettings;

            for (int i = 0; i < appSettings.Count; i++)
            {
                // Keys match without regard to case, and the first match in file order wins if two
                // keys differ only by case.
                if (String.Equals(nameKey, appSettings.GetKey(i), StringComparison.OrdinalIgnoreCase))
                {
                    // A value that cannot be converted to T throws out of this method; only the
                    // callers wrapping it in try/catch log that.
                    valueKey = (T)Convert.ChangeType(appSettings[i], typeof(T));
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// App.Config//ConnectionStrings
        /// Получить строку подключения
        /// </summary>
        /// <typeparam name="T"> Тип строки подключения</typeparam>
        /// <param name="name"> Имя строки подключения</param>
        /// <param name="connectionString"> Возвращаемое результирующие значение</param>
        /// <returns>true-если строка найдена, false если не найдена</returns>
        public static bool TryGetConnectionString<T>(string name, ref T connectionString) where T : IConvertible
        {
            try
            {
                ConnectionStringSettingsCollection connections = ConfigurationManager.ConnectionStrings;
                // A missing name makes the indexer return null, and the resulting
                // NullReferenceException is caught and reported as a not-found result.
                connectionString = (T)Convert.ChangeType(connections[name].ConnectionString, typeof(T));

                return true;
            }
            catch (Exception e)
            {
                Logs.ErrorLog.Instance.WriteError(e);


                // Callers get null for string rather than their previous value, since a ref
                // argument is overwritten even on failure.
                connectionString = default(T);
                return false;
            }
        }

    }
}
