/*
 * Asks the user to pick a .txt file in a dialog and returns a readable stream on it.
 */
using System.IO;

using System.Windows.Forms;
using DataOperations.Interfaces;

namespace DataOperations
{
    public class Import : iGetContents
    {
        readonly private OpenFileDialog _fileDialog;

        public Import()
        {
            _fileDialog = new OpenFileDialog
            {
                Filter = "(*.txt)|*.txt"
            };
        }

        public Stream GetFileStream()
        {
            if (_fileDialog.ShowDialog() != DialogResult.OK)
            {
                // Cancelling or closing the dialog gives null, so callers must check before
                // reading.
                return null;
            }
            return _fileDialog.OpenFile();
        }
    }
}
