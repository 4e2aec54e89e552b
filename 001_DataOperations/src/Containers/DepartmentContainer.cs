/*
 * Holds a department's id and name as public fields. They are filled from explicit values, a
 * DepartmentRow or another container, or reset by Empty.
 */
using static DataOperations.Tables.MyData;

namespace DataOperations.Containers
{
    public class DepartmentContainer
    {
        public int Id;
        public string Name;

        public DepartmentContainer()
        {
            Empty();
        }

        public DepartmentContainer(int departmentId, string name)
        {
            Id = departmentId;
            Name = name;
        }

        public DepartmentContainer(DepartmentRow row)
        {
            Id = row.Id;
            Name = row.Name;
        }

        public DepartmentContainer(DepartmentContainer row)
        {
            Id = row.Id;
            Name = row.Name;
        }

        /// <summary>
        /// Resets to id 0 and an empty name, which is also the state the parameterless constructor
        /// produces.
        /// </summary>
        public void Empty()
        {
            Id = 0;
            Name = "";
        }
    }
}
