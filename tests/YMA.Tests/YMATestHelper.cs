/*
 * Drives the program's Windows Forms screens from tests by reaching into private fields and
 * methods with reflection, clicking message-box buttons from a timer, and redirecting native
 * standard error. One YMAHost and its port are kept in static fields; StartHost creates them on
 * first need and later calls reuse them, so OpenLoginForm and OpenReceive can point the login
 * screen's "Local" host entry at that port. Reset closes every open form between tests and puts
 * the working directory back to the base directory. The assembly attribute turns off parallel test
 * runs, since open forms, the working directory and the native error stream belong to the whole
 * process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using CyretraHost;
using LanroRio;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LanroRio.Tests
{
	// Opens the program's screens as the program does, answers its message boxes and runs the stand-in host.
	public static class YMATestHelper
	{
		/// <summary>
		/// Created once by StartHost and kept for the rest of the process; Reset doesn't stop it.
		/// </summary>
		private static YMAHost host;
		private static int port;

		/// <summary>
		/// Sets the working directory before any helper runs, so relative paths resolve against the
		/// test output folder.
		/// </summary>
		static YMATestHelper()
		{
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
		}

		public static void Reset()
		{
			Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
			// Copies the open forms first, because ending or disposing a form removes it from
			// Application.OpenForms and would break enumeration of the live collection.
			foreach (Form form in new ArrayList(Application.OpenForms))
			{
				if (form is YMAForm)
					((YMAForm)form).End();
				else
					form.Dispose();
			}
			// Puts this YMAUtil flag back to false so a test that sets it doesn't carry over into
			// the next one.
			YMAUtil.deActivateOKButtonOnError = false;
		}

		public static object GetField(object target, string name)
		{
			// Searches only the runtime type itself, so private fields declared on a base class
			// are not found this way, unlike Call, which walks the base types.
			return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		public static object Call(object target, string name, params object[] arguments)
		{
			Type type = target.GetType();
			// Climbs the base types until one has a non-public instance method of that name, so
			// handlers declared on a base form class can be reached from a derived screen.
			while (type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
				type = type.BaseType;
			return type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);
		}

		public static XmlDocument Xml(string xml)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(xml);
			return xmlDoc;
		}

		public static Control GetControl(YMAForm form, string name)
		{
			// fieldsHashTable maps a field name to its YMAFieldData, which owns the control shown
			// for that field.
			return ((YMAFieldData)form.fieldsHashTable[name]).GetControl();
		}

		// The YMA screen on top: the last one opened that is still open.
		public static YMAForm CurrentScreen()
		{
			YMAForm current = null;
			foreach (Form form in Application.OpenForms)
				if (form is YMAForm && !form.IsDisposed)
					current = (YMAForm)form;
			return current;
		}

		// Presses a key in a control of a screen, as the screen's key handler gets it.
		public static void Press(Control control, Keys key)
		{
			// Sends the key straight to the form's private Form_KeyUp with the control as sender,
			// so neither focus nor real keyboard input is needed.
			Call(control.FindForm(), "Form_KeyUp", control, new KeyEventArgs(key));
		}

		public static void Pump(int milliseconds)
		{
			// Processes window messages in 20 ms steps until the time has passed, so timers and
			// posted work run; 300 ms gives about 15 rounds.
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		// Runs the action, answering each message box with the next of the answers (then with OK or Cancel);
		// returns the texts of the boxes.
		public static List<string> AnswerMessageBoxes(Action action, params string[] answers)
		{
			List<string> texts = new List<string>();
			// A Windows Forms timer ticks on the UI thread, so it still fires inside the modal
			// loop of a message box that the action opens, and can click it while action() is
			// blocked.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					// Message boxes are recognised by type name, and their text and buttons are
					// read from the private fields msgbox_text and buttons.
					if (form.GetType().Name != "MessageBoxForm")
						continue;
					texts.Add((string)GetField(form, "msgbox_text"));
					// With answers {"Yes"}, the first box gets "Yes"; for the second box the count
					// 2 exceeds the one answer, so answer is null and the first OK or Cancel
					// button found is clicked.
					string answer = texts.Count <= answers.Length ? answers[texts.Count - 1] : null;
					foreach (Button button in (Button[])GetField(form, "buttons"))
						if (button != null && (button.Text == answer || (answer == null && (button.Text == "OK" || button.Text == "Cancel"))))
						{
							button.PerformClick();
							// One click per tick; returning stops enumerating OpenForms, which the
							// click may have changed.
							return;
						}
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				// Disposing stops the timer, so no box that appears after the action returns is
				// answered.
				timer.Dispose();
			}
			return texts;
		}

		[DllImport("libc")]
		private static extern int dup(int fd);
		[DllImport("libc")]
		private static extern int dup2(int fd, int fd2);
		[DllImport("libc")]
		private static extern int close(int fd);

		// What the native coredll stand-in prints on standard error while the action runs.
		public static string CaptureCoredll(Action action)
		{
			string path = Path.GetTempFileName();
			using (FileStream file = new FileStream(path, FileMode.Create))
			{
				// Keeps a duplicate of descriptor 2 so the original standard error can be put back
				// afterwards.
				int saved = dup(2);
				// Points descriptor 2 at the temp file; on Unix the FileStream's handle value is
				// its file descriptor.
				dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2);
				try
				{
					action();
				}
				finally
				{
					// Restored in finally even if the action throws; the file is read only after
					// the stream has been closed by the using block.
					dup2(saved, 2);
					close(saved);
				}
			}
			string text = File.ReadAllText(path);
			File.Delete(path);
			return text;
		}

		public static int StartHost()
		{
			if (host == null)
			{
				port = FreePort();
				host = new YMAHost(port);
				host.Start();
			}
			return port;
		}

		private static int FreePort()
		{
			// Port 0 lets the system pick a free port; the listener is stopped at once so the
			// number can be handed to another listener.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int free = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return free;
		}

		// Answers the next request to the address it returns with the page: a host's page that the stand-in doesn't send.
		public static string AnswerOnce(string page)
		{
			string address = "127.0.0.1:" + FreePort();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://" + address + "/");
			listener.Start();
			ThreadPool.QueueUserWorkItem(delegate
			{
				// GetContext blocks a pool thread until one request arrives; the request body is
				// read to the end before the page is written back, and the listener is closed
				// after that single reply.
				HttpListenerContext context = listener.GetContext();
				new StreamReader(context.Request.InputStream).ReadToEnd();
				byte[] bytes = Encoding.UTF8.GetBytes(page);
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
				listener.Close();
			});
			return address;
		}

		// The login screen, its host "Local" pointed at the stand-in host started for the tests.
		public static LoginForm OpenLoginForm()
		{
			StartHost();
			LoginForm loginForm = new LoginForm();
			// Done before Show, so the "Local" entry already holds the port of the host started
			// above.
			SetHostAddress(loginForm, "127.0.0.1:" + port);
			loginForm.Show();
			return loginForm;
		}

		// Points the login screen's host "Local" at the address.
		public static void SetHostAddress(LoginForm loginForm, string address)
		{
			// hostNamesHashTable maps each host name to its own Hashtable of settings, and this
			// needs an entry named "Local".
			Hashtable local = (Hashtable)((Hashtable)GetField(loginForm, "hostNamesHashTable"))["Local"];
			local["URL"] = address;
			local["ipAddress"] = address;
		}

		public static List<string> LogIn(LoginForm loginForm, string userId, string password)
		{
			((TextBox)GetField(loginForm, "UserId")).Text = userId;
			((TextBox)GetField(loginForm, "Password")).Text = password;
			// Clicking login inside AnswerMessageBoxes closes any boxes the login raises with OK
			// or Cancel and returns their texts.
			return AnswerMessageBoxes(delegate { ((Button)GetField(loginForm, "cmdLogin")).PerformClick(); });
		}

		// Logs in and opens the Receive screen from the menu's grid.
		public static YMAForm OpenReceive()
		{
			LogIn(OpenLoginForm(), "bob", "secret");
			// The newest screen after login is the menu; F2 on its "Tasks" control opens the next
			// screen, which CurrentScreen then picks up as the newest form.
			Press(GetControl(CurrentScreen(), "Tasks"), Keys.F2);
			return CurrentScreen();
		}

		public static void ActivateRow(ListView listView, int row)
		{
			// Clears the selection so only the given row is selected when OnItemActivate runs,
			// then pumps 300 ms so work it starts can finish.
			listView.SelectedItems.Clear();
			listView.Items[row].Selected = true;
			Call(listView, "OnItemActivate", EventArgs.Empty);
			Pump(300);
		}

		public static List<string> Validate(YMAForm form, string field, string value)
		{
			GetControl(form, field).Text = value;
			// Calls the private TextBox_LostFocus as if focus left the field, so the screen's
			// validation runs and any boxes it raises are answered.
			return AnswerMessageBoxes(delegate { Call(form, "TextBox_LostFocus", GetControl(form, field), EventArgs.Empty); });
		}

		/// <summary>
		/// A screen page with two tables of inputs, a passthrough value and data that fills the
		/// fields, sets focus on Qty and gives the Lines grid two rows; the meta tag asks for a
		/// refresh after 7 seconds.
		/// </summary>
		public const string OrderScreen = @"<html><head><meta http-equiv=""refresh"" content=""7;/console/x.ppc""/></head><body>
<form name=""Order"" target=""/console/order.ppc""><table><tr>
<td><table><tr><td>
<input subtype=""Label"" value=""Order"" left=""255"" top=""300"" width=""240"" height=""255""/>
<input subtype=""Text"" name=""OrderNo"" tag=""binding=OrderNo"" mandatory=""true"" validate=""true"" executeaction=""F2"" left=""510"" top=""600"" width=""1200"" height=""255""/>
<input subtype=""Text"" name=""Qty"" tag=""binding=Qty"" validate=""false"" left=""510"" top=""900"" width=""600"" height=""255""/>
<input subtype=""ProtectedText"" name=""Note"" tag=""binding=Note"" left=""0"" top=""1200"" width=""1200"" height=""255""/>
<input subtype=""Hidden"" name=""Mode"" tag=""binding=Mode"" value=""New""/>
<input subtype=""Info"" name=""ResourceId"" value=""ORD01"" left=""0"" top=""0"" width=""600"" height=""255""/>
<input subtype=""Grid"" name=""Lines"" tag=""binding=Lines"" left=""0"" top=""1500"" width=""2400"" height=""1275"">
<tr><td><input colName=""Item"" colwidth=""1200""/><input colName=""URL""/><input colName=""Line""/><input colName=""Kind""/></td></tr></input>
<input subtype=""Command"" name=""Save"" value=""F2 Save"" hotkey=""F2"" url=""/console/save.ppc"" left=""0"" top=""3000"" width=""960"" height=""255""/>
<input subtype=""Command"" name=""Check"" value=""F5 Check"" hotkey=""F5"" left=""0"" top=""3000"" width=""960"" height=""255""/>
<input subtype=""CommandNextView"" value=""F6 Next"" hotkey=""F6"" left=""1000"" top=""3000"" width=""960"" height=""255""/>
<input subtype=""CommandBack"" value=""F3 Back"" hotkey=""F3"" left=""2000"" top=""3000"" width=""960"" height=""255""/>
<input subtype=""CommandLogout"" value=""Logout"" left=""3000"" top=""3000"" width=""960"" height=""255""/>
</td></tr></table></td>
<td><table><tr><td><input subtype=""Text"" name=""Remark"" tag=""binding=Remark"" validate=""always"" left=""0"" top=""0"" width=""1200"" height=""255""/>
<input subtype=""CommandNextView"" value=""F6 Next"" hotkey=""F6"" left=""0"" top=""300"" width=""960"" height=""255""/>
<input subtype=""CommandBack"" value=""F3 Back"" hotkey=""F3"" left=""1000"" top=""300"" width=""960"" height=""255""/></td></tr></table></td>
</tr></table></form>
<passthrough value=""Order=17""/>
<data focus=""Qty""><OrderNo value=""A&amp;B""/><Qty value=""3""/><Note value=""a &amp; b""/><Remark value=""r""/>
<Lines><row><col value=""Bolt""/><col value=""/console/line.ppc""/><col value=""Line=1""/><col value=""Kind=M""/></row>
<row><col value=""Nut""/><col value=""/console/line.ppc?x=1""/><col value=""Line=a b""/><col value=""Kind=N""/></row></Lines></data>
</body></html>";
	}
}
