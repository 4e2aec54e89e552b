/*
 * Holds one work day of a shedule: its id, start, end, and weekend and long-day flags, copied from
 * values or a WorkDayRow.
 */
using System;
using static DataOperations.Tables.MyData;

namespace DataOperations.Containers
{
    public class WorkDayContainer
    {
        public int WorkDayId;
        public int SheduleId;
        public DateTime Start;
        public DateTime End;
        public bool IsWeekend;
        public bool IsLongDay;
        public WorkDayContainer()
        {
            Empty();
        }
        public WorkDayContainer(int workDayId, int sheduleId, DateTime start, DateTime end, bool isWeekend, bool isLongDay)
        {
            WorkDayId = workDayId;
            SheduleId = sheduleId;
            Start = start;
            End = end;
            IsWeekend = isWeekend;
            IsLongDay = isLongDay;
        }
        public WorkDayContainer(WorkDayRow row)
        {
            WorkDayId = row.WorkdayId;
            SheduleId = row.SheduleId;
            Start = row.Start;
            End = row.End;
            IsWeekend = row.IsWeekend;
            IsLongDay = row.IsLongDay;
        }

        /// <summary>
        /// Unlike SheduleContainer.Empty, Start and End keep the current time of day. They come
        /// from two separate DateTime.Now reads, so End can be a few ticks later than Start.
        /// </summary>
        public void Empty()
        {
            WorkDayId = 0;
            SheduleId = 0;
            Start = DateTime.Now;
            End = DateTime.Now;
            IsWeekend = false;
            IsLongDay = false;
        }
    }
}
