/*
 * Holds a rang's id and name, built from values, a RangRow or another container. The parameterless
 * constructor calls Empty, which sets id 0 and an empty name.
 */
using static DataOperations.Tables.MyData;

namespace DataOperations.Containers
{
    public class RangContainer
    {
        public int Id;
        public string Name;

        public RangContainer()
        {
            Empty();
        }

        public RangContainer(int rangId, string name)
        {
            Id = rangId;
            Name = name;
        }

        public RangContainer(RangRow row)
        {
            Id = row.Id;
            Name = row.Name;
        }

        public RangContainer(RangContainer row)
        {
            Id = row.Id;
            Name = row.Name;
        }

        public void Empty()
        {
            Id = 0;
            Name = "";
        }
    }
}
