/*
 * Describes one timesheet day: its eTimeSheetsDayType, worked hours, and actual start and end
 * times.
 */
using System;
using DataOperations.Enumerables;

namespace DataOperations.Containers
{
    public class TimeSheetsWorkDayContainer
    {
        public eTimeSheetsDayType DayType { get; set; }
        public double WorkHours { get; set; }
        public DateTime StartFact { get; set; }
        public DateTime EndFact { get; set; }
    }
}
