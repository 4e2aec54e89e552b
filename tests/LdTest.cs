using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DataOperations;
using DataOperations.Factories;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test runs in a folder of its own, where the configured relative table folder lies, with
    /// the pool holding one text-file source over it.
    /// </summary>
    public abstract class LdTest : IDisposable
    {
        protected readonly string Folder;
        protected WareboxPool Pool => WareboxPool.Instance;

        protected LdTest()
        {
            Folder = Path.Combine(Path.GetTempPath(), "ldtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            Reconnect();
        }

        public void Dispose()
        {
            Pool.DeleteAll();
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Empties the pool and registers a new source, which loads the table files again.
        /// </summary>
        protected void Reconnect()
        {
            Pool.DeleteAll();
            Pool.Register(WareboxFactory.Instance.Connect("Ld", 1));
        }

        protected string TableFile(string name)
        {
            return Path.Combine(Folder, "tables", name);
        }

        /// <summary>
        /// A device export: a header, then one line a punch as "userId name time".
        /// </summary>
        protected Stream Export(params string[] punches)
        {
            var text = new StringBuilder("No\tName\tMode\tDateTime\tVerify\n");
            foreach (var punch in punches)
            {
                var parts = punch.Split(' ');
                text.Append(parts[0] + "\t" + parts[1] + "\t1\t" + parts[2] + " " + parts[3] + "\tFP\n");
            }
            return new MemoryStream(Encoding.Default.GetBytes(text.ToString()));
        }

        /// <summary>
        /// Imports while answering the question on new employees; returns the boxes shown.
        /// </summary>
        protected List<string> Import(Stream export, DialogResult answer = DialogResult.Yes)
        {
            return Boxes.Answer(answer, () => Pool.ImportData(export));
        }
    }

    /// <summary>
    /// Answers the modal message boxes and dialogs that an action opens, from a background thread.
    /// </summary>
    public static class Boxes
    {
        public static List<string> Answer(DialogResult answer, Action action)
        {
            var texts = new List<string>();
            var answered = new HashSet<Form>();
            var done = false;
            var answerer = new Thread(() =>
            {
                while (!Volatile.Read(ref done))
                {
                    Thread.Sleep(20);
                    Form form;
                    try
                    {
                        form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsHandleCreated && !answered.Contains(f));
                    }
                    catch (InvalidOperationException)
                    {
                        continue;
                    }
                    if (form == null) continue;
                    answered.Add(form);
                    var text = form.GetType().GetField("msgbox_text",
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    lock (texts) texts.Add((string)text?.GetValue(form) ?? form.Text);
                    form.Invoke((Action)(() => form.DialogResult = answer));
                }
            });
            answerer.Start();
            try
            {
                action();
            }
            finally
            {
                Volatile.Write(ref done, true);
                answerer.Join();
            }
            return texts;
        }

        public static T Answer<T>(DialogResult answer, Func<T> read, out List<string> texts)
        {
            var result = default(T);
            texts = Answer(answer, () => result = read());
            return result;
        }
    }
}
