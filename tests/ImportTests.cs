/*
 * Feeds device exports to Pool.ImportData and checks what ends up in the tables/data file and in
 * the reloaded pool. Each export is built by Export and imported through Boxes.Answer, which
 * records every message box and answers it, so a test can assert both the stored rows and the
 * boxes shown. The cases cover duplicate punches, a second source over the same folder, the
 * question on new employees, malformed and header-only files, and the record lock that two record
 * tables share.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DataOperations.Factories;
using Xunit;

namespace Tests
{
    public class ImportTests : LdTest
    {
        private static readonly string[] Punches =
        {
            "7 Ivanov 2026-03-02 08:55:12", "7 Ivanov 2026-03-02 18:03:40", "9 Petrova 2026-03-03 09:00:00"
        };

        /// <summary>
        /// Counts the lines of the data file on disk, so it shows what was written, not what the
        /// pool holds in memory.
        /// </summary>
        private int StoredRecords => File.ReadAllLines(TableFile("data")).Length;

        [Fact]
        public void ImportedRecordsAreStoredAndLoadAgain()
        {
            Import(Export(Punches));
            Assert.Equal(3, StoredRecords);
            // Reconnect replaces the source with a new one that loads the table files, so these 3
            // records can only come from the data file.
            Reconnect();
            Assert.Equal(3, Pool.GetAllRecords().Count);
        }

        [Fact]
        public void RecordsAreReadAllByUserFirstAndLast()
        {
            Import(Export(Punches));
            Assert.Equal(3, Pool.GetAllRecords().Count);
            // Only the two punches of user id 7 are returned; the one for user 9 is left out.
            Assert.Equal(new[] { 7, 7 }, Pool.GetRecordsByUserId(7).Select(record => record.UserId));
            // The first and last records cover all users: the latest punch overall is 09:00:00 on
            // the 3rd for user 9, later than user 7's 18:03:40 on the 2nd.
            Assert.Equal(new DateTime(2026, 3, 2, 8, 55, 12), Pool.GetFirstRecord());
            Assert.Equal(new DateTime(2026, 3, 3, 9, 0, 0), Pool.GetLastRecord());
        }

        [Fact]
        public void ClosingTheFileDialogImportsNothing()
        {
            // Cancel closes the file dialog: exactly one box is expected and no record may be
            // stored.
            var texts = Boxes.Answer(DialogResult.Cancel,
                () => Pool.ImportData(FileObjectFactory.Instance.ImportSelected().GetFileStream()));
            Assert.Single(texts);
            Assert.Empty(Pool.GetAllRecords());
        }

        [Fact]
        public void APunchAtTheSameSecondAndTheSameFileAgainAddNothing()
        {
            // The repeated first punch has the same user and the same second, so only 2 of the 3
            // lines are stored; importing the same export again shows no box and stores nothing.
            Import(Export(Punches[0], Punches[0], Punches[1]));
            Assert.Equal(2, StoredRecords);
            Assert.Empty(Import(Export(Punches[0], Punches[0], Punches[1])));
            Assert.Equal(2, StoredRecords);
        }

        [Fact]
        public void RecordsThatAnotherProgramSavedAreNotImportedAgain()
        {
            // This second source is connected before the import yet still adds nothing, so the
            // rows the pool's source wrote must be taken into account when it imports.
            var other = WareboxFactory.Instance.Connect("Ld", 1);
            Import(Export(Punches));
            Assert.Empty(Boxes.Answer(DialogResult.No, () => other.ImportData(Export(Punches))));
            Assert.Equal(3, StoredRecords);
        }

        [Fact]
        public void NewEmployeesAreAddedOnYesOnlyAndTheirRecordsAreKeptEitherWay()
        {
            // Answering No keeps the punch but adds no employee; the one box names the unknown
            // employee.
            var texts = Import(Export(Punches[0]), DialogResult.No);
            Assert.Contains("Ivanov", texts.Single());
            Assert.Empty(Pool.GetEmployees());
            Assert.Single(Pool.GetAllRecords());

            // With Yes both new employees are added, listed in the order of their first punch as
            // name and user id.
            Import(Export(Punches), DialogResult.Yes);
            Assert.Equal(new[] { "Ivanov 7", "Petrova 9" }, Pool.GetEmployees().Select(e => e.Name + " " + e.UserId));
        }

        [Fact]
        public void AMalformedLineStopsTheImportKeepsEarlierRowsAndFreesTheLock()
        {
            // The second data row has four fields instead of five, since the mode is missing.
            var export = new MemoryStream(Encoding.Default.GetBytes("No\tName\tMode\tDateTime\tVerify\n" +
                "7\tIvanov\t1\t2026-03-02 08:55:12\tFP\n7\tIvanov\t2026-03-02 09:00:00\n7\tIvanov\t1\t2026-03-02 18:00:00\tFP\n"));
            // The import stops at that row: the row before it stays stored, the row after it is
            // never read, and data.lock is gone afterwards.
            Assert.Equal(new[] { "Переданный файл повреждён или некорректен!" }, Import(export));
            Assert.Single(File.ReadAllLines(TableFile("data")));
            Assert.False(File.Exists(TableFile("data.lock")));
        }

        [Fact]
        public void AFileWithAHeaderOnlyIsReportedEmpty()
        {
            // A header with no punches counts as an empty file.
            Assert.Equal(new[] { "Файл пуст!" }, Import(Export()));
            Assert.Empty(Pool.GetAllRecords());
        }

        [Fact]
        public void TheRecordLockIsSeenByAnotherStoreUntilReleased()
        {
            // Two record tables from one factory share a single lock: while the first holds it the
            // second is refused, and after UnlockData the second gets it.
            var factory = new LdTablesFactory();
            var first = factory.CreateRecordTable();
            var second = factory.CreateRecordTable();
            Assert.True(first.LockData());
            Assert.False(second.LockData());
            first.UnlockData();
            Assert.True(second.LockData());
            second.UnlockData();
        }
    }
}
