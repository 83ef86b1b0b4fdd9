/*
 * Implements the login screen of a Windows CE client. The constructor first loads display settings
 * from YMAProperties.xml into static YMAUtil fields, with built-in defaults if that fails, and
 * loads the host list from CyretraHostList.xml into the combo box and a name-keyed table. It then
 * styles and places the controls and stretches the form to the full screen; the styling step
 * depends on the YMAUtil font fields already being set. Pressing Login looks up the selected host,
 * copies its settings into YMAUtil, builds a form-encoded body from the hidden Redirect box, the
 * credentials and an optional version string, and sends it through YMAUtil.SendRequest. A static
 * logOut flag, set when the form gets focus, decides whether Exit and Main call YMAUtil.LogOut.
 */
using System;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;

namespace LanroRio
{
	/// <summary>
	/// Summary description for LoginForm.
	/// </summary>
	public class LoginForm : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Label lblCyretraHost;
        private System.Windows.Forms.ComboBox cmbCyretraHost;
		private System.Windows.Forms.Label   lblPassword;
        private System.Windows.Forms.StatusBar statusBar1;
        private System.Windows.Forms.Button cmdLogin;
        private System.Windows.Forms.TextBox UserId;
        private System.Windows.Forms.TextBox Password;
        private System.Windows.Forms.TextBox Redirect;
        private System.Windows.Forms.Button cmdExit;
        private Panel panel1;
        private Label lblCopyRight;
        private Label lblUserId;
        /// <summary>
        /// Windows CE exposes these Win32 functions from coredll.dll instead of the desktop system
        /// libraries.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "sndPlaySound", CharSet = CharSet.Auto)]
        public static extern bool sndPlaySound(String lpszSoundname, UInt32 fuSound);
        [DllImport("coredll.dll", EntryPoint = "keybd_event")]
        public static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);
        /// <summary>
        /// Starts false and becomes true the first time the form receives focus; only then do
        /// cmdExit_Click and Main call YMAUtil.LogOut.
        /// </summary>
        public static bool logOut = false;

		public MainMenu mainMenu1;
		private InputPanel inputPanel1;
        private Label lblCopyRight1;
		
		public LoginForm()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
             
			// Runs before InitializeScreenProperties, so any error dialog shown while reading the
			// host list appears before the display settings are loaded.
			this.InitializeHostList();
            this.InitializeScreenProperties();

			statusBar1.Text = "Login";

            this.SetScreenFonts();

			// Replaces the designer's fixed 274x327 client size with the full primary-screen
			// bounds, so the panel covers the whole device display.
			int height = Screen.PrimaryScreen.Bounds.Height;
			int width  = Screen.PrimaryScreen.Bounds.Width;
			this.Height = height;
			this.Width  = width;
			this.panel1.Height = height;
			this.panel1.Width  = width;

			// LoginForm_GotFocus later moves focus to UserId once the form itself gets focus.
			this.cmbCyretraHost.Focus();
			this.MinimizeBox = false;
		}

        private void SetScreenFonts()
        {
            // Each row gets 5 pixels of padding over the configured height; with the fallback
            // LabelHeight of 16 and CharHeight of 20, labels become 21 and text rows 25 pixels
            // high.
            int labelRowHeight = YMAUtil.YMA_LABEL_HEIGHT + 5;
            int textRowHeight = YMAUtil.YMA_CHAR_HEIGHT + 5;

            FontStyle labelFontStyle;
            if (YMAUtil.labelIsBold)
                labelFontStyle = FontStyle.Bold;
            else
                labelFontStyle = FontStyle.Regular;

            lblCyretraHost.Font = new Font(YMAUtil.labelFontName, YMAUtil.labelFontSize, labelFontStyle);
            lblCyretraHost.Height = labelRowHeight;

            lblUserId.Font = new Font(YMAUtil.labelFontName, YMAUtil.labelFontSize, labelFontStyle);
            lblUserId.Height = labelRowHeight;

            lblPassword.Font = new Font(YMAUtil.labelFontName, YMAUtil.labelFontSize, labelFontStyle);
            lblPassword.Height = labelRowHeight;

            lblCopyRight.Font = new Font(YMAUtil.labelFontName, YMAUtil.labelFontSize, labelFontStyle);
            lblCopyRight.Height = labelRowHeight;

            lblCopyRight1.Font = new Font(YMAUtil.labelFontName, YMAUtil.labelFontSize, labelFontStyle);
            lblCopyRight1.Height = labelRowHeight;

            FontStyle textFontStyle;
            if (YMAUtil.textIsBold)
                textFontStyle = FontStyle.Bold;
            else
                textFontStyle = FontStyle.Regular;

            UserId.Font = new Font(YMAUtil.textFontName, YMAUtil.textFontSize, textFontStyle);
            UserId.Height = textRowHeight;

            Password.Font = new Font(YMAUtil.textFontName, YMAUtil.textFontSize, textFontStyle);
            Password.Height = textRowHeight;

            cmbCyretraHost.Font = new Font(YMAUtil.textFontName, YMAUtil.textFontSize, textFontStyle);
            cmbCyretraHost.Height = textRowHeight;

            cmdExit.Font = new Font(YMAUtil.textFontName, YMAUtil.textFontSize, textFontStyle);
            cmdExit.Height = textRowHeight;

            cmdLogin.Font = new Font(YMAUtil.textFontName, YMAUtil.textFontSize, textFontStyle);
            cmdLogin.Height = textRowHeight;

            positionControls(cmdLogin);
            positionControls(cmdExit);
            positionControls(lblCopyRight);
            positionControls(lblCopyRight1);

        }

        /// <summary>
        /// Moves a control that sits below maxYValue up by that amount and right by columnWidth.
        /// With the fallback 300/300, a control at Top 320, Left 8 moves to Top 20, Left 308, while
        /// one at exactly Top 300 stays where it is.
        /// </summary>
        public void positionControls(Control ctrl)
        {
            int top = ctrl.Top;
            int left = ctrl.Left;

            if (top > YMAUtil.maxYValue)
            {
                ctrl.Top = top - YMAUtil.maxYValue;
                ctrl.Left = YMAUtil.columnWidth + left;
            }

        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblCyretraHost = new System.Windows.Forms.Label();
            this.cmbCyretraHost = new System.Windows.Forms.ComboBox();
            this.lblUserId = new System.Windows.Forms.Label();
            this.UserId = new System.Windows.Forms.TextBox();
            this.Password = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.cmdLogin = new System.Windows.Forms.Button();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.Redirect = new System.Windows.Forms.TextBox();
            this.lblCopyRight = new System.Windows.Forms.Label();
            this.cmdExit = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblCopyRight1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblCyretraHost
            // 
            this.lblCyretraHost.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblCyretraHost.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblCyretraHost.Location = new System.Drawing.Point(13, 24);
            this.lblCyretraHost.Name = "lblCyretraHost";
            this.lblCyretraHost.Size = new System.Drawing.Size(160, 16);
            this.lblCyretraHost.Text = "Select Contoso Host";
            // 
            // cmbCyretraHost
            // 
            this.cmbCyretraHost.Location = new System.Drawing.Point(13, 39);
            this.cmbCyretraHost.Name = "cmbCyretraHost";
            this.cmbCyretraHost.Size = new System.Drawing.Size(160, 22);
            this.cmbCyretraHost.TabIndex = 1;
            this.cmbCyretraHost.SelectedIndexChanged += new System.EventHandler(this.cmbCyretraHost_SelectedIndexChanged);
            this.cmbCyretraHost.GotFocus += new System.EventHandler(this.cmbCyretraHost_GotFocus);
            // 
            // lblUserId
            // 
            this.lblUserId.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblUserId.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblUserId.Location = new System.Drawing.Point(13, 64);
            this.lblUserId.Name = "lblUserId";
            this.lblUserId.Size = new System.Drawing.Size(160, 16);
            this.lblUserId.Text = "User Id";
            // 
            // UserId
            // 
            this.UserId.Location = new System.Drawing.Point(13, 80);
            this.UserId.Name = "UserId";
            this.UserId.Size = new System.Drawing.Size(160, 21);
            this.UserId.TabIndex = 2;
            this.UserId.TextChanged += new System.EventHandler(this.UserId_TextChanged);
            this.UserId.GotFocus += new System.EventHandler(this.textBox_GotFocus);
            this.UserId.KeyUp += new System.Windows.Forms.KeyEventHandler(this.LoginForm_KeyUp);
            this.UserId.LostFocus += new System.EventHandler(this.textBox_LostFocus);
            // 
            // Password
            // 
            this.Password.Location = new System.Drawing.Point(13, 128);
            this.Password.Name = "Password";
            this.Password.PasswordChar = '*';
            this.Password.Size = new System.Drawing.Size(160, 21);
            this.Password.TabIndex = 3;
            this.Password.GotFocus += new System.EventHandler(this.textBox_GotFocus);
            this.Password.KeyUp += new System.Windows.Forms.KeyEventHandler(this.LoginForm_KeyUp);
            this.Password.LostFocus += new System.EventHandler(this.textBox_LostFocus);
            // 
            // lblPassword
            // 
            this.lblPassword.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblPassword.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblPassword.Location = new System.Drawing.Point(13, 112);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(72, 16);
            this.lblPassword.Text = "Password";
            // 
            // cmdLogin
            // 
            this.cmdLogin.Location = new System.Drawing.Point(13, 168);
            this.cmdLogin.Name = "cmdLogin";
            this.cmdLogin.Size = new System.Drawing.Size(72, 24);
            this.cmdLogin.TabIndex = 4;
            this.cmdLogin.Text = "Login";
            this.cmdLogin.Click += new System.EventHandler(this.cmdLogin_Click);
            this.cmdLogin.GotFocus += new System.EventHandler(this.button_GotFocus);
            this.cmdLogin.KeyUp += new System.Windows.Forms.KeyEventHandler(this.LoginForm_KeyUp);
            this.cmdLogin.LostFocus += new System.EventHandler(this.button_LostFocus);
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 305);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Size = new System.Drawing.Size(274, 22);
            this.statusBar1.Text = "statusBar1";
            // 
            // Redirect
            // 
            this.Redirect.Location = new System.Drawing.Point(8, 264);
            this.Redirect.Name = "Redirect";
            this.Redirect.Size = new System.Drawing.Size(152, 21);
            this.Redirect.TabIndex = 10;
            this.Redirect.Text = "/console/rfmenu.ppc?CurrentInnerPanelID='rfmenuD1IP1'";
            this.Redirect.Visible = false;
            // 
            // lblCopyRight
            // 
            this.lblCopyRight.Location = new System.Drawing.Point(8, 216);
            this.lblCopyRight.Name = "lblCopyRight";
            this.lblCopyRight.Size = new System.Drawing.Size(268, 16);
            this.lblCopyRight.Text = "© Copyright IBM Corp. [1999-2011]";
            // 
            // cmdExit
            // 
            this.cmdExit.Location = new System.Drawing.Point(117, 168);
            this.cmdExit.Name = "cmdExit";
            this.cmdExit.Size = new System.Drawing.Size(48, 24);
            this.cmdExit.TabIndex = 5;
            this.cmdExit.Text = "Exit";
            this.cmdExit.Click += new System.EventHandler(this.cmdExit_Click);
            this.cmdExit.GotFocus += new System.EventHandler(this.button_GotFocus);
            this.cmdExit.KeyUp += new System.Windows.Forms.KeyEventHandler(this.LoginForm_KeyUp);
            this.cmdExit.LostFocus += new System.EventHandler(this.button_LostFocus);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblCopyRight1);
            this.panel1.Controls.Add(this.cmbCyretraHost);
            this.panel1.Controls.Add(this.UserId);
            this.panel1.Controls.Add(this.Password);
            this.panel1.Controls.Add(this.cmdLogin);
            this.panel1.Controls.Add(this.cmdExit);
            this.panel1.Controls.Add(this.lblCyretraHost);
            this.panel1.Controls.Add(this.lblUserId);
            this.panel1.Controls.Add(this.lblPassword);
            this.panel1.Controls.Add(this.lblCopyRight);
            this.panel1.Controls.Add(this.Redirect);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(272, 304);
            this.panel1.GotFocus += new System.EventHandler(this.panel1_GotFocus);
            // 
            // lblCopyRight1
            // 
            this.lblCopyRight1.Location = new System.Drawing.Point(9, 234);
            this.lblCopyRight1.Name = "lblCopyRight1";
            this.lblCopyRight1.Size = new System.Drawing.Size(268, 16);
            this.lblCopyRight1.Text = "All Rights Reserved.";
            // 
            // LoginForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(274, 327);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusBar1);
            this.Name = "LoginForm";
            this.Text = "Login";
            this.GotFocus += new System.EventHandler(this.LoginForm_GotFocus);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.LoginForm_KeyUp);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main() 
		{
            // Application.Run blocks until the form closes, so the logout check runs after the
            // message loop ends.
            Application.Run(new LoginForm());
            if (logOut)
                YMAUtil.LogOut();
		}

		private void InitializeHostList()
		{
			XmlTextReader   xmlTextReader   = null;
			XmlDocument     xmlDocument     = new XmlDocument();
			StreamReader    sr;

			try
			{
				xmlTextReader = new XmlTextReader("\\Program Files\\LanroRio\\CyretraHostList.xml");
				if(xmlTextReader != null)
				{
					// A null resolver stops the XML reader from fetching external DTDs or
					// entities.
					xmlTextReader.XmlResolver = null;
					xmlDocument.Load(xmlTextReader);
				}
				xmlTextReader.Close();
			}
			catch (Exception e)
			{
				// Clearing the reader is what skips the parsing block below, so the combo box
				// stays empty and hostNamesHashTable stays null; Login then reports that the typed
				// host is not in the list.
				xmlTextReader = null;
				YMAUtil.ShowError("Could not read CyretraHostList.xml.\nPlease verify file is present in Program Files\\LanroRio directory\n\n\n" + e.ToString());
			}

            // Read the version string that was at the time the application was installed.
            try
            {
                // When present, the whole file text is later sent as ClientVersion; if the file is
                // missing, sVersionFileContents stays null and the field is left out.
                sr = File.OpenText("\\Program Files\\LanroRio\\version.txt");
                sVersionFileContents = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception e)
            {
                // No version file is fine... be silent in this case.
            }


			if(xmlTextReader != null)
			{
				// Maps each host display name to its own table with the keys URL, ipAddress,
				// contextRoot and, when configured, securemode and secureURL.
				hostNamesHashTable = new Hashtable(20);

				XmlElement root = xmlDocument.DocumentElement;
                XmlNodeList nodes = root.GetElementsByTagName("CyretraHost");

				for (int i=0; i<nodes.Count; i++) 
				{
					XmlNode node = nodes.Item(i);

					Hashtable localHash = new Hashtable(20);

					XmlAttribute nameAttrib = node.Attributes["name"];
					XmlAttribute urlAttrib = node.Attributes["URL"];
                    XmlAttribute secureModeAttrib = node.Attributes["securemode"];
                    XmlAttribute secureUrlAttrib = node.Attributes["secureURL"];

                    // A securemode attribute makes the host store both securemode and secureURL.
                    // Without it, the global BC mode is switched on, and cmdLogin_Click then skips
                    // pushing URL and secure settings for every host, not only this one.
                    if (secureModeAttrib != null)
                    {
                        localHash.Add("securemode", secureModeAttrib.Value);
                        localHash.Add("secureURL", secureUrlAttrib.Value);
                    }
                    else
                    {
                        YMAUtil.SetBcMode(true);
                    }

					localHash.Add("URL", urlAttrib.Value);
					// ipAddress holds the same value as URL; cmdLogin_Click passes it to
					// YMAUtil.SetIpAddress.
					localHash.Add("ipAddress", urlAttrib.Value);

					XmlAttribute contextRootAttrib = node.Attributes["contextRoot"];
					if( contextRootAttrib != null)
					{
						localHash.Add("contextRoot", contextRootAttrib.Value);
					}
					else
					{
						// Hosts without a contextRoot attribute fall back to "/cyretra".
						localHash.Add("contextRoot", "/cyretra");
					}
					cmbCyretraHost.Items.Add(nameAttrib.Value);
					// Hashtable.Add throws ArgumentException when two hosts share a name; this
					// loop has no catch, so the exception leaves the constructor after the name
					// has already been added to the combo box.
					hostNamesHashTable.Add(nameAttrib.Value, localHash);
				}
                // Preselecting the first entry means a user who changes nothing logs into the
                // first host in the file.
                if (cmbCyretraHost.Items.Count > 0)
                    cmbCyretraHost.SelectedIndex = 0;

				xmlTextReader.Close();
				xmlDocument.RemoveAll();
				xmlDocument = null;
			}
		}

        private void InitializeScreenProperties()
        {
            // Set initial values to default font properties.

            YMAUtil.YMA_PPC_CHAR_HEIGHT = 255;
            YMAUtil.YMA_PPC_LINE_HEIGHT = 300;
            YMAUtil.YMA_PPC_CHAR_WIDTH = 120;


            XmlTextReader xmlTextReader = null;
            XmlDocument xmlDocument = new XmlDocument();

            try
            {
                xmlTextReader = new XmlTextReader("\\Program Files\\LanroRio\\YMAProperties.xml");
                if (xmlTextReader != null)
                {
                    xmlTextReader.XmlResolver = null;
                    xmlDocument.Load(xmlTextReader);

                    XmlElement root = xmlDocument.DocumentElement;

                    // A missing or malformed value makes float.Parse or bool.Parse throw, and the
                    // catch below then applies defaults. Settings assigned before the failing line
                    // are kept only if the catch does not also set them.
                    YMAUtil.YMA_CHAR_WIDTH = YMAUtil.GetIntAttribute(root, "CharWidth");
                    YMAUtil.YMA_CHAR_HEIGHT = YMAUtil.GetIntAttribute(root, "CharHeight");
                    YMAUtil.YMA_LABEL_HEIGHT = YMAUtil.GetIntAttribute(root, "LabelHeight");
                    YMAUtil.YMA_LINE_HEIGHT = YMAUtil.GetIntAttribute(root, "LineHeight");
                    YMAUtil.labelFontName = YMAUtil.GetAttribute(root, "LabelFontName");
                    YMAUtil.labelFontSize = float.Parse(YMAUtil.GetAttribute(root, "LabelFontSize"));
                    YMAUtil.labelIsBold = bool.Parse(YMAUtil.GetAttribute(root, "LabelIsBold"));
                    YMAUtil.textFontName = YMAUtil.GetAttribute(root, "TextFontName");
                    YMAUtil.textFontSize = float.Parse(YMAUtil.GetAttribute(root, "TextFontSize"));
                    YMAUtil.textIsBold = bool.Parse(YMAUtil.GetAttribute(root, "TextIsBold"));
                    YMAUtil.maxYValue = YMAUtil.GetIntAttribute(root, "MaxYValue");
                    YMAUtil.columnWidth = YMAUtil.GetIntAttribute(root, "ColumnWidth");
                    string soundForErrorAttrib = YMAUtil.GetAttribute(root, "SoundForError");
                    // SoundForError and DeActivateOKButtonOnError are optional; a null result
                    // leaves the existing YMAUtil value in place.
                    if (soundForErrorAttrib != null)
                    {
                        YMAUtil.soundForError = soundForErrorAttrib;
                    }

                    string deActivateOKButtonOnErrorAttrib = YMAUtil.GetAttribute(root, "DeActivateOKButtonOnError");
                    if (deActivateOKButtonOnErrorAttrib != null)
                    {
                        YMAUtil.deActivateOKButtonOnError = bool.Parse(deActivateOKButtonOnErrorAttrib);
                    }
                    YMAUtil.sipEnabled = bool.Parse(YMAUtil.GetAttribute(root, "sipEnabled"));
                    YMAUtil.enablePasteFunction = bool.Parse(YMAUtil.GetAttribute(root, "enablePasteFunction"));
                    // Creating a MainMenu and an InputPanel gives the form a menu bar for the soft
                    // keyboard. If either throws, sipEnabled is reset to false so the rest of the
                    // application does not rely on the panel.
                    if (YMAUtil.sipEnabled)
                    {
                        try
                        {
                            mainMenu1 = new MainMenu();
                            inputPanel1 = new InputPanel();
                            this.Menu = mainMenu1;
                        }
                        catch (Exception e)
                        {
                            YMAUtil.sipEnabled = false;
                            YMAUtil.ShowError("Failed to enable Soft Input Panel \n\n\n" + e);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The fallback does not touch soundForError, deActivateOKButtonOnError or
                // sipEnabled, so any values read before the failure stay as they were.
                xmlTextReader = null;
                YMAUtil.YMA_CHAR_WIDTH = 7;
                YMAUtil.YMA_CHAR_HEIGHT = 20;
                YMAUtil.YMA_LABEL_HEIGHT = 16;
                YMAUtil.YMA_LINE_HEIGHT = 21;
                YMAUtil.labelFontName = "Tahoma";
                YMAUtil.labelFontSize = 9f;
                YMAUtil.labelIsBold = true;
                YMAUtil.textFontName = "Tahoma";
                YMAUtil.textFontSize = 9f;
                YMAUtil.textIsBold = false;
                YMAUtil.maxYValue = 300;
                YMAUtil.columnWidth = 300;
                YMAUtil.enablePasteFunction = true;
            }
            if (xmlTextReader != null)
                xmlTextReader.Close();
            if (xmlDocument != null)
                xmlDocument.RemoveAll();

            xmlTextReader = null;
            xmlDocument = null;
        }

		/// <summary>
		/// Sets the wait cursor before the lookup and network call; the focus handlers restore the
		/// normal cursor afterward.
		/// </summary>
		private void cmdLogin_Click(object sender, System.EventArgs e)
		{
            // Set the cursor as a hourglass
			Cursor.Current = Cursors.WaitCursor;

			String name = cmbCyretraHost.Text;
			// Looks up by the combo box text, not its index, and treats a null table the same as
			// an unknown name.
			Hashtable localHash = (hostNamesHashTable == null) ? null : (Hashtable)hostNamesHashTable[name];
			if (localHash == null)
			{
				Cursor.Current = Cursors.Default;
				YMAUtil.ShowError("Host \"" + name + "\" is not in CyretraHostList.xml");
				return;
			}

			String ipAddrStr = (String)localHash["ipAddress"];
			// If no ipAddress entry exists, the host's display name itself is used as the address.
			if(ipAddrStr == null)
				ipAddrStr = name;
			String localUrl = null;
			String localSecureMode = null;
			String localSecureUrl = null;
			String localContextRoot = null;
            // In BC mode localUrl stays null, so the status bar shows "Connecting to : " with
            // nothing after it.
            if (!YMAUtil.GetBcMode())
            {

                localUrl = (String)localHash["URL"];
                localSecureMode = (String)localHash["securemode"];
                localSecureUrl = (String)localHash["secureURL"];
                YMAUtil.SetUrl(localUrl);
                YMAUtil.SetSecureMode(localSecureMode);
                YMAUtil.SetSecureUrl(localSecureUrl);
            }

			YMAUtil.SetIpAddress(ipAddrStr);
			localContextRoot = (String)localHash["contextRoot"];
			YMAUtil.SetContextRoot(localContextRoot);

			String loginUrl = "/mobile/login.jsp?ApplicationName=YFSSYS00005";
			statusBar1.Text = "Connecting to : " + localUrl;
			statusBar1.Refresh();

			String loginFormData = GetLoginFormData();
            bool loginError = YMAUtil.SendRequest(loginFormData, loginUrl, null );
			
			// A true result puts focus back on the user id box so the credentials can be typed
			// again; GetLoginFormData has already cleared both boxes.
			if(loginError == true)
                UserId.Focus();
		}

		private void cmdExit_Click(object sender, System.EventArgs e)
		{
			if( logOut )
                YMAUtil.LogOut();
			
			// Close ends the form, and Application.Exit makes sure the message loop that Main
			// started also returns.
			this.Close();
			Application.Exit();
		}
        
        /// <summary>
        /// Builds a body such as "Redirect=...&amp;UserId=...&amp;Password=...", with
        /// "&amp;ClientVersion=..." added only when the version file was read. Redirect, UserId and
        /// ClientVersion are encoded, and Password is appended as typed. Both input boxes are
        /// cleared after being read.
        /// </summary>
        private string GetLoginFormData()
        {
            String loginFormBuf = "Redirect=" + YMAUtil.UrlEncode(Redirect.Text) +
                                  "&UserId=" + YMAUtil.UrlEncode(UserId.Text) +      // Encode UserId to handle Special characters
                                  "&Password=" + Password.Text;                      // Do NOT encode Password
            if (sVersionFileContents != null)
            {
                loginFormBuf = loginFormBuf + "&ClientVersion=" + YMAUtil.UrlEncode(sVersionFileContents);
            }

            UserId.Text = "";
            Password.Text = "";

            return loginFormBuf;
        }

		/// <summary>
		/// Selecting all the text on entry lets a new value replace the old one with one keystroke.
		/// </summary>
		private void textBox_GotFocus(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.Default;
			TextBox textBox = (TextBox)sender;
            textBox.SelectAll();
		}
		
		private void textBox_LostFocus(object sender, System.EventArgs e)
		{

			// The wait cursor stays up between controls until the next control's GotFocus handler
			// sets it back to the default.
			Cursor.Current = Cursors.WaitCursor;
			TextBox textBox = (TextBox)sender;
			textBox.SelectionStart = 0;
			textBox.SelectionLength = 0;
		}

		/// <summary>
		/// The focused button is drawn bold and goes back to regular in button_LostFocus, which
		/// shows focus on a device with no mouse pointer.
		/// </summary>
		private void button_GotFocus(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.Default;
			Button button = (Button)sender;
			button.Font = new Font(YMAUtil.textFontName, YMAUtil.textFontSize, FontStyle.Bold);
		}
		
		private void button_LostFocus(object sender, System.EventArgs e)
		{
			Button button = (Button)sender;
			button.Font = new Font(YMAUtil.textFontName, YMAUtil.textFontSize, FontStyle.Regular);
		}

		private void panel1_GotFocus(object sender, System.EventArgs e)
		{
			// Forwards focus that lands on the container panel to the first text field.
			this.UserId.Focus();
		}

        private void LoginForm_GotFocus(object sender, System.EventArgs e)
        {
            // Sets the logout flag that cmdExit_Click and Main check.
            logOut = true;
			this.UserId.Focus();
        }

		private void cmbCyretraHost_GotFocus(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.Default;
		}

		private void cmdLogin_GotFocus(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.Default;
		}

		private void LoginForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter acts as a click only on the Login and Exit buttons; in the text boxes or on
			// the form itself it does nothing.
			if (e.KeyCode == Keys.Enter)
			{
				if (sender.Equals(cmdLogin))
					cmdLogin_Click(sender, e);
				else if (sender.Equals(cmdExit))
					cmdExit_Click(sender, e);
			}
            //check pasted event
            else if(sender is TextBox && YMAUtil.enablePasteFunction && e.KeyData.ToString().Trim().Equals("V, Control"))
            {
                // Ctrl+V is recognized by its KeyData text, "V, Control". It only applies in text
                // boxes and only when the paste setting is enabled.
                YMAUtil.performPaste();
            }
        }

        /// <summary>
        /// Stays null unless version.txt was read.
        /// </summary>
        private string sVersionFileContents = null;
        /// <summary>
        /// Stays null if CyretraHostList.xml could not be loaded; cmdLogin_Click checks for this
        /// before looking up a host.
        /// </summary>
        private Hashtable hostNamesHashTable = null;

        private void UserId_TextChanged(object sender, System.EventArgs e)
        {

        }

        private void cmbCyretraHost_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

    }
}
