/*
 * Shedule storage contract: whole-table read plus save, edit and delete by id.
 */
using static DataOperations.Tables.MyData;

namespace DataOperations.Interfaces.Tables
{
    public interface iShedule
    {
        SheduleDataTable Retrieve();
        void Save(SheduleRow row);
        void Edit(SheduleRow row);
        void Delete(int id);
    }
}
