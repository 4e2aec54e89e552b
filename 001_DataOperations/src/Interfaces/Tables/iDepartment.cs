/*
 * Storage contract for departments: read the whole table, save a row, edit a row, delete by id.
 */
using static DataOperations.Tables.MyData;

namespace DataOperations.Interfaces.Tables
{
    public interface iDepartment
    {
        DepartmentDataTable Retrieve();
        void Save(DepartmentRow row);
        void Edit(DepartmentRow row);
        void Delete(int id);
    }
}
