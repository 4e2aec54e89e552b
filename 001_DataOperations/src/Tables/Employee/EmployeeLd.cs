/*
 * Keeps employees in a text file, one line each, with six '|'-separated fields: employee id, name,
 * user id, shedule id, department id and rang id, in the order of the index constants. Retrieve
 * decodes and parses each line into an EmployeeRow, and Save appends a line. Edit and Delete read
 * all lines and rewrite the file, matching on the first field.
 */
using System;
using Logs;
using DataOperations.Interfaces.Tables;
using System.IO;
using static DataOperations.Tables.MyData;

namespace DataOperations.Tables.Employee
{
    public class EmployeeLd : Ld, iEmployee
    {
        /// <summary>
        /// Field positions used for reading; Save and Edit build lines in this same order.
        /// </summary>
        private const int EmployeeIdIndex = 0;
        private const int NameIndex  = 1;
        private const int UserIdIndex = 2;
        private const int SheduleIdIndex = 3;
        private const int DepartmentIdIndex = 4;
        private const int RangIdIndex = 5;
        public EmployeeLd(FileInfo file) : base(file)
        {
        }

        /// <summary>
        /// All five ids go through int.Parse, so the first bad line ends the read. "7|Ann|12|2|1|3"
        /// loads fully. A name containing '|', as in "7|A|B|12|2|1|3", puts "B" at UserIdIndex;
        /// int.Parse throws, the error is logged and only earlier rows come back. Lines with fewer
        /// than six fields fail the same way.
        /// </summary>
        public EmployeeDataTable Retrieve()
        {
            var res = new EmployeeDataTable();
            try
            {
                using (var sr = File.OpenText())
                {
                    while (!sr.EndOfStream)
                    {
                        var emplRow = res.NewEmployeeRow();
                        var decodedLine = Decode(sr.ReadLine()).Split('|');
                        emplRow.EmployeeId = int.Parse(decodedLine[EmployeeIdIndex]);
                        emplRow.UserId = int.Parse(decodedLine[UserIdIndex]);
                        emplRow.SheduleId = int.Parse(decodedLine[SheduleIdIndex]);
                        emplRow.DepartmentId = int.Parse(decodedLine[DepartmentIdIndex]);
                        emplRow.RangId = int.Parse(decodedLine[RangIdIndex]);
                        emplRow.Name = decodedLine[NameIndex];

                        res.AddEmployeeRow(emplRow);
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
        /// A null row is ignored. Ids are not checked, so repeated saves add duplicate lines that
        /// Edit and Delete then handle together.
        /// </summary>
        public void Save(EmployeeRow row)
        {
            try
            {                
                if (row == null) return;

                var sw = File.AppendText();
                var encodedEmpl = row.EmployeeId + "|" + row.Name + "|" + row.UserId + "|" + row.SheduleId + "|" + row.DepartmentId + "|" + row.RangId;

                sw.WriteLine(encodedEmpl);
                sw.Close();
            }
            catch (Exception e)
            {
                ErrorLog.Instance.WriteError(e);
            }
        }

        /// <summary>
        /// Each matching line is replaced with all six fields of row, so the caller must pass a
        /// fully filled row. No line is added when the id is absent.
        /// </summary>
        public void Edit(EmployeeRow row)
        {
            try
            {
                // All lines are read first because the writer below truncates the file; a line whose
                // id does not parse is written back as it is.
                var lines = System.IO.File.ReadAllLines(FileFullPath);
                using (var sw = new StreamWriter(FileFullPath, false))
                {
                    foreach (var line in lines)
                    {
                        if (int.TryParse(line.Split('|')[EmployeeIdIndex], out var id) && id == row.EmployeeId)
                        {                           
                            sw.WriteLine(row.EmployeeId + "|" + row.Name + "|" + row.UserId + "|" + row.SheduleId + "|" + row.DepartmentId + "|" + row.RangId);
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
        /// Delete(7) on lines with ids 5, 7 and 7 leaves only the line with id 5.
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
                        if (!int.TryParse(line.Split('|')[EmployeeIdIndex], out var i) || i != id)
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
