/*
 * Contract for rang storage, with a whole-table read plus save, edit and delete by id.
 */
using static DataOperations.Tables.MyData;

namespace DataOperations.Interfaces.Tables
{
    public interface iRang
    {
        RangDataTable Retrieve();
        void Save(RangRow row);
        void Edit(RangRow row);
        void Delete(int id);
    }
}
