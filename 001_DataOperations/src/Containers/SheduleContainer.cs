/*
 * Holds a shedule's id, name, start date and template flag, copied from values or a SheduleRow.
 */
using System;
using static DataOperations.Tables.MyData;

namespace DataOperations.Containers
{
    public class SheduleContainer
    {
        public int SheduleId;
        public string Name;
        public DateTime Start;
        public bool IsTemplate;
        public SheduleContainer()
        {
            Empty();
        }
        public SheduleContainer(int sheduleId, string name, DateTime start, bool isTemplate)
        {
            SheduleId = sheduleId;
            Name = name;
            Start = start;
            IsTemplate = isTemplate;
        }
        public SheduleContainer(SheduleRow row)
        {
            SheduleId = row.SheduleId;
            Name = row.Name;
            Start = row.Start;
            IsTemplate = row.IsTemplate;
        }

        /// <summary>
        /// Resets to id 0, an empty name and no template flag. Start becomes today's local date at
        /// midnight, so it depends on when Empty runs.
        /// </summary>
        public void Empty()
        {
            SheduleId = 0;
            Name = "";
            Start = DateTime.Now.Date;
            IsTemplate = false;
        }
    }
}
