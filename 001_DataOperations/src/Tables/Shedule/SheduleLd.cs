/*
 * Stores schedule rows in a text file, one encoded line per schedule, through the inherited File,
 * FileFullPath, Encode and Decode members. Retrieve decodes and parses each line into a fresh
 * SheduleDataTable, and Save appends the encoded ToLine text of one row. Edit and Delete read all
 * lines, truncate the file and write the lines back, replacing or dropping the one whose id
 * matches. Errors are caught and logged instead of thrown.
 */
using System;
using System.Globalization;
using Logs;
using DataOperations.Interfaces.Tables;
using System.IO;
using static DataOperations.Tables.MyData;

namespace DataOperations.Tables.Shedule
{
    /// <summary>
    /// Schedules stored one per line as sheduleId|name|start|isTemplate.
    /// </summary>
    public class SheduleLd : Ld, iShedule
    {
        private const int SheduleIdIndex = 0;
        private const int NameIndex = 1;
        private const int StartIndex = 2;
        private const int IsTemplateIndex = 3;

        public SheduleLd(FileInfo file) : base(file)
        {
        }

        /// <summary>
        /// Stops at the first bad line; earlier rows are kept and the error logged.
        /// </summary>
        public SheduleDataTable Retrieve()
        {
            var res = new SheduleDataTable();
            try
            {
                using (var sr = File.OpenText())
                {
                    while (!sr.EndOfStream)
                    {
                        var sheduleRow = res.NewSheduleRow();
                        var decodedLine = Decode(sr.ReadLine()).Split(StorageSeparator);
                        // The stored id replaces the generated one; a repeated id makes
                        // AddSheduleRow throw, which ends the load.
                        sheduleRow.SheduleId = int.Parse(decodedLine[SheduleIdIndex]);
                        sheduleRow.Name = decodedLine[NameIndex];
                        sheduleRow.Start = DateTime.ParseExact(decodedLine[StartIndex], DateFormat, CultureInfo.InvariantCulture);
                        // bool.Parse reads the True or False that ToLine writes for IsTemplate.
                        sheduleRow.IsTemplate = bool.Parse(decodedLine[IsTemplateIndex]);

                        res.AddSheduleRow(sheduleRow);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Instance.WriteError(e);
            }
            return res;
        }

        private static string ToLine(SheduleRow row)
        {
            // The fields go in index order, and Start uses DateFormat with the invariant culture,
            // the same pair that Retrieve parses with, so the text reads back.
            return row.SheduleId + "|" + row.Name + "|" + row.Start.ToString(DateFormat, CultureInfo.InvariantCulture) + "|" + row.IsTemplate;
        }

        public void Save(SheduleRow row)
        {
            try
            {
                // A null row writes nothing.
                if (row == null) return;

                using (var sw = File.AppendText())
                {
                    sw.WriteLine(Encode(ToLine(row)));
                }
            }
            catch (Exception e)
            {
                ErrorLog.Instance.WriteError(e);
            }
        }

        /// <summary>
        /// Rewrites the whole file, replacing the line with the row's id; a line whose id does not
        /// parse is written back as it is.
        /// </summary>
        public void Edit(SheduleRow row)
        {
            try
            {
                var lines = System.IO.File.ReadAllLines(FileFullPath);
                using (var sw = new StreamWriter(FileFullPath, false))
                {
                    foreach (var line in lines)
                    {
                        // The id is read from the decoded text, but lines that do not match are
                        // written back still encoded, exactly as stored.
                        var parsed = int.TryParse(Decode(line).Split(StorageSeparator)[SheduleIdIndex], out var id);
                        sw.WriteLine(parsed && id == row.SheduleId ? Encode(ToLine(row)) : line);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Instance.WriteError(e);
            }
        }

        public void Delete(int id)
        {
            try
            {
                // All the lines are held in memory before the StreamWriter below truncates the
                // file.
                var lines = System.IO.File.ReadAllLines(FileFullPath);
                using (var sw = new StreamWriter(FileFullPath, false))
                {
                    foreach (var line in lines)
                    {
                        // For example, schedules 1, 2 and 3 with id 2 leave the lines for 1 and 3,
                        // in their original order.
                        if (!int.TryParse(Decode(line).Split(StorageSeparator)[SheduleIdIndex], out var i) || i != id)
                        {
                            sw.WriteLine(line);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Instance.WriteError(e);
            }
        }
    }
}
