/*
 * Builds a three-day cycle in the constructor (a day shift, a night shift that crosses midnight,
 * and a weekend), one employee with user id 7, and five imported punches. It then reconnects, so
 * the reports read only what was stored. The tests check the monthly timesheet, the lateness
 * totals and the per-day details for that one employee.
 */
using System;
using System.Linq;
using DataOperations.Containers;
using Xunit;

namespace Tests
{
    /// <summary>
    /// March 2026 on a cycle from the 2nd: a day 08:00-17:00, a night 20:00-08:00, a weekend. The
    /// employee is 10 minutes late on the 2nd, leaves the night of the 3rd half an hour early,
    /// misses the 5th and punches once on the night of the 6th.
    /// </summary>
    public class ReportTests : LdTest
    {
        /// <summary>
        /// The id that SaveEmployee returned, needed by the details report.
        /// </summary>
        private readonly int _employeeId;

        public ReportTests()
        {
            // The last argument false makes this a personal shedule rather than a template.
            var shedule = new SheduleContainer(0, "Сутки", new DateTime(2026, 3, 2), false);
            shedule.SheduleId = Pool.SaveShedule(shedule);
            SaveWorkDay(shedule.SheduleId, 8, 17, false, false);
            // The night's end hour 8 is below its start hour 20; with isLongDay set, the shift
            // ends the next morning.
            SaveWorkDay(shedule.SheduleId, 20, 8, false, true);
            SaveWorkDay(shedule.SheduleId, 8, 17, true, false);
            _employeeId = Pool.SaveEmployee(new EmployeeContainer(0, "Иванов", 7, shedule.SheduleId, 0, 0));
            // The punches pair up as a day shift on the 2nd (10 minutes late), a night from the
            // 3rd to the 4th (30 minutes early), and a single punch on the night of the 6th.
            Import(Export("7 Ivanov 2026-03-02 08:10:00", "7 Ivanov 2026-03-02 17:00:00", "7 Ivanov 2026-03-03 19:50:00",
                "7 Ivanov 2026-03-04 07:30:00", "7 Ivanov 2026-03-06 20:00:00"));
            Reconnect();
        }

        private void SaveWorkDay(int sheduleId, int start, int end, bool isWeekend, bool isLongDay)
        {
            Pool.SaveWorkDay(new WorkDayContainer(0, sheduleId, new DateTime(2026, 3, 2, start, 0, 0),
                new DateTime(2026, 3, 2, end, 0, 0), isWeekend, isLongDay));
        }

        [Fact]
        public void TheTimesheetCreditsEachShiftToItsOwnDay()
        {
            // Each day of the month is a key in the single employee's map. Hours equal the planned
            // shift length, 9 for the day shift and 12 for the night, not the time worked. The
            // night of the 3rd is credited to the 3rd, and even the single punch on the 6th counts
            // 12.
            var days = Pool.GetAttendancesByMonth(2026, 3).Single().Value;
            Assert.Equal(30, days.Count);
            Assert.Equal(new[] { "Attendance 9", "Attendance 12", "Weekend 0", "Pass 0", "Attendance 12" },
                Enumerable.Range(2, 5).Select(day => days[day].DayType + " " + days[day].WorkHours));
        }

        [Fact]
        public void TheLatenessTotalsCountLateEarlyUndeterminedAndMissedDays()
        {
            var lates = Pool.GetLatesByMonth(2026, 3).Single().Value;
            // One late day, one early leave and one undetermined day with a single punch; the rest
            // of the month's unworked shifts count as absent.
            Assert.Equal(new[] { 1, 1, 1, 17 }, new[] { lates.LateQuantity, lates.EarlyQuantity, lates.Undetermined, lates.Absent });
            // Lateness is in hours: 10 minutes gives 10/60, and the 30-minute early leave gives
            // 0.5.
            Assert.Equal(10 / 60.0, lates.LateHours, 6);
            Assert.Equal(0.5, lates.EarlyHours, 6);
        }

        [Fact]
        public void TheDetailsListWorkedAndMissedWorkingDaysButNoWeekend()
        {
            var details = Pool.GetDetailsByWorkerInMonth(2026, 3, _employeeId);
            // Only working days are listed, so the weekend on the 4th is skipped between the 3rd
            // and the 5th.
            Assert.Equal(20, details.Count);
            Assert.Equal(new[] { 2, 3, 5, 6 }, details.Take(4).Select(d => d.Date.Day));
            Assert.Equal(TimeSpan.FromMinutes(10), details[0].Late);
            Assert.Null(details[0].Early);
            Assert.Equal(TimeSpan.FromMinutes(30), details[1].Early);
            // The night shift's end punch on the 4th belongs to the 3rd's detail.
            Assert.Equal(new DateTime(2026, 3, 4, 7, 30, 0), details[1].EndFact);
            // The missed 5th has no start at all, while the 6th has a start but no end; both are
            // undetermined.
            Assert.True(details[2].IsUndetermind && details[2].StartFact == null);
            Assert.True(details[3].IsUndetermind && details[3].StartFact != null);
        }
    }
}
