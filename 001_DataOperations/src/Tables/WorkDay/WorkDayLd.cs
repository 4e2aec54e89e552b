/*
 * Stores work day rows in a text file, one encoded line per day, through the inherited File,
 * FileFullPath, Encode and Decode members. Retrieve decodes and parses every line into a fresh
 * WorkDayDataTable, and Save appends one row. DeleteBySheduleId reads all lines, truncates the
 * file and writes back the lines of other schedules. Errors are caught and logged rather than
 * thrown.
 */
using System;
using System.Globalization;
using System.Linq;
using Logs;
using DataOperations.Interfaces.Tables;
using System.IO;
using static DataOperations.Tables.MyData;

namespace DataOperations.Tables.WorkDay
{
    /// <summary>
    /// Work days stored one per line as workdayId|sheduleId|start|end|isWeekend|isLongDay, in the
    /// order they were saved, which is the order of a schedule's cycle.
    /// </summary>
    public class WorkDayLd : Ld, iWorkDay
    {
        /// <summary>
        /// These are the field positions of a decoded line; Save writes the fields in this same
        /// order.
        /// </summary>
        private const int WorkdayIdIndex = 0;
        private const int SheduleIdIndex = 1;
        private const int StartIndex = 2;
        private const int EndIndex = 3;
        private const int IsWeekendIndex = 4;
        private const int IsLongDayIndex = 5;

        public WorkDayLd(FileInfo file) : base(file)
        {
        }

        /// <summary>
        /// Stops at the first bad line; earlier rows are kept and the error logged.
        /// </summary>
        public WorkDayDataTable Retrieve()
        {
            var res = new WorkDayDataTable();
            try
            {
                using (var sr = File.OpenText())
                {
                    while (!sr.EndOfStream)
                    {
                        var workDayRow = res.NewWorkDayRow();
                        var decodedLine = Decode(sr.ReadLine()).Split(StorageSeparator);
                        // Stored ids replace the generated ones; a repeated WorkdayId makes
                        // AddWorkDayRow throw, which ends the load.
                        workDayRow.WorkdayId = int.Parse(decodedLine[WorkdayIdIndex]);
                        workDayRow.SheduleId = int.Parse(decodedLine[SheduleIdIndex]);
                        // Start and End must match DateFormat exactly, because Save writes them in
                        // that format with the invariant culture.
                        workDayRow.Start = DateTime.ParseExact(decodedLine[StartIndex], DateFormat, CultureInfo.InvariantCulture);
                        workDayRow.End = DateTime.ParseExact(decodedLine[EndIndex], DateFormat, CultureInfo.InvariantCulture);
                        workDayRow.IsWeekend = bool.Parse(decodedLine[IsWeekendIndex]);
                        workDayRow.IsLongDay = bool.Parse(decodedLine[IsLongDayIndex]);

                        res.AddWorkDayRow(workDayRow);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorLog.Instance.WriteError(e);
            }
            return res;
        }

        public void Save(WorkDayRow row)
        {
            try
            {
                // A null row writes nothing; a new day goes after all saved lines, so it comes
                // last in its schedule's cycle.
                if (row == null) return;

                using (var sw = File.AppendText())
                {
                    sw.WriteLine(Encode(row.WorkdayId + "|" + row.SheduleId + "|" +
                        row.Start.ToString(DateFormat, CultureInfo.InvariantCulture) + "|" +
                        row.End.ToString(DateFormat, CultureInfo.InvariantCulture) + "|" +
                        row.IsWeekend + "|" + row.IsLongDay));
                }
            }
            catch (Exception e)
            {
                ErrorLog.Instance.WriteError(e);
            }
        }

        /// <summary>
        /// Rewrites the file without the days of the given schedule; the others, and lines with no
        /// schedule id that parses, keep their order.
        /// </summary>
        public void DeleteBySheduleId(int id)
        {
            try
            {
                // The lines are read before the writer truncates the file.
                var lines = System.IO.File.ReadAllLines(FileFullPath);
                using (var sw = new StreamWriter(FileFullPath, false))
                {
                    foreach (var line in lines)
                    {
                        // ElementAtOrDefault yields null for a line with fewer than two fields,
                        // and int.TryParse of null returns false, so such a line is kept instead
                        // of causing an exception. For example, with id 4, a line whose schedule
                        // id is 4 is dropped and one whose schedule id is 5 is kept.
                        if (!int.TryParse(Decode(line).Split(StorageSeparator).ElementAtOrDefault(SheduleIdIndex), out var i) || i != id)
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
