/*
 * Runs create, edit, find and delete for employees, shedules with their work days, departments and
 * rangs through the pool. It reconnects between steps, so each check reads back what the table
 * files hold. Two further cases check that edits and deletes touch only their own row when a table
 * has a blank line and a foreign row, and that new ids go above the highest id loaded from file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataOperations.Containers;
using Xunit;

namespace Tests
{
    public class TableTests : LdTest
    {
        [Fact]
        public void EmployeesAreCreatedEditedFoundAndDeleted()
        {
            // Id 0 marks a new row and SaveEmployee returns the id it assigns; Describe shows that
            // the last two numbers are the department and the rang.
            var ann = new EmployeeContainer(0, "Анна Котова", 11, 0, 2, 3);
            ann.EmployeeId = Pool.SaveEmployee(ann);
            var boris = new EmployeeContainer(0, "Борис", 12, 0, 2, 4);
            boris.EmployeeId = Pool.SaveEmployee(boris);
            Pool.SaveEmployee(new EmployeeContainer(0, "Вера", 13, 0, 5, 3));
            ann.Name = "Анна Белова";
            // Saving with the assigned id edits that row instead of adding a new one.
            Pool.SaveEmployee(ann);

            Reconnect();
            Assert.Equal("Анна Белова 11 2 3", Describe(Pool.GetEmployeeById(ann.EmployeeId)));
            // The name match ignores case, since an upper-case fragment finds the mixed-case name.
            Assert.Equal(new[] { ann.EmployeeId }, Pool.GetEmployeesByNameMatch("БЕЛОВ").Select(e => e.EmployeeId));
            // Only this employee has rang 3 and department 2; the third employee shares rang 3 but
            // is in department 5, and the second has rang 4.
            Assert.Equal(new[] { "Анна Белова" }, Pool.GetEmployeesByFilter("а", 3, 2).Select(e => e.Name));

            // All three delete overloads are used (by container, by id and by user id), and the
            // file must end up with no lines.
            Pool.DeleteEmployee(boris);
            Pool.DeleteEmployee(ann.EmployeeId);
            Pool.DeleteEmployeeByUserId(13);
            Assert.Empty(Pool.GetEmployees());
            Assert.Empty(File.ReadAllLines(TableFile("employees")));
        }

        private static string Describe(EmployeeContainer e)
        {
            return e.Name + " " + e.UserId + " " + e.DepartmentId + " " + e.RangId;
        }

        [Fact]
        public void ShedulesAndTheirWorkDaysAreSavedEditedAndDeleted()
        {
            var template = new SheduleContainer(0, "Пятидневка", new DateTime(2026, 3, 2), true);
            template.SheduleId = Pool.SaveShedule(template);
            var own = new SheduleContainer(0, "Личный", new DateTime(2026, 3, 9), false);
            own.SheduleId = Pool.SaveShedule(own);
            // The hours are saved in the order 10, 8, 9 and must come back in that order, not
            // sorted by time; the 9 o'clock day is marked a weekend.
            foreach (var hour in new[] { 10, 8, 9 })
            {
                Pool.SaveWorkDay(new WorkDayContainer(0, template.SheduleId, new DateTime(2026, 3, 2, hour, 0, 0),
                    new DateTime(2026, 3, 2, 17, 0, 0), hour == 9, false));
                // The personal shedule's days end at 07:00 the next day and are long days.
                Pool.SaveWorkDay(new WorkDayContainer(0, own.SheduleId, new DateTime(2026, 3, 2, hour, 30, 0),
                    new DateTime(2026, 3, 3, 7, 0, 0), false, true));
            }
            template.Name = "Шестидневка";
            Pool.SaveShedule(template);

            Reconnect();
            // Only the shedule saved with the template flag is listed, under its edited name.
            Assert.Equal(new[] { "Шестидневка" }, Pool.GetSheduleTemplates().Select(s => s.Name));
            Assert.Equal(new DateTime(2026, 3, 9), Pool.GetShedule(own.SheduleId).Start);
            Assert.Equal(new[] { "10:00-17:00 False", "08:00-17:00 False", "09:00-17:00 True" },
                Pool.GetWorkdaysByShedule(template).Select(d => $"{d.Start:HH:mm}-{d.End:HH:mm} {d.IsWeekend}"));
            Assert.True(Pool.GetWorkdaysByShedule(own).All(d => d.IsLongDay && d.End == new DateTime(2026, 3, 3, 7, 0, 0)));

            // The template's work days are deleted first, then the template; the personal
            // shedule's three days must survive.
            Pool.DeleteWorkDayBySheduleId(template);
            Pool.DeleteShedule(template);
            Reconnect();
            Assert.Empty(Pool.GetSheduleTemplates());
            Assert.Empty(Pool.GetWorkdaysByShedule(template));
            Assert.Equal(3, Pool.GetWorkdaysByShedule(own).Count);
        }

        [Fact]
        public void DepartmentsAreSavedEditedFoundAndDeletedAndADuplicateNameRefused()
        {
            // Saving returns 0 on success and -1 when the name already exists.
            Assert.Equal(0, Pool.SaveDepartment(new DepartmentContainer(0, "Склад")));
            Assert.Equal(0, Pool.SaveDepartment(new DepartmentContainer(0, "Цех")));
            Assert.Equal(-1, Pool.SaveDepartment(new DepartmentContainer(0, "Цех")));
            var store = Pool.GetDepartmentByName("Склад");
            Assert.Equal(0, Pool.EditDepartment(new DepartmentContainer(store.Id, "Склад №1")));

            Reconnect();
            Assert.Equal("Склад №1", Pool.GetDepartmentById(store.Id).Name);
            // Reconnecting again checks that the delete reached the file, not just memory.
            Assert.Equal(0, Pool.DeleteDepartment(Pool.GetDepartmentByName("Цех")));
            Assert.Equal(new[] { "Склад №1" }, Pool.GetAllDepartments().Select(d => d.Name));
            Reconnect();
            Assert.Equal(new[] { "Склад №1" }, Pool.GetAllDepartments().Select(d => d.Name));
        }

        [Fact]
        public void RangsAreSavedEditedFoundAndDeletedAndADuplicateNameRefused()
        {
            Assert.Equal(0, Pool.SaveRang(new RangContainer(0, "Мастер")));
            Assert.Equal(0, Pool.SaveRang(new RangContainer(0, "Инженер")));
            // A duplicate rang name is refused with -1, as for departments.
            Assert.Equal(-1, Pool.SaveRang(new RangContainer(0, "Инженер")));
            var master = Pool.GetRangByName("Мастер");
            Assert.Equal(0, Pool.EditRang(new RangContainer(master.Id, "Старший мастер")));

            Reconnect();
            Assert.Equal("Старший мастер", Pool.GetRangById(master.Id).Name);
            Assert.Equal(0, Pool.DeleteRang(Pool.GetRangByName("Инженер")));
            Assert.Equal(new[] { "Старший мастер" }, Pool.GetAllRangs().Select(r => r.Name));
            Reconnect();
            Assert.Equal(new[] { "Старший мастер" }, Pool.GetAllRangs().Select(r => r.Name));
        }

        [Fact]
        public void EditsAndDeletesKeepTheLinesAfterABlankOne()
        {
            Pool.SaveEmployee(new EmployeeContainer(0, "Анна", 11, 0, 0, 0));
            var shedule = new SheduleContainer(0, "Личный", new DateTime(2026, 3, 2), false);
            shedule.SheduleId = Pool.SaveShedule(shedule);
            Pool.SaveWorkDay(new WorkDayContainer(0, shedule.SheduleId, new DateTime(2026, 3, 2, 8, 0, 0),
                new DateTime(2026, 3, 2, 17, 0, 0), false, false));
            Pool.SaveDepartment(new DepartmentContainer(0, "Склад"));
            Pool.SaveRang(new RangContainer(0, "Мастер"));
            var names = new[] { "employees", "shedules", "workdays", "departments", "rangs" };
            // Each table gets a blank line and a foreign "9|9" row after the row with id 1.
            foreach (var name in names) File.AppendAllText(TableFile(name), "\n9|9\n");

            // OK would close any box that appears, so the empty result proves that none did.
            var boxes = Boxes.Answer(DialogResult.OK, () =>
            {
                Pool.SaveEmployee(new EmployeeContainer(1, "Анна Белова", 11, 0, 0, 0));
                Pool.DeleteEmployee(1);
                shedule.Name = "Общий";
                Pool.SaveShedule(shedule);
                Pool.DeleteWorkDayBySheduleId(shedule);
                Pool.DeleteShedule(shedule);
                Pool.EditDepartment(new DepartmentContainer(1, "Цех"));
                Pool.DeleteDepartment(new DepartmentContainer(1, "Цех"));
                Pool.EditRang(new RangContainer(1, "Инженер"));
                Pool.DeleteRang(new RangContainer(1, "Инженер"));
            });
            Assert.Empty(boxes);
            // Editing and deleting id 1 must remove only its row, leaving the blank line and "9|9"
            // exactly as they were.
            foreach (var name in names) Assert.Equal(new[] { "", "9|9" }, File.ReadAllLines(TableFile(name)));
        }

        [Fact]
        public void NewRowsGetIdsAboveThoseLoaded()
        {
            // The first row gets id 1 and is deleted, so the following save in each table gets id
            // 2.
            Pool.SaveEmployee(new EmployeeContainer(0, "A", 1, 0, 0, 0));
            Pool.DeleteEmployee(1);
            Pool.SaveEmployee(new EmployeeContainer(0, "B", 2, 0, 0, 0));
            Pool.SaveShedule(new SheduleContainer(0, "A", DateTime.Today, false));
            Pool.DeleteShedule(new SheduleContainer(1, "A", DateTime.Today, false));
            Pool.SaveShedule(new SheduleContainer(0, "B", DateTime.Today, false));
            Pool.SaveDepartment(new DepartmentContainer(0, "A"));
            Pool.DeleteDepartment(new DepartmentContainer(1, "A"));
            Pool.SaveDepartment(new DepartmentContainer(0, "B"));
            Pool.SaveRang(new RangContainer(0, "A"));
            Pool.DeleteRang(new RangContainer(1, "A"));
            Pool.SaveRang(new RangContainer(0, "B"));

            Reconnect();
            // After reloading, one row with id 2 is left, yet the next id is 3: ids continue from
            // the highest id loaded, not from the row count.
            Assert.Equal(3, Pool.SaveEmployee(new EmployeeContainer(0, "C", 3, 0, 0, 0)));
            Assert.Equal(3, Pool.SaveShedule(new SheduleContainer(0, "C", DateTime.Today, false)));
            // SaveDepartment and SaveRang return a status rather than an id, so the id is looked
            // up by name.
            Pool.SaveDepartment(new DepartmentContainer(0, "C"));
            Assert.Equal(3, Pool.GetDepartmentByName("C").Id);
            Pool.SaveRang(new RangContainer(0, "C"));
            Assert.Equal(3, Pool.GetRangByName("C").Id);
            Reconnect();
            // Only the employees with ids 2 and 3 remain after the last reload.
            Assert.Equal(new[] { 2, 3 }, Pool.GetEmployees().Select(e => e.EmployeeId));
        }
    }
}
