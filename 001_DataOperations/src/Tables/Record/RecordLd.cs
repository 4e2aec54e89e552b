using System;
using System.Globalization;
using Logs;
using DataOperations.Interfaces.Tables;
using System.IO;
using static DataOperations.Tables.MyData;

namespace DataOperations.Tables.Record
{
    /// <summary>
    /// Imported check-ins stored one per line as userId|userDeviceName|date.
    /// </summary>
    public class RecordLd : Ld, iRecord
    {
        private const int UserIdIndex = 0;
        private const int UserDeviceNameIndex = 1;
        private const int DateIndex = 2;

        // A lock file beside the data file: it exists while one program writes the records.
        private const string LockFileExtension = ".lock";
        private FileStream _lock;

        public RecordLd(FileInfo file) : base(file)
        {
        }

        /// <summary>
        /// Stops at the first bad line; earlier rows are kept and the error logged.
        /// </summary>
        public RecordDataTable Retrieve()
        {
            var res = new RecordDataTable();
            try
            {
                using (var sr = File.OpenText())
                {
                    while (!sr.EndOfStream)
                    {
                        var recordRow = res.NewRecordRow();
                        var decodedLine = Decode(sr.ReadLine()).Split(StorageSeparator);
                        recordRow.UserId = int.Parse(decodedLine[UserIdIndex]);
                        recordRow.UserDeviceName = decodedLine[UserDeviceNameIndex];
                        recordRow.Date = DateTime.ParseExact(decodedLine[DateIndex], DateFormat, CultureInfo.InvariantCulture);

                        res.AddRecordRow(recordRow);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Instance.WriteError(e);
            }
            return res;
        }

        /// <summary>
        /// Appends every row of the table handed in.
        /// </summary>
        public void Save(RecordDataTable data)
        {
            try
            {
                using (var sw = File.AppendText())
                {
                    foreach (var row in data)
                    {
                        sw.WriteLine(Encode(row.UserId + "|" + row.UserDeviceName + "|" +
                            row.Date.ToString(DateFormat, CultureInfo.InvariantCulture)));
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Instance.WriteError(e);
            }
        }

        /// <summary>
        /// Creates the lock file only if it is absent, so a program that holds it is not overrun.
        /// </summary>
        public bool LockData()
        {
            try
            {
                _lock = new FileStream(FileFullPath + LockFileExtension, FileMode.CreateNew, FileAccess.Write,
                    FileShare.None, 1, FileOptions.DeleteOnClose);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Frees the lock that this store holds; closing the file deletes it.
        /// </summary>
        public void UnlockData()
        {
            if (_lock == null) return;
            _lock.Dispose();
            _lock = null;
        }

        /// <summary>
        /// Answers with the stored records that data does not hold yet.
        /// </summary>
        public RecordDataTable CheckConsistency(RecordDataTable data)
        {
            var res = new RecordDataTable();
            foreach (var row in Retrieve())
            {
                if (data.FindByDateUserId(row.Date, row.UserId) == null)
                {
                    res.ImportRow(row);
                }
            }
            return res;
        }
    }
}
