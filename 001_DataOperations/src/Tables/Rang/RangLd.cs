/*
 * Keeps rank rows in a text file, one id|name line each, through the inherited File, FileFullPath
 * and Decode members. Retrieve fills a fresh RangDataTable line by line, and Save appends one
 * line. Edit and Delete read every line, then truncate the file and write the lines back,
 * replacing or skipping those with a matching id. Each method catches exceptions and logs them
 * through ErrorLog instead of throwing.
 */
using System;
using Logs;
using DataOperations.Interfaces.Tables;
using System.IO;
using static DataOperations.Tables.MyData;

namespace DataOperations.Tables.Rang
{
    /// <summary>
    /// Ranks stored one per line as id|name.
    /// </summary>
    public class RangLd : Ld, iRang
    {
        private const int RangIdIndex = 0;
        private const int NameIndex = 1;

        public RangLd(FileInfo file) : base(file)
        {
        }

        /// <summary>
        /// The try surrounds the whole loop, so the first line that fails to parse ends the load,
        /// and the rows read before it are returned.
        /// </summary>
        public RangDataTable Retrieve()
        {
            var res = new RangDataTable();
            try
            {
                using (var sr = File.OpenText())
                {
                    while (!sr.EndOfStream)
                    {
                        var rangRow = res.NewRangRow();
                        var decodedLine = Decode(sr.ReadLine()).Split('|');

                        // The explicit id replaces the generated one; a repeated id makes
                        // AddRangRow throw, which ends the load.
                        rangRow.Id = int.Parse(decodedLine[RangIdIndex]);
                        // E.g. "2|Engineer" gives Id 2, Name "Engineer"; text after a second '|' in a
                        // name is lost.
                        rangRow.Name = decodedLine[NameIndex];

                        res.AddRangRow(rangRow);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Instance.WriteError(e);
            }
            return res;
        }

        public void Save(RangRow row)
        {
            try
            {
                if (row == null) return;

                var sw = File.AppendText();
                // A null row writes nothing; otherwise the row becomes a single line, so Id 3 with
                // Name "Clerk" gives "3|Clerk".
                var encodedRang = row.Id + "|" + row.Name;

                sw.WriteLine(encodedRang);
                sw.Close();
            }
            catch (Exception e)
            {
                ErrorLog.Instance.WriteError(e);
            }
        }

        public void Edit(RangRow row)
        {
            try
            {
                // The lines are read before the writer truncates the file; a line whose id does not
                // parse is written back as it is.
                var lines = System.IO.File.ReadAllLines(FileFullPath);
                using (var sw = new StreamWriter(FileFullPath, false))
                {
                    foreach (var line in lines)
                    {
                        // Every line with the row's id is replaced, so duplicate ids all take the
                        // new name.
                        if (int.TryParse(line.Split('|')[RangIdIndex], out var id) && id == row.Id)
                        {
                            sw.WriteLine(row.Id + "|" + row.Name);
                        }
                        else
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

        public void Delete(int id)
        {
            try
            {
                var lines = System.IO.File.ReadAllLines(FileFullPath);
                // A line whose id does not parse is kept, like any other id.
                using (var sw = new StreamWriter(FileFullPath, false))
                {
                    foreach (var line in lines)
                    {
                        if (!int.TryParse(line.Split('|')[RangIdIndex], out var i) || i != id)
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
