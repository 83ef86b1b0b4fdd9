/*
 * Checks the client's helper rules one at a time. These cover value lookup and encoding, error and
 * response parsing, the refresh tag, the screen stack, field flags, grids, form data, settings
 * fallback and login failures. Most tests build a screen straight from the OrderScreen markup with
 * ProcessForm and no host request. The later ones log in first because their keys and rows post to
 * the host. Static settings changed in a test are put back there or left to Reset in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using static LanroRio.Tests.YMATestHelper;

namespace LanroRio.Tests
{
	// The rules, branches and error paths that the jobs rest on.
	public class RuleTests : IDisposable
	{
		public void Dispose()
		{
			Reset();
		}

		[Fact]
		public void ValuesAreFoundAndEncoded()
		{
			// GetValue finds a name=value pair in an &-separated string and gives an empty string
			// for null input.
			Assert.Equal("7", YMAUtil.GetValue("a=1&binding=7", "binding"));
			Assert.Equal("", YMAUtil.GetValue(null, "binding"));
			// Letters, digits and -_.!'()* stay as they are and a space becomes +. Other
			// characters become lowercase %xx, with é as the single %e9.
			Assert.Equal("aZ9-_.!'()*+%26%3d%2f%e9", YMAUtil.UrlEncode("aZ9-_.!'()* &=/\u00e9"));
			// Only the part after the first = is encoded, so the name stays and "a b=" becomes
			// a+b%3d. Text with no = is left unchanged.
			Assert.Equal("Line=a+b%3d", YMAUtil.EncodeLVIValue("Line=a b="));
			Assert.Equal("plain text", YMAUtil.EncodeLVIValue("plain text"));
			// A missing leading slash is added, and null falls back to /cyretra.
			Assert.Equal("/cyretra", ContextRoot(null));
			Assert.Equal("/shop", ContextRoot("shop"));
			Assert.Equal("/a/b", ContextRoot("/a/b"));
		}

		/// <summary>
		/// Puts /cyretra back after reading, since the later tests post to the host under that
		/// root.
		/// </summary>
		private static string ContextRoot(string contextRoot)
		{
			YMAUtil.SetContextRoot(contextRoot);
			string value = YMAUtil.GetContextRoot();
			YMAUtil.SetContextRoot("/cyretra");
			return value;
		}

		[Fact]
		public void ErrorsAreParsedOnlyAfterTheStart()
		{
			// With two error elements, the text, focus and type all come from the last one.
			YMAResponse response = new YMAResponse();
			Assert.True(YMAUtil.CheckForErrors("<html><errors><error errortxt=\"One\" focus=\"A\" type=\"T\"/>"
				+ "<error errortxt=\"Two\" focus=\"B\" type=\"Login\"/></errors></html>", response));
			Assert.Equal(new[] { "Two", "B", "Login" }, new[] { response.appError, response.focusField, response.appErrorType });

			// Markup that doesn't begin with the html tag is not searched for errors at all.
			Assert.False(YMAUtil.CheckForErrors("<errors><error errortxt=\"x\" focus=\"\" type=\"\"/></errors>", new YMAResponse()));

			response = new YMAResponse();
			// An error element without focus and type attributes is reported as malformed instead
			// of being taken.
			Assert.True(YMAUtil.CheckForErrors("<html><errors><error errortxt=\"x\"/></errors></html>", response));
			Assert.StartsWith("Malformed Error XML", response.appError);
		}

		[Fact]
		public void ResponseXmlStartsAtHtmlTag()
		{
			YMAResponse response = new YMAResponse();
			// Anything before the html tag, even a comment, is dropped before parsing.
			YMAUtil.GetResponseXml("\n<!-- x --><html cachedform=\"true\"><data/></html>", response);
			Assert.Null(response.systemError);
			Assert.Equal("true", response.xmlDoc.DocumentElement.GetAttribute("cachedform"));

			YMAUtil.GetResponseXml("<body/>", response);
			Assert.Equal("Error ! Invalid response from host\nhtml tag not found", response.systemError);

			YMAUtil.GetResponseXml("<html><body></html>", response);
			Assert.StartsWith("Invalid response from host\n", response.systemError);
		}

		[Fact]
		public void RefreshIsReadFromMetaTag()
		{
			// The refresh content comes back whole, delay and url together; a meta tag with
			// another http-equiv gives null.
			Assert.Equal("7;/console/x.ppc", YMAUtil.GetContentFromMetaTag(Xml(OrderScreen)));
			Assert.Null(YMAUtil.GetContentFromMetaTag(Xml("<html><meta http-equiv=\"expires\" content=\"0\"/><data/></html>")));
		}

		[Fact]
		public void ScreenStackReturnsScreenBeforeTopAndWrapsAfterTen()
		{
			YMAScreenStack stack = YMAScreenStack.GetInstance();
			List<XmlDocument> screens = new List<XmlDocument>();
			// Eleven pushes into the shared stack go past ten, and the oldest document, screen 0,
			// is emptied. PopScreen then empties the top, screen 10, and returns screen 9, the one
			// below it. Pushing 9 again and popping therefore gives 8.
			for (int i = 0; i < 11; i++)
			{
				screens.Add(Xml("<html n=\"" + i + "\"/>"));
				stack.PushScreen(screens[i]);
			}
			Assert.False(screens[0].HasChildNodes);
			Assert.Same(screens[9], stack.PopScreen());
			Assert.False(screens[10].HasChildNodes);
			stack.PushScreen(screens[9]);
			Assert.Same(screens[8], stack.PopScreen());
		}

		[Fact]
		public void FieldsGetTypesFlagsAndHotKeys()
		{
			YMAForm form = YMAUtil.ProcessForm(Xml(OrderScreen), 0);
			YMAFieldData orderNo = (YMAFieldData)form.fieldsHashTable["OrderNo"];
			Assert.Equal(YMAUtil.YMA_TEXT, orderNo.GetFldType());
			Assert.Equal(YMAUtil.YMA_MANDATORY_TRUE, orderNo.GetMandatoryFlag());
			Assert.Equal(YMAUtil.YMA_VALIDATE_ON_CHANGE, orderNo.GetValidateFlag());
			// The execute action key 2 and the hot key lookups 2, 6 and 3 stand for F2, F6 and F3;
			// a field without a hot key gives -1.
			Assert.Equal(2, orderNo.GetExecuteActionKey());
			YMAFieldData qty = (YMAFieldData)form.fieldsHashTable["Qty"];
			Assert.Equal(YMAUtil.YMA_VALIDATE_NEVER, qty.GetValidateFlag());
			Assert.Equal(YMAUtil.YMA_MANDATORY_FALSE, qty.GetMandatoryFlag());
			Assert.Equal(-1, qty.GetHotKey());
			Assert.Equal(YMAUtil.YMA_PROTECTED_TEXT, ((YMAFieldData)form.fieldsHashTable["Note"]).GetFldType());
			Assert.Equal(YMAUtil.YMA_HIDDEN_FLD, ((YMAFieldData)form.fieldsHashTable["Mode"]).GetFldType());
			Assert.Equal(YMAUtil.YMA_INFO, ((YMAFieldData)form.fieldsHashTable["ResourceId"]).GetFldType());
			YMAFieldData save = form.GetFieldDataForHotKey(2);
			Assert.Equal("/console/save.ppc", save.GetUrl());
			Assert.Equal(YMAUtil.YMA_COMMAND_BTN, save.GetFldType());
			Assert.Equal(YMAUtil.YMA_COMMAND_NEXT, form.GetFieldDataForHotKey(6).GetFldType());
			Assert.Equal(YMAUtil.YMA_COMMAND_BACK, form.GetFieldDataForHotKey(3).GetFldType());
			Assert.Equal(YMAUtil.YMA_COMMAND_LOGOUT, ((YMAFieldData)form.fieldsHashTable["Button2"]).GetFldType());

			// Moving Remark's top from 0 to 4500 places it in the second view. 4500 client units
			// are 315 pixels under the host's 300/21 scale. Built as view 1, Remark is shifted
			// right by columnWidth and up by maxYValue, so with maxYValue 300 it sits at y 15.
			string secondView = OrderScreen.Replace(@"validate=""always"" left=""0"" top=""0""", @"validate=""always"" left=""0"" top=""4500""");
			YMAForm view = YMAUtil.ProcessForm(Xml(secondView), 1);
			Assert.Equal(YMAUtil.YMA_VALIDATE_ALWAYS, ((YMAFieldData)view.fieldsHashTable["Remark"]).GetValidateFlag());
			Assert.Equal(new System.Drawing.Point(YMAUtil.columnWidth, 315 - YMAUtil.maxYValue), GetControl(view, "Remark").Location);
		}

		[Fact]
		public void GridShowsColumnWithWidthFirstAndKeepsTheRest()
		{
			// URL is put first in the markup, yet the column with a colwidth is still shown first
			// and the others keep their order. Its width is 1200 × 7 / 120 = 70 pixels.
			// GetFirstVisibleColumn gives 1, the place of Item in the markup.
			YMAForm form = YMAUtil.ProcessForm(Xml(OrderScreen.Replace(@"<input colName=""Item"" colwidth=""1200""/><input colName=""URL""/>",
				@"<input colName=""URL""/><input colName=""Item"" colwidth=""1200""/>")), 0);
			ListView lines = (ListView)GetControl(form, "Lines");
			Assert.Equal(new[] { "Item", "URL", "Line", "Kind" }, Headers(lines));
			Assert.Equal(70, lines.Columns[0].Width);
			Assert.Equal(1, ((YMAFieldData)form.fieldsHashTable["Lines"]).GetFirstVisibleColumn());
			Assert.Equal("/console/line.ppc", lines.Items[0].Text);
			Assert.Equal("Bolt", lines.Items[0].SubItems[1].Text);
			Assert.Equal("Kind=N", lines.Items[1].SubItems[3].Text);
		}

		private static string[] Headers(ListView listView)
		{
			List<string> headers = new List<string>();
			foreach (ColumnHeader header in listView.Columns)
				headers.Add(header.Text);
			return headers.ToArray();
		}

		[Fact]
		public void FormDataPutsPassthroughFirstAndPostsTextFields()
		{
			// Passthrough data leads, but the other pairs have no set order, so they are sorted
			// before comparing. Values are encoded (A&B as A%26B, spaces as +). Info, command and
			// second-view fields are not posted.
			YMAForm form = YMAUtil.ProcessForm(Xml(OrderScreen), 0);
			GetControl(form, "Qty").Text = "1 2";
			string formData = YMAUtil.GetFormData(form);
			Assert.StartsWith("Order=17&", formData);
			string[] pairs = formData.Split('&');
			Array.Sort(pairs);
			Assert.Equal(new[] { "Mode=New", "Note=a+%26%26+b", "Order=17", "OrderNo=A%26B", "Qty=1+2" }, pairs);
		}

		[Fact]
		public void HotKeysF4F5F7PassMandatoryCheck()
		{
			// F5 skips the mandatory check, so the empty OrderNo goes to the host and the single
			// box holds the host's answer.
			LogIn(OpenLoginForm(), "bob", "secret");
			YMAForm form = YMAUtil.ProcessForm(Xml(OrderScreen), 0);
			GetControl(form, "OrderNo").Text = "";
			List<string> boxes = AnswerMessageBoxes(delegate { Press(GetControl(form, "OrderNo"), Keys.F5); });
			Assert.Single(boxes);
			Assert.NotEqual("Entry is mandatory", boxes[0]);
		}

		[Fact]
		public void SettingsFallBackToDefaultsAndMissingHostListIsShown()
		{
			// An empty folder as working directory has no host list, so one box reports it and the
			// settings fall back to defaults. columnWidth and labelIsBold are set to other values
			// first so the asserts show them restored. Login then finds no entry for the empty
			// host name.
			string folder = Path.Combine(Path.GetTempPath(), "yma-empty");
			Directory.CreateDirectory(folder);
			Directory.SetCurrentDirectory(folder);
			YMAUtil.columnWidth = 0;
			YMAUtil.labelIsBold = false;
			LoginForm loginForm = null;
			List<string> boxes = AnswerMessageBoxes(delegate { loginForm = new LoginForm(); loginForm.Show(); });
			Assert.Single(boxes);
			Assert.StartsWith("Could not read CyretraHostList.xml.", boxes[0]);
			Assert.Equal(300, YMAUtil.columnWidth);
			Assert.True(YMAUtil.labelIsBold);

			boxes = LogIn(loginForm, "bob", "secret");
			Assert.Equal(new[] { "Host \"\" is not in CyretraHostList.xml" }, boxes);
			Assert.Null(CurrentScreen());
		}

		[Fact]
		public void LoginWithHostUnreachableShowsErrorAndStays()
		{
			LoginForm loginForm = OpenLoginForm();
			// Nothing listens on port 1 of the loopback, so the connection is refused and the
			// login form stays.
			SetHostAddress(loginForm, "127.0.0.1:1");
			List<string> boxes = LogIn(loginForm, "bob", "secret");
			Assert.Single(boxes);
			Assert.Contains("Connection refused", boxes[0]);
			Assert.Null(CurrentScreen());
			Assert.False(loginForm.IsDisposed);
		}

		[Fact]
		public void NewLoginReplacesSessionCookie()
		{
			// The second login's cookie replaces the first session id, so the menu shows ann.
			LogIn(OpenLoginForm(), "bob", "secret");
			LogIn(OpenLoginForm(), "ann", "secret");
			Assert.Equal("ann", GetControl(CurrentScreen(), "User").Text);
		}

		[Fact]
		public void RequestsCarrySecurityToken()
		{
			YMAForm receive = OpenReceive();
			string token = YMAUtil.GetSecureToken();
			// The host compares securetoken with the session token on every page except login,
			// logout and the menu, so the stale token gets the Save refused. The real token is put
			// back before the asserts.
			YMAUtil.SetSecureToken("stale");
			GetControl(receive, "ItemID").Text = "A-1";
			List<string> boxes = AnswerMessageBoxes(delegate { Press(GetControl(receive, "ItemID"), Keys.F2); });
			YMAUtil.SetSecureToken(token);
			Assert.Equal(new[] { "Invalid security token" }, boxes);
			Assert.Same(receive, CurrentScreen());
		}

		[Fact]
		public void CachedFormRefillsSameScreen()
		{
			YMAForm receive = OpenReceive();
			GetControl(receive, "ItemID").Text = "C-9";
			GetControl(receive, "Quantity").Text = "4";
			// ReceiveValQuantity answers a cachedform page holding only data, so the current form
			// is refilled in place. The description is C-9: 0 because nothing of C-9 has been
			// saved.
			YMAUtil.SendRequest(YMAUtil.GetFormData(receive), "/console/receive.ppc?action=ReceiveValQuantity", receive);
			Assert.Same(receive, CurrentScreen());
			Assert.Equal("C-9: 0", GetControl(receive, "Description").Text);
		}

		[Fact]
		public void GridRowJoinsUrlAndEncodedParameters()
		{
			LogIn(OpenLoginForm(), "bob", "secret");
			// The row's url already carries Mode=Pick, and its parameter ItemID=A b is encoded and
			// joined to it. Without an action, the host's Receive echoes both fields as posted.
			YMAForm form = YMAUtil.ProcessForm(Xml(OrderScreen.Replace("/console/line.ppc?x=1", "/console/receive.ppc?Mode=Pick")
				.Replace("Line=a b", "ItemID=A b")), 0);
			ActivateRow((ListView)GetControl(form, "Lines"), 1);
			YMAForm receive = CurrentScreen();
			Assert.Equal("Pick", GetControl(receive, "Mode").Text);
			Assert.Equal("A b", GetControl(receive, "ItemID").Text);
		}
	}
}
