/*
 * Collects counts and hour totals of late arrivals and early leavings, plus Undetermined and
 * Absent counts.
 */
namespace DataOperations.Containers
{
    public class LateContainer
    {
        public int LateQuantity { get; set; }
        public double LateHours { get; set; }
        public int EarlyQuantity { get; set; }
        public double EarlyHours { get; set; }
        public int Undetermined { get; set; }
        public int Absent { get; set; }
    }
}
