// Stand-in for the catalogue host program (the real one can't be had here): answers the dialogs that a
// plug-in opens while the UI thread waits on them (MessageBox, the file dialogs and the plug-in's own forms
// are all managed Forms under Mono). Answers are queued and a timer on the UI thread applies them in order to
// the dialog that is open; the typed commands and the in-process tests both use it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Host
{
    public class DialogAnswers
    {
        readonly List<string> answers = new List<string>();
        readonly Form main;
        readonly Timer timer = new Timer { Interval = 100 };
        Form seen;
        int applying;

        /// <summary>Starts the timer on the calling thread, which must be the UI thread.</summary>
        public DialogAnswers(Form main)
        {
            this.main = main;
            timer.Tick += (s, e) => Tick();
            timer.Start();
        }

        /// <summary>The answers not yet applied.</summary>
        public int Pending => answers.Count + applying;

        /// <summary>Queues "press TEXT", "type TEXT", "set NAME TEXT", "accept" or "file PATH" for the dialog that is open next.</summary>
        public void Queue(string answer) => answers.Add(answer);

        public void Stop() => timer.Dispose();

        /// <summary>True for the typed commands that act on an open dialog.</summary>
        public static bool IsAnswer(string line) => new[] { "press", "type", "set", "accept", "file", "dialog" }.Contains(line.Trim().Split(' ')[0].ToLowerInvariant());

        /// <summary>The open dialog: the last modal form, else (unless modalOnly) the last other form shown.</summary>
        public Form Open(bool modalOnly = false)
        {
            List<Form> forms = Application.OpenForms.Cast<Form>().Where(f => f != main && f.Visible && !(f is HostWindow) && f.DialogResult == DialogResult.None).ToList();
            return forms.LastOrDefault(f => f.Modal) ?? (modalOnly ? null : forms.LastOrDefault());
        }

        void Tick()
        {
            Form f = Open();
            if (f == null) return;
            if (f != seen)
            {
                // A new dialog is answered from the next tick on, once it has finished showing.
                Console.WriteLine("dialog " + Describe(seen = f));
            }
            else if (answers.Count > 0)
            {
                string answer = answers[0];
                answers.RemoveAt(0);
                if (answer.StartsWith("file "))
                {
                    // A file dialog can start in a folder that no longer exists: the file's folder is opened first.
                    string path = answer.Substring(5).Trim();
                    answers.InsertRange(0, new[] { "type " + Path.GetDirectoryName(path), "accept", "type " + Path.GetFileName(path), "accept" });
                    return;
                }
                // Applied after the tick, so that the timer goes on answering a dialog that the answer opens.
                applying++;
                main.BeginInvoke((Action)(() =>
                {
                    applying--;
                    Apply(f, answer);
                }));
            }
        }

        /// <summary>
        /// Presses a button (or toggles a check box) by its text, types into the focused or first text box, sets a
        /// control's text by its name, or presses the dialog's accept button.
        /// </summary>
        public static void Apply(Form f, string answer)
        {
            string[] word = answer.Trim().Split(new[] { ' ' }, 2);
            string arg = word.Length > 1 ? word[1] : "";
            Control c = null;
            try
            {
                switch (word[0].ToLowerInvariant())
                {
                    case "press":
                        c = Find(f, k => k is ButtonBase && HostApi.Same(k.Text, arg));
                        if (c is Button b) b.PerformClick();
                        else if (c is CheckBox x) x.Checked = !x.Checked;
                        else if (c is RadioButton r) r.Checked = true;
                        break;
                    case "type":
                        c = Editable(f.ActiveControl) ? f.ActiveControl : Find(f, Editable);
                        if (c != null) c.Text = arg.Replace("\\n", "\r\n");
                        break;
                    case "accept":
                        c = f.AcceptButton as Button;
                        ((Button)c)?.PerformClick();
                        break;
                    case "set":
                        string[] nameText = arg.Split(new[] { ' ' }, 2);
                        c = Find(f, k => k.Name == nameText[0]);
                        if (c != null) c.Text = nameText.Length > 1 ? nameText[1].Replace("\\n", "\r\n") : "";
                        break;
                }
                if (c == null) Console.WriteLine("dialog " + Describe(f) + " has nothing for: " + answer);
            }
            catch (Exception ex)
            {
                Console.WriteLine("error in dialog answer '" + answer + "': " + ex);
            }
        }

        static bool Editable(Control c) => c is TextBoxBase || c is ComboBox;
        static Control Find(Form f, Func<Control, bool> match) => All(f).FirstOrDefault(k => k.Visible && match(k));
        static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().OrderBy(k => k.TabIndex).SelectMany(k => new[] { k }.Concat(All(k)));

        /// <summary>The dialog's title, and for a message box its text.</summary>
        public static string Describe(Form f)
        {
            object text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f);
            return "'" + f.Text + "'" + (text == null ? "" : " " + text.ToString().Replace("\r\n", " | ").Replace("\n", " | "));
        }

        /// <summary>The open dialog and its visible controls, one a line.</summary>
        public string List()
        {
            Form f = Open();
            if (f == null) return "no dialog open";
            return "dialog " + Describe(f) + string.Concat(All(f).Where(k => k.Visible).Select(k => "\n  " + k.GetType().Name + " '" + k.Text + "'" + (k.Name == "" ? "" : " name=" + k.Name)));
        }
    }
}
