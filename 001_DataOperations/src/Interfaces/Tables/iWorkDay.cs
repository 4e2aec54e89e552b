/*
 * Work days are only saved or removed per shedule; the contract has no per-row edit.
 */
using static DataOperations.Tables.MyData;

namespace DataOperations.Interfaces.Tables
{
    public interface iWorkDay
    {
        WorkDayDataTable Retrieve();
        void Save(WorkDayRow row);
        void DeleteBySheduleId(int id);
    }
}
