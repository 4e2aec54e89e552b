/*
 * Registers each configured storage with WareboxPool, imports a device export into the pool, then
 * prints a report for the month of the last record. For each employee it prints the number of
 * Attendance days and the work hours summed over all that employee's days, plus late and early
 * figures when the pool has them.
 */
using System;
using System.IO;
using System.Linq;
using DataOperations;
using DataOperations.Enumerables;
using DataOperations.Factories;
using Utils;

namespace Example
{
    /// <summary>
    /// Connects the configured storages, imports a device export file and prints the month of
    /// its last record.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var connections = AppConfig.Instance.GetConntections();
            for (var i = 0; i < connections.Count; i++)
            {
                // The first storage in the list gets the highest priority.
                var warebox = WareboxFactory.Instance.Connect(connections[i], connections.Count - i);
                // Connect can return null; such a connection is skipped and never registered.
                if (warebox != null)
                {
                    WareboxPool.Instance.Register(warebox);
                }
            }

            // A path given as the first argument is opened directly; with no arguments, the stream
            // comes from the result of ImportSelected.
            var stream = args.Length > 0
                ? File.OpenRead(args[0])
                : FileObjectFactory.Instance.ImportSelected().GetFileStream();
            WareboxPool.Instance.ImportData(stream);

            var last = WareboxPool.Instance.GetLastRecord();
            var lates = WareboxPool.Instance.GetLatesByMonth(last.Year, last.Month);
            Console.WriteLine("Табель за {0:MM.yyyy}", last);
            foreach (var employee in WareboxPool.Instance.GetAttendancesByMonth(last.Year, last.Month))
            {
                var days = employee.Value.Values.Count(day => day.DayType == eTimeSheetsDayType.Attendance);
                var hours = employee.Value.Values.Sum(day => day.WorkHours);
                Console.WriteLine("{0} (id {1}): дней {2}, часов {3}", employee.Key.Name, employee.Key.UserId, days, hours);
                // The match is by EmployeeId; when none exists, FirstOrDefault gives a default
                // pair whose Value is null, and the late line is not printed.
                var late = lates.FirstOrDefault(pair => pair.Key.EmployeeId == employee.Key.EmployeeId).Value;
                if (late != null)
                {
                    Console.WriteLine("  опозданий {0} ({1:0.##} ч), ранних уходов {2} ({3:0.##} ч), неопределённых {4}, пропусков {5}",
                        late.LateQuantity, late.LateHours, late.EarlyQuantity, late.EarlyHours, late.Undetermined, late.Absent);
                }
            }
        }
    }
}
