/*
 * The same whole-table read and per-row save, edit and delete contract, for employees.
 */
using static DataOperations.Tables.MyData;

namespace DataOperations.Interfaces.Tables
{
    public interface iEmployee
    {
        EmployeeDataTable Retrieve();
        void Save(EmployeeRow row);
        void Edit(EmployeeRow row);
        void Delete(int id);
    }
}
