using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MELVAVAN.Tests
{
	/// <summary>
	/// Runs test code on one Windows Forms thread and answers the modal dialogs it opens: each
	/// queued answer is given the next new modal form, from a timer that ticks inside the dialog's
	/// own message loop.
	/// </summary>
	public static class Ui
	{
		private static Thread s_thread;
		private static Queue<Action<Form>> s_answers = new Queue<Action<Form>>();
		private static HashSet<Form> s_answered = new HashSet<Form>();
		private static Exception s_answerError;
		private static readonly object s_lock = new object();
		private static Queue<Action> s_work = new Queue<Action>();

		/// <summary>
		/// Runs the action on the UI thread and rethrows what it throws, or what an answer threw.
		/// Answers left unused fail the test.
		/// </summary>
		public static void Run(Action action)
		{
			Exception error = null;
			ManualResetEvent done = new ManualResetEvent(false);
			lock (s_lock)
			{
				if (s_thread == null)
				{
					s_thread = new Thread(Loop);
					s_thread.SetApartmentState(ApartmentState.STA);
					s_thread.IsBackground = true;
					s_thread.Start();
				}
				s_work.Enqueue(() =>
				{
					try
					{
						action();
						if (s_answers.Count > 0) throw new Exception(s_answers.Count + " dialog answers were not used");
					}
					catch (Exception e) { error = e; }
					finally
					{
						if (s_answerError != null) error = new Exception("A dialog answer failed: " + s_answerError.Message, s_answerError);
						s_answers.Clear();
						s_answerError = null;
						done.Set();
					}
				});
			}
			if (!done.WaitOne(TimeSpan.FromMinutes(1)))
			{
				string open = "";
				foreach (Form form in Application.OpenForms) open += " [" + form.Text + (form is Form && form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance) != null ? ": " + MessageOf(form) : "") + "]";
				// A UI thread that does not come back holds up every later test. It is also how a
				// crash of Mono's libgdiplus on the finalizer thread shows (see .ci/run), so the test
				// host is ended: the run is reported aborted, with the test that was running.
				Console.Error.WriteLine("UI action did not finish; open:" + open);
				System.Diagnostics.Process.GetCurrentProcess().Kill();
			}
			if (error != null) throw new Exception(error.Message, error);
		}

		private static void Loop()
		{
			StartTimer();
			Application.Run();
		}

		/// <summary>
		/// Queues answers, each for the next modal dialog that opens.
		/// </summary>
		public static void Answer(params Action<Form>[] answers)
		{
			foreach (Action<Form> answer in answers) s_answers.Enqueue(answer);
		}

		/// <summary>
		/// A timer does not tick again while its own Tick runs, so a tick that starts work or an
		/// answer hands over to a new timer first; that one ticks in the dialogs the work opens.
		/// </summary>
		private static void StartTimer()
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += Tick;
			timer.Start();
		}

		private static void HandOver(object timer)
		{
			((System.Windows.Forms.Timer)timer).Dispose();
			StartTimer();
		}

		private static void Tick(object sender, EventArgs e)
		{
			Action work = null;
			lock (s_lock) if (s_work.Count > 0) work = s_work.Dequeue();
			if (work != null)
			{
				HandOver(sender);
				work();
				return;
			}
			if (s_answers.Count == 0) return;
			foreach (Form form in Application.OpenForms)
			{
				if (!form.Modal || !form.Visible || s_answered.Contains(form)) continue;
				s_answered.Add(form);
				Action<Form> answer = s_answers.Dequeue();
				HandOver(sender);
				try { answer(form); }
				catch (Exception ex)
				{
					s_answerError = ex;
					form.Close();
				}
				return;
			}
		}

		/// <summary>
		/// The text of a message box.
		/// </summary>
		public static string MessageOf(Form box)
		{
			FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True(text != null, "Expected a message box, got " + box.Text);
			return (string)text.GetValue(box);
		}

		/// <summary>
		/// An answer that checks the message box's text and presses the button with this text.
		/// </summary>
		public static Action<Form> Message(string expected, string button = "OK")
		{
			return box =>
			{
				Assert.Contains(expected, MessageOf(box));
				Press(box, button);
			};
		}

		/// <summary>
		/// Presses the button or radio button whose name, or text without its mnemonic, is given.
		/// </summary>
		public static void Press(Control parent, string text)
		{
			foreach (Control c in All(parent))
			{
				if (c.Name != text && c.Text.Replace("&", "") != text) continue;
				if (c is Button) { ((Button)c).PerformClick(); return; }
				if (c is RadioButton) { ((RadioButton)c).PerformClick(); return; }
			}
			throw new Exception("No button " + text + " on " + parent.Text);
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			Control[] found = parent.Controls.Find(name, true);
			Assert.True(found.Length == 1, "No control " + name + " on " + parent.Text);
			return (T)found[0];
		}

		public static List<Control> All(Control parent)
		{
			List<Control> all = new List<Control>();
			foreach (Control c in parent.Controls)
			{
				all.Add(c);
				all.AddRange(All(c));
			}
			return all;
		}

		/// <summary>
		/// Answers a file dialog with the given path.
		/// </summary>
		public static Action<Form> File(string path)
		{
			return dialog =>
			{
				All(dialog).Find(c => c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				foreach (Control c in All(dialog))
					if (c is Button && (c.Text.Replace("&", "") == "Open" || c.Text.Replace("&", "") == "Save")) { ((Button)c).PerformClick(); return; }
				throw new Exception("No Open or Save button on " + dialog.Text);
			};
		}
	}
}
