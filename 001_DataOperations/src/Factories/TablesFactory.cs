/*
 * Abstract factory for the six table stores, with LdTablesFactory making the file-backed ones.
 * LdTablesFactory fixes its directory once in the constructor. Each Create call joins that
 * directory with a fixed file name into a new FileInfo and wraps it in a new store object, so two
 * calls give two separate objects over the same file. WareboxFactory chooses this concrete factory
 * for the Ld connection type.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DataOperations.Interfaces.Tables;
using DataOperations.Tables.Employee;
using DataOperations.Tables.Record;
using DataOperations.Tables.Shedule;
using DataOperations.Tables.WorkDay;
using Logs;
using Utils;
using DataOperations.Tables.Department;
using DataOperations.Tables.Rang;

namespace DataOperations.Factories
{
    public abstract class TablesFactory
    {
        public abstract iRecord CreateRecordTable();
        public abstract iEmployee CreateEmployeeTable();
        public abstract iShedule CreateSheduleTable();
        public abstract iWorkDay CreateWorkDayTable();
        public abstract iDepartment CreateDepartmentTable();
        public abstract iRang CreateRangTable();
    }

    public class LdTablesFactory : TablesFactory
    {
        /// <summary>
        /// Paths are built by plain concatenation. A configured directory must therefore end in a
        /// backslash: "C:\data\" plus "employees" gives C:\data\employees, but "C:\data" gives
        /// C:\dataemployees.
        /// </summary>
        private readonly string _directory;

        private readonly string _logFileName = "data";
        private readonly string _sheduleFileName = "shedules";
        private readonly string _employeeFileName = "employees";
        private readonly string _workDayFileName = "workdays";
        private readonly string _departmentFileName = "departments";
        private readonly string _rangFileName = "rangs";

        public LdTablesFactory()
        {
            // The setting is read once here, so later changes to the Ld path do not reach an
            // existing factory. A null or empty value falls back to a FingerPrints\tables folder
            // under the ApplicationData special folder.
            if (string.IsNullOrEmpty(AppConfig.Instance.GetLdPath()))
                _directory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\FingerPrints\tables\";
            else
                _directory = AppConfig.Instance.GetLdPath();
        }


        /// <summary>
        /// Records are kept in the file named data.
        /// </summary>
        public override iRecord CreateRecordTable()
        {
            return new RecordLd(new FileInfo(_directory + _logFileName));
        }
        public override iEmployee CreateEmployeeTable()
        {
            return new EmployeeLd(new FileInfo(_directory + _employeeFileName));
        }
        public override iShedule CreateSheduleTable()
        {
            return new SheduleLd(new FileInfo(_directory + _sheduleFileName));
        }

        public override iWorkDay CreateWorkDayTable()
        {
            return new WorkDayLd(new FileInfo(_directory + _workDayFileName));
        }
        public override iDepartment CreateDepartmentTable()
        {
            return new DepartmentLd(new FileInfo(_directory + _departmentFileName));
        }
        public override iRang CreateRangTable()
        {
            return new RangLd(new FileInfo(_directory + _rangFileName));
        }
    }
}
