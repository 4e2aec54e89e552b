/*
 * Checks how WareboxFactory builds sources and how WareboxPool picks the current one. An "Ld"
 * source keeps its tables under the current directory, and an unknown kind gives null after one
 * box. Sources are registered with priorities, and deletes show which one stays current.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataOperations.Containers;
using DataOperations.Factories;
using Xunit;

namespace Tests
{
    public class PoolTests : LdTest
    {
        [Fact]
        public void ConnectingLdGivesASourceOverTheConfiguredFolderAndAnUnknownKindNone()
        {
            // SaveDepartment returns 0 on success; the new department gets id 1 and is written as
            // "id|name".
            Assert.Equal(0, Pool.SaveDepartment(new DepartmentContainer(0, "Склад")));
            Assert.Equal(new[] { "1|Склад" }, File.ReadAllLines(TableFile("departments")));

            var unknown = Boxes.Answer(DialogResult.OK, () => WareboxFactory.Instance.Connect("Xml", 1), out var texts);
            Assert.Null(unknown);
            Assert.Single(texts);
        }

        [Fact]
        public void TheSourceOfHighestPriorityIsCurrentAndTheCurrentOneFollowsItsSourceOnDelete()
        {
            var low = WareboxFactory.Instance.Connect("Ld", 1);
            // Changing the current directory first gives the priority-5 source its own tables
            // folder, so the save shows up in that folder only.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Folder, "high")).FullName;
            var high = WareboxFactory.Instance.Connect("Ld", 5);
            Pool.DeleteAll();
            Pool.Register(low);
            Pool.Register(high);
            Pool.SaveDepartment(new DepartmentContainer(0, "Цех"));
            Assert.Single(File.ReadAllLines(Path.Combine(Folder, "high", "tables", "departments")));

            // Deleting the source registered first leaves the high-priority one current, so its
            // department is still listed; after low is registered again, the next Delete(0) leaves
            // low current, and low's folder holds no departments.
            Assert.Equal(1, Pool.Delete(0));
            Assert.Equal("Цех", Pool.GetAllDepartments().Single().Name);
            Pool.Register(low);
            Assert.Equal(1, Pool.Delete(0));
            Assert.Empty(Pool.GetAllDepartments());

            // With no source left, reads return empty results and show the no-connection box.
            Assert.Equal(0, Pool.DeleteAll());
            var employees = Boxes.Answer(DialogResult.OK, () => Pool.GetEmployees(), out var texts);
            Assert.Empty(employees);
            Assert.Equal(new[] { "Соединение с хранилищем данных не установлено!" }, texts);
        }
    }
}
