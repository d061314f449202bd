using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelreNex.Tests
{
	/// <summary>
	/// Drives the forms as a user would: private controls by name, a message loop pumped while
	/// waiting, and a timer that answers modal dialogs (frmAddSerial, message boxes).
	/// </summary>
	static class Ui
	{
		static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
		static readonly List<Form> answered = new List<Form>();
		static readonly List<string> unexpected = new List<string>();
		static Action<Form> answer;

		static Ui()
		{
			var thread = new Thread(() =>
			{
				SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
				var timer = new System.Windows.Forms.Timer { Interval = 50 };
				timer.Tick += delegate { AnswerOpenDialog(); };
				timer.Start();
				foreach (Action action in work.GetConsumingEnumerable())
					action();
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		static void AnswerOpenDialog()
		{
			foreach (Form form in Application.OpenForms)
			{
				if (!form.Modal || answered.Contains(form))
					continue;
				answered.Add(form);
				Action<Form> handler = answer ?? (f => { unexpected.Add(Message(f)); f.Close(); });
				answer = null;
				if (form.InvokeRequired)
					form.BeginInvoke(handler, form);
				else
					handler(form);
				return;
			}
		}

		/// <summary>The text of a message box (Mono keeps it in msgbox_text), else the caption.</summary>
		static string Message(Form form)
		{
			FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			return text != null ? (string)text.GetValue(form) : form.Text;
		}

		/// <summary>
		/// Runs the test body on the one thread that owns every form (X11 under Mono takes no
		/// other), with its synchronization context, so that workers report back to it. A dialog
		/// that the body did not expect is closed and fails the test.
		/// </summary>
		public static void Run(Action body)
		{
			Exception failure = null;
			var done = new ManualResetEventSlim();
			work.Add(() =>
			{
				try { body(); }
				catch (Exception e) { failure = e; }
				if (failure == null && unexpected.Count > 0)
					failure = new Exception("unexpected dialog: " + string.Join(" | ", unexpected));
				unexpected.Clear();
				answer = null;
				done.Set();
			});
			done.Wait();
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
		}

		public static T Get<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
		}

		public static void Click(object owner, string button)
		{
			object control = Get<object>(owner, button);
			if (control is ToolStripItem)
				((ToolStripItem)control).PerformClick();
			else
				((Button)control).PerformClick();
		}

		/// <summary>A right-click on the box (its MouseDown handler), then the menu item chosen.</summary>
		public static void RightClickMenu(Form owner, string mouseDown, Control box, string menu, string item)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
			owner.GetType().GetMethod(mouseDown, flags).Invoke(owner, new object[] { box, new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
			var strip = Get<ContextMenuStrip>(owner, menu);
			typeof(ToolStrip).GetMethod("OnItemClicked", flags).Invoke(strip, new object[] { new ToolStripItemClickedEventArgs(Get<ToolStripItem>(owner, item)) });
			strip.Close();
		}

		/// <summary>Pumps the message loop until the condition holds; false after the timeout.</summary>
		public static bool WaitFor(Func<bool> condition, int timeoutMs = 5000)
		{
			int start = Environment.TickCount;
			while (!condition())
			{
				if (Environment.TickCount - start > timeoutMs)
					return false;
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return true;
		}

		/// <summary>Runs the action; the first dialog it opens goes to the handler. Returns the dialog's message.</summary>
		public static string AnswerDialog(Action action, Action<Form> handler)
		{
			string seen = null;
			answer = form => { seen = Message(form); handler(form); };
			action();
			WaitFor(() => seen != null, 1000);
			answer = null;
			return seen;
		}

		public static string MessageOf(Action action)
		{
			return AnswerDialog(action, form => form.Close());
		}
	}
}
