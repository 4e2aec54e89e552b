/*
 * Classifies a timesheet day; Attendance, the first member, is the default value.
 */
namespace DataOperations.Enumerables
{
    public enum eTimeSheetsDayType
    { 
        Attendance,
        Pass,
        Weekend
    }
}
