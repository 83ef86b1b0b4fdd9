// Stand-in for the Cyretra host, the application server that the YMA client talks to and
// that can't be had here. A small receiving application on HttpListener at
// http://127.0.0.1:<port>/cyretra (port from the first argument, 8080 by default): login,
// a menu, a Receive screen with two views and a Receipts list, logout. Every value it sends
// is computed from what was posted and what the session holds. It prints one line a request.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace CyretraHost
{
	public class YMASession
	{
		public string userId;
		public string token;
		public ArrayList items = new ArrayList();
		public Hashtable quantities = new Hashtable();
		public int receiptsAnswered = 0;
	}

	public class YMAHost
	{
		private const string contextRoot = "/cyretra";
		private HttpListener listener = new HttpListener();
		private Hashtable sessions = new Hashtable();
		private Random random = new Random();

		public YMAHost(int port)
		{
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public static void Main(string[] args)
		{
			int port = 8080;
			if (args.Length > 0)
				port = int.Parse(args[0]);
			YMAHost host = new YMAHost(port);
			host.Start();
			Console.WriteLine("Cyretra host stand-in on http://127.0.0.1:" + port + contextRoot);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			listener.Start();
			Thread thread = new Thread(new ThreadStart(Serve));
			thread.IsBackground = true;
			thread.Start();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.Message);
				}
				context.Response.Close();
			}
		}

		private void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
			string path = request.Url.AbsolutePath;
			Console.WriteLine(request.HttpMethod + " " + request.RawUrl + " " + body);

			Hashtable form = ParseQuery(request.Url.Query.TrimStart('?'));
			Hashtable posted = ParseQuery(body);
			foreach (DictionaryEntry entry in posted)
				form[entry.Key] = entry.Value;

			string sessionId = GetSessionId(request.Headers["Cookie"]);
			YMASession session = null;
			if (sessionId != null)
				session = (YMASession)sessions[sessionId];

			string page = path.StartsWith(contextRoot) ? path.Substring(contextRoot.Length) : path;
			string answer;
			if (page.Equals("/mobile/login.jsp"))
			{
				string userId = (string)form["UserId"];
				string password = (string)form["Password"];
				if (userId == null || userId.Equals("") || password == null || password.Equals(""))
				{
					answer = Error("Invalid user id or password", "UserId", "Login");
				}
				else
				{
					session = new YMASession();
					session.userId = userId;
					session.token = NewId();
					sessionId = NewId();
					sessions[sessionId] = session;
					response.StatusCode = 302;
					response.AddHeader("Set-Cookie", "JSESSIONID=" + sessionId + "; Path=" + contextRoot);
					response.AddHeader("Location", "http://" + request.Headers["Host"] + contextRoot + form["Redirect"]);
					answer = "";
				}
			}
			else if (page.Equals("/mobile/logout.jsp"))
			{
				if (sessionId != null)
					sessions.Remove(sessionId);
				answer = "<html><body>Logged out</body></html>";
			}
			else if (session == null)
				answer = Error("Session expired", "", "Session");
			else if (page.Equals("/console/rfmenu.ppc"))
				answer = Menu(session);
			else if (!session.token.Equals(form["securetoken"]))
				answer = Error("Invalid security token", "", "Security");
			else if (page.Equals("/console/receive.ppc"))
				answer = Receive(session, form);
			else if (page.Equals("/console/receipts.ppc"))
				answer = Receipts(session);
			else
			{
				response.StatusCode = 404;
				answer = Error("Page not found: " + page, "", "Error");
			}

			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			response.ContentType = "text/html; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		private string Menu(YMASession session)
		{
			StringBuilder view = new StringBuilder();
			view.Append(Input("Info", "ResourceId", "rfmenuD1IP1", 8, 4, 120, 0, ""));
			view.Append(Input("Info", "FormName", "Menu", 130, 4, 100, 0, ""));
			view.Append(Input("Label", null, "User", 8, 24, 50, 0, ""));
			view.Append(Input("ProtectedText", "User", session.userId, 60, 24, 150, 0, ""));
			view.Append(Grid("Tasks", 8, 48, 220, 100, "Task", "Mode"));
			view.Append(Input("Command", "Receive", "F2 Receive", 8, 160, 100, 24, "hotkey=\"F2\" url=\"/console/receive.ppc\""));
			view.Append(Input("CommandLogout", "Logout", "Logout", 120, 160, 80, 24, ""));

			StringBuilder data = new StringBuilder();
			data.Append("<Tasks>");
			data.Append(Row("Receive", "/console/receive.ppc", "Mode=Receive"));
			data.Append(Row("Receipts", "/console/receipts.ppc", "Mode=List"));
			data.Append("</Tasks>");
			data.Append(Field("User", session.userId));
			return Screen("Menu", "/console/rfmenu.ppc", new string[] { view.ToString() }, "Tasks", data.ToString(),
				"<sccsrf value=\"" + session.token + "\"/>");
		}

		private string Receive(YMASession session, Hashtable form)
		{
			string action = (string)form["action"];
			string item = Value(form, "ItemID");
			string quantity = Value(form, "Quantity");
			string description = Value(form, "Description");
			string message = "";
			string focus = "ItemID";
			bool knownItem = Regex.IsMatch(item, "^[A-Za-z0-9-]+$");
			bool goodQuantity = Regex.IsMatch(quantity, "^[0-9]+$") && int.Parse(quantity) > 0;

			if ("ReceiveValItemID".Equals(action) || "ReceiveUpdSave".Equals(action))
			{
				if (!knownItem)
					return Error("Unknown item: " + item, "ItemID", "Error");
				description = Received(session, item);
				focus = "Quantity";
			}
			if ("ReceiveValQuantity".Equals(action) || "ReceiveUpdSave".Equals(action))
			{
				if (!goodQuantity)
					return Error("Quantity must be a whole number above 0: " + quantity, "Quantity", "Error");
			}
			if ("ReceiveValQuantity".Equals(action))
			{
				if (knownItem)
					description = Received(session, item);
				return "<html cachedform=\"true\"><data><Quantity value=\"" + Escape(quantity) + "\"/><Description value=\""
					+ Escape(description) + "\"/></data></html>";
			}
			if ("ReceiveUpdSave".Equals(action))
			{
				if (!session.items.Contains(item))
					session.items.Add(item);
				session.quantities[item] = GetQuantity(session, item) + int.Parse(quantity);
				message = "Received " + quantity + " of " + item;
				item = "";
				quantity = "";
				description = "";
				focus = "ItemID";
			}

			int total = 0;
			foreach (string received in session.items)
				total += GetQuantity(session, received);

			StringBuilder view1 = new StringBuilder();
			view1.Append(Input("Label", null, "Item", 8, 8, 70, 0, ""));
			view1.Append(Input("Text", "ItemID", "", 80, 8, 140, 20, "mandatory=\"true\" validate=\"true\""));
			view1.Append(Input("Label", null, "Quantity", 8, 34, 70, 0, ""));
			view1.Append(Input("Text", "Quantity", "", 80, 34, 80, 20, "validate=\"always\" executeaction=\"F2\""));
			view1.Append(Input("ProtectedText", "Description", "", 8, 60, 220, 0, ""));
			view1.Append(Input("ProtectedText", "Message", "", 8, 80, 220, 0, ""));
			view1.Append(Input("Hidden", "Mode", "", 0, 0, 0, 0, ""));
			view1.Append(Input("Command", "Save", "F2 Save", 8, 110, 70, 24, "hotkey=\"F2\" url=\"/console/receive.ppc?action=ReceiveUpdSave\""));
			view1.Append(Input("CommandNextView", "Next", "F6 Next", 84, 110, 70, 24, "hotkey=\"F6\""));
			view1.Append(Input("CommandBack", "Back", "F3 Back", 160, 110, 70, 24, "hotkey=\"F3\""));
			StringBuilder view2 = new StringBuilder();
			view2.Append(Input("Label", null, "Total received", 8, 8, 110, 0, ""));
			view2.Append(Input("ProtectedText", "Total", "", 120, 8, 80, 0, ""));
			view2.Append(Input("CommandNextView", "Next", "F6 Next", 8, 40, 70, 24, "hotkey=\"F6\""));
			view2.Append(Input("CommandBack", "Back", "F3 Back", 84, 40, 70, 24, "hotkey=\"F3\""));

			string data = Field("ItemID", item) + Field("Quantity", quantity) + Field("Description", description)
				+ Field("Message", message) + Field("Mode", Value(form, "Mode")) + Field("Total", "" + total);
			return Screen("Receive", "/console/receive.ppc", new string[] { view1.ToString(), view2.ToString() }, focus, data,
				"<passthrough value=\"Receipts=" + session.items.Count + "\"/>");
		}

		private string Receipts(YMASession session)
		{
			session.receiptsAnswered++;
			StringBuilder view = new StringBuilder();
			view.Append(Grid("Items", 8, 8, 220, 100, "Item", "ItemID"));
			view.Append(Input("ProtectedText", "Answered", "", 8, 120, 220, 0, ""));
			view.Append(Input("CommandBack", "Back", "F3 Back", 8, 146, 70, 24, "hotkey=\"F3\""));

			StringBuilder data = new StringBuilder();
			data.Append("<Items>");
			foreach (string item in session.items)
				data.Append(Row(Received(session, item), "/console/receive.ppc", "ItemID=" + item));
			data.Append("</Items>");
			data.Append(Field("Answered", "Answered " + session.receiptsAnswered + " times"));
			return Screen("Receipts", "/console/receipts.ppc", new string[] { view.ToString() }, "Items", data.ToString(),
				"<meta http-equiv=\"refresh\" content=\"5;/console/receipts.ppc\"/>");
		}

		private static int GetQuantity(YMASession session, string item)
		{
			object quantity = session.quantities[item];
			return quantity == null ? 0 : (int)quantity;
		}

		// An item with the quantity received of it so far.
		private static string Received(YMASession session, string item)
		{
			return item + ": " + GetQuantity(session, item);
		}

		private static string Screen(string name, string target, string[] views, string focus, string data, string extra)
		{
			StringBuilder screen = new StringBuilder();
			screen.Append("<html><head>" + extra + "</head><body><form name=\"" + name + "\" target=\"" + target + "\"><table><tr>");
			foreach (string view in views)
				screen.Append("<td><table><tr><td>" + view + "</td></tr></table></td>");
			screen.Append("</tr></table></form><data focus=\"" + focus + "\">" + data + "</data></body></html>");
			return screen.ToString();
		}

		// A control at left, top, width and height in pixels, given in the client's units.
		private static string Input(string subtype, string name, string value, int left, int top, int width, int height, string attributes)
		{
			if (height == 0)
				height = 20;
			string input = "<input subtype=\"" + subtype + "\" value=\"" + Escape(value) + "\"";
			if (name != null)
				input += " name=\"" + name + "\" tag=\"binding=" + name + "\"";
			return input + " left=\"" + left * 255 / 20 + "\" top=\"" + top * 300 / 21 + "\" width=\"" + width * 120 / 7
				+ "\" height=\"" + height * 255 / 20 + "\" " + attributes + "/>";
		}

		private static string Grid(string name, int left, int top, int width, int height, string textColumn, string keyColumn)
		{
			string columns = "<tr><td><input colName=\"" + textColumn + "\" colwidth=\"" + width * 120 / 7 + "\"/>"
				+ "<input colName=\"URL\"/><input colName=\"" + keyColumn + "\"/></td></tr>";
			return Input("Grid", name, "", left, top, width, height, "").Replace("/>", ">") + columns + "</input>";
		}

		private static string Row(string text, string url, string parameter)
		{
			return "<row><col value=\"" + Escape(text) + "\"/><col value=\"" + url + "\"/><col value=\"" + Escape(parameter) + "\"/></row>";
		}

		private static string Field(string name, string value)
		{
			return "<" + name + " value=\"" + Escape(value) + "\"/>";
		}

		private static string Error(string text, string focus, string type)
		{
			return "<html><errors><error errortxt=\"" + Escape(text) + "\" focus=\"" + focus + "\" type=\"" + type + "\"/></errors></html>";
		}

		private static string Value(Hashtable form, string name)
		{
			string value = (string)form[name];
			return value == null ? "" : value.Trim();
		}

		private static string Escape(string value)
		{
			return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
		}

		private string NewId()
		{
			lock (random)
			{
				return random.Next().ToString("x8") + random.Next().ToString("x8");
			}
		}

		private static string GetSessionId(string cookies)
		{
			if (cookies == null)
				return null;
			foreach (string cookie in cookies.Split(';', ','))
			{
				string[] nameValue = cookie.Trim().Split(new char[] { '=' }, 2);
				if (nameValue.Length == 2 && nameValue[0].Equals("JSESSIONID"))
					return nameValue[1];
			}
			return null;
		}

		private static Hashtable ParseQuery(string query)
		{
			Hashtable values = new Hashtable();
			foreach (string pair in query.Split('&'))
			{
				if (pair.Equals(""))
					continue;
				string[] nameValue = pair.Split(new char[] { '=' }, 2);
				string value = nameValue.Length > 1 ? Uri.UnescapeDataString(nameValue[1].Replace('+', ' ')) : "";
				values[Uri.UnescapeDataString(nameValue[0])] = value;
			}
			return values;
		}
	}
}
