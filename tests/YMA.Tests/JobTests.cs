/*
 * Drives the client through whole user jobs. Each test opens the login form or builds a screen
 * from markup, presses keys or clicks as a user would, and then checks the screen shown next and
 * the message boxes raised. Login, menu, Receive and Receipts answers come from the host. The
 * host's session, token and receive counts carry across the requests of one test. xUnit makes a
 * new instance for each test and disposes it afterwards, so the helper's Reset runs after every
 * test.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Xunit;
using static LanroRio.Tests.YMATestHelper;

namespace LanroRio.Tests
{
	// One test a job of ../shared/JOBS.md, started as the user starts it.
	public class JobTests : IDisposable
	{
		public void Dispose()
		{
			Reset();
		}

		[Fact]
		public void StartReadsHostListAndSettingsAndExitCloses()
		{
			// Zeroed first so that the 300 asserted below can only come from the login form's
			// start-up.
			YMAUtil.maxYValue = 0;
			LoginForm loginForm = new LoginForm();
			loginForm.Show();
			ComboBox hosts = (ComboBox)GetField(loginForm, "cmbCyretraHost");
			Assert.Single(hosts.Items);
			Assert.Equal("Local", hosts.Text);
			Assert.Equal(300, YMAUtil.maxYValue);
			Assert.False(YMAUtil.sipEnabled);
			Assert.Equal("Default", YMAUtil.soundForError);

			// Calls the exit handler directly, with the form as sender, instead of clicking the
			// button.
			Call(loginForm, "cmdExit_Click", loginForm, EventArgs.Empty);
			Assert.True(loginForm.IsDisposed);
			// Takes the quit message that Exit posts, which would end the next message box at once.
			Application.DoEvents();
		}

		[Fact]
		public void LogInShowsMenuAndWrongPasswordShowsLoginError()
		{
			// The host refuses an empty password with an error focused on UserId. The client is
			// expected to show that text, open no screen and put focus back in the UserId box.
			LoginForm loginForm = OpenLoginForm();
			List<string> errors = LogIn(loginForm, "bob", "");
			Assert.Equal(new[] { "Invalid user id or password" }, errors);
			Assert.Null(CurrentScreen());
			Assert.Same(GetField(loginForm, "UserId"), loginForm.ActiveControl);

			// With both fields filled, the host makes a session and redirects, and the menu shows
			// the posted user id. The menu carries an sccsrf element with the session token, which
			// turns CSRF security on. The token is two 8-digit hex numbers, so it has 16
			// characters.
			Assert.Empty(LogIn(loginForm, "bob", "secret"));
			YMAForm menu = CurrentScreen();
			Assert.Equal("Menu", menu.GetFormName());
			Assert.Equal("bob", GetControl(menu, "User").Text);
			Assert.True(YMAUtil.IsCsrfSecurityEnabled());
			Assert.Equal(16, YMAUtil.GetSecureToken().Length);

			// A host's page with text before its html tag shows; one whose markup doesn't parse shows an error.
			SetHostAddress(loginForm, AnswerOnce("Welcome\n" + OrderScreen.Replace("refresh", "none")));
			// Renaming refresh to none drops the 7-second refresh meta tag that RuleTests reads
			// from this screen, so no timer runs.
			Assert.Empty(LogIn(loginForm, "bob", "secret"));
			Assert.Equal("Order", CurrentScreen().GetFormName());
			// An unclosed body makes the markup fail to parse.
			SetHostAddress(loginForm, AnswerOnce("<html><body>"));
			errors = LogIn(loginForm, "bob", "secret");
			Assert.Single(errors);
			Assert.StartsWith("Invalid response from host", errors[0]);
		}

		[Fact]
		public void ScreenRendersControlsFromXml()
		{
			// View index 0 builds only the first view, so Remark, which sits in a later view, gets
			// no field data. Entities in the markup end up decoded in the control text, and the
			// hidden Mode field keeps its value but is not visible.
			YMAForm form = YMAUtil.ProcessForm(Xml(OrderScreen), 0);
			Assert.Equal("Order", form.GetFormName());
			Assert.Equal("/console/order.ppc", form.GetTarget());
			Assert.Equal("Order=17", form.GetPassthroughData());
			Assert.Equal("A&B", GetControl(form, "OrderNo").Text);
			Assert.Equal("a && b", GetControl(form, "Note").Text);
			Assert.Equal("New", GetControl(form, "Mode").Text);
			Assert.False(GetControl(form, "Mode").Visible);
			Assert.Equal("ORD01", GetControl(form, "ResourceId").Text);
			Assert.Equal(2, ((ListView)GetControl(form, "Lines")).Items.Count);
			Assert.IsType<Button>(GetControl(form, "Save"));
			Assert.Equal(new System.Drawing.Point(40, 42), GetControl(form, "OrderNo").Location);
			Assert.Equal(70, GetControl(form, "OrderNo").Width);
			Assert.True(GetControl(form, "Qty").Focused);
			Assert.Null(form.fieldsHashTable["Remark"]);
		}

		[Fact]
		public void CommandPostsBindingsAndShowsNextScreenButNotWithMandatoryEmpty()
		{
			YMAForm receive = OpenReceive();
			Assert.Equal("Receive", receive.GetFormName());
			// ItemID is mandatory on the Receive screen, so F2 with it empty is stopped in the
			// client and the screen stays.
			Assert.Equal(new[] { "Entry is mandatory" }, AnswerMessageBoxes(delegate { Press(GetControl(receive, "ItemID"), Keys.F2); }));
			Assert.Same(receive, CurrentScreen());

			// F2 from Quantity runs the Save command with action=ReceiveUpdSave. The host adds 2
			// to A-1 and reports it, then clears the item fields for the next receipt. The client
			// disposes the old screen for the new one.
			GetControl(receive, "ItemID").Text = "A-1";
			GetControl(receive, "Quantity").Text = "2";
			Assert.Empty(AnswerMessageBoxes(delegate { Press(GetControl(receive, "Quantity"), Keys.F2); }));
			YMAForm next = CurrentScreen();
			Assert.NotSame(receive, next);
			Assert.True(receive.IsDisposed);
			Assert.Equal("Received 2 of A-1", GetControl(next, "Message").Text);
			Assert.Equal("", GetControl(next, "ItemID").Text);
		}

		[Fact]
		public void ValidateShowsErrorRefillsScreenAndExecutesAction()
		{
			YMAForm receive = OpenReceive();
			// "A 1" reaches the host, whose item pattern allows only letters, digits and hyphens,
			// so the space makes it unknown.
			Assert.Equal(new[] { "Entry is mandatory" }, Validate(receive, "ItemID", ""));
			Assert.Equal(new[] { "Unknown item: A 1" }, Validate(receive, "ItemID", "A 1"));
			Assert.Same(receive, CurrentScreen());

			// B-7 passes the host's item check: the new screen describes it as "B-7: 0" because
			// nothing of it is received yet, and moves focus to Quantity.
			Assert.Empty(Validate(receive, "ItemID", "B-7"));
			YMAForm validated = CurrentScreen();
			Assert.NotSame(receive, validated);
			Assert.Equal("B-7: 0", GetControl(validated, "Description").Text);
			Assert.Equal("Quantity", validated.GetFocusFieldName());

			// 0 fails the host's rule of a whole number above 0, and the screen stays.
			Assert.Equal(new[] { "Quantity must be a whole number above 0: 0" }, Validate(validated, "Quantity", "0"));
			Assert.Same(validated, CurrentScreen());

			// Quantity is marked validate always with execute action F2. A screen saying "Received
			// 5 of B-7" shows that the Save ran once the check passed.
			Assert.Empty(Validate(validated, "Quantity", "5"));
			YMAForm saved = CurrentScreen();
			Assert.NotSame(validated, saved);
			Assert.Equal("Received 5 of B-7", GetControl(saved, "Message").Text);
		}

		[Fact]
		public void NextViewShowsNextViewThenFirst()
		{
			YMAForm form = YMAUtil.ProcessForm(Xml(OrderScreen), 0);
			GetControl(form, "OrderNo").Focus();
			// The edit is not kept: the second F6 rebuilds the first view from the markup, so
			// OrderNo shows A&B again.
			GetControl(form, "OrderNo").Text = "changed";
			Assert.Empty(AnswerMessageBoxes(delegate { Press(GetControl(form, "OrderNo"), Keys.F6); }));
			YMAForm second = CurrentScreen();
			Assert.Equal("r", GetControl(second, "Remark").Text);
			Assert.Null(second.fieldsHashTable["OrderNo"]);

			Press(GetControl(second, "Remark"), Keys.F6);
			Assert.Equal("A&B", GetControl(CurrentScreen(), "OrderNo").Text);
		}

		[Fact]
		public void BackShowsScreenBeforeAlsoAfterNextView()
		{
			// Both screens come from the same markup and differ only in passthrough data, which
			// tells which one comes back.
			YMAForm first = YMAUtil.ProcessForm(Xml(OrderScreen.Replace("Order=17", "First")), 0);
			YMAForm second = YMAUtil.ProcessForm(Xml(OrderScreen), 0);
			Press(GetControl(second, "OrderNo"), Keys.F6);
			// F3 on the second view goes back to the first view of the same screen, not to the
			// screen before; only the next F3 reaches First.
			Assert.Empty(AnswerMessageBoxes(delegate { Press(GetControl(CurrentScreen(), "Remark"), Keys.F3); }));
			YMAForm back = CurrentScreen();
			Assert.Equal("Order=17", back.GetPassthroughData());
			Assert.NotNull(back.fieldsHashTable["OrderNo"]);

			Assert.Empty(AnswerMessageBoxes(delegate { Press(GetControl(back, "OrderNo"), Keys.F3); }));
			Assert.Equal("First", CurrentScreen().GetPassthroughData());
		}

		[Fact]
		public void GridRowPostsToItsUrlWithItsParameters()
		{
			LogIn(OpenLoginForm(), "bob", "secret");
			ListView tasks = (ListView)GetControl(CurrentScreen(), "Tasks");
			// Focusing the task grid selects its first row. Row 1 is Receipts in the menu data, so
			// activating it posts to /console/receipts.ppc.
			Call(CurrentScreen(), "ListView_GotFocus", tasks, EventArgs.Empty);
			Assert.True(tasks.Items[0].Selected);

			ActivateRow(tasks, 1);
			Assert.Equal("Receipts", CurrentScreen().GetFormName());
		}

		[Fact]
		public void HelpShowsHotKeysResourceIdAndFormName()
		{
			LogIn(OpenLoginForm(), "bob", "secret");
			List<string> help = AnswerMessageBoxes(delegate { Press(GetControl(CurrentScreen(), "Tasks"), Keys.F1); });
			// The help lists F1 itself, each command hot key with its caption and F10 for the
			// menu, then the menu's ResourceId and FormName info fields.
			Assert.Equal(new[] { "F1=This Help\nF2=F2 Receive\nF10=Back to Menu\nResourceId=rfmenuD1IP1\nFormName=Menu" }, help);
		}

		[Fact]
		public void MenuKeyShowsMenu()
		{
			YMAForm receive = OpenReceive();
			Press(GetControl(receive, "Quantity"), Keys.F10);
			Assert.Equal("Menu", CurrentScreen().GetFormName());
		}

		[Fact]
		public void TimedRefreshPostsEveryIntervalAndLeavingBeeps()
		{
			// The host counts each Receipts answer, and its refresh tag asks again after 5
			// seconds. Pumping 5.6 seconds must therefore dispose the first screen and show a
			// count of 2.
			LogIn(OpenLoginForm(), "bob", "secret");
			ActivateRow((ListView)GetControl(CurrentScreen(), "Tasks"), 1);
			YMAForm receipts = CurrentScreen();
			Assert.Equal("Answered 1 times", GetControl(receipts, "Answered").Text);
			Pump(5600);
			Assert.True(receipts.IsDisposed);
			Assert.Equal("Answered 2 times", GetControl(CurrentScreen(), "Answered").Text);

			// F10 leaves the refreshing Receipts screen, and the captured device calls must
			// include one playing the Default sound.
			string coredll = CaptureCoredll(delegate { Press(GetControl(CurrentScreen(), "Items"), Keys.F10); });
			Assert.Equal("Menu", CurrentScreen().GetFormName());
			Assert.Contains("sndPlaySound(\"Default\", 0)", coredll);

			// The first screen after login refreshes with the login's data.
			LoginForm loginForm = OpenLoginForm();
			SetHostAddress(loginForm, AnswerOnce(OrderScreen));
			Assert.Empty(LogIn(loginForm, "bob", "secret"));
			Assert.Equal("Order", CurrentScreen().GetFormName());
			Assert.StartsWith("Redirect=", CurrentScreen().GetTimerPostData());
		}

		[Fact]
		public void LogoutEndsSessionAndReturnsToLogin()
		{
			LoginForm loginForm = OpenLoginForm();
			LogIn(loginForm, "bob", "secret");
			YMAForm menu = CurrentScreen();
			// Set before the click and expected false afterwards, so logout must clear it, while
			// the login form stays open.
			LoginForm.logOut = true;
			((Button)GetControl(menu, "Logout")).PerformClick();
			Assert.True(menu.IsDisposed);
			Assert.Null(CurrentScreen());
			Assert.False(LoginForm.logOut);
			Assert.False(loginForm.IsDisposed);

			// The host dropped the session on logout, so a request made without logging in again
			// gets Session expired.
			List<string> errors = AnswerMessageBoxes(delegate { YMAUtil.SendRequest("", "/console/receive.ppc", null); });
			Assert.Equal(new[] { "Session expired" }, errors);
		}

		[Fact]
		public void PasteCallsKeybdEventForShiftInsert()
		{
			YMAForm form = YMAUtil.ProcessForm(Xml(OrderScreen), 0);
			// 0x10 and 0x2D are the Shift and Insert key codes, and flag 0x2 is key up. Ctrl+V
			// must become Shift down, Insert down, Insert up, Shift up, and the screen stays.
			string coredll = CaptureCoredll(delegate { Press(GetControl(form, "Qty"), Keys.V | Keys.Control); });
			Assert.Equal("coredll: keybd_event(0x10, 0, 0x0, 0)\ncoredll: keybd_event(0x2D, 0, 0x0, 0)\n"
				+ "coredll: keybd_event(0x2D, 0, 0x2, 0)\ncoredll: keybd_event(0x10, 0, 0x2, 0)\n", coredll);
			Assert.Same(form, CurrentScreen());
		}

		[Fact]
		public void ErrorBeepsAndRetryShowsItAgain()
		{
			// With Retry as the answer the same error is shown a second time, but the sound plays
			// only once.
			YMAUtil.deActivateOKButtonOnError = true;
			List<string> boxes = null;
			string coredll = CaptureCoredll(delegate { boxes = AnswerMessageBoxes(delegate { YMAUtil.ShowError("Down", "ERROR"); }, "Retry"); });
			Assert.Equal(new[] { "Down", "Down" }, boxes);
			Assert.Equal("coredll: sndPlaySound(\"Default\", 0)\n", coredll);
		}
	}
}
