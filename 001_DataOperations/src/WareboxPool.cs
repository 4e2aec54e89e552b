/*
 * Keeps a list of Warebox data sources and routes calls to them: reads go to the single current
 * source, which is the highest-priority one. Employee, schedule and workday writes go to every
 * registered source in list order, while department and rang writes go only to the current one.
 * Register, Delete and DeleteAll keep _currentConnection at -1 or at the index of a stored source.
 * Guarded methods show a NoConnectionException in a message box and log any other exception, then
 * return a default value. The unguarded pass-throughs let every exception reach the caller.
 * Callers share the pool through Instance.
 */
namespace DataOperations
{
    using System;
    using System.Collections.Generic;
    using DataOperations.Containers;
    using DataOperations.Exceptions;
    using DataOperations.Tables;
    using Logs;
    using System.IO;
    using System.Windows.Forms;
    using Utils;

    /// <summary>
    /// Класс создает пулл источников данных трекера
    /// </summary>
    public class WareboxPool : MarshalByRefObject
    {
        /// <summary>
        /// One shared pool for the process; the field is public and not readonly, so it can be
        /// reassigned. Deriving from MarshalByRefObject lets another application domain use this
        /// pool by reference through a proxy.
        /// </summary>
        public static WareboxPool Instance = new WareboxPool();

        /// <summary>
        /// Приватное св-во - хранилище всех возможных точек подключения
        /// </summary>
        private List<Warebox> _storage = new List<Warebox>();

        /// <summary>
        /// Индекс выбранной на данный момент точки подключения из хранилища 
        /// </summary>
        private int _currentConnection = -1;

        /// <summary>
        /// Регистрация нового доступного уреза
        /// </summary>
        /// <param name="wb">Точка подключения</param>
        /// <returns> количество точек подключения - удачно, -1 - ошибка </returns>
        public int Register(Warebox wb)
        {
            try
            {
                _storage.Add(wb);
                // The new source becomes current only when nothing is current or when its priority
                // is strictly higher, so equal priorities keep the earlier one. For example,
                // registering priorities 3, 5, 5 leaves index 1 current.
                if (_currentConnection < 0 || wb.GetPriority() > _storage[_currentConnection].GetPriority())
                {
                    _currentConnection = _storage.Count - 1;
                }

                return _storage.Count;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as -1 instead of being thrown to the caller.
                ErrorLog.Instance.WriteError(ex);
                return -1;
            }
        }

        /// <summary>
        /// Удаление всех уреза
        /// </summary>
        /// <returns> 0 - удачно, -1 - ошибка </returns>
        public int DeleteAll()
        {
            try
            {
                // Removes every entry. Resetting to -1 makes guarded reads report no connection
                // until Register is called again.
                _storage.RemoveAll(elem => true);
                _currentConnection = -1;
                return 0;
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
                return -1;
            }
        }

        /// <summary>
        /// Удаление из пула точки подключения по индексу
        /// </summary>
        /// <param name="index">индекс</param>
        /// <returns> количество точек подключения - удачно, -1 - ошибка </returns>
        public int Delete(int index)
        {
            try
            {
                // An out-of-range index throws here before anything changes, so the catch returns
                // -1 and the pool is left untouched.
                _storage.RemoveAt(index);
                // Removing an entry shifts later entries down by one, so the current index follows
                // its source.
                if (index != _currentConnection)
                {
                    // Example: with current 3, deleting index 1 moves the old entry at 3 down to
                    // 2, so current becomes 2. Deleting index 4 leaves current at 3.
                    if (index < _currentConnection)
                    {
                        _currentConnection--;
                    }
                    return _storage.Count;
                }

                // The current source was removed, so the remaining list is rescanned for the
                // highest priority, and the strict comparison keeps the first of equal priorities.
                // Because maxPriority starts at -1, only a source with priority 0 or more can be
                // chosen, and an empty list leaves -1. For example, priorities 2, 7, 7 select
                // index 1.
                var maxPriority = -1;
                var newIndex = 0;
                _currentConnection = -1;
                foreach (var wb in _storage)
                {
                    var tempPriority = wb.GetPriority();
                    if (maxPriority < tempPriority)
                    {
                        maxPriority = tempPriority;
                        _currentConnection = newIndex;
                    }

                    newIndex++;
                }

                return _storage.Count;
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
                return -1;
            }
        }

        /// <summary>
        /// True whenever some source is selected; this is the only check the guarded methods make
        /// before indexing _storage.
        /// </summary>
        private bool IsConnetionEstablished()
        {
            return _currentConnection >= 0;
        }

        /// <summary>
        /// Метод возвращает результат выборки всех данных подключенного источника
        /// </summary>
        /// <returns>Набор данных со всеми данными</returns>
        public MyData GetAllData()
        {
            // If the guard or the source fails, this fresh MyData is returned, so a caller cannot
            // tell a failure from a source that had no data.
            var result = new MyData();
            try
            {
                if (!IsConnetionEstablished())
                {
                    // Caught just below, where its message is shown in a WinForms message box; any
                    // other exception goes to the error log instead.
                    throw new NoConnectionException();
                }

                result = _storage[_currentConnection].GetAllData();
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            return result;
        }

        /// <summary>
        /// Метод возвращает данные с подключенного источника переформатированные в контейнер разработанного класса
        /// </summary>
        /// <returns>Список контейнеров</returns>
        public List<RecordContainer> GetAllRecords()
        {
            // Same guard-and-fallback pattern as GetAllData: an empty list is returned both for no
            // data and for any failure.
            var result = new List<RecordContainer>();
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                result = _storage[_currentConnection].GetAllRecords();
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            return result;
        }

        public List<RecordContainer> GetRecordsByUserId(int id)
        {
            var result = new List<RecordContainer>();
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                // The user id is passed to the source unchanged; matching it to records is left to
                // the source.
                result = _storage[_currentConnection].GetRecordsByUserId(id);
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            return result;
        }

        public SheduleContainer GetShedule(int id)
        {
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                return _storage[_currentConnection].GetShedule(id);
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            // Unlike the list getters, this returns null after any failure, so callers must check
            // for null before using the schedule.
            return null;
        }

        public List<WorkDayContainer> GetWorkdaysByShedule(SheduleContainer shedule)
        {
            var result = new List<WorkDayContainer>();
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                // The whole schedule container is handed to the source, which decides which of its
                // fields select the work days.
                result = _storage[_currentConnection].GetWorkdaysByShedule(shedule);
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            return result;
        }

        public List<SheduleContainer> GetSheduleTemplates()
        {
            var result = new List<SheduleContainer>();
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                result = _storage[_currentConnection].GetSheduleTemplates();
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            return result;
        }

        public List<EmployeeContainer> GetEmployeesByNameMatch(string name)
        {
            var result = new List<EmployeeContainer>();
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                // The name fragment goes to the source as given; how it matches names is decided
                // there.
                result = _storage[_currentConnection].GetEmployeesByNameMatch(name);
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            return result;
        }

        /// <summary>
        /// No guard or catch here. With no current source the -1 index makes the list indexer throw
        /// ArgumentOutOfRangeException, and errors from the source also reach the caller. The
        /// default arguments null, 0 and 0 are passed on unchanged.
        /// </summary>
        public MyData.EmployeeDataTable GetEmployeesByFilter(string name = null, int rangId = 0, int departId = 0)
        {
            return _storage[_currentConnection].GetEmployeesByFilter(name, rangId, departId);
        }

        public List<EmployeeContainer> GetEmployees()
        {
            var result = new List<EmployeeContainer>();
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                result = _storage[_currentConnection].GetEmployees();
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            return result;
        }

        public EmployeeContainer GetEmployeeById(int employeeId)
        {
            // After a failure this new, empty EmployeeContainer is returned instead of null.
            var result = new EmployeeContainer();
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                result = _storage[_currentConnection].GetEmployeeById(employeeId);
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            return result;
        }

        /// <summary>
        /// Метод возвращает табель на месяц.
        /// </summary>
        /// <param name="year">Год.</param>
        /// <param name="month">Месяц.</param>
        /// <returns>
        /// Ключ словаря это сотрудник.
        /// Значение словаря - словарь с ключем = день, значением = рабочий день.
        /// </returns>
        public Dictionary<EmployeeContainer, Dictionary<int, TimeSheetsWorkDayContainer>> GetAttendancesByMonth(int year, int month)
        {
            var result = new Dictionary<EmployeeContainer, Dictionary<int, TimeSheetsWorkDayContainer>>();
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                // The dictionary built by the source is returned as is; the empty one created
                // above is only the fallback.
                result = _storage[_currentConnection].GetAttendancesByMonth(year, month);
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            return result;
        }

        /// <summary>
        /// Метод возвращает опоздания.
        /// </summary>
        /// <param name="year">Год.</param>
        /// <param name="month">Месяц.</param>
        /// <returns></returns>
        public Dictionary<EmployeeContainer, LateContainer> GetLatesByMonth(int year, int month)
        {
            var result = new Dictionary<EmployeeContainer, LateContainer>();
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                // After a failure the caller gets an empty dictionary, the same as when the month
                // has no data.
                result = _storage[_currentConnection].GetLatesByMonth(year, month);
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            return result;
        }

        public List<WorkDayFactContainer> GetDetailsByWorkerInMonth(int year, int month, int emplId)
        {
            var result = new List<WorkDayFactContainer>();
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                // Year, month and employee id are forwarded without range checks; any validation
                // happens in the source.
                result = _storage[_currentConnection].GetDetailsByWorkerInMonth(year, month, emplId);
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            return result;
        }

        /// <summary>
        /// This method and the following getters are unguarded pass-throughs: with no current
        /// source they throw ArgumentOutOfRangeException instead of returning a default.
        /// </summary>
        public DateTime GetFirstRecord()
        {
            return _storage[_currentConnection].GetFirstRecord();
        }

        public DateTime GetLastRecord()
        {
            return _storage[_currentConnection].GetLastRecord();
        }

        public List<DepartmentContainer> GetAllDepartments()
        {
            return _storage[_currentConnection].GetAllDepartments();
        }

        public DepartmentContainer GetDepartmentByName(string name)
        {
            return _storage[_currentConnection].GetDepartmentByName(name);
        }

        public DepartmentContainer GetDepartmentById(int id)
        {
            return _storage[_currentConnection].GetDepartmentById(id);
        }

        public List<RangContainer> GetAllRangs()
        {
            return _storage[_currentConnection].GetAllRangs();
        }

        public RangContainer GetRangByName(string name)
        {
            return _storage[_currentConnection].GetRangByName(name);
        }

        public RangContainer GetRangById(int id)
        {
            return _storage[_currentConnection].GetRangById(id);
        }

        /// <summary>
        /// Метод производит импорт файла данных
        /// </summary>
        /// <param name="stream">Поток, содержащий данные</param>
        /// <returns>0 - успешно, -1 - есть ошибки</returns>
        public int ImportData(Stream stream)
        {
            // Needs no current source: with an empty pool the loop does nothing and 0 is returned.
            // Each source receives the same Stream object in list order. An exception from one
            // source stops the loop, so later sources are skipped and -1 is returned.
            try
            {
                foreach (var wb in _storage)
                {
                    wb.ImportData(stream);
                }
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
                return -1;
            }

            return 0;
        }

        public int SaveEmployee(EmployeeContainer employee)
        {
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                // EmployeeId 0 marks a new employee. It is created in every source, and the id
                // returned by the last source in the list is what comes back: for example, ids 10
                // and 12 from two sources give 12. Otherwise each source edits the record and the
                // existing id is returned.
                if (employee.EmployeeId == 0)
                {
                    var newid = 0;
                    foreach (var wb in _storage)
                    {
                        newid = wb.CreateEmployee(employee);
                    }

                    return newid;
                }
                else
                {
                    foreach (var wb in _storage)
                    {
                        wb.EditEmployee(employee);
                    }
                }
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
            // Reached after an edit or after a caught exception; in both cases the container's own
            // EmployeeId is returned.
            return employee.EmployeeId;
        }

        public void DeleteEmployee(EmployeeContainer employee)
        {
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                // Sources are changed one by one. If one throws, earlier sources keep the change,
                // later ones are not reached, and the caller sees no error, only the log entry.
                foreach (var wb in _storage)
                {
                    wb.DeleteEmployee(employee);
                }
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
        }

        /// <summary>
        /// Same fan-out as the container overload, keyed only by the employee id.
        /// </summary>
        public void DeleteEmployee(int employeeId)
        {
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                foreach (var wb in _storage)
                {
                    wb.DeleteEmployee(employeeId);
                }
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
        }

        /// <summary>
        /// Keyed by a user id rather than an employee id; each source resolves which employee that
        /// is.
        /// </summary>
        public void DeleteEmployeeByUserId(int userId)
        {
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                foreach (var wb in _storage)
                {
                    wb.DeleteEmployeeByUserId(userId);
                }
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
        }


        public int SaveShedule(SheduleContainer shedule)
        {
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                // Same create-or-edit rule as SaveEmployee, with SheduleId 0 marking a new
                // schedule; on create, the id from the last source in the list is returned.
                if (shedule.SheduleId == 0)
                {
                    var newid = 0;
                    foreach (var wb in _storage)
                    {
                        newid = wb.CreateShedule(shedule);
                    }

                    return newid;
                }
                else
                {
                    foreach (var wb in _storage)
                    {
                        wb.EditShedule(shedule);
                    }
                }
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }

            // Reached after an edit or a caught exception, returning the container's SheduleId as
            // it stands.
            return shedule.SheduleId;
        }

        public void DeleteShedule(SheduleContainer shedule)
        {
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                // Fan-out delete: a failure part-way leaves earlier sources without the schedule
                // and later ones still holding it.
                foreach (var wb in _storage)
                {
                    wb.DeleteShedule(shedule);
                }
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
        }

        public void SaveWorkDay(WorkDayContainer workDay)
        {
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                // No id check is done here; each source receives the same container and handles it
                // itself.
                foreach (var wb in _storage)
                {
                    wb.SaveWorkDay(workDay);
                }
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
        }

        public void DeleteWorkDayBySheduleId(SheduleContainer shedule)
        {
            try
            {
                if (!IsConnetionEstablished())
                {
                    throw new NoConnectionException();
                }

                foreach (var wb in _storage)
                {
                    // The schedule container is forwarded to each source's DeleteWorkDaysByShedule
                    // in list order, with the same stop-on-first-failure behaviour as the other
                    // writes.
                    wb.DeleteWorkDaysByShedule(shedule);
                }
            }
            catch (NoConnectionException noConnectionException)
            {
                MessageBox.Show(noConnectionException.Message);
            }
            catch (Exception ex)
            {
                ErrorLog.Instance.WriteError(ex);
            }
        }

        /// <summary>
        /// Department and rang writes reach only the current source, so the other sources are not
        /// updated. They have no guard or catch, so the -1 index case and source exceptions go
        /// straight to the caller, and the int comes from the source unchanged.
        /// </summary>
        public int SaveDepartment(DepartmentContainer dc)
        {
            return _storage[_currentConnection].SaveDepartment(dc);
        }

        public int EditDepartment(DepartmentContainer dc)
        {
            return _storage[_currentConnection].EditDepartment(dc);
        }

        public int DeleteDepartment(DepartmentContainer dc)
        {
            return _storage[_currentConnection].DeleteDepartment(dc);
        }

        /// <summary>
        /// Like SaveDepartment, this affects only the current source and forwards its return value.
        /// </summary>
        public int SaveRang(RangContainer rc)
        {
            return _storage[_currentConnection].SaveRang(rc);
        }

        public int EditRang(RangContainer rc)
        {
            return _storage[_currentConnection].EditRang(rc);
        }

        public int DeleteRang(RangContainer rc)
        {
            return _storage[_currentConnection].DeleteRang(rc);
        }
    }
}
