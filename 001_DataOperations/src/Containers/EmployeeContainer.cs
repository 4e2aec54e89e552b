/*
 * Carries one employee's id and name, plus the user, shedule, department and rang ids, as public
 * fields copied from values, an EmployeeRow or another container.
 */
using static DataOperations.Tables.MyData;

namespace DataOperations.Containers
{
    public class EmployeeContainer
    {
        public int EmployeeId;
        public string Name;
        public int UserId;
        public int SheduleId;
        public int DepartmentId;
        public int RangId;
        public EmployeeContainer()
        {
            Empty();
        }
        public EmployeeContainer(int employeeId, string name, int userId, int sheduleId, int departmentId, int rangId)
        {
            EmployeeId = employeeId;
            Name = name;
            UserId = userId;
            SheduleId = sheduleId;
            DepartmentId = departmentId;
            RangId = rangId;
        }
        /// <summary>
        /// A null row returns at once without calling Empty. The ints stay 0 and Name stays null,
        /// not the empty string the parameterless constructor gives.
        /// </summary>
        public EmployeeContainer(EmployeeRow row)
        {
            if (row == null) return;
            EmployeeId = row.EmployeeId;
            Name = row.Name;
            UserId = row.UserId;
            SheduleId = row.SheduleId;
            DepartmentId = row.DepartmentId;
            RangId = row.RangId;
        }
        /// <summary>
        /// Copies field by field; unlike the row constructor, a null source throws
        /// NullReferenceException here.
        /// </summary>
        public EmployeeContainer(EmployeeContainer row)
        {
            EmployeeId = row.EmployeeId;
            Name = row.Name;
            UserId = row.UserId;
            SheduleId = row.SheduleId;
            DepartmentId = row.DepartmentId;
            RangId = row.RangId;
        }

        public void Empty()
        {
            EmployeeId = 0;
            Name = "";
            UserId = 0;
            SheduleId = 0;
            DepartmentId = 0;
            RangId = 0;
        }
    }
}
