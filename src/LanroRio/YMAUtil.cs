/*
 * Posts form data to a host over HTTP or HTTPS, turns the reply into an XML document or error
 * text, and drives the next screen from it. Connection settings such as address, URL, secure mode,
 * context root, back-compat flag and CSRF token live in static fields, and their setters must run
 * before SendRequest or LogOut. SendRequest builds the URL and calls YMAPostForm, which attaches
 * stored cookies, writes the body, reads the reply, records Set-Cookie values and parses either
 * errors or screen XML. SendRequest then shows errors and refocuses a field, updates the calling
 * form in place for cached forms, or builds a new form, arms its refresh timer and ends whichever
 * form is superseded. A login reply carrying an sccsrf element switches on CSRF mode, after which
 * each request carries the token.
 */
using System;
using System.Net;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace LanroRio
{	
	/// <summary>
	/// Certificate policy installed before each request; the callback returns true only when the
	/// reported problem code is zero and ignores the service point, certificate and request.
	/// </summary>
	public class AcceptAllCertificatePolicy: ICertificatePolicy
	{
		public AcceptAllCertificatePolicy()
		{}
		public bool CheckValidationResult(ServicePoint sPoint,
			X509Certificate cert,
			WebRequest wRequest,
			int certProb)
		{
			return certProb == 0;
		}
	}

	/// <summary>
	/// Static-only helper whose connection state is shared by every form through static fields, so
	/// the setters must be called before the first request.
	/// </summary>
	public  class  YMAUtil 
	{
		// constants
		public static int YMA_LABEL = 0;
		/// <summary>
		/// Field type codes compared with GetFldType; GetFormData posts only the label, protected
		/// text, hidden and text codes, so command, grid and info fields stay out of the body.
		/// </summary>
		public static int YMA_PROTECTED_TEXT = 1;
		public static int YMA_HIDDEN_FLD = 2;
		public static int YMA_TEXT = 3;
		public static int YMA_COMMAND_BTN = 4;
		public static int YMA_COMMAND_BACK = 5;
		public static int YMA_COMMAND_NEXT = 6;
		public static int YMA_COMMAND_LOGOUT = 7;
		public static int YMA_GRID = 8;
		public static int YMA_INFO = 9;
		public static int YMA_MANDATORY_FALSE = 0;
		public static int YMA_MANDATORY_TRUE = 1;	
		public static bool textIsBold = false;
	    public static  int YMA_FIELDS_HASHTABLE_INITIAL_SIZE =30;
	    public static int YMA_VALIDATE_NEVER = 	100;
	    public static int YMA_VALIDATE_ON_CHANGE = 101;
	    public static int YMA_VALIDATE_ALWAYS = 	102;
		public static int YMA_CHAR_WIDTH	= 7;
		public static int YMA_CHAR_HEIGHT = 20;
		public static int YMA_LINE_HEIGHT = 21;
		public static int YMA_LABEL_HEIGHT = 16;		
		public static int YMA_PPC_CHAR_WIDTH = 120;
		public static int YMA_PPC_CHAR_HEIGHT = 255;
		public static int YMA_PPC_LINE_HEIGHT = 300;
		public static bool sipEnabled = false;
		public static string textFontName = "Tahoma";
		public static string labelFontName = "Tahoma";
        public static bool labelIsBold = true;
	    public static float textFontSize = 9;
	    public static float labelFontSize = 9;
		public static bool enablePasteFunction = true;
        /// <summary>
        /// Starts false and is switched on by SendRequest when a login reply carries an sccsrf
        /// element; while true, each SendRequest appends the secure token to the body.
        /// </summary>
        public static bool csrfSecurityEnabled = false;
        public static bool checkForCsrfSecurity = true;
        public static int maxYValue = 240;
        public static int columnWidth = 300;
		/// <summary>
		/// Sound name passed to sndPlaySound by ShowError; null or blank means no sound is played.
		/// </summary>
		public static string soundForError = "Default";
		/// <summary>
		/// When true, ShowError uses Retry/Cancel buttons and shows the box again for as long as
		/// Retry is chosen.
		/// </summary>
		public static bool deActivateOKButtonOnError = false;
		public const int YMA_ENTER_KEY = 13;
		public const int YMA_HOTKEY_HELP = 1;
		public const int YMA_HOTKEY_F2 = 2;
		public const int YMA_HOTKEY_F3 = 3;
		public const int YMA_HOTKEY_F4 = 4;
		public const int YMA_HOTKEY_F5 = 5;
		public const int YMA_HOTKEY_F6 = 6;
		public const int YMA_HOTKEY_F7 = 7;
		public const int YMA_HOTKEY_F8 = 8;
		public const int YMA_HOTKEY_F9 = 9;
		public const int YMA_HOTKEY_F10 = 10;
		public const int YMA_HOTKEY_F11 = 11;
		public const int YMA_HOTKEY_F12 = 12;

        // Back Compatible related variables.
	    private static bool bcMode;
		private static string ipAddress;
		/// <summary>
		/// Host used for plain http in SendRequest and HandleRedirect when back-compat mode is off.
		/// </summary>
		private static string url;
		/// <summary>
		/// Host used for https when secure mode selects it.
		/// </summary>
		private static string secureUrl;
		/// <summary>
		/// Compared, after ToUpper, with "ALL" and "LOGINONLY"; it must be non-null whenever
		/// back-compat mode is off, because ToUpper is called on it.
		/// </summary>
		private static string secureMode;
		private static string ctxRoot;
		public static string secureToken;

		// private Vars

		private static Hashtable cookiesHT = new Hashtable();

		// prevent creating a class using this private constructor
		private YMAUtil()
		{}

        /// <summary>
        /// Plays a sound through LoginForm.sndPlaySound with flags 0; the parameterless overload
        /// passes the name "Default".
        /// </summary>
        public class Win32Beeper
        {
	        public static void  beep()
			{
			    LanroRio.LoginForm.sndPlaySound("Default",0);
			}
			public static void  beep(string sndWave)
			{
			    LanroRio.LoginForm.sndPlaySound(sndWave,0);
			}
        }   

		/// <summary>
		/// The IP address is used by SendRequest and HandleRedirect in back-compat mode, and by
		/// LogOut's plain http branch.
		/// </summary>
		public static void SetIpAddress(string ipAddr)
		{
			ipAddress = ipAddr;
		}

        public static string GetIpAddress()
        {
            return ipAddress;
        }

        public static void SetUrl(string varurl)
		{
			url = varurl;
		}

        public static string GetUrl()
        {
            return url;
        }
		public static void SetSecureUrl(string secUrl)
		{
			secureUrl = secUrl;
		}

		public static string GetSecureUrl()
		{
			return secureUrl;
		}
		public static void SetSecureMode(string secMode)
		{
			secureMode = secMode;
		}

		public static string GetSecureMode()
		{
			return secureMode;
		}


		public static void SetBcMode(bool backcompMode)
		{
			bcMode = backcompMode;
		}

		public static bool GetBcMode()
		{
			return bcMode;
		}
		public static void SetContextRoot(string contextRoot)
		{
			ctxRoot = contextRoot;
		}

		/// <summary>
		/// Returns a root with a leading slash for joining host and relative URL: "mobile" becomes
		/// "/mobile", a value containing a slash anywhere is returned unchanged, and null gives
		/// "/cyretra". relativeUrl is therefore expected to start with "/".
		/// </summary>
		public static string GetContextRoot()
		{
			if (ctxRoot != null)
            {
                if (ctxRoot.IndexOf("/") >= 0)
                {
                    return ctxRoot;
                }
                else
                {
                    return "/" + ctxRoot;
                }
            }
			else
			{
				return "/cyretra";
			}
		}

		public static void SetSecureToken(string secToken)
        {
            secureToken = secToken;
        }

        public static string GetSecureToken()
        {
            return secureToken;
        }

        public static void SetCsrfSecurityEnabled(bool csrfEnabled)
        {
            csrfSecurityEnabled = csrfEnabled;
        }

        public static bool IsCsrfSecurityEnabled()
        {
            return csrfSecurityEnabled;
        }

        public static void SetCheckForCsrfSecurity(bool checkForCsrf)
        {
            checkForCsrfSecurity = checkForCsrf;
        }

        public static bool CheckForCsrfSecurity()
        {
            return checkForCsrfSecurity;
        }

        /// <summary>
        /// Posts formData to relativeUrl and acts on the reply. It returns true only when the host
        /// reports an error of type "Login"; other errors and successful replies return false.
        /// </summary>
        public static bool SendRequest(string formData, string relativeUrl,YMAForm callingForm)
		{
            bool errorsExists = false;

            string context = GetContextRoot();
		    string url = null;

		    if (!GetBcMode())
		    {
                if (relativeUrl.IndexOf("login.jsp") >= 0)
		        {
                    if ("ALL".Equals(secureMode.ToUpper()) || "LOGINONLY".Equals(secureMode.ToUpper()))
                    {
                        url = "https://" + GetSecureUrl() + context + relativeUrl;
                    }
                    else
                    {
                        url = "http://" + GetUrl() + context + relativeUrl;
                    }
		        }
		        else
		        {
                    if ("ALL".Equals(secureMode.ToUpper()))
                    {
                        url = "https://" + GetSecureUrl() + context + relativeUrl;
                    }
                    else
                    {
                        url = "http://" + GetUrl() + context + relativeUrl;
                    }
		        }
		    }
		    else
		    {
		        url = "http://" + GetIpAddress() + context + relativeUrl;
		    }

			ServicePointManager.CertificatePolicy = new AcceptAllCertificatePolicy();

            // The token is added after the URL is chosen: an empty body becomes "securetoken=T",
            // and "a=1" becomes "a=1&securetoken=T".
            if (IsCsrfSecurityEnabled())
            {
                if (formData == null || formData.Equals(""))
                {
                    formData = "securetoken=" + GetSecureToken();
                }
                else
                {
                    formData += "&securetoken=" + GetSecureToken();
                }
            }
			YMAResponse ymaResponse = YMAPostForm(url, formData);

		    // After a login post that parsed without a system error, the first sccsrf element's
		    // value attribute becomes the token and enables CSRF mode. A login reply without that
		    // element leaves the earlier settings as they were.
		    if (relativeUrl.IndexOf("login.jsp") >= 0)
		    {
                string securetoken = "";

                if (ymaResponse.xml != null && ymaResponse.systemError == null)
		        {
		            XmlElement root = ymaResponse.xmlDoc.DocumentElement;
		            XmlNodeList csrfNodes = root.GetElementsByTagName("sccsrf");
		            if (csrfNodes.Count > 0)
		            {
		                securetoken = csrfNodes.Item(0).Attributes["value"].Value;

                        // CSRF Token.
                        // Set the boolean flag that the server is CSRFSecurity Enabled.
                        SetCsrfSecurityEnabled(true);

                        // Set the securetoken it in the util.
                        SetSecureToken(securetoken);
		            }
		        }
		    }


		    // A system error replaces an application error when both are set, so the dialog shows
		    // the transport or parse message.
		    string appError = null;
            if (ymaResponse.appError != null)
				appError = ymaResponse.appError;
            if (ymaResponse.systemError != null)
				appError = ymaResponse.systemError;

            if (appError != null)
            {
				Cursor.Current = Cursors.Default;
				ShowError(appError, ymaResponse.appErrorType);
				
                // Login errors only set the return flag. Other errors clear the calling form's
                // execute-action target and focus the field the host named, falling back to the
                // form's own focus field.
                if (ymaResponse.appErrorType == "Login")
                {
                    errorsExists = true;
                }
                else if (null != callingForm)
                {
                    if (null != callingForm)
                        callingForm.SetExecuteActionTarget(null);

                    string fieldName;

                    YMAFieldData fld = null;
                    if (ymaResponse.focusField != null && !ymaResponse.focusField.Equals(""))
                        fld = (YMAFieldData) callingForm.fieldsHashTable[ymaResponse.focusField];

                    if (fld == null)
                    {
                        fld = null;
                        if ((fieldName = callingForm.GetFocusFieldName()) != null)
                            fld = (YMAFieldData) callingForm.fieldsHashTable[fieldName];
                    }

                    if (fld != null)
                        fld.GetControl().Focus();
                }
			}
            else
            {
				Cursor.Current = Cursors.Default;
                // cachedform="true" makes the reply update the calling form in place through
                // ProcessData instead of creating a new form. Focus is then restored with the same
                // host-first, form-second fallback.
                System.Xml.XmlAttribute cachedForm = ymaResponse.xmlDoc.DocumentElement.Attributes["cachedform"];
				if (cachedForm != null && "true".Equals(cachedForm.Value))
				{
					callingForm.ProcessData(ymaResponse.xmlDoc);

					YMAFieldData fld = null;
					if (ymaResponse.focusField != null && !ymaResponse.focusField.Equals(""))
						fld = (YMAFieldData) callingForm.fieldsHashTable[ymaResponse.focusField];

					if (fld == null)
					{
						fld = null;
                        string fieldName;
						if ((fieldName = callingForm.GetFocusFieldName()) != null)
							fld = (YMAFieldData) callingForm.fieldsHashTable[fieldName];
					}

					if (fld != null)
						fld.GetControl().Focus();
                }
				else
				{						
					YMAForm newYmaForm = null;
					// The refresh meta content is read before ProcessForm builds and shows the new
					// form, and it is applied to that form afterwards.
					string timerTagData = GetContentFromMetaTag(ymaResponse.xmlDoc);

					newYmaForm = ProcessForm(ymaResponse.xmlDoc, 0);

					if (timerTagData != null)
					{
						if (newYmaForm != null)
						{

							// The content needs at least two ';'-separated parts, the first a
							// whole number of seconds. For example, "30;/page.jsp" arms a 30000 ms
							// timer with "/page.jsp". The timer reposts the calling form's timer
							// data, or this request's body when that is null.
							string [] timerTokens = timerTagData.Split(';');

                            string tPostData = (callingForm != null) ? callingForm.GetTimerPostData() : null;
                            if (tPostData == null)
                                tPostData = formData;
							newYmaForm.SetTimer( (int.Parse(timerTokens[0])) * 1000, timerTokens[1], tPostData);
						}
					}
					else if ( callingForm != null && callingForm.GetTimerPostData() != "" && (callingForm.GetTimerPostData() != null))
					{
						YMAUtil.Win32Beeper.beep();
					}
					if (newYmaForm != null && callingForm != null)
					{
						// If the host returned a form with the same name and the caller had an
						// execute-action target, the caller is kept: it takes the new passthrough
						// data, focuses the action field, and the new form is ended. Otherwise the
						// calling form is ended and the new one stays.
						if (newYmaForm.GetFormName().Equals(callingForm.GetFormName()) && callingForm.GetExecuteActionTarget() != null)
						{
							callingForm.SetPassthroughData(newYmaForm.GetPassthroughData());
							YMAFieldData fld = null;

							fld =(YMAFieldData) callingForm.fieldsHashTable[callingForm.GetExecuteActionFieldName()];
							if (fld != null)
							{
								fld.GetControl().Focus();
							}
							newYmaForm.End();
						}
						else
							callingForm.End();
					}
				}
			}
			return errorsExists;
		}

		// This function can be called from other forms too.
		public static YMAResponse YMAPostForm(string url, string formData)
		{
			ServicePointManager.CertificatePolicy = new AcceptAllCertificatePolicy();

			YMAResponse ymaResponse = new YMAResponse();

			HttpWebRequest webReq=null;
			HttpWebResponse webResponse=null;
			long totMemBeforeRequest =GC.GetTotalMemory(true);

			if (formData == null || formData.Equals(""))
				formData = "YMAMem='" + totMemBeforeRequest + "'";
			else
				formData = formData +"&YMAMem='"+ totMemBeforeRequest + "'";
		    
		    int length = formData.Length;

			try
			{
				webReq = (HttpWebRequest) WebRequest.Create(url);
				webReq.ProtocolVersion = HttpVersion.Version11;
				webReq.KeepAlive = false;
				webReq.Method = "POST";
				// Timeout is 5 minutes 30 seconds, which is 330000 ms.
				webReq.Timeout = (int)(new TimeSpan(0, 5, 30).TotalMilliseconds);
				webReq.SendChunked = false;
				webReq.UserAgent="YMA Client Ver 7.0 SP3";
				webReq.MaximumAutomaticRedirections = 1;
				// Redirects are not followed by the request itself; a 302 reply goes to
				// HandleRedirect, which rebuilds the target from the configured host.
				webReq.AllowAutoRedirect = false;
                webReq.AllowWriteStreamBuffering = true;
				webReq.ContentType="application/x-www-form-urlencoded";
				// Cookies must be added before GetRequestStream, because request headers can no
				// longer be changed once the stream is opened.
				SetCookies(webReq);

				// Begin Writing.
				if(length > 0)
				{
                    webReq.AllowWriteStreamBuffering = true;
		    
					Stream postData = webReq.GetRequestStream();
					
					System.Text.UTF8Encoding utf8Encoding = new UTF8Encoding();

					byte [] formBytes = utf8Encoding.GetBytes(formData);
					postData.Write(formBytes, 0 ,formBytes.Length);
					postData.Close();
				}
				GC.Collect();
				// Begin Reading.
				webResponse = (HttpWebResponse)webReq.GetResponse();
				GetCookies(webResponse);
				
				Stream responseStream = webResponse.GetResponseStream();

				string response = new StreamReader(responseStream).ReadToEnd();

				// Only HttpStatusCode.Redirect (302) counts as a redirect here. GetResponse throws
				// for 4xx and 5xx replies, and the catch below turns that into systemError.
				if (webResponse.StatusCode == HttpStatusCode.Redirect)
				{
					ymaResponse = HandleRedirect(webResponse);
				}
				else
				{
					// Error XML is checked first; the reply is parsed as screen XML only when
					// CheckForErrors finds no error block.
					if (!(CheckForErrors(response, ymaResponse)))
						GetResponseXml(response, ymaResponse);
				}

			}
			catch (System.Exception e)
			{
				ymaResponse.systemError = e.Message;
			}
			// The response is closed on both the success path and the caught-failure path.
			if (webResponse != null)
			{
				webResponse.Close();
			}
			webResponse = null;
			webReq = null;

			return ymaResponse;
		}

		private static YMAResponse HandleRedirect(HttpWebResponse webResponse)
		{
			ServicePointManager.CertificatePolicy = new AcceptAllCertificatePolicy();

			string newUrl = webResponse.GetResponseHeader("Location");
			for(int i = 0; i <3;i++)
			{
				int j = newUrl.IndexOf("/");
				newUrl = newUrl.Substring(j+1);
			}
			
			string ipAddress = GetIpAddress();
			string secureMode = GetSecureMode();
			
			if (!GetBcMode())
			{
				if ("ALL".Equals(secureMode.ToUpper()))
				{
					newUrl = "https://" + GetSecureUrl() + "/" + newUrl;
				}
				else
				{
					newUrl = "http://" + GetUrl() + "/" + newUrl;
				}
			}
			else
			{
				newUrl = "http://" + ipAddress + "/" + newUrl;
			}

			return YMAPostForm(newUrl, "");
		}

		/// <summary>
		/// Splits Set-Cookie on ',' and each entry on ';'. The table key is the second segment plus
		/// the cookie name, so a later cookie with the same name and the same second segment (for
		/// example " Path=/") replaces the earlier one. An entry without ';' reuses the key from
		/// the previous entry. The stored value is the whole entry, attributes included.
		/// </summary>
		public static void GetCookies(HttpWebResponse webResponse)
		{
			//get the cookie from the response
			string cookie = webResponse.Headers["Set-Cookie"];
			if (cookie != null)
			{
				string[] cookies = cookie.Split(',');
				string actual = "", key = "";
				for (int i = 0; i < cookies.Length; i++)
				{
					string actualCookie = cookies[i];
					string[] cookieTokens = actualCookie.Split(';');
					if (cookieTokens.Length > 1)
					{
						actual = cookieTokens[1];
						string [] divid = cookieTokens[0].Split('=');
						if (divid.Length > 0)
							key = divid[0];
					}
					string found = actual+key;
                    if (cookiesHT.Contains(found))
                        cookiesHT.Remove(found);
					cookiesHT.Add(found, actualCookie);
				}
			}
		}

		/// <summary>
		/// Joins all stored entries with ';' in Hashtable order and adds them as one Cookie header;
		/// the header is added even when the table is empty.
		/// </summary>
		public static void SetCookies(HttpWebRequest request)
		{

			ICollection values  = cookiesHT.Values;
			IEnumerator enumerator = values.GetEnumerator();		
			string allCookies = "";
			bool first = false;
			while (enumerator.MoveNext())
			{
				if (first)
					allCookies += ";";
				allCookies += enumerator.Current;
				first = true;
			}

			request.Headers.Add("Cookie",allCookies);
		}

		//Will recieve an xml and load in object xmlDoc
		public static void GetResponseXml(string response, YMAResponse ymaResponse)
		{
			int index=0;

			ymaResponse.xmlDoc = null;

			//parse response to extract HTML
			index = response.IndexOf("<HTML");
			if (index == -1)
				index = response.IndexOf("<html");

			if (index < 0)
			{
				ymaResponse.systemError = "Error ! Invalid response from host\nhtml tag not found";
				return;
			}

			ymaResponse.xml = response;
			ymaResponse.xmlDoc = new XmlDocument();
			try
			{
				ymaResponse.xmlDoc.LoadXml (response.Substring(index));
			}
			catch (XmlException e)
			{
				ymaResponse.systemError = "Invalid response from host\n" + e.Message;
			}
			return;
		}

		/// <summary>
		/// Returns true when "&lt;errors&gt;&lt;error" is found and loads the whole reply as XML.
		/// Each error element overwrites the text, focus and type fields, so the last one wins. A
		/// missing errortxt, focus or type attribute throws, and the catch reports "Malformed Error
		/// XML" while still returning true.
		/// </summary>
		public static bool CheckForErrors(string response , YMAResponse ymaResponse)
		{
			bool retval= false;
			int index=0;
			index = response.IndexOf("<errors><error");

			if (index > 0)
			{
				retval = true;
				XmlDocument xmlErrors = new XmlDocument();

				try
				{
					xmlErrors.LoadXml(response);

					//parse XML of errors

					XmlElement root = xmlErrors.DocumentElement;
					XmlNodeList errorNodes = root.GetElementsByTagName("error");
					for (int i = 0; i < errorNodes.Count; i++)
					{
						XmlNode errorNode = errorNodes.Item(i);
						ymaResponse.appError = (errorNode.Attributes["errortxt"]).Value;
						ymaResponse.focusField = (errorNode.Attributes["focus"]).Value;
						ymaResponse.appErrorType = (errorNode.Attributes["type"]).Value;
					}
					return retval;
				}
				catch (Exception e)
				{
					ymaResponse.appError = "Malformed Error XML\n" + e.Message;
					return retval;
				}
			}
			else
				return retval;
		}

		/// <summary>
		/// Starts with the form's passthrough string and appends binding=encoded-text pairs, taking
		/// the binding from the field's tag data, in Hashtable order. For example, passthrough
		/// "p=1" plus a text field bound to "name" holding "A B" gives "p=1&amp;name=A+B". A form
		/// that is not a YMAForm gives "".
		/// </summary>
		public static string GetFormData(Form form)
		{
			string retval="";
			int type;
			if (form is YMAForm)
			{
				YMAForm yForm = (YMAForm)form;

				string form_passthrough = yForm.GetPassthroughData();

				if (form_passthrough != null)
					retval += form_passthrough;

				YMAFieldData yFld = null;
				ICollection flds = yForm.fieldsHashTable.Values;
				IEnumerator enumerator = flds.GetEnumerator();
				while (enumerator.MoveNext())
				{
					yFld = (YMAFieldData) enumerator.Current;

					type = yFld.GetFldType();
					if (type == YMA_HIDDEN_FLD || type == YMA_TEXT || type == YMA_PROTECTED_TEXT || type == YMA_LABEL)
					{
						string delimiter = "";
						Control ctrl = yFld.GetControl();
						string txt = YMAUtil.GetValue(yFld.GetTagData(), "binding") + "=" + YMAUtil.UrlEncode(ctrl.Text);
				
						if (retval.Equals(""))
							delimiter = "";
						else
							delimiter = "&";

						retval = retval + delimiter + txt;
					}
				}
			}
			return retval;
		}

		/// <summary>
		/// Looks up name in an "a=1&amp;b=2" string, so GetValue("a=1&amp;b=2", "b") gives "2". The
		/// first match wins, and a missing name or null input gives "". Only the text between the
		/// first and second '=' is returned, so "b=x=y" yields "x".
		/// </summary>
		public static string GetValue(string nvString, string name)
		{
			string value = "";
			if (nvString == null)
				nvString = "";
			string[] nvTokens = nvString.Split('&');

			for(int i=0; i<nvTokens.Length; i++)
			{
				string [] nv = nvTokens[i].Split('=');
				if (nv[0].Equals(name))
				{
					value = nv[1];
					break;
				}
			}
			return value;
		}

		/// <summary>
		/// Builds and shows the form, focuses its focus field if one exists, then pushes the XML
		/// onto the screen stack. Any exception shows an error and returns what was built so far:
		/// null if the constructor failed, otherwise the shown form, possibly not pushed.
		/// </summary>
		public static YMAForm ProcessForm(XmlDocument xmlDoc, int viewNumber)
		{
			YMAForm yForm=null;
		
			try
			{	
				yForm = new YMAForm(xmlDoc, viewNumber);
				yForm.Show();
				YMAFieldData fld = null;
				fld =(YMAFieldData) yForm.fieldsHashTable[yForm.GetFocusFieldName()];
				if (fld != null)
				{
					Control ctrl = fld.GetControl();
					if (ctrl != null)
						ctrl.Focus();
				}
				YMAScreenStack.GetInstance().PushScreen(xmlDoc);
			}
			catch (System.Exception e)
			{
				string error = "Host returned an invalid XML\n" + e.Message;
				ShowError(error, "ERROR");
			}
			
			return yForm;
		}

		public static string GetAttribute(XmlNode node, string attributeName)
		{
			XmlAttribute att = node.Attributes[attributeName];

			if (att != null)
				return att.Value;
			else
				return null;
		}

		/// <summary>
		/// A missing attribute gives 0; a present but non-numeric value throws from int.Parse.
		/// </summary>
		public static int GetIntAttribute(XmlNode node, string attributeName)
		{
			int value = 0;

			string att = GetAttribute(node, attributeName);
			if (att != null)
				value = int.Parse(att);

			return value;
		}

		/// <summary>
		/// Scans every meta element; the last one with http-equiv exactly "refresh"
		/// (case-sensitive) and a content attribute wins. The result is trimmed, or null when none
		/// matches.
		/// </summary>
		public static string GetContentFromMetaTag(XmlDocument xmlDoc)
		{
			string metaTagData=null;

			XmlNodeList metaTags = xmlDoc.GetElementsByTagName("meta");
			for (int i=0; i<metaTags.Count; i++)
			{
				XmlNode tNode = metaTags.Item(i);
				XmlAttributeCollection attCollection = tNode.Attributes;
				XmlNode httpEqNode = attCollection.GetNamedItem("http-equiv");
				XmlNode contentNode = attCollection.GetNamedItem("content");

				if(httpEqNode != null && contentNode != null)
				{
					if ("refresh".Equals(httpEqNode.Value))
					{
						metaTagData = contentNode.Value;
					}
				}
			}
			if (metaTagData != null)
				metaTagData = metaTagData.Trim();
			return metaTagData;
		}
		
		/// <summary>
		/// Posts to "/mobile/logout.jsp" under the context root and ignores the reply; in
		/// back-compat mode nothing is sent. Https with the secure URL is used only for mode "ALL";
		/// otherwise the request goes to the IP address over http, not to the URL SendRequest uses.
		/// </summary>
		public static void LogOut()
		{
			string context = GetContextRoot();

			if (!GetBcMode())
			{
				if ("ALL".Equals(secureMode.ToUpper()))
				{
				    YMAPostForm("https://" + GetSecureUrl() + context +"/mobile/logout.jsp", "");
				}
				else
				{
					YMAPostForm("http://" + GetIpAddress() + context + "/mobile/logout.jsp", "");
				}
			}
		}

		/// <summary>
		/// Synthesizes Shift+Insert to the focused control through LoginForm.keybd_event, releasing
		/// the keys in reverse order of pressing.
		/// </summary>
		public static void performPaste()
		{
			LoginForm.keybd_event( 0x10, 0,0,0 );     // SHIFT KEY DOWN
			LoginForm.keybd_event( 0x2D, 0,0,0 );     // INSERT KEY DOWN
			LoginForm.keybd_event( 0x2D, 0, 0x2, 0 ); // INSERT KEY UP
			LoginForm.keybd_event( 0x10, 0, 0x2, 0 ); // SHIFT KEY UP
		}

		/// <summary>
		/// Letters, digits, ! ' ( ) * - . _ and U+00A0 pass through, space becomes '+', and any
		/// other character becomes '%' plus its code in lowercase hex with at least two digits. So
		/// "a b&amp;c" gives "a+b%26c" and 'é' gives "%e9".
		/// </summary>
		public static string UrlEncode(string inString) 
		{
			StringReader strRdr = new StringReader(inString);
			StringWriter strWtr = new StringWriter();
			int c = strRdr.Read();
			while (c != -1) 
			{
				if((c >= '0' && c <= '9') ||
					(c >= 'A' && c <= 'Z') ||
					(c >= 'a' && c <= 'z') ||
					c == '!' || 
					c == '\'' ||
					c == '(' ||
					c == ')' ||
					c == '*' ||
					c == '-' ||
					c == '.' ||
					c == '_' ||
					c == '\u00A0')
				{
					strWtr.Write((char)c);
				} 
				else if(c == ' ') 
				{
					strWtr.Write("+");
				} 
				else 
				{
					strWtr.Write("%{0:x2}", c);
				}
				c = strRdr.Read();
			}
			return strWtr.ToString();
		}

		/// <summary>
		/// Doubles each '&amp;', so "A&amp;B" becomes "A&amp;&amp;B"; null and "" are returned
		/// unchanged.
		/// </summary>
		public static string HandleSpecialCharacters(string inString) 
		{
			if (inString == null || inString == "")
				return inString;

			StringReader strRdr = new StringReader(inString);
			StringWriter strWtr = new StringWriter();
			int c = strRdr.Read();
			while (c != -1) 
			{
				if (c == '&') 
				{
					strWtr.Write((char)c);
					strWtr.Write((char)c);
				}
				else 
				{
					strWtr.Write((char)c);
				}
				c = strRdr.Read();
			}
			return strWtr.ToString();
		}

		/// <summary>
		/// URL-encodes only the part after the first '=', leaving the key as it is: "k=a b" gives
		/// "k=a+b". A string without '=' is returned unchanged.
		/// </summary>
		public static string EncodeLVIValue(string inString)
		{
			int index = inString.IndexOf("=");
            if (index != -1)
            {
				string valStr = inString.Substring(index + 1);
				string keyStr = inString.Substring(0, index);
				return keyStr + "=" + UrlEncode(valStr);
            }
			return inString;
		}

		public static void ShowError(string error)
		{
			ShowError(error, "");
		}
		/// <summary>
		/// Plays soundForError when it is not blank, then shows a message box with errorType as its
		/// caption and resets the cursor to the default.
		/// </summary>
		public static void ShowError(string error, string errorType)
		{
			// Procedure to be called when Errors are there.

			if(soundForError != null && !soundForError.Trim().Equals(""))
			{
				LanroRio.YMAUtil.Win32Beeper.beep(soundForError);
			}

			if(deActivateOKButtonOnError)
			{
				MessageBoxButtons messageBoxButtons=MessageBoxButtons.RetryCancel;
			
				DialogResult dialogResult = MessageBox.Show(error, errorType, 
					messageBoxButtons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);


				while(dialogResult.ToString().Equals("Retry"))
				{
					Cursor.Current = Cursors.Default;
					dialogResult = MessageBox.Show(error, errorType, 
						messageBoxButtons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
				}
			}
			else
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(error, errorType);
			}
		}

	}
}
