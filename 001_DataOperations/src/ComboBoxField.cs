/*
 * Holds a fixed id and text pair; ToString yields only the text for display, while GetId returns
 * the id behind it.
 */
using System.Windows.Forms;


namespace DataOperations
{
    public class ComboBoxField
    {
        private readonly int _id;
        private readonly string _value;

        public ComboBoxField(int id, string value)
        {
            _id = id;
            _value = value;
        }

        public override string ToString()
        {
            return _value;
        }

        public int GetId()
        {
            return _id;
        }
    }
}
