using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace BravaVan.Tests
{
    /// <summary>
    /// Answers the windows a job opens while the test's thread runs it: message boxes (modal under
    /// Mono) are closed and their texts kept; a window of a given type gets the test's action,
    /// then is closed. Created on the thread that runs the job.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        public readonly List<Form> Seen = new List<Form>();
        /// <summary>The button a message box gets (None: it is just closed).</summary>
        public DialogResult Answer = DialogResult.None;
        private readonly List<Form> answered = new List<Form>();
        private readonly List<(Type type, Action<Form> act)> answers = new List<(Type, Action<Form>)>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };

        public Dialogs()
        {
            timer.Tick += (s, e) =>
            {
                var open = Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList();
                var boxes = open.Where(f => f.GetType().Name.Contains("MessageBox")).ToList();
                foreach (var box in boxes)
                {
                    Texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    if (Answer != DialogResult.None) box.DialogResult = Answer;
                    box.Close();
                }
                if (boxes.Count > 0) return;
                foreach (var form in open.Where(f => !Seen.Contains(f)))
                {
                    Seen.Add(form);
                    var answer = answers.FirstOrDefault(a => a.type.IsInstanceOfType(form));
                    if (answer.act == null) continue;
                    answers.Remove(answer);
                    answer.act(form);
                    answered.Add(form);
                }
                foreach (var form in answered.Where(f => !f.IsDisposed && f.Visible)) form.Close();
            };
            timer.Start();
        }

        /// <summary>The next window of type T that opens gets act, then is closed.</summary>
        public Dialogs On<T>(Action<T> act) where T : Form
        {
            answers.Add((typeof(T), f => act((T)f)));
            return this;
        }

        /// <summary>Runs the message loop until done() holds or the time runs out.</summary>
        public static void PumpUntil(Func<bool> done, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Finds a control of the window by name.</summary>
        public static T Find<T>(Control window, string name) where T : Control => (T)window.Controls.Find(name, true).Single();

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
