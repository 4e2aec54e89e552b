/*
 * Defines an in-memory DataSet of six typed tables, each with a typed row class whose properties
 * read and write columns through fields kept on the owning table. A generic base table sets the
 * table name, adds columns and can add an int key numbered from 1 that also becomes the primary
 * key. Each concrete table overrides NewRowFromBuilder so that NewRow yields its own row class,
 * which the typed New, Add, Remove and Find helpers cast to. The data set constructor adds all six
 * tables, then three relations without constraints, which the row classes follow to get their
 * child rows. The tables can also be created on their own, without a MyData.
 */
using System;
using System.Data;

namespace DataOperations.Tables
{
    /// <summary>
    /// Typed data set of the six tables, written by hand with only the members the code calls.
    /// </summary>
    public class MyData : DataSet
    {
        /// <summary>
        /// Each name is used both to add a relation in the constructor and, in a row class, to look
        /// that relation up through GetChildRows, so the two always agree.
        /// </summary>
        private const string EmployeeSheduleRelation = "Employee_Shedule";
        private const string EmployeeRecordRelation = "Employee_Record";
        private const string SheduleWorkDayRelation = "Shedule_WorkDay";

        /// <summary>
        /// Each instance owns six tables created along with it; the constructor adds these same
        /// objects to Tables, so the typed properties and the Tables collection reach the same
        /// rows.
        /// </summary>
        public RecordDataTable Record { get; } = new RecordDataTable();
        public EmployeeDataTable Employee { get; } = new EmployeeDataTable();
        public SheduleDataTable Shedule { get; } = new SheduleDataTable();
        public WorkDayDataTable WorkDay { get; } = new WorkDayDataTable();
        public DepartmentDataTable Department { get; } = new DepartmentDataTable();
        public RangDataTable Rang { get; } = new RangDataTable();

        public MyData()
        {
            DataSetName = "MyData";
            // The tables must belong to the data set before the relations below are added, because
            // Relations.Add rejects a relation whose tables are outside it.
            Tables.AddRange(new DataTable[] { Record, Employee, Shedule, WorkDay, Department, Rang });
            // No constraints: employees share schedules, and a user id stands in many records.
            Relations.Add(new DataRelation(EmployeeSheduleRelation, Employee.SheduleIdColumn, Shedule.SheduleIdColumn, false));
            // Employee is the parent here too, so GetRecordRows returns every record whose UserId
            // equals the employee's; with the last argument false no foreign key is added, and
            // records of unknown users stay in Record.
            Relations.Add(new DataRelation(EmployeeRecordRelation, Employee.UserIdColumn, Record.UserIdColumn, false));
            // A schedule's work days are its child rows: GetWorkDayRows yields every WorkDay row
            // whose SheduleId equals the schedule's.
            Relations.Add(new DataRelation(SheduleWorkDayRelation, Shedule.SheduleIdColumn, WorkDay.SheduleIdColumn, false));
        }

        /// <summary>
        /// Common part of the tables: typed rows, and an id column that the table numbers from 1.
        /// </summary>
        public abstract class MyDataTable<TRow> : TypedTableBase<TRow> where TRow : DataRow
        {
            /// <summary>
            /// Only sets TableName; each subclass constructor body runs after this and adds the
            /// columns.
            /// </summary>
            protected MyDataTable(string name)
            {
                TableName = name;
            }

            /// <summary>
            /// Returns the column it adds so that a subclass can keep it in a readonly field, which
            /// the row properties index by instead of looking up column names.
            /// </summary>
            protected DataColumn AddColumn(string name, Type type)
            {
                return Columns.Add(name, type);
            }

            /// <summary>
            /// Makes an int column that NewRow fills with 1, 2, 3 and so on, and sets it as the
            /// only primary key. Rows.Find then takes one value, and adding a second row with the
            /// same id throws a ConstraintException. A value assigned explicitly, as the file
            /// stores do, replaces the generated one.
            /// </summary>
            protected DataColumn AddIdColumn(string name)
            {
                var column = AddColumn(name, typeof(int));
                column.AutoIncrement = true;
                column.AutoIncrementSeed = 1;
                column.AutoIncrementStep = 1;
                PrimaryKey = new[] { column };
                return column;
            }

            /// <summary>
            /// Tells DataTable which class its rows are; it has to agree with the class that
            /// NewRowFromBuilder creates, because the casts in the typed helpers rely on it.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TRow);
            }
        }

        /// <summary>
        /// Record rows have no generated id: a record is identified by its date and user id
        /// together.
        /// </summary>
        public class RecordDataTable : MyDataTable<RecordRow>
        {
            public readonly DataColumn UserIdColumn;
            public readonly DataColumn UserDeviceNameColumn;
            public readonly DataColumn DateColumn;

            public RecordDataTable() : base("Record")
            {
                UserIdColumn = AddColumn("UserId", typeof(int));
                UserDeviceNameColumn = AddColumn("UserDeviceName", typeof(string));
                DateColumn = AddColumn("Date", typeof(DateTime));
                // The key lists Date before UserId, which is the order FindByDateUserId passes its
                // values in. As key columns they reject nulls, and two records for the same user
                // at the same instant cannot both be added.
                PrimaryKey = new[] { DateColumn, UserIdColumn };
            }

            /// <summary>
            /// NewRow calls this, so every row the table creates is a RecordRow; the cast in
            /// NewRecordRow depends on it.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new RecordRow(builder);
            }

            /// <summary>
            /// The row stays detached until AddRecordRow; both key columns must be set first,
            /// because Rows.Add rejects a null date or user id.
            /// </summary>
            public RecordRow NewRecordRow()
            {
                return (RecordRow)NewRow();
            }

            public void AddRecordRow(RecordRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Returns null when no row has that pair; for example, FindByDateUserId(d, 5) matches
            /// only the row with user 5 and exactly date d.
            /// </summary>
            public RecordRow FindByDateUserId(DateTime date, int userId)
            {
                return (RecordRow)Rows.Find(new object[] { date, userId });
            }
        }

        /// <summary>
        /// The properties cast the stored value straight to their type, so reading a column that
        /// still holds DBNull throws InvalidCastException.
        /// </summary>
        public class RecordRow : DataRow
        {
            private readonly RecordDataTable _table;

            /// <summary>
            /// The builder ties the row to its table before this body runs, so Table is already
            /// set; the cached table gives every property its column field.
            /// </summary>
            internal RecordRow(DataRowBuilder builder) : base(builder)
            {
                _table = (RecordDataTable)Table;
            }

            public int UserId
            {
                get => (int)this[_table.UserIdColumn];
                set => this[_table.UserIdColumn] = value;
            }

            public string UserDeviceName
            {
                get => (string)this[_table.UserDeviceNameColumn];
                set => this[_table.UserDeviceNameColumn] = value;
            }

            public DateTime Date
            {
                get => (DateTime)this[_table.DateColumn];
                set => this[_table.DateColumn] = value;
            }
        }

        /// <summary>
        /// Each employee gets a generated EmployeeId; UserId, SheduleId, DepartmentId and RangId
        /// are plain int columns that only hold the id values of other rows.
        /// </summary>
        public class EmployeeDataTable : MyDataTable<EmployeeRow>
        {
            public readonly DataColumn EmployeeIdColumn;
            public readonly DataColumn NameColumn;
            public readonly DataColumn UserIdColumn;
            public readonly DataColumn SheduleIdColumn;
            public readonly DataColumn DepartmentIdColumn;
            public readonly DataColumn RangIdColumn;

            public EmployeeDataTable() : base("Employee")
            {
                EmployeeIdColumn = AddIdColumn("EmployeeId");
                NameColumn = AddColumn("Name", typeof(string));
                // UserId is the value the Employee_Record relation matches against Record.UserId;
                // it is not this table's key.
                UserIdColumn = AddColumn("UserId", typeof(int));
                SheduleIdColumn = AddColumn("SheduleId", typeof(int));
                DepartmentIdColumn = AddColumn("DepartmentId", typeof(int));
                RangIdColumn = AddColumn("RangId", typeof(int));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new EmployeeRow(builder);
            }

            public EmployeeRow NewEmployeeRow()
            {
                return (EmployeeRow)NewRow();
            }

            public void AddEmployeeRow(EmployeeRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Rows.Remove takes the row out of the table at once instead of marking it deleted, so
            /// it does not appear among pending changes.
            /// </summary>
            public void RemoveEmployeeRow(EmployeeRow row)
            {
                Rows.Remove(row);
            }

            public EmployeeRow FindByEmployeeId(int employeeId)
            {
                return (EmployeeRow)Rows.Find(employeeId);
            }
        }

        public class EmployeeRow : DataRow
        {
            private readonly EmployeeDataTable _table;

            internal EmployeeRow(DataRowBuilder builder) : base(builder)
            {
                _table = (EmployeeDataTable)Table;
            }

            public int EmployeeId
            {
                get => (int)this[_table.EmployeeIdColumn];
                set => this[_table.EmployeeIdColumn] = value;
            }

            public string Name
            {
                get => (string)this[_table.NameColumn];
                set => this[_table.NameColumn] = value;
            }

            public int UserId
            {
                get => (int)this[_table.UserIdColumn];
                set => this[_table.UserIdColumn] = value;
            }

            public int SheduleId
            {
                get => (int)this[_table.SheduleIdColumn];
                set => this[_table.SheduleIdColumn] = value;
            }

            public int DepartmentId
            {
                get => (int)this[_table.DepartmentIdColumn];
                set => this[_table.DepartmentIdColumn] = value;
            }

            public int RangId
            {
                get => (int)this[_table.RangIdColumn];
                set => this[_table.RangIdColumn] = value;
            }

            /// <summary>
            /// Follows Employee_Shedule with this row as the parent; because SheduleId is the key
            /// of Shedule, the array holds at most one schedule and is empty when none matches.
            /// </summary>
            public SheduleRow[] GetSheduleRows()
            {
                return Array.ConvertAll(GetChildRows(EmployeeSheduleRelation), row => (SheduleRow)row);
            }

            /// <summary>
            /// Returns every record whose UserId equals this employee's, through Employee_Record;
            /// the array is empty when the user has no records.
            /// </summary>
            public RecordRow[] GetRecordRows()
            {
                return Array.ConvertAll(GetChildRows(EmployeeRecordRelation), row => (RecordRow)row);
            }
        }

        public class SheduleDataTable : MyDataTable<SheduleRow>
        {
            public readonly DataColumn SheduleIdColumn;
            public readonly DataColumn NameColumn;
            public readonly DataColumn StartColumn;
            public readonly DataColumn IsTemplateColumn;

            public SheduleDataTable() : base("Shedule")
            {
                SheduleIdColumn = AddIdColumn("SheduleId");
                NameColumn = AddColumn("Name", typeof(string));
                StartColumn = AddColumn("Start", typeof(DateTime));
                IsTemplateColumn = AddColumn("IsTemplate", typeof(bool));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SheduleRow(builder);
            }

            public SheduleRow NewSheduleRow()
            {
                return (SheduleRow)NewRow();
            }

            public void AddSheduleRow(SheduleRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Removing a schedule leaves its WorkDay rows, and the employees that point at it, in
            /// place, because no relation constraint cascades.
            /// </summary>
            public void RemoveSheduleRow(SheduleRow row)
            {
                Rows.Remove(row);
            }

            public SheduleRow FindBySheduleId(int sheduleId)
            {
                return (SheduleRow)Rows.Find(sheduleId);
            }
        }

        public class SheduleRow : DataRow
        {
            private readonly SheduleDataTable _table;

            internal SheduleRow(DataRowBuilder builder) : base(builder)
            {
                _table = (SheduleDataTable)Table;
            }

            public int SheduleId
            {
                get => (int)this[_table.SheduleIdColumn];
                set => this[_table.SheduleIdColumn] = value;
            }

            public string Name
            {
                get => (string)this[_table.NameColumn];
                set => this[_table.NameColumn] = value;
            }

            public DateTime Start
            {
                get => (DateTime)this[_table.StartColumn];
                set => this[_table.StartColumn] = value;
            }

            public bool IsTemplate
            {
                get => (bool)this[_table.IsTemplateColumn];
                set => this[_table.IsTemplateColumn] = value;
            }

            /// <summary>
            /// Collects the WorkDay rows whose SheduleId matches this schedule's, through
            /// Shedule_WorkDay; the array is empty when the schedule has no days.
            /// </summary>
            public WorkDayRow[] GetWorkDayRows()
            {
                return Array.ConvertAll(GetChildRows(SheduleWorkDayRelation), row => (WorkDayRow)row);
            }
        }

        /// <summary>
        /// Each work day gets its own generated WorkdayId; SheduleId links the day to a schedule
        /// through Shedule_WorkDay.
        /// </summary>
        public class WorkDayDataTable : MyDataTable<WorkDayRow>
        {
            public readonly DataColumn WorkdayIdColumn;
            public readonly DataColumn SheduleIdColumn;
            public readonly DataColumn StartColumn;
            public readonly DataColumn EndColumn;
            public readonly DataColumn IsWeekendColumn;
            public readonly DataColumn IsLongDayColumn;

            public WorkDayDataTable() : base("WorkDay")
            {
                WorkdayIdColumn = AddIdColumn("WorkdayId");
                SheduleIdColumn = AddColumn("SheduleId", typeof(int));
                StartColumn = AddColumn("Start", typeof(DateTime));
                EndColumn = AddColumn("End", typeof(DateTime));
                IsWeekendColumn = AddColumn("IsWeekend", typeof(bool));
                IsLongDayColumn = AddColumn("IsLongDay", typeof(bool));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new WorkDayRow(builder);
            }

            public WorkDayRow NewWorkDayRow()
            {
                return (WorkDayRow)NewRow();
            }

            public void AddWorkDayRow(WorkDayRow row)
            {
                Rows.Add(row);
            }

            public void RemoveWorkDayRow(WorkDayRow row)
            {
                Rows.Remove(row);
            }
        }

        public class WorkDayRow : DataRow
        {
            private readonly WorkDayDataTable _table;

            internal WorkDayRow(DataRowBuilder builder) : base(builder)
            {
                _table = (WorkDayDataTable)Table;
            }

            public int WorkdayId
            {
                get => (int)this[_table.WorkdayIdColumn];
                set => this[_table.WorkdayIdColumn] = value;
            }

            public int SheduleId
            {
                get => (int)this[_table.SheduleIdColumn];
                set => this[_table.SheduleIdColumn] = value;
            }

            public DateTime Start
            {
                get => (DateTime)this[_table.StartColumn];
                set => this[_table.StartColumn] = value;
            }

            public DateTime End
            {
                get => (DateTime)this[_table.EndColumn];
                set => this[_table.EndColumn] = value;
            }

            public bool IsWeekend
            {
                get => (bool)this[_table.IsWeekendColumn];
                set => this[_table.IsWeekendColumn] = value;
            }

            public bool IsLongDay
            {
                get => (bool)this[_table.IsLongDayColumn];
                set => this[_table.IsLongDayColumn] = value;
            }
        }

        /// <summary>
        /// No relation joins departments to Employee.DepartmentId; a department is reached by
        /// passing that value to FindById, which returns null when no row has it.
        /// </summary>
        public class DepartmentDataTable : MyDataTable<DepartmentRow>
        {
            public readonly DataColumn IdColumn;
            public readonly DataColumn NameColumn;

            public DepartmentDataTable() : base("Department")
            {
                IdColumn = AddIdColumn("Id");
                NameColumn = AddColumn("Name", typeof(string));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new DepartmentRow(builder);
            }

            public DepartmentRow NewDepartmentRow()
            {
                return (DepartmentRow)NewRow();
            }

            public void AddDepartmentRow(DepartmentRow row)
            {
                Rows.Add(row);
            }

            public DepartmentRow FindById(int id)
            {
                return (DepartmentRow)Rows.Find(id);
            }
        }

        public class DepartmentRow : DataRow
        {
            private readonly DepartmentDataTable _table;

            internal DepartmentRow(DataRowBuilder builder) : base(builder)
            {
                _table = (DepartmentDataTable)Table;
            }

            public int Id
            {
                get => (int)this[_table.IdColumn];
                set => this[_table.IdColumn] = value;
            }

            public string Name
            {
                get => (string)this[_table.NameColumn];
                set => this[_table.NameColumn] = value;
            }
        }

        /// <summary>
        /// Has the same shape as DepartmentDataTable: a generated Id key and a Name, reached from
        /// Employee.RangId only through FindById.
        /// </summary>
        public class RangDataTable : MyDataTable<RangRow>
        {
            public readonly DataColumn IdColumn;
            public readonly DataColumn NameColumn;

            public RangDataTable() : base("Rang")
            {
                IdColumn = AddIdColumn("Id");
                NameColumn = AddColumn("Name", typeof(string));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new RangRow(builder);
            }

            public RangRow NewRangRow()
            {
                return (RangRow)NewRow();
            }

            public void AddRangRow(RangRow row)
            {
                Rows.Add(row);
            }

            public RangRow FindById(int id)
            {
                return (RangRow)Rows.Find(id);
            }
        }

        public class RangRow : DataRow
        {
            private readonly RangDataTable _table;

            internal RangRow(DataRowBuilder builder) : base(builder)
            {
                _table = (RangDataTable)Table;
            }

            public int Id
            {
                get => (int)this[_table.IdColumn];
                set => this[_table.IdColumn] = value;
            }

            public string Name
            {
                get => (string)this[_table.NameColumn];
                set => this[_table.NameColumn] = value;
            }
        }
    }
}
