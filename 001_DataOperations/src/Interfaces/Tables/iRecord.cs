/*
 * Record storage saves whole RecordDataTables and adds LockData, which returns a bool, and
 * UnlockData.
 */
using static DataOperations.Tables.MyData;

namespace DataOperations.Interfaces.Tables
{
    public interface iRecord
    {
        RecordDataTable Retrieve();
        void Save(RecordDataTable data);
        bool LockData();
        void UnlockData();
        RecordDataTable CheckConsistency(RecordDataTable data);
    }
}
