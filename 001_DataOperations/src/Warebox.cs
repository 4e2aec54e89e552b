/*
 * Keeps an in-memory copy of six data tables (records, employees, schedules, workdays, departments
 * and rangs), loaded through table accessors when the object is built, and answers every query
 * from that copy. Punch files are imported from a stream: rows are parsed, de-duplicated by date
 * and user, then merged into memory and saved while the record storage is locked, with a dialog
 * that offers to add unknown users as employees. Monthly reports replay each employee's first
 * schedule as a repeating cycle of workdays. They assign punch records to days through windows
 * placed around the planned shifts, and from that derive attendance, lateness and early-leave
 * figures. Create, edit and delete methods update the storage accessor and the in-memory table
 * together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using DataOperations.Containers;
using DataOperations.Enumerables;
using DataOperations.Exceptions;
using DataOperations.Factories;
using DataOperations.Interfaces;
using DataOperations.Interfaces.Tables;
using DataOperations.Tables;
using Logs;


namespace DataOperations
{
    /// <summary>
    /// Many methods catch every exception, log it through ErrorLog and return an empty, partial or
    /// default result. Others, such as the deletes, the lookups by id and the department and rang
    /// methods, let exceptions reach the caller.
    /// </summary>
    public class Warebox
    {
        // Приоритет
        private readonly int _priority;

        // Таблицы данных
        private readonly iRecord _record;
        /// <summary>
        /// Each accessor is read once in the constructor and afterwards receives every Save, Edit
        /// and Delete for its table. The record accessor also provides LockData and UnlockData,
        /// which bracket an import.
        /// </summary>
        private readonly iEmployee _employee;
        private readonly iShedule _shedule;
        private readonly iWorkDay _workDay;
        private readonly iDepartment _department;
        private readonly iRang _rang;

        // База данных
        private readonly MyData _dataBase = new MyData();

        // Параметры
        protected char ImportSeparator = '\t';
        /// <summary>
        /// Exact number of separator-delimited fields a data row must have; any other count makes
        /// ConvertToDataCsv throw IncorrectFileFormatException. The separator is ImportSeparator, a
        /// tab unless a subclass changes it.
        /// </summary>
        private const int BitsAmount = 5;

        //контроль структуры файла
        private const int UserIdIndex = 0;
        /// <summary>
        /// Zero-based field positions within a data row. Fields 2 and 4 count toward BitsAmount but
        /// are never read.
        /// </summary>
        private const int DateTimeIndex = 3;
        private const int UserDeviceNameIndex = 1;


        // КОНСТРУКТОР ************************************************************************

        public Warebox(TablesFactory tables, int priority)
        {
            _priority = priority;

            // Each table is created from the factory and its full contents are merged into the
            // in-memory dataset. Apart from the record merge in ImportData, later queries read
            // only this copy, so storage changes made by other means are not seen by this
            // instance.
            _record = tables.CreateRecordTable();
            _dataBase.Record.Merge(_record.Retrieve());

            _employee = tables.CreateEmployeeTable();
            _dataBase.Employee.Merge(_employee.Retrieve());

            _shedule = tables.CreateSheduleTable();
            _dataBase.Shedule.Merge(_shedule.Retrieve());

            _workDay = tables.CreateWorkDayTable();
            _dataBase.WorkDay.Merge(_workDay.Retrieve());

            _department = tables.CreateDepartmentTable();
            _dataBase.Department.Merge(_department.Retrieve());

            _rang = tables.CreateRangTable();
            _dataBase.Rang.Merge(_rang.Retrieve());
        }

        /// <summary>
        /// Returns the constructor's priority argument unchanged.
        /// </summary>
        public int GetPriority()
        {
            return _priority;
        }

        /// <summary>
        /// obj must be a readable Stream holding the whole file. A null returns at once without
        /// taking the lock; any other type throws InvalidCastException, which the catch logs. The
        /// stream is disposed once it has been read.
        /// </summary>
        public void ImportData(object obj)
        {
            try
            {
                if (obj == null)
                {
                    return;
                }

                var data = "";
                var bytetoread = 0;
                var stream = (Stream)obj;
                using (stream)
                {
                    // Reads 256-byte blocks until the counted bytes reach the stream length,
                    // decoding each block whole with Encoding.Default. The last, partly filled
                    // block therefore adds NUL characters, which ConvertToDataCsv strips from each
                    // row. Example: a 600-byte stream is read as three blocks, 768 bytes in all.
                    while (bytetoread < stream.Length)
                    {
                        var buffer = new byte[256];
                        stream.Read(buffer, 0, buffer.Length);
                        bytetoread = bytetoread + buffer.Length;
                        data = data + Encoding.Default.GetString(buffer);
                    }
                }

                // Retries in 100 ms steps until the record storage grants the lock, with no
                // timeout or attempt limit.
                while (!_record.LockData())
                {
                    Thread.Sleep(100);
                }
                // Merges whatever CheckConsistency returns into memory before SaveData runs, so
                // SaveData's duplicate check also sees those rows.
                _dataBase.Record.Merge(_record.CheckConsistency(_dataBase.Record));

                // SaveData releases the lock in its finally block, so once the lock is held
                // control must reach that call.
                SaveData(data);
            }
            catch (Exception ex)
            {
                // Releases the record lock for failures that happen before SaveData, or that
                // escape from SaveData's finally block.
                _record.UnlockData();
                ErrorLog.Instance.WriteError(ex);
            }
        }

        /// <summary>
        /// Fills newRow from one separator-delimited line. It returns false only for a line that is
        /// empty after NUL characters are removed, such as the empty piece between \r and \n. A
        /// wrong field count throws IncorrectFileFormatException, and a non-numeric user id or a
        /// malformed date throws from int.Parse or DateTime.ParseExact.
        /// </summary>
        private bool ConvertToDataCsv(string row, ref MyData.RecordRow newRow)
        {
            // очистка строки
            row = Regex.Replace(row, "[\\0]+", "");

            // проверка на пустую строку
            if (row == "")
            {
                return false;
            }

            // A trailing separator yields one extra empty field, so a line ending in a tab fails
            // the BitsAmount check.
            var valuesArr = row.Split(ImportSeparator);

            // проверка на корректность передаваемых данных
            if (valuesArr.Length != BitsAmount)
            {
                throw new IncorrectFileFormatException("Переданный файл повреждён или некорректен!");
            }

            //  UserId
            newRow.UserId = int.Parse(valuesArr[UserIdIndex]);

            //  UserDeviceName
            newRow.UserDeviceName = valuesArr[UserDeviceNameIndex];

            //  DateTime
            var date = valuesArr[DateTimeIndex];
            // The text must match the pattern exactly, with a 24-hour clock, invariant culture, no
            // fractional seconds and no zone. Only UserId, UserDeviceName and Date are set; every
            // other column keeps the default from NewRecordRow.
            newRow.Date = DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss",
                CultureInfo.InvariantCulture);
            // в датафрейм грузим данные по полям сразу

            return true;
        }

        #region сохрание данных

        // сохранение в бд
        private void SaveData(string data)
        {
            // Rows that pass parsing and the duplicate checks collect in this detached table of
            // the record schema. Because finally merges and saves it, rows gathered before an
            // exception are still stored.
            var tempTable = new MyData.RecordDataTable();
            try
            {
                var newEmployeesNames = new Dictionary<int, string>();
                // разбиение на строки
                var rows = data.Split(Environment.NewLine.ToCharArray());
                // Splitting on both characters of a \r\n NewLine leaves an empty element between
                // them. A header plus one data line ("H\r\nD") gives three elements and passes,
                // while a single line with no break gives one element and is rejected as empty.
                if (rows.Length < 3)
                {
                    throw new EmptyFileException("Файл пуст!");
                }
                // Starts at 1 so the first line, taken as a header, is never parsed.
                for (var i = 1; i < rows.Length; i++)
                {
                    // NewRecordRow gives a detached row, so a row skipped by the check below is
                    // never added to any table.
                    var newRow = tempTable.NewRecordRow();
                    // проверка на наличие такой записи в базе данных

                    if (!ConvertToDataCsv(rows[i], ref newRow) ||
                        (_dataBase.Record.FindByDateUserId(newRow.Date, newRow.UserId) != null) ||
                        (tempTable.FindByDateUserId(newRow.Date, newRow.UserId) != null))
                        continue;
                    // Reached only for a non-empty line whose Date and UserId pair appears neither
                    // in the in-memory records nor earlier in this import, so re-importing the
                    // same file adds nothing.
                    tempTable.AddRecordRow(newRow);
                    // поиск новых сотрудников для добавления в базу данных
                    var isEmployeeExist = _dataBase.Employee.Any(employee => employee.UserId == newRow.UserId);

                    // A user id seen in several rows is listed once, and its proposed employee
                    // name is the trimmed device name from its first new row.
                    if (!isEmployeeExist && !newEmployeesNames.ContainsKey(newRow.UserId))
                    {
                        newEmployeesNames.Add(newRow.UserId, newRow.UserDeviceName.Trim());
                    }
                }


                // добавление новых сотрудников
                if (newEmployeesNames.Count > 0)
                {
                    // Builds the dialog text with one indented name per line, with no leading
                    // newline before the first name.
                    var emplNamesAll = "";
                    foreach (var userId in newEmployeesNames.Keys)
                    {
                        if (string.IsNullOrEmpty(emplNamesAll))
                        {
                            emplNamesAll = "  " + newEmployeesNames[userId];
                        }
                        else
                        {
                            emplNamesAll += "\n  " + newEmployeesNames[userId];
                        }
                    }

                    // Records are saved whatever the answer; only the employee creation depends on
                    // Yes. This dialog runs before finally, so the record lock stays held until
                    // the user answers. Each new employee gets only UserId and Name, and
                    // CreateEmployee logs its own failures.
                    if (MessageBox.Show("В базе данных не найдены сотрудники:\n" + emplNamesAll + "\n\nДобавить?",
                            "Предупреждение!", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        foreach (var userId in newEmployeesNames.Keys)
                        {
                            var newEmployee = new EmployeeContainer();
                            newEmployee.UserId = userId;
                            newEmployee.Name = newEmployeesNames[userId];
                            CreateEmployee(newEmployee);
                        }
                    }
                }
            }
            catch (EmptyFileException ex)
            {
                // Both file-format errors are shown to the user. Parsing stops at the first bad
                // row, but rows already collected in tempTable are still saved by finally.
                MessageBox.Show(ex.Message, "Ошибка!");
            }
            catch (IncorrectFileFormatException ex)
            {
                MessageBox.Show(ex.Message, "Ошибка!");
            }
            catch (Exception ex)
            {
                // Other errors, such as a FormatException from a bad id or date, are only logged,
                // and the new-employee dialog is skipped.
                ErrorLog.Instance.WriteError(ex);
            }
            finally
            {
                // Runs on success and failure alike: merge into memory, save to storage, then
                // release the lock ImportData took. If Merge or Save throws, UnlockData here is
                // skipped and the exception reaches ImportData, whose catch unlocks.
                _dataBase.Record.Merge(tempTable);
                _record.Save(tempTable);
                _record.UnlockData();
            }
        }


        #endregion

        // ВЗЯТИЕ ДАННЫХ ПО ФИЛЬТРАМ **************************************************

        public MyData GetAllData()
        {
            // Returns the live dataset itself, not a copy. A caller's changes to it affect every
            // later query here but are not written to storage.
            return _dataBase;
        }

        public List<RecordContainer> GetAllRecords()
        {
            // Wraps each record row in a new RecordContainer; if an error occurs, the containers
            // built so far are returned.
            var allReords = new List<RecordContainer>();
            try
            {
                foreach (var record in _dataBase.Record)
                {
                    allReords.Add(new RecordContainer(record));
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            return allReords;
        }

        public List<RecordContainer> GetRecordsByUserId(int id)
        {
            // Linear scan over all records keeping those whose UserId equals id; an unknown id
            // gives an empty list.
            var emplRecord = new List<RecordContainer>();
            try
            {
                foreach (var record in _dataBase.Record)
                {
                    if (record.UserId == id)
                    {
                        emplRecord.Add(new RecordContainer(record));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            return emplRecord;
        }

        /// <summary>
        /// Возвращает список сотрудников, полностью или частично удовлетворяющих переданной маске name
        /// </summary>
        public List<EmployeeContainer> GetEmployeesByNameMatch(string name)
        {
            var empl = new List<EmployeeContainer>();
            try
            {
                // Case-insensitive substring match, lower-casing both sides. An empty name returns
                // every employee. A null name throws at ToLower, and the empty list is returned
                // after logging.
                name = name.ToLower();
                if (name.Length > 0)
                {
                    foreach (var employee in _dataBase.Employee)
                    {
                        if (employee.Name.ToLower().Contains(name))
                        {
                            empl.Add(new EmployeeContainer(employee.EmployeeId, employee.Name, employee.UserId,
                                employee.SheduleId,
                                employee.DepartmentId, employee.RangId));
                        }
                    }
                }
                else
                {
                    foreach (var employee in _dataBase.Employee)
                    {
                        empl.Add(new EmployeeContainer(employee.EmployeeId, employee.Name, employee.UserId,
                            employee.SheduleId,
                            employee.DepartmentId, employee.RangId));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            return empl;
        }

        /// <summary>
        /// Each argument left at its default disables that filter, and ids of zero or below match
        /// any rang or department. Example: name "iv" with rangId 2 keeps employees of rang 2 whose
        /// name contains "iv" in any case. Returns a new table of copied rows, so editing it leaves
        /// the in-memory employees unchanged.
        /// </summary>
        public MyData.EmployeeDataTable GetEmployeesByFilter(string name = null, int rangId = 0, int departId = 0)
        {
            var employeeData = new MyData.EmployeeDataTable();
            try
            {
                foreach (var empl in _dataBase.Employee)
                {
                    if (!string.IsNullOrEmpty(name) && !empl.Name.ToLower().Contains(name.ToLower()))
                    {
                        continue;
                    }
                    if (rangId > 0 && empl.RangId != rangId)
                    {
                        continue;
                    }
                    if (departId > 0 && empl.DepartmentId != departId)
                    {
                        continue;
                    }
                    var row = employeeData.NewEmployeeRow();
                    row.EmployeeId = empl.EmployeeId;
                    row.Name = empl.Name;
                    row.UserId = empl.UserId;
                    row.SheduleId = empl.SheduleId;
                    row.DepartmentId = empl.DepartmentId;
                    row.RangId = empl.RangId;
                    employeeData.AddEmployeeRow(row);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            return employeeData;
        }

        public SheduleContainer GetShedule(int id)
        {
            try
            {
                // An id of zero or less returns an empty container without a lookup. Any exception
                // is logged and null is returned, so callers can receive a filled container, an
                // empty one or null.
                if (id > 0)
                {
                    return new SheduleContainer(_dataBase.Shedule.FindBySheduleId(id));
                }
                return new SheduleContainer();
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
                return null;
            }
        }

        public List<SheduleContainer> GetSheduleTemplates()
        {
            var retList = new List<SheduleContainer>();
            try
            {
                foreach (var shedule in _dataBase.Shedule)
                {
                    // Only rows flagged IsTemplate are returned; schedules assigned to employees
                    // are left out.
                    if (shedule.IsTemplate)
                    {
                        retList.Add(new SheduleContainer(shedule));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            return retList;
        }

        public List<WorkDayContainer> GetWorkdaysByShedule(SheduleContainer shedule)
        {
            var retList = new List<WorkDayContainer>();
            try
            {
                // Looks the schedule up by id and returns its child workday rows through the
                // dataset relation, in the order that relation yields them. An unknown id gives an
                // empty list.
                if (_dataBase.Shedule.FindBySheduleId(shedule.SheduleId) != null)
                {
                    foreach (var workday in _dataBase.Shedule.FindBySheduleId(shedule.SheduleId).GetWorkDayRows())
                    {
                        retList.Add(new WorkDayContainer(workday));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            return retList;
        }

        /// <summary>
        /// Возвращает список всех сотрудников
        /// </summary>
        public List<EmployeeContainer> GetEmployees()
        {
            var list = new List<EmployeeContainer>();
            try
            {
                foreach (var employee in _dataBase.Employee)
                {
                    list.Add(new EmployeeContainer(employee));
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            return list;
        }

        public EmployeeContainer GetEmployeeById(int employeeId)
        {
            // Not wrapped in try: FindByEmployeeId gives null for an unknown id, and that null is
            // passed on to the EmployeeContainer constructor.
            return new EmployeeContainer(_dataBase.Employee.FindByEmployeeId(employeeId));
        }

        public DateTime GetFirstRecord()
        {
            // Returns DateTime.MaxValue when there are no records, while GetLastRecord then
            // returns DateTime.MinValue, so an empty table yields a first date later than the
            // last.
            var dateTime = DateTime.MaxValue;
            foreach (var record in _dataBase.Record)
            {
                if (dateTime > record.Date)
                {
                    dateTime = record.Date;
                }
            }
            return dateTime;
        }

        public DateTime GetLastRecord()
        {
            var dateTime = DateTime.MinValue;
            foreach (var record in _dataBase.Record)
            {
                if (dateTime < record.Date)
                {
                    dateTime = record.Date;
                }
            }
            return dateTime;
        }

        public List<DepartmentContainer> GetAllDepartments()
        {
            var dcList = new List<DepartmentContainer>();
            foreach (var d in _dataBase.Department)
            {
                dcList.Add(new DepartmentContainer(d));
            }
            return dcList;
        }

        public DepartmentContainer GetDepartmentByName(string name)
        {
            // Exact, case-sensitive comparison; the first department with that name wins, and null
            // means none. SaveDepartment relies on this to refuse duplicate names.
            foreach (var d in _dataBase.Department)
            {
                if (d.Name.Equals(name))
                {
                    return new DepartmentContainer(d);
                }
            }
            return null;
        }

        public DepartmentContainer GetDepartmentById(int id)
        {
            // FindById gives null for an unknown id, which is passed through as a null result.
            var d = _dataBase.Department.FindById(id);
            if (d != null)
            {
                return new DepartmentContainer(d);
            }
            return null;
        }

        public List<RangContainer> GetAllRangs()
        {
            return _dataBase.Rang.Select(rang => new RangContainer(rang)).ToList();
        }

        public RangContainer GetRangByName(string name)
        {
            // Same matching rule as GetDepartmentByName: exact and case-sensitive, first match, or
            // null.
            return _dataBase.Rang.Where(rang => rang.Name.Equals(name)).Select(rang => new RangContainer(rang)).FirstOrDefault();
        }

        public RangContainer GetRangById(int id)
        {
            var r = _dataBase.Rang.FindById(id);
            return r != null ? new RangContainer(r) : null;
        }



        /// <summary>
        /// Возвращает количество отработанных часов за месяц
        /// </summary>
        /// <param name="year">Год</param>
        /// <param name="month">Месяц</param>
        public Dictionary<EmployeeContainer, Dictionary<int, TimeSheetsWorkDayContainer>> GetAttendancesByMonth(int year,
            int month)
        {
            // Maps each employee to a dictionary keyed by day of the month, 1 to 31.
            var retAttendances = new Dictionary<EmployeeContainer, Dictionary<int, TimeSheetsWorkDayContainer>>();
            try
            {
                // границы месяца
                var intervalStart = new DateTime(year, month, 1);
                // intervalEnd is midnight at the start of the month's last day; for a 30-day month
                // it is day 30 at 00:00. A dayIterator starting at midnight still reaches that day
                // under the <= test.
                var intervalEnd = intervalStart.AddMonths(1).AddDays(-1);

                // для каждого сотрудника
                foreach (var empl in _dataBase.Employee)
                {
                    var emplAttendances = new Dictionary<int, TimeSheetsWorkDayContainer>();
                    // загружаем начальный рабочий день
                    var shedule = empl.GetSheduleRows().FirstOrDefault();
                    // Employees without a schedule, or whose schedule starts after the month,
                    // still appear, with an empty day map. GetLatesByMonth leaves such employees
                    // out instead.
                    if (shedule == null || shedule.Start > intervalEnd)
                    {
                        retAttendances.Add(new EmployeeContainer(empl), emplAttendances);
                        continue;
                    }
                    var workdays = shedule.GetWorkDayRows();
                    DateTime dayIterator;
                    int workdayId;
                    // If the schedule starts inside the month, earlier days get no entry and the
                    // cycle begins at its first workday.
                    if (shedule.Start > intervalStart)
                    {
                        dayIterator = shedule.Start;
                        workdayId = 0;
                    }
                    else
                    {
                        dayIterator = intervalStart;
                        // Index of this day's workday in the repeating cycle: whole days since the
                        // schedule start, modulo the cycle length. Example: a 4-workday cycle that
                        // began 10 days before the month gives 10 % 4 = 2, the third workday. A
                        // schedule with no workdays throws here or at workdays[0], which ends the
                        // whole method through the catch.
                        workdayId = (intervalStart - shedule.Start).Days % workdays.Length;
                    }
                    while (dayIterator <= intervalEnd)
                    {
                        // Planned shift for dayIterator: the workday's start time on this date,
                        // and its end time on this date or, for an IsLongDay shift crossing
                        // midnight, on the next date. Only the time-of-day parts of the stored
                        // Start and End are used.
                        var regularWorkday = new WorkDayContainer(
                            workdays[workdayId].WorkdayId,
                            workdays[workdayId].SheduleId,
                            new DateTime(dayIterator.Year, dayIterator.Month, dayIterator.Day,
                                workdays[workdayId].Start.Hour, workdays[workdayId].Start.Minute,
                                workdays[workdayId].Start.Second),
                            workdays[workdayId].IsLongDay
                                ? new DateTime(dayIterator.AddDays(1).Year, dayIterator.AddDays(1).Month,
                                    dayIterator.AddDays(1).Day,
                                    workdays[workdayId].End.Hour, workdays[workdayId].End.Minute,
                                    workdays[workdayId].End.Second)
                                : new DateTime(dayIterator.Year, dayIterator.Month, dayIterator.Day,
                                    workdays[workdayId].End.Hour, workdays[workdayId].End.Minute,
                                    workdays[workdayId].End.Second),
                            workdays[workdayId].IsWeekend,
                            workdays[workdayId].IsLongDay);

                        // границы восстановления
                        var prevId = workdayId - 1;
                        // Wraps to the last workday of the cycle when this is the first; in a
                        // 4-day cycle, index 0 uses index 3.
                        if (prevId < 0)
                        {
                            prevId += workdays.Length;
                        }
                        // End of the previous shift: on this date if that shift crossed midnight,
                        // otherwise on the day before.
                        var startBorder = workdays[prevId].IsLongDay
                            ? new DateTime(dayIterator.Year, dayIterator.Month, dayIterator.Day,
                                workdays[prevId].End.Hour, workdays[prevId].End.Minute,
                                workdays[prevId].End.Second)
                            : new DateTime(dayIterator.AddDays(-1).Year, dayIterator.AddDays(-1).Month,
                                dayIterator.AddDays(-1).Day,
                                workdays[prevId].End.Hour, workdays[prevId].End.Minute,
                                workdays[prevId].End.Second);
                        // Midpoint between the previous shift's end and this shift's start,
                        // averaged in ticks. Ticks never exceed half of long.MaxValue, so the sum
                        // cannot overflow. Example: yesterday ending 18:00 and today starting
                        // 09:00 gives 01:30 today.
                        startBorder = new DateTime((startBorder.Ticks + regularWorkday.Start.Ticks) / 2);
                        var nextId = (workdayId + 1) % workdays.Length;
                        // The next workday's start falls on the following date. Example: a long
                        // day from 20:00 to 08:00, followed by a start at 20:00, gives an end
                        // border of 14:00 on the next date.
                        var endBorder = new DateTime(dayIterator.AddDays(1).Year, dayIterator.AddDays(1).Month,
                            dayIterator.AddDays(1).Day,
                            workdays[nextId].Start.Hour, workdays[nextId].Start.Minute,
                            workdays[nextId].Start.Second);
                        // Midpoint between this shift's end and the next start. Example: 18:00 and
                        // 09:00 the next day give 01:30, so the window is (01:30 today, 01:30
                        // tomorrow]. One day's end border always equals the next day's start
                        // border, so consecutive windows neither overlap nor leave gaps.
                        endBorder = new DateTime((regularWorkday.End.Ticks + endBorder.Ticks) / 2);
                        // All of the employee's records are rescanned for every day, so the cost
                        // grows with the number of records times the number of days.
                        foreach (var record in empl.GetRecordRows())
                        {
                            if (record.Date <= startBorder || record.Date > endBorder)
                            {
                                continue;
                            }
                            // Keyed by dayIterator, the day whose window the punch falls in, so a
                            // night shift's end punch after midnight counts for the shift's day.
                            if (!emplAttendances.ContainsKey(dayIterator.Day))
                            {
                                emplAttendances.Add(dayIterator.Day, new TimeSheetsWorkDayContainer
                                {
                                    DayType = eTimeSheetsDayType.Attendance,
                                    WorkHours = 0
                                });
                            }
                        }

                        // Days with no punch in their window become Weekend or Pass, according to
                        // the planned workday's IsWeekend flag.
                        if (!emplAttendances.ContainsKey(dayIterator.Day))
                        {
                            var timeSheetsWorkDay = new TimeSheetsWorkDayContainer
                            {
                                DayType = regularWorkday.IsWeekend
                                    ? eTimeSheetsDayType.Weekend
                                    : eTimeSheetsDayType.Pass,
                                WorkHours = 0
                            };
                            emplAttendances.Add(dayIterator.Day, timeSheetsWorkDay);
                        }
                        else
                        {
                            // An attended day is credited with the planned shift length, not the
                            // time between punches: 09:00 to 18:00 gives 9.0 hours, and a long day
                            // from 20:00 to 08:00 gives 12.0.
                            emplAttendances[dayIterator.Day].WorkHours =
                                (regularWorkday.End - regularWorkday.Start).TotalHours;
                        }
                        // Advances the cycle and the date together, keeping workdayId aligned with
                        // dayIterator.
                        workdayId = nextId;
                        dayIterator = dayIterator.AddDays(1);
                    }
                    retAttendances.Add(new EmployeeContainer(empl), emplAttendances);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            return retAttendances;
        }

        /// <summary>
        /// Возвращает количество пропусков, опозданий и ранних уходов за месяц
        /// </summary>
        public Dictionary<EmployeeContainer, LateContainer> GetLatesByMonth(int year, int month)
        {
            var retLates = new Dictionary<EmployeeContainer, LateContainer>();
            try
            {
                // границы месяца
                var intervalStart = new DateTime(year, month, 1);
                var intervalEnd = intervalStart.AddMonths(1).AddDays(-1);

                // для каждого сотрудника
                foreach (var empl in _dataBase.Employee)
                {
                    var emplAttendances = new Dictionary<int, TimeSheetsWorkDayContainer>();
                    // загружаем начальный рабочий день
                    var shedule = empl.GetSheduleRows().FirstOrDefault();
                    // Unlike GetAttendancesByMonth, employees without a usable schedule are left
                    // out of the result.
                    if ((shedule == null) || (shedule.Start > intervalEnd))
                    {
                        continue;
                    }
                    var workdays = shedule.GetWorkDayRows();
                    DateTime dayIterator;
                    int workdayId;
                    if (shedule.Start > intervalStart)
                    {
                        dayIterator = shedule.Start;
                        workdayId = 0;
                    }
                    else
                    {
                        dayIterator = intervalStart;
                        workdayId = (intervalStart - shedule.Start).Days % workdays.Length;
                    }
                    // Accumulates this employee's monthly counts and hour totals across the day
                    // loop.
                    var lates = new LateContainer();
                    while (dayIterator <= intervalEnd)
                    {
                        // The planned shift and punch window here repeat the GetAttendancesByMonth
                        // computation line for line, so the monthly methods assign punches to the
                        // same days only while these copies stay identical.
                        var regularWorkday = new WorkDayContainer(
                            workdays[workdayId].WorkdayId,
                            workdays[workdayId].SheduleId,
                            new DateTime(dayIterator.Year, dayIterator.Month, dayIterator.Day,
                                workdays[workdayId].Start.Hour, workdays[workdayId].Start.Minute,
                                workdays[workdayId].Start.Second),
                            workdays[workdayId].IsLongDay
                                ? new DateTime(dayIterator.AddDays(1).Year, dayIterator.AddDays(1).Month,
                                    dayIterator.AddDays(1).Day,
                                    workdays[workdayId].End.Hour, workdays[workdayId].End.Minute,
                                    workdays[workdayId].End.Second)
                                : new DateTime(dayIterator.Year, dayIterator.Month, dayIterator.Day,
                                    workdays[workdayId].End.Hour, workdays[workdayId].End.Minute,
                                    workdays[workdayId].End.Second),
                            workdays[workdayId].IsWeekend,
                            workdays[workdayId].IsLongDay);

                        // границы восстановления
                        var prevId = workdayId - 1;
                        if (prevId < 0)
                        {
                            prevId += workdays.Length;
                        }
                        var startBorder = workdays[prevId].IsLongDay
                            ? new DateTime(dayIterator.Year, dayIterator.Month, dayIterator.Day,
                                workdays[prevId].End.Hour, workdays[prevId].End.Minute,
                                workdays[prevId].End.Second)
                            : new DateTime(dayIterator.AddDays(-1).Year, dayIterator.AddDays(-1).Month,
                                dayIterator.AddDays(-1).Day,
                                workdays[prevId].End.Hour, workdays[prevId].End.Minute,
                                workdays[prevId].End.Second);
                        startBorder = new DateTime((startBorder.Ticks + regularWorkday.Start.Ticks) / 2);
                        var nextId = (workdayId + 1) % workdays.Length;
                        var endBorder = new DateTime(dayIterator.AddDays(1).Year, dayIterator.AddDays(1).Month,
                            dayIterator.AddDays(1).Day,
                            workdays[nextId].Start.Hour, workdays[nextId].Start.Minute,
                            workdays[nextId].Start.Second);
                        endBorder = new DateTime((regularWorkday.End.Ticks + endBorder.Ticks) / 2);
                        foreach (var record in empl.GetRecordRows())
                        {
                            if (record.Date <= startBorder || record.Date > endBorder) continue;
                            // Keeps the earliest punch in the window as StartFact and the latest
                            // as EndFact.
                            if (!emplAttendances.ContainsKey(dayIterator.Day))
                            {
                                emplAttendances.Add(dayIterator.Day, new TimeSheetsWorkDayContainer
                                {
                                    StartFact = record.Date,
                                    EndFact = record.Date
                                });
                            }
                            else
                            {
                                if (emplAttendances[dayIterator.Day].StartFact > record.Date)
                                {
                                    emplAttendances[dayIterator.Day].StartFact = record.Date;
                                }
                                if (emplAttendances[dayIterator.Day].EndFact < record.Date)
                                {
                                    emplAttendances[dayIterator.Day].EndFact = record.Date;
                                }
                            }
                        }

                        if (emplAttendances.ContainsKey(dayIterator.Day))
                        {
                            // A single punch, or several at the same instant, gives no interval
                            // and counts as Undetermined rather than late or early.
                            if (emplAttendances[dayIterator.Day].StartFact == emplAttendances[dayIterator.Day].EndFact)
                            {
                                lates.Undetermined++;
                            }
                            else
                            {
                                // Hours from the planned start to the first punch. Example: a
                                // planned 09:00 to 18:00 with punches at 09:15, 12:00 and 17:30
                                // gives 0.25 late here and 0.5 early below.
                                var late =
                                    (emplAttendances[dayIterator.Day].StartFact - regularWorkday.Start).TotalHours;
                                if (late > 0)
                                {
                                    lates.LateQuantity++;
                                    lates.LateHours += late;
                                }
                                var early =
                                    (regularWorkday.End - emplAttendances[dayIterator.Day].EndFact).TotalHours;
                                // Each late or early day adds one to its count and its hours to
                                // the total. Days with punches are measured this way even when the
                                // planned workday is a weekend.
                                if (early > 0)
                                {
                                    lates.EarlyQuantity++;
                                    lates.EarlyHours += early;
                                }
                            }
                        }
                        else if (!regularWorkday.IsWeekend)
                        {
                            // Only non-weekend days with no punch in their window count as absent.
                            lates.Absent++;
                        }

                        workdayId = nextId;
                        dayIterator = dayIterator.AddDays(1);
                    }
                    retLates.Add(new EmployeeContainer(empl), lates);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            return retLates;
        }

        public List<WorkDayFactContainer> GetDetailsByWorkerInMonth(int year, int month, int emplId)
        {
            // An unknown emplId makes FindByEmployeeId return null and the following call throw,
            // which is logged, and an empty list is returned.
            var attendances = new List<WorkDayFactContainer>();
            try
            {
                // границы месяца
                var intervalStart = new DateTime(year, month, 1);
                var intervalEnd = intervalStart.AddMonths(1).AddDays(-1);
                var empl = _dataBase.Employee.FindByEmployeeId(emplId);

                var emplAttendances = new Dictionary<int, TimeSheetsWorkDayContainer>();
                // загружаем начальный рабочий день
                var shedule = empl.GetSheduleRows().FirstOrDefault();
                // Without a schedule starting by the month's end, the list stays empty.
                if ((shedule != null) && (shedule.Start <= intervalEnd))
                {
                    var workdays = shedule.GetWorkDayRows();
                    DateTime dayIterator;
                    int workdayId;
                    if (shedule.Start > intervalStart)
                    {
                        dayIterator = shedule.Start;
                        workdayId = 0;
                    }
                    else
                    {
                        dayIterator = intervalStart;
                        workdayId = (intervalStart - shedule.Start).Days % workdays.Length;
                    }
                    while (dayIterator <= intervalEnd)
                    {
                        var regularWorkday = new WorkDayContainer(
                            workdays[workdayId].WorkdayId,
                            workdays[workdayId].SheduleId,
                            new DateTime(dayIterator.Year, dayIterator.Month, dayIterator.Day,
                                workdays[workdayId].Start.Hour, workdays[workdayId].Start.Minute,
                                workdays[workdayId].Start.Second),
                            workdays[workdayId].IsLongDay
                                ? new DateTime(dayIterator.AddDays(1).Year, dayIterator.AddDays(1).Month,
                                    dayIterator.AddDays(1).Day,
                                    workdays[workdayId].End.Hour, workdays[workdayId].End.Minute,
                                    workdays[workdayId].End.Second)
                                : new DateTime(dayIterator.Year, dayIterator.Month, dayIterator.Day,
                                    workdays[workdayId].End.Hour, workdays[workdayId].End.Minute,
                                    workdays[workdayId].End.Second),
                            workdays[workdayId].IsWeekend,
                            workdays[workdayId].IsLongDay);

                        // границы восстановления
                        var prevId = workdayId - 1;
                        if (prevId < 0)
                        {
                            prevId += workdays.Length;
                        }
                        var startBorder = workdays[prevId].IsLongDay
                            ? new DateTime(dayIterator.Year, dayIterator.Month, dayIterator.Day,
                                workdays[prevId].End.Hour, workdays[prevId].End.Minute,
                                workdays[prevId].End.Second)
                            : new DateTime(dayIterator.AddDays(-1).Year, dayIterator.AddDays(-1).Month,
                                dayIterator.AddDays(-1).Day,
                                workdays[prevId].End.Hour, workdays[prevId].End.Minute,
                                workdays[prevId].End.Second);
                        startBorder = new DateTime((startBorder.Ticks + regularWorkday.Start.Ticks) / 2);
                        var nextId = (workdayId + 1) % workdays.Length;
                        var endBorder = new DateTime(dayIterator.AddDays(1).Year, dayIterator.AddDays(1).Month,
                            dayIterator.AddDays(1).Day,
                            workdays[nextId].Start.Hour, workdays[nextId].Start.Minute,
                            workdays[nextId].Start.Second);
                        endBorder = new DateTime((regularWorkday.End.Ticks + endBorder.Ticks) / 2);
                        foreach (var record in empl.GetRecordRows())
                        {
                            if (record.Date <= startBorder || record.Date > endBorder)
                            {
                                continue;
                            }
                            if (!emplAttendances.ContainsKey(dayIterator.Day))
                            {
                                emplAttendances.Add(dayIterator.Day, new TimeSheetsWorkDayContainer
                                {
                                    StartFact = record.Date,
                                    EndFact = record.Date
                                });
                            }
                            else
                            {
                                if (emplAttendances[dayIterator.Day].StartFact > record.Date)
                                {
                                    emplAttendances[dayIterator.Day].StartFact = record.Date;
                                }
                                if (emplAttendances[dayIterator.Day].EndFact < record.Date)
                                {
                                    emplAttendances[dayIterator.Day].EndFact = record.Date;
                                }
                            }
                        }
                        // Late and Early stay null unless positive, and null StartFact and EndFact
                        // mark a day with no punches.
                        var attend = new WorkDayFactContainer
                        {
                            Date = dayIterator,
                            IsUndetermind = false,
                            StartFact = null,
                            EndFact = null,
                            Late = null,
                            Early = null
                        };
                        if (emplAttendances.ContainsKey(dayIterator.Day))
                        {
                            attend.StartFact = emplAttendances[dayIterator.Day].StartFact;
                            attend.EndFact = emplAttendances[dayIterator.Day].EndFact;
                            if (emplAttendances[dayIterator.Day].StartFact == emplAttendances[dayIterator.Day].EndFact)
                            {
                                // A single punch, or identical first and last punches, leaves Late
                                // and Early null and marks the day undetermined.
                                attend.IsUndetermind = true;
                            }
                            else
                            {
                                var timeInterval = emplAttendances[dayIterator.Day].StartFact - regularWorkday.Start;
                                // TotalMinutes > 0 admits any positive difference, even one under
                                // a minute.
                                if (timeInterval.TotalMinutes > 0)
                                {
                                    attend.Late = timeInterval;
                                }
                                timeInterval = regularWorkday.End - emplAttendances[dayIterator.Day].EndFact;
                                if (timeInterval.TotalMinutes > 0)
                                {
                                    attend.Early = timeInterval;
                                }
                            }
                            // Days with punches are always listed, weekend or not.
                            attendances.Add(attend);
                        }
                        else if (!regularWorkday.IsWeekend)
                        {
                            // A non-weekend day with no punch is listed as undetermined with null
                            // times. Weekend days without punches are omitted, so the list can
                            // skip dates.
                            attend.IsUndetermind = true;
                            attendances.Add(attend);
                        }

                        workdayId = nextId;
                        dayIterator = dayIterator.AddDays(1);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            return attendances;
        }

        // СОЗДАНИЕ, РЕДАКТИРОВАНИЕ И УДАЛЕНИЕ **************************************

        public int CreateEmployee(EmployeeContainer employee)
        {
            // The row is saved to storage first and added to the in-memory table only if Save
            // returns. On any failure the error is logged, and the detached row's EmployeeId is
            // returned either way. The container's own EmployeeId is not copied.
            var newEmployee = _dataBase.Employee.NewEmployeeRow();
            try
            {
                newEmployee.Name = employee.Name;
                newEmployee.UserId = employee.UserId;
                newEmployee.SheduleId = employee.SheduleId;
                newEmployee.DepartmentId = employee.DepartmentId;
                newEmployee.RangId = employee.RangId;
                _employee.Save(newEmployee);
                _dataBase.Employee.AddEmployeeRow(newEmployee);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            return newEmployee.EmployeeId;
        }

        public void EditEmployee(EmployeeContainer employee)
        {
            try
            {
                // The cached row is changed in place before Edit is called, so if Edit throws,
                // memory keeps the new values. An unknown EmployeeId returns silently.
                var oldEmployee = _dataBase.Employee.FindByEmployeeId(employee.EmployeeId);
                if (oldEmployee == null)
                {
                    return;
                }
                oldEmployee.Name = employee.Name;
                oldEmployee.UserId = employee.UserId;
                oldEmployee.SheduleId = employee.SheduleId;
                oldEmployee.DepartmentId = employee.DepartmentId;
                oldEmployee.RangId = employee.RangId;
                _employee.Edit(oldEmployee);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
        }

        public void DeleteEmployee(EmployeeContainer employee)
        {
            // Removes from memory first, then from storage; not wrapped in try, so errors reach
            // the caller.
            _dataBase.Employee.RemoveEmployeeRow(_dataBase.Employee.FindByEmployeeId(employee.EmployeeId));
            _employee.Delete(employee.EmployeeId);
        }

        public void DeleteEmployee(int employeeId)
        {
            // Same steps as the container overload, taking the id directly.
            _dataBase.Employee.RemoveEmployeeRow(_dataBase.Employee.FindByEmployeeId(employeeId));
            _employee.Delete(employeeId);
        }

        public void DeleteEmployeeByUserId(int userId)
        {
            // -1 marks "not found"; only the first employee with a matching UserId is deleted, and
            // no match returns without change.
            var emId = -1;
            foreach (var employee in _dataBase.Employee)
            {
                if (employee.UserId != userId) continue;
                emId = employee.EmployeeId;
                break;
            }

            if (emId < 0) return;
            _dataBase.Employee.RemoveEmployeeRow(_dataBase.Employee.FindByEmployeeId(emId));
            _employee.Delete(emId);
        }

        public int CreateShedule(SheduleContainer shedule)
        {
            // Same pattern as CreateEmployee: save to storage, then add to memory, logging
            // failures and returning the row's SheduleId either way.
            var newShedule = _dataBase.Shedule.NewSheduleRow();
            try
            {
                newShedule.Start = shedule.Start;
                newShedule.Name = shedule.Name;
                newShedule.IsTemplate = shedule.IsTemplate;
                _shedule.Save(newShedule);
                _dataBase.Shedule.AddSheduleRow(newShedule);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            return newShedule.SheduleId;
        }

        public void EditShedule(SheduleContainer shedule)
        {
            try
            {
                // Updates the cached row in place before Edit persists it; an unknown SheduleId
                // returns silently.
                var oldShedule = _dataBase.Shedule.FindBySheduleId(shedule.SheduleId);
                if (oldShedule == null)
                {
                    return;
                }
                oldShedule.Start = shedule.Start;
                oldShedule.Name = shedule.Name;
                oldShedule.IsTemplate = shedule.IsTemplate;
                _shedule.Edit(oldShedule);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
        }

        public void DeleteShedule(SheduleContainer shedule)
        {
            // Removes only the schedule row here and in storage; this method does not touch
            // workday rows, which DeleteWorkDaysByShedule handles.
            _dataBase.Shedule.RemoveSheduleRow(_dataBase.Shedule.FindBySheduleId(shedule.SheduleId));
            _shedule.Delete(shedule.SheduleId);
        }

        public void SaveWorkDay(WorkDayContainer workDay)
        {
            try
            {
                // The container's WorkdayId is not copied; the new row keeps whatever id it has.
                // Save runs before the row joins the table, and failures are only logged.
                var newWorkday = _dataBase.WorkDay.NewWorkDayRow();
                newWorkday.SheduleId = workDay.SheduleId;
                newWorkday.Start = workDay.Start;
                newWorkday.End = workDay.End;
                newWorkday.IsWeekend = workDay.IsWeekend;
                newWorkday.IsLongDay = workDay.IsLongDay;
                _workDay.Save(newWorkday);
                _dataBase.WorkDay.AddWorkDayRow(newWorkday);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
        }

        public void DeleteWorkDaysByShedule(SheduleContainer shedule)
        {
            // ToList takes a snapshot so that rows can be removed inside the loop; removing them
            // while enumerating the table directly would break the enumerator.
            foreach (var workDay in _dataBase.WorkDay.ToList())
            {
                if (workDay.SheduleId == shedule.SheduleId)
                {
                    _dataBase.WorkDay.RemoveWorkDayRow(workDay);
                }
            }
            // Storage rows for the schedule are deleted after the in-memory ones, by schedule id
            // rather than one by one.
            _workDay.DeleteBySheduleId(shedule.SheduleId);
        }

        public int SaveDepartment(DepartmentContainer dc)
        {
            // Returns -1 when the name already exists (exact, case-sensitive match) and 0 after
            // saving. The container's Id is ignored.
            if (GetDepartmentByName(dc.Name) != null) return -1;
            var newDepartment = _dataBase.Department.NewDepartmentRow();
            newDepartment.Name = dc.Name;
            _department.Save(newDepartment);
            _dataBase.Department.AddDepartmentRow(newDepartment);

            return 0;
        }

        public int EditDepartment(DepartmentContainer dc)
        {
            // Returns -1 for an unknown Id. The new name is not checked against other departments,
            // so an edit can create a duplicate name that SaveDepartment would refuse.
            var oldDepartment = _dataBase.Department.FindById(dc.Id);
            if (oldDepartment == null)
                return -1;
            oldDepartment.Name = dc.Name;
            _department.Edit(oldDepartment);
            return 0;
        }

        public int DeleteDepartment(DepartmentContainer dc)
        {
            var delDepartment = _dataBase.Department.FindById(dc.Id);
            if (delDepartment == null) return -1;
            // Storage delete comes first, then the row is marked through DataRow.Delete, rather
            // than removed from the table as the employee and schedule deletes do.
            _department.Delete(delDepartment.Id);
            delDepartment.Delete();
            return 0;
        }

        public int SaveRang(RangContainer rc)
        {
            // Same rules and return codes as SaveDepartment: -1 for an existing name, 0 after
            // saving.
            if (GetRangByName(rc.Name) != null) return -1;
            var newRang = _dataBase.Rang.NewRangRow();
            newRang.Name = rc.Name;
            _rang.Save(newRang);
            _dataBase.Rang.AddRangRow(newRang);
            return 0;
        }

        public int EditRang(RangContainer rc)
        {
            // Returns -1 for an unknown Id; otherwise renames in memory, persists through Edit and
            // returns 0.
            var oldRang = _dataBase.Rang.FindById(rc.Id);
            if (oldRang == null)
                return -1;
            oldRang.Name = rc.Name;
            _rang.Edit(oldRang);
            return 0;
        }

        public int DeleteRang(RangContainer rc)
        {
            var delRang = _dataBase.Rang.FindById(rc.Id);
            if (delRang == null) return -1;
            // Deletes from storage, then marks the row through DataRow.Delete, returning -1 only
            // for an unknown Id.
            _rang.Delete(delRang.Id);
            delRang.Delete();
            return 0;
        }
    }
}
