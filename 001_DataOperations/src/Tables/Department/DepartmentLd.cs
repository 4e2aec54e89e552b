/*
 * Keeps departments in a text file with one "id|name" line each. Retrieve passes every line
 * through the base class's Decode before splitting. Save, Edit and Delete write and match lines as
 * they stand. Edit and Delete read all lines and then rewrite the whole file.
 */
using System;
using Logs;
using DataOperations.Interfaces.Tables;
using System.IO;
using static DataOperations.Tables.MyData;

namespace DataOperations.Tables.Department
{
    public class DepartmentLd : Ld, iDepartment
    {
        private const int DepartmentIdIndex = 0;
        private const int NameIndex = 1;

        public DepartmentLd(FileInfo file) : base(file)
        {
        }

        /// <summary>
        /// Reads until end of stream. Any error, such as a missing file, a non-numeric id or a line
        /// without '|', is logged and stops reading, yet the rows already added are still returned.
        /// "3|Sales|East" yields Id 3 and Name "Sales", since only the first two fields are used.
        /// </summary>
        public DepartmentDataTable Retrieve()
        {
            var res = new DepartmentDataTable();
            try
            {
                using (var sr = File.OpenText())
                {
                    while (!sr.EndOfStream)
                    {
                        var departRow = res.NewDepartmentRow();
                        var decodedLine = Decode(sr.ReadLine()).Split('|');

                        departRow.Id = int.Parse(decodedLine[DepartmentIdIndex]);
                        departRow.Name = decodedLine[NameIndex];

                        res.AddDepartmentRow(departRow);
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
        /// A null row is ignored. Ids are not checked, so saving id 3 twice leaves two lines, which
        /// Edit then replaces together and Delete removes together.
        /// </summary>
        public void Save(DepartmentRow row)
        {
            try
            {
                if (row == null) return;

                var sw = File.AppendText();
                var encodedDepartment = row.Id + "|" + row.Name;

                sw.WriteLine(encodedDepartment);
                sw.Close();
            }
            catch (Exception e)
            {
                ErrorLog.Instance.WriteError(e);
            }
        }

        /// <summary>
        /// Rewrites every line whose id matches. If none matches, the file is written back
        /// unchanged and the row is not added. A missing file makes ReadAllLines throw before
        /// anything is written, and the error is logged.
        /// </summary>
        public void Edit(DepartmentRow row)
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
                        if (int.TryParse(line.Split('|')[DepartmentIdIndex], out var id) && id == row.Id)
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

        /// <summary>
        /// With lines "1|A" and "2|B", Delete(2) leaves only "1|A".
        /// </summary>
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
                        if (!int.TryParse(line.Split('|')[DepartmentIdIndex], out var i) || i != id)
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
