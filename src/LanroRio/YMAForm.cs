using System;
using System.Collections ;

using System.Windows.Forms;
using System.Drawing;
using System.Xml;

using Microsoft.WindowsCE.Forms;

namespace LanroRio
{
	/// <summary>
	/// Form that renders a screen described by the host's XML response.
	/// </summary>
	public class YMAForm : Form
	{
		/// <summary>
		/// Device specific key codes that act as function keys.
		/// </summary>
		private const Keys DeviceKeyF1 = (Keys)193;
		private const Keys DeviceKeyF2 = (Keys)194;
		private const Keys DeviceKeyF3 = (Keys)195;
		private const Keys DeviceKeyF4 = (Keys)196;
		private const Keys DeviceKeyF5 = (Keys)197;

		Panel panel1;
		MainMenu mainMenu1;
		InputPanel inputPanel1;

		int currentViewNbr = 0;
		int screenHeight = 0;
		int screenWidth = 0;

		XmlDocument xmlDoc = null;
		string formName = null;
		string target = null;
		string executeActionTarget = null;
		string executeActionFieldName = null;
		string passthroughData = null;
		// The field for which the focus has to be set.
		string focusFieldName = null;
		int buttonNbr = 0;

		/// <summary>
		/// Variable used to prevent lost focus events from being triggered on control with server validations
		/// when exceptions happen
		/// </summary>
		bool handlingLostFocusEvent = false;

		/// <summary>
		/// Variable to remember the field which last received focus
		/// </summary>
		TextBox lastFocusField = null;

		/// <summary>
		/// Variabele to store the last poller timer created
		/// </summary>
		TaskPoller timer = null;

		/// <summary>
		/// A hash map to store all the controls the form has.
		/// </summary>
		public System.Collections.Hashtable fieldsHashTable = null;

		public YMAForm(XmlDocument xmlDoc, int viewNumber)
		{
			screenHeight = Screen.PrimaryScreen.Bounds.Height;
			screenWidth = Screen.PrimaryScreen.Bounds.Width;
			InitializeComponent();
			this.MinimizeBox = false;
			YMANewForm(xmlDoc, viewNumber);
		}

		/// <summary>
		/// Initializes a new Form by calling the YMAFormInitialize method
		/// 
		/// </summary>
		/// <param name="xmlDoc">  Response xml received 
		/// by the YMA Client 
		/// from the server</param>
		private void YMANewForm(XmlDocument xmlDoc, int viewNumber)
		{
			// Set before building because GetViewNode reads it and may reset it to 0.
			currentViewNbr = viewNumber;
			if (YMAUtil.sipEnabled)
			{
				this.mainMenu1 = new MainMenu();
				this.inputPanel1 = new InputPanel();
				this.Menu = mainMenu1;
			}

			YMAFormInitialize(xmlDoc);

			this.Height = screenHeight;
			this.Width = screenWidth;
			this.panel1.Height = screenHeight;
			this.panel1.Width = screenWidth;

			Cursor.Current = Cursors.Default;
			// Kept so CommandNextView can rebuild the same response with the next view number.
			this.xmlDoc = xmlDoc;
		}

		/// <summary>
		/// The Name of the field that is supposed to have the focus.
		/// </summary>
		/// <returns></returns>
		public string GetFocusFieldName(){
			return focusFieldName;
		}

		/// <summary>
		/// The target URL of the form
		/// </summary>
		/// <returns></returns>
		public string GetTarget(){
			return target;
		}
		/// <summary>
		/// The action target URL
		/// </summary>
		/// <returns></returns>
		public string GetExecuteActionTarget(){
			return executeActionTarget;
		}
		/// <summary>
		///     Sets the URL for the Action Target
		/// </summary>
		/// <param name="url"></param>
		public void SetExecuteActionTarget(string url){
			executeActionTarget = url;
		}
		/// <summary>
		/// Function to get the changed field name. This is used for action target
		/// </summary>
		/// <returns></returns>
		public string GetExecuteActionFieldName(){
			return executeActionFieldName;
		}
		/// <summary>
		/// Sets the changed field name used for the action target
		/// </summary>
		/// <param name="fldName"></param>
		public void SetExecuteActionFieldName(string fldName){
			executeActionFieldName = fldName;
		}
		public void SetPassthroughData(string data)
		{
			// A null value keeps the stored passthrough data.
			if (null != data)
				passthroughData = data;
		}

		/// <summary>
		/// Method that initalizes the form from the xml document
		/// </summary>
		/// <param name="xmlDoc">  Response xml received 
		/// from the YMA Serverwith the 
		/// ResourceId, Key Description,
		/// Label, Text, Command, Grid, ProtectedText,
		///and Data elements </param>
		private void YMAFormInitialize(XmlDocument xmlDoc) {
			// The handler named Form_KeyUp is attached to KeyDown, both here and on every named
			// control.
			this.KeyDown += new KeyEventHandler(Form_KeyUp);

			fieldsHashTable = new System.Collections.Hashtable(YMAUtil.YMA_FIELDS_HASHTABLE_INITIAL_SIZE);
			// Only the presence of a data element is checked here. Its focus attribute is read
			// before the layout because PositionControl compares each name with focusFieldName.
			XmlNodeList nodelist = xmlDoc.DocumentElement.GetElementsByTagName("data");
			if (nodelist.Count > 0){
				XmlNode node = nodelist.Item(0);
				this.focusFieldName = YMAUtil.GetAttribute(node, "focus");
				// Layout must come first, because ProcessData finds controls through
				// fieldsHashTable, which the layout fills.
				this.ProcessLayout(xmlDoc);
				this.ProcessData(xmlDoc);
  
			}else{
				YMAUtil.ShowError("Invalid XML returned by Host. Data element missing");
			}
		}

		/// <summary>
		/// Retrieve the passthorough data
		/// </summary>
		/// <returns></returns>
		public string GetPassthroughData(){
			return passthroughData ;
		}

		/// <summary>
		/// Get the form name.
		/// </summary>
		/// <returns></returns>
		public string GetFormName(){
			return formName;
		}

		/// <summary>
		/// Extracts the layout information from the XmlNode
		/// </summary>
		/// <param name="xmlDoc"></param>
		private void ProcessLayout(XmlDocument xmlDoc){
			XmlNodeList nodelist = xmlDoc.DocumentElement.GetElementsByTagName("form");
			XmlNode nodeForm = nodelist.Item(0);

			formName = YMAUtil.GetAttribute(nodeForm, "name");
			target = YMAUtil.GetAttribute(nodeForm, "target");
  
			XmlNode viewNode = GetViewNode(nodeForm, currentViewNbr);
			if (null != viewNode) ProcessView(viewNode);
		}
		/// <summary>
		/// Processes the rows of the view table.
		/// </summary>
		/// <param name="view">XmlNode which represents a view</param>
		private void ProcessView(XmlNode view) {
			XmlElement viewTable = view["table"];
			if (null != viewTable && viewTable.HasChildNodes){
				for (int i = 0; i < viewTable.ChildNodes.Count; i++){
					XmlNode viewRow = viewTable.ChildNodes[i];
					string viewRowTag = viewRow.Name;
					if (viewRowTag.Equals("tr"))
						ProcessViewRow(viewRow);
				}
			}
		}
		/// <summary>
		/// Processes the controls in the cells of a view row.
		/// </summary>
		/// <param name="viewRow"> XmlNode view row which has view cells </param>
		private void ProcessViewRow(XmlNode viewRow) {
			if (viewRow.HasChildNodes){
				for (int cellCtr = 0; cellCtr < viewRow.ChildNodes.Count; cellCtr++){
					XmlNode viewCell = viewRow.ChildNodes[cellCtr];
					string strViewCellTag = viewCell.Name;
					if (strViewCellTag.Equals("td")){
						if (viewCell.HasChildNodes){
							for (int controlIndex = 0; controlIndex < viewCell.ChildNodes.Count; controlIndex++){
								XmlNode viewControlsNode = viewCell.ChildNodes[controlIndex];
								ProcessViewControls(viewControlsNode);
							}
						}
					}
				}
			}

		}
		/// <summary>
		/// Nodes without a subtype, or with an unknown one, are ignored. ProtectedText becomes a
		/// label and Hidden an invisible text box.
		/// </summary>
		private void ProcessViewControls(XmlNode viewCell)
		{
			XmlAttribute subTypeAttribute = viewCell.Attributes["subtype"];
			if (null  == subTypeAttribute)
				return;

			if (subTypeAttribute.Value.Equals("Label"))
				AddLabel(viewCell, YMAUtil.YMA_LABEL);
			else if (subTypeAttribute.Value.Equals("Text"))
				AddText(viewCell, YMAUtil.YMA_TEXT);
			else if (subTypeAttribute.Value.Equals("ProtectedText"))
				AddLabel(viewCell, YMAUtil.YMA_PROTECTED_TEXT);
			else if (subTypeAttribute.Value.Equals("Hidden"))
				AddText(viewCell, YMAUtil.YMA_HIDDEN_FLD);
			else if (subTypeAttribute.Value.Equals("Command"))
				AddCommandButton(viewCell, YMAUtil.YMA_COMMAND_BTN);
			else if (subTypeAttribute.Value.Equals("CommandBack"))
				AddCommandButton(viewCell, YMAUtil.YMA_COMMAND_BACK);
			else if (subTypeAttribute.Value.Equals("CommandNextView"))
				AddCommandButton(viewCell, YMAUtil.YMA_COMMAND_NEXT);
			else if (subTypeAttribute.Value.Equals("CommandLogout"))
				AddCommandButton(viewCell, YMAUtil.YMA_COMMAND_LOGOUT);
			else if (subTypeAttribute.Value.Equals("Grid"))
				AddGrid(viewCell);
			else if (subTypeAttribute.Value.Equals("Info")){
				AddInfo(viewCell, YMAUtil.YMA_INFO);
			}
		}

		/// <summary>
		///	Uses the attribute name to build the variable name.
		///	Set the control's parameters like left, top, width, height
		///	and registers the field data of named controls.
		/// </summary>
		/// <param name="ctrl">ctrl to position</param>
		/// <param name="node">XmlNode with layout</param>
		/// <param name="type">Type of the control</param>
		private void PositionControl(Control ctrl, XmlNode node, int type, int firstVisibleColumn)
		{
			// Calculate the locations and sizes 
			int left = YMAUtil.GetIntAttribute(node, "left") * YMAUtil.YMA_CHAR_HEIGHT / YMAUtil.YMA_PPC_CHAR_HEIGHT; 
			// Server coordinates are in reference units and are scaled to pixels with integer
			// division. Multiplying first keeps small values from truncating to 0. With the
			// fallback sizes, top 600 gives 600*21/300 = 42, left 510 gives 510*20/255 = 40, and
			// width 1200 gives 1200*7/120 = 70.
			int top = YMAUtil.GetIntAttribute(node, "top") * YMAUtil.YMA_LINE_HEIGHT / YMAUtil.YMA_PPC_LINE_HEIGHT; 
			int width = YMAUtil.GetIntAttribute(node, "width") * YMAUtil.YMA_CHAR_WIDTH / YMAUtil.YMA_PPC_CHAR_WIDTH;
			int height = YMAUtil.GetIntAttribute(node, "height") * YMAUtil.YMA_CHAR_HEIGHT / YMAUtil.YMA_PPC_CHAR_HEIGHT;  

			// Same two-column wrap as LoginForm.positionControls, applied to the scaled top.
			if( top > YMAUtil.maxYValue)
			{
				top = top - YMAUtil.maxYValue ;
				left = YMAUtil.columnWidth + left ;
			}
			//Label attribute, validate only applies to text fields
			String validate = YMAUtil.GetAttribute(node, "validate");
			String currentValue = YMAUtil.GetAttribute(node, "value");
			String mandatoryField = YMAUtil.GetAttribute(node, "mandatory");
			
			// The first character of hotkey and executeaction is dropped and the rest is parsed,
			// so "F4" gives 4. A value with nothing numeric after the first character throws
			// FormatException.
			int hotKey = -1;
			string attr = YMAUtil.GetAttribute(node, "hotkey");
			if (null != attr)
				hotKey = int.Parse(attr.Substring(1));
			int executeActionKey = -1;
			attr = YMAUtil.GetAttribute(node, "executeaction");
			if (attr != null)
				executeActionKey = int.Parse(attr.Substring(1));

			// Labels grow by one row per newline in their value and are rescaled to label height.
			// With the fallback sizes, a value with two newlines and a scaled height of 20 gives
			// 3*20*16/20 = 48.
			int lines = 1;
			if (currentValue != null){
				char[] charArray = currentValue.ToCharArray();
				for (int ctr = 0; ctr < charArray.Length; ctr++)
					if (charArray[ctr] == '\n')
						lines++;
			}
			if (ctrl is Label)
				height = lines * height * YMAUtil.YMA_LABEL_HEIGHT / YMAUtil.YMA_CHAR_HEIGHT;

			int size = YMAUtil.GetIntAttribute(node, "size") * YMAUtil.YMA_CHAR_WIDTH;	
			int fontSize = YMAUtil.GetIntAttribute(node, "fontsize");
			String tag = YMAUtil.GetAttribute(node, "tag"); 
			String name = YMAUtil.GetAttribute(node, "name");
			String url = YMAUtil.GetAttribute(node, "url");
			ctrl.Size = new System.Drawing.Size(width, YMAUtil.YMA_CHAR_HEIGHT);
			ctrl.Location = new System.Drawing.Point(left, top);					
			ctrl.Size = new System.Drawing.Size(width, height);

			// Unnamed buttons get Button0, Button1 and so on, so every button has field data for
			// button_Click. The counter is per form.
			if (ctrl is Button && null == name){
				name = "Button" + buttonNbr++;
			}

			if (null != name){
				// When the screen names no focus field, the first named text field becomes it.
				if (null == focusFieldName || focusFieldName.Equals("")){
					if(type == YMAUtil.YMA_TEXT)
						focusFieldName = name;
				}
				if (name.Equals(focusFieldName))
					ctrl.Focus();
				YMAFieldData fldData = new YMAFieldData();
				fldData.SetControl(ctrl);
				fldData.SetControlName(name);
				fldData.SetTagData(tag);
				fldData.SetUrl(url);

				// A missing or unknown validate value means the field is never validated.
				int validateFlag = YMAUtil.YMA_VALIDATE_NEVER;
				if (validate != null){
					if (validate.Equals("false"))
						validateFlag = YMAUtil.YMA_VALIDATE_NEVER;
					else if (validate.Equals("true"))
						validateFlag = YMAUtil.YMA_VALIDATE_ON_CHANGE;
					else if (validate.Equals("always"))
						validateFlag = YMAUtil.YMA_VALIDATE_ALWAYS;
				}
				int mandatoryFlag = YMAUtil.YMA_MANDATORY_FALSE;
				if (mandatoryField != null){
					if (mandatoryField.Equals("true"))
						mandatoryFlag = YMAUtil.YMA_MANDATORY_TRUE;
					else 
						mandatoryFlag = YMAUtil.YMA_MANDATORY_FALSE;
				
				}
				fldData.SetMandatoryFlag(mandatoryFlag);
				fldData.SetExecuteActionKey(executeActionKey);
				fldData.SetValidateFlag(validateFlag);
				fldData.SetCurrentValue(currentValue);
				fldData.SetFldType(type);
				fldData.SetHotKey(hotKey);
				fldData.SetFirstVisibleColumn(firstVisibleColumn);
				// Only named controls get the key handler; buttons always do because of the naming
				// above.
				ctrl.KeyDown += new KeyEventHandler(Form_KeyUp);
				try {
					// Field names must be unique per screen; a duplicate aborts building the form
					// with a generic exception.
					fieldsHashTable.Add(name, fldData);
				} catch (ArgumentException){
					throw new Exception("Duplicate Field Name");
				}

			}
		}

		/// <summary>
		/// Create a label with the attribute values from the node
		/// </summary>
		/// <param name="node">XmlNode object with attribute values</param>
		private void AddLabel(XmlNode node, int type){
		
				if (type == YMAUtil.YMA_HIDDEN_FLD)
					return;
			Label label = new Label();
			label.Text = YMAUtil.GetAttribute(node, "value"); 
			label.Visible = true;
			this.PositionControl(label, node, type, 0);
			panel1.Controls.Add(label);
			FontStyle fontStyle ;
			if (YMAUtil.labelIsBold)
				fontStyle = FontStyle.Bold ;
			else
				fontStyle = FontStyle.Regular ;
			label.Font = new Font(YMAUtil.labelFontName, YMAUtil.labelFontSize, fontStyle);
			if (type == YMAUtil.YMA_LABEL){
				label.ForeColor = System.Drawing.SystemColors.ActiveCaption;

			}
			else if (type == YMAUtil.YMA_PROTECTED_TEXT){
				label.ForeColor = System.Drawing.SystemColors.InfoText;
			}
		}

		/// <summary>
		/// Creates a Text Box with the values in the attributes.
		/// </summary>
		/// <param name="node">XmlNode object that has the attributes from the XmlDocument</param>
		private void AddText(XmlNode node, int type) {
			FontStyle fontStyle;
		    if (YMAUtil.textIsBold)
                fontStyle = FontStyle.Bold ;
			else
				fontStyle = FontStyle.Regular ;

			TextBox txt = new TextBox();
			
			txt.Font = new Font(YMAUtil.textFontName, YMAUtil.textFontSize, fontStyle);
			txt.Text = YMAUtil.GetAttribute(node, "value");
		// Hidden fields are invisible text boxes, so they still get field data like visible ones.
		if (type == YMAUtil.YMA_TEXT)
			txt.Visible = true;
		else
			txt.Visible = false;

			this.PositionControl(txt, node, type, 0);
			txt.LostFocus += new EventHandler(TextBox_LostFocus);
			txt.GotFocus += new EventHandler(TextBox_GotFocus);
			
			panel1.Controls.Add(txt);

		}
		/// <summary>
		/// Adds a command button with the attributes in the XmlNode
		/// </summary>
		/// <param name="node">XmlNode with the attributes</param>
		/// <param name="type">Type of the Control</param>
		private void AddCommandButton(XmlNode node, int type){
		    FontStyle fontStyle;
			if (YMAUtil.textIsBold)
				fontStyle = FontStyle.Bold ;
			else
				fontStyle = FontStyle.Regular ;

			Button button = new Button();
			button.Font = new Font(YMAUtil.textFontName, YMAUtil.textFontSize, fontStyle);
			button.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			button.Text = YMAUtil.GetAttribute(node, "value");
			button.Visible = true;
			this.PositionControl(button, node, type, 0);

			button.Click += new EventHandler(button_Click);
			button.GotFocus += new EventHandler(button_GotFocus);
			button.LostFocus += new EventHandler(button_LostFocus);
			
			this.panel1.Controls.Add(button);

		}
		/// <summary>
		/// Adds a grid to the form with the attributes and adds it to the panel along with the columns
		/// </summary>
		/// <param name="node">Node with the attributes</param>
		private void AddGrid(XmlNode node) {
			
			// Holds the child index of the first input with a positive width. It is not reset
			// between cells, so the value from the last cell processed is what PositionControl
			// stores.
			int firstVisibleColumn = -1;
			FontStyle fontStyle;
			if (YMAUtil.textIsBold)
				fontStyle = FontStyle.Bold ;
			else
				fontStyle = FontStyle.Regular ;

		    ListView listView = new ListView();
			listView.Font = new Font(YMAUtil.textFontName, YMAUtil.textFontSize, fontStyle);
			listView.View = System.Windows.Forms.View.Details;

			int numCols = YMAUtil.GetIntAttribute(node, "gridcols");

			if (node.HasChildNodes){
				for (int ndx = 0; ndx < node.ChildNodes.Count; ndx++){
					XmlNode row = node.ChildNodes[ndx];
					String tag = row.Name;
					if (tag.Equals("tr") && row.HasChildNodes){
						for (int rowNdx = 0; rowNdx < row.ChildNodes.Count; rowNdx++){
							XmlNode col = row.ChildNodes[rowNdx];
							tag = col.Name;
							if (tag.Equals("td") &&  col.HasChildNodes){
								XmlNode gridNode = null;
								
								// First Find the column width
								for(int columnNdx = 0; columnNdx < col.ChildNodes.Count ; columnNdx++){
									gridNode = col.ChildNodes[columnNdx] ;
									tag = gridNode.Name ;
									if(tag.Equals("input")){
										int columnWidth = GetColumnWidth(gridNode);
										if(columnWidth > 0){
											// The index counts every child node, not only inputs.
											// ProcessGridData compares it with the child index in
											// each data row, so data columns must follow the same
											// order as the header nodes.
											firstVisibleColumn = columnNdx ;
											break ;
										}
									}
								}
 								System.Windows.Forms.ColumnHeader colHtr = null;

								String columnValue = null;
								String columnFieldName = null;
								
								// Add this as the first column.
								if(firstVisibleColumn >= 0){
									colHtr = new System.Windows.Forms.ColumnHeader ();
									gridNode = col.ChildNodes[firstVisibleColumn];

									columnValue = YMAUtil.GetAttribute(gridNode, "value");
									columnFieldName = YMAUtil.GetAttribute(gridNode, "colName");

									colHtr.Text = columnFieldName; 
									colHtr.Width = GetColumnWidth(gridNode);

									// The first visible column is added as column 0 so it shows as
									// the item text. The loop below skips it to avoid adding it
									// twice.
									listView.Columns.Add(colHtr);
								}
								// Now iterate and generate the others.
								for (int colNdx = 0;  colNdx < col.ChildNodes.Count; colNdx++){
									colHtr = new System.Windows.Forms.ColumnHeader ();
									gridNode = col.ChildNodes[colNdx];
									tag = gridNode.Name;
									if (tag.Equals("input")){
										if(colNdx == firstVisibleColumn)
											continue;
										 
										columnValue = YMAUtil.GetAttribute(gridNode, "value");
										columnFieldName = YMAUtil.GetAttribute(gridNode, "colName");

										colHtr.Width = GetColumnWidth(gridNode);
										colHtr.Text = columnFieldName; 
										listView.Columns.Add(colHtr);
									}
								}
							}
						}
					}
				}
			}

			PositionControl(listView, node, YMAUtil.YMA_GRID, firstVisibleColumn);

			panel1.Controls.Add(listView);
			listView.ItemActivate += new EventHandler(ListView_ItemActivate);
			listView.GotFocus += new EventHandler(ListView_GotFocus);
		}
		/// <summary>
		/// Adds a Info element to the form. 
		/// </summary>
		/// <param name="node">XmlNode with the attributes</param>
		private void AddInfo(XmlNode node, int type) {
			Label label = new Label();
			label.Text = YMAUtil.GetAttribute(node, "value");
			label.Visible = true;
			label.Font = new Font(YMAUtil.labelFontName, YMAUtil.labelFontSize, FontStyle.Regular);
			label.ForeColor = System.Drawing.SystemColors.InfoText;
			this.PositionControl(label, node, type, 0);
			panel1.Controls.Add(label);

		}
		private Font getFontForField(XmlNode node, int type) {
			string fontName = YMAUtil.labelFontName;
			string fontSizeStr = YMAUtil.GetAttribute(node, "fontsize") ;
			float fontSize; 
			if (null == fontSizeStr)
				fontSize = YMAUtil.labelFontSize;
			else
				fontSize = float.Parse(fontSizeStr);
			FontStyle fontStyle = FontStyle.Regular ;
			string fontStyleAttr = YMAUtil.GetAttribute(node, "fontstyle");
			if ("Bold".Equals(fontStyleAttr))
				fontStyle = FontStyle.Bold ;
			else if ("Italic".Equals(fontStyleAttr))
				fontStyle = FontStyle.Italic ;
			else if ("Underline".Equals(fontStyleAttr))
				fontStyle = FontStyle.Underline ;
			else if ("Regular".Equals(fontStyleAttr))
				fontStyle = FontStyle.Regular ;

			if (string.Equals(fontStyle.ToString(), "")){
				if( (type == YMAUtil.YMA_LABEL || type == YMAUtil.YMA_PROTECTED_TEXT) &&
					YMAUtil.labelIsBold )
					fontStyle = FontStyle.Bold ;
				else if(( type == YMAUtil.YMA_TEXT || type == YMAUtil.YMA_COMMAND_BTN ||
					type == YMAUtil.YMA_COMMAND_BACK || type == YMAUtil.YMA_COMMAND_NEXT ||
					type == YMAUtil.YMA_COMMAND_LOGOUT) && YMAUtil.textIsBold)
					fontStyle = FontStyle.Bold ;
				else
					fontStyle = FontStyle.Regular ;
			}
			Font textFont = new Font(fontName, fontSize, fontStyle);
			return textFont;
			
		}
		private Color getColorforField(XmlNode node, int type){
			Color fontColor = new Color();
			string fontColorStr = YMAUtil.GetAttribute(node, "fontcolor");
			if (null != fontColorStr){
				int red = int.Parse(fontColorStr.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
				int green = int.Parse(fontColorStr.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
				int blue = int.Parse(fontColorStr.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
				fontColor = Color.FromArgb(red, green, blue);
			}
			else{
				if (type == YMAUtil.YMA_LABEL){
					fontColor = System.Drawing.SystemColors.ActiveCaption;

				}
				else if (type == YMAUtil.YMA_PROTECTED_TEXT){
					fontColor = System.Drawing.SystemColors.InfoText;
				}

			}
			return fontColor;
		}

		/// <summary>
		/// Get the column width from the XmlNode
		/// </summary>
		/// <param name="node">Xml Node with the attributes</param>
		/// <returns>Column width</returns>
		private int GetColumnWidth(XmlNode node){
			// colwidth is in reference units and len in characters. With the fallback sizes,
			// colwidth 240 gives 240*7/120 = 14 and len 10 gives 70. Neither attribute gives 0,
			// which keeps the column from being the first visible one but still adds it with width
			// 0.
			int columnWidth = 0;
			string columnWidthStr = YMAUtil.GetAttribute(node, "colwidth");
			if (columnWidthStr != null)
				columnWidth = int.Parse(columnWidthStr) * YMAUtil.YMA_CHAR_WIDTH / YMAUtil.YMA_PPC_CHAR_WIDTH;
			else{ 
				columnWidthStr = YMAUtil.GetAttribute(node, "len");
				if (columnWidthStr != null)
					columnWidth = int.Parse(columnWidthStr) * YMAUtil.YMA_CHAR_WIDTH;
			}
			return columnWidth;
		}

		/// <summary>
		/// Event handler to perform action when an item in a Grid is activated.
		/// Only on button based devices
		/// </summary>
		/// <param name="sender">ListView that was clicked</param>
		/// <param name="e">Event arguments</param>
		private void ListView_ItemActivate(object sender, EventArgs e){ 
			ListView listView = null;
			if(sender is ListView)
				listView = (ListView) sender;
			// Get the first selected item
			if (listView.SelectedIndices.Count <= 0)
				return;
			int selIdx = listView.SelectedIndices[0];
			ListViewItem item = listView.Items[selIdx];
			System.Windows.Forms.ListViewItem.ListViewSubItemCollection itemCollection = item.SubItems;
			string colStr = null;
			// Sub-item 1 holds the target URL, so a row needs at least two columns. Sub-items from
			// 2 on are encoded and joined with '&'. With firstVisibleColumn 0, data column 1 is
			// the URL.
			string targetUrl = itemCollection[1].Text;
			if (targetUrl != null && !targetUrl.Equals("")){
				Cursor.Current = Cursors.WaitCursor;
				for (int ctr = 2; ctr < itemCollection.Count; ctr++){
					ListViewItem.ListViewSubItem subItem = itemCollection[ctr];
					// colStr starts null, and += on null yields just the text, so there is no
					// leading '&'.
					if (colStr != null)
						colStr += "&";
					colStr += YMAUtil.EncodeLVIValue(subItem.Text);

				}
				// Values are appended after '&' when the URL already has a query, so "/x.jsp?a=1"
				// plus two values gives "/x.jsp?a=1&v1&v2".
				if (targetUrl.IndexOf("?") >= 0)
					targetUrl = targetUrl + "&" + colStr;
				else 
					targetUrl = targetUrl + "?" + colStr;
				// BeginInvoke posts the request so it runs after the ItemActivate handler has
				// returned.
				this.BeginInvoke((MethodInvoker)delegate { YMAUtil.SendRequest("" , targetUrl, this); });
			}
		}
		/// <summary>
		/// Sets the corect nav ViewNode for the page
		/// </summary>
		/// <param name="formNode">  Xml node form </param>
		/// <param name="requestedViewNbr"> form view nbr </param>
		/// <returns></returns>
		private XmlNode GetViewNode(XmlNode formNode, int requestedViewNbr){
			// Views are the td cells of the first tr in the form's table, counted from 0.
			XmlNode viewNode = null, firstViewNode = null;
			XmlElement viewTable = formNode["table"];

			if(null != viewTable){
				// Stores total views in the screen
				int viewCounter = -1;	
				XmlElement viewTableRow = viewTable["tr"];

				if(null != viewTableRow && viewTableRow.HasChildNodes){
					for (int i = 0; i <  viewTableRow.ChildNodes.Count; i++){
						XmlNode viewNodeTmp = viewTableRow.ChildNodes[i];

						if (viewNodeTmp.Name.Equals("td"))
							viewCounter++;
						if (0 == viewCounter)
							firstViewNode = viewNodeTmp;
						if (requestedViewNbr == viewCounter){
							viewNode = viewNodeTmp;
							break;

						}

					}
				}
			}
			// A view number past the last view falls back to the first view and resets
			// currentViewNbr. With three views, a request for view 3 shows view 0.
			if (null == viewNode){
				viewNode = firstViewNode;
				currentViewNbr = 0;
			}
			return viewNode;
		}

		/// <summary>
		/// Fills the controls with the values of the data element.
		/// </summary>
		/// <param name="xmlDoc"></param>
		public void ProcessData(XmlDocument xmlDoc) {
			ProcessPassThrough(xmlDoc);

			XmlNodeList dataNodes = xmlDoc.GetElementsByTagName("data");
			XmlNode dataNode = dataNodes[0];
			Control ctrl = null;
			if(dataNode.HasChildNodes){
				for (int ndx = 0; ndx < dataNode.ChildNodes.Count; ndx++){
					XmlNode node = dataNode.ChildNodes[ndx];
					String fldName = node.Name;

					// Data children are matched to controls by element name; names with no control
					// are skipped.
					YMAFieldData fieldData = (YMAFieldData) fieldsHashTable[fldName];
					if (null == fieldData)
						continue;
					ctrl = fieldData.GetControl();
					if (ctrl is ListView){
						ListView listView = (ListView)ctrl;
						this.ProcessGridData(listView, node, fieldData.GetFirstVisibleColumn());
					}else {
						string fldValue = YMAUtil.GetAttribute(node, "value");
						if (fieldData.GetFldType() ==  YMAUtil.YMA_PROTECTED_TEXT){
							// Protected text is shown after HandleSpecialCharacters, but the raw
							// value is stored as the current value. ON_CHANGE validation compares
							// against that raw value.
							ctrl.Text = YMAUtil.HandleSpecialCharacters(fldValue);
						}
						else{
							ctrl.Text = fldValue;
						}
						fieldData.SetCurrentValue(fldValue);
					}
				}
			}

		}
		/// <summary>
		/// Stores the value of the passthrough element.
		/// </summary>
		/// <param name="xmlDoc"></param>
		protected void ProcessPassThrough(XmlDocument xmlDoc){
			XmlNodeList passthroughNodes = xmlDoc.GetElementsByTagName("passthrough");
			// Only the first passthrough element is used; without one the previous value is kept.
			if (passthroughNodes.Count > 0){
				XmlNode passNode = passthroughNodes[0];
				passthroughData = YMAUtil.GetAttribute(passNode, "value");
			}
		}
		/// <summary>
		/// Adds the rows of the data node to the grid.
		/// </summary>
		/// <param name="ctrl">Grid to fill</param>
		/// <param name="dataNode">Data node with the rows</param>
		/// <param name="firstVisibleColumn">Column shown as the item text</param>
		protected void ProcessGridData(ListView ctrl, XmlNode dataNode, int firstVisibleColumn){
			// Rows are appended to whatever the list already holds. The column whose child index
			// equals firstVisibleColumn becomes the item text, and the others become sub-items in
			// order. With -1 every column becomes a sub-item and the text stays empty.
			if(dataNode.HasChildNodes){
				for (int i = 0; i < dataNode.ChildNodes.Count; i++){
					XmlNode row = dataNode.ChildNodes[i];
					if(row.Name.Equals("row")){
						ListViewItem item = new ListViewItem();
						if (row.HasChildNodes){
							for (int j = 0; j < row.ChildNodes.Count; j++){
								XmlNode col = row.ChildNodes[j];
								if (col.Name.Equals("col")){
									String colVal = YMAUtil.GetAttribute(col, "value");
									if(j == firstVisibleColumn){
										item.Text = colVal;
									}
									else{
										ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
										subItem.Text = colVal;
										item.SubItems.Add(subItem);
									}
								}
							}
						}
						ctrl.Items.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the control has no field data, for example an unnamed text box.
		/// </summary>
		private YMAFieldData GetFieldDataForControl(Control ctrl){
			YMAFieldData fldData = null;
			System.Collections.ICollection fieldValues = this.fieldsHashTable.Values;
			System.Collections.IEnumerator enumerator = fieldValues.GetEnumerator();
			while(true) {
				if (enumerator.MoveNext()){
					fldData = (YMAFieldData) enumerator.Current;
					if (fldData.GetControl().Equals(ctrl))
						break;
				}else{
					fldData = null;
					break;
				}
			}
			return fldData;
		}

		/// <summary>
		/// This is a linear scan, and Hashtable order is unspecified. With two fields on the same
		/// hot key, either may be returned.
		/// </summary>
		public YMAFieldData GetFieldDataForHotKey(int hotKey){
			YMAFieldData fldData = null;
			System.Collections.ICollection fieldValues = this.fieldsHashTable.Values;
			System.Collections.IEnumerator enumerator = fieldValues.GetEnumerator();
			while(true) {
				if (null != enumerator && enumerator.MoveNext()){
					fldData = (YMAFieldData) enumerator.Current;
					if (fldData != null && fldData.GetHotKey() == hotKey)
						break;
				}else{
					fldData = null;
					break;
				}
			}
			return fldData;
		}
		private YMAFieldData GetInfoFieldData(string fldName){
			YMAFieldData fldData = null;
			System.Collections.ICollection fieldValues = this.fieldsHashTable.Values;
			System.Collections.IEnumerator enumerator = fieldValues.GetEnumerator();
			while(true) {
				if (enumerator.MoveNext()){
					fldData = (YMAFieldData) enumerator.Current;
					if (fldData.GetControlName() == fldName)
						break;
				}else{
					fldData = null;
					break;
				}
			}
			return fldData;
		}

		/// <summary>
		/// Selects the first item of the grid when it gets the focus
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ListView_GotFocus(object sender, EventArgs e){


		Cursor.Current = Cursors.Default;

			ListView listView = (ListView)sender;

			if (listView.Items.Count > 0){
				listView.Items[0].Selected = true;
				listView.Items[0].Checked = true;
			}
		}


		/// <summary>
		/// Select all the text in the textbox when focus is got by the control
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBox_GotFocus(object sender, EventArgs e){
			Cursor.Current = Cursors.Default;
			TextBox txt = (TextBox)sender;
			
			txt.SelectAll();
		}

		/// <summary>
		/// Event Handler for a Lost focus event on a TextBox type control.
		/// Finds the YMAFieldData object that corresponts to the control and checkes for
		/// data validation when necessary.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBox_LostFocus(object sender, EventArgs e){
			Cursor.Current = Cursors.WaitCursor;

			TextBox txt = (TextBox)sender;
			// Recorded before the guard below, so lastFocusField follows focus even while events
			// are suppressed. Form_KeyUp uses it for its mandatory check.
			lastFocusField = txt;

			if (handlingLostFocusEvent){
				Cursor.Current = Cursors.Default;
				return ; 
			}
			txt.SelectionStart = 0;
			txt.SelectionLength = 0;
			YMAFieldData fldData = GetFieldDataForControl(txt);
			int validateFlag = YMAUtil.YMA_VALIDATE_NEVER;
			int mandatoryFlag = YMAUtil.YMA_MANDATORY_FALSE;

			
			if (fldData != null){
				validateFlag = fldData.GetValidateFlag();
				mandatoryFlag = fldData.GetMandatoryFlag();
			}

			// The mandatory check runs before any validation and keeps focus on the field. The
			// flag stops the error dialog's own focus change from re-entering this handler.
			if (mandatoryFlag == YMAUtil.YMA_MANDATORY_TRUE && txt.Text.Equals("")){
				handlingLostFocusEvent = true;
				YMAUtil.ShowError("Entry is mandatory");
				handlingLostFocusEvent = false;
				if (fldData != null)
					fldData.GetControl().Focus();
				return;
			}
			// With no field data validateFlag stays NEVER, so fldData is never null past this
			// point.
			if (validateFlag == YMAUtil.YMA_VALIDATE_NEVER)
				return;
			
			string currentValue = fldData.GetCurrentValue();
			if (currentValue == null)
				currentValue = "";
			
			string newValue = txt.Text;
			// ON_CHANGE skips the request when the text equals the last value from the server.
			// ALWAYS posts every time the field is left.
			if (validateFlag == YMAUtil.YMA_VALIDATE_ON_CHANGE && newValue.Equals(currentValue))
				return;

			// The flag stays set while the request runs, so focus moves caused by the reply or an
			// error dialog do not start another validation. It is cleared right after SendRequest
			// returns.
			handlingLostFocusEvent = true;
			// Validation posts to the form target with action formName + "Val" + field name. For
			// example, target "/f.jsp", form "Rcv" and field "Qty" give "/f.jsp?action=RcvValQty".
			string url = target + "?action="+ formName + "Val" + fldData.GetControlName();
			string formData = YMAUtil.GetFormData(this);
			focusFieldName = fldData.GetControlName();

			YMAFieldData targetFieldData = null;
			// An executeaction key above the help key names a command field by its hot key. That
			// field's URL and name are stored for the validation request, and the command itself
			// runs after the reply.
			if (fldData.GetExecuteActionKey() > YMAUtil.YMA_HOTKEY_HELP){
				targetFieldData = GetFieldDataForHotKey(fldData.GetExecuteActionKey());
				if (targetFieldData != null){
					SetExecuteActionTarget(targetFieldData.GetUrl());
					SetExecuteActionFieldName(targetFieldData.GetControlName());
				}
			}
			YMAUtil.SendRequest(formData, url, this);
			handlingLostFocusEvent = false;
			// The follow-up command runs only when the target field has a non-null URL. The stored
			// target and name are cleared first, so a later validation does not reuse them.
			if (GetExecuteActionTarget() != null && targetFieldData != null){
				SetExecuteActionTarget(null);
				SetExecuteActionFieldName(null);
				ProcessCommand(targetFieldData);
			}
		}
		/// <summary>
		/// Respond to a click event on a button type control.
		/// Only needed for Button based devices.
		/// </summary>
		/// <param name="sender">instance of a Button Control</param>
		/// <param name="e"></param>
		private void button_Click(object sender, EventArgs e){
			Cursor.Current = Cursors.WaitCursor;
			Button button = (Button)sender;
			YMAFieldData fldData = GetFieldDataForControl(button);
			ProcessCommand(fldData);
		}

		/// <summary>
		/// Called when a button receives focus. Shows its text in bold.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_GotFocus(object sender, EventArgs e){
			Cursor.Current = Cursors.Default;
			Button button = (Button)sender;
			button.Font = new Font(YMAUtil.textFontName, YMAUtil.textFontSize, FontStyle.Bold);
		}

		/// <summary>
		/// Called when a button loses focus. Shows its text in the regular style.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_LostFocus(object sender, EventArgs e){
			Button button = (Button)sender;
			button.Font = new Font(YMAUtil.textFontName, YMAUtil.textFontSize, FontStyle.Regular);
		}

		/// <summary>
		/// Process the action for the control.
		/// </summary>
		/// <param name="fldData">YMAFieldData containing the control</param>
		private void ProcessCommand(YMAFieldData fldData){
			int type = fldData.GetFldType();
			if (type == YMAUtil.YMA_COMMAND_NEXT){
				handlingLostFocusEvent = true;
				currentViewNbr++;
				// The document is cloned because End nulls xmlDoc. This form is closed only when
				// the next view was built, and GetViewNode wraps back to view 0 past the last
				// view.
				YMAForm nextViewForm = YMAUtil.ProcessForm((XmlDocument)this.xmlDoc.CloneNode(true), currentViewNbr);
				if (null != nextViewForm){
					this.End();
				}
			}else if (type == YMAUtil.YMA_COMMAND_LOGOUT){
				YMAUtil.LogOut();
				// Cleared so Main and cmdExit_Click skip LogOut unless the login form gets focus
				// again.
				LoginForm.logOut = false;
				this.End();
			}else if (type == YMAUtil.YMA_COMMAND_BACK){
				handlingLostFocusEvent = true;
				// Back rebuilds the popped screen at view 0. With an empty stack nothing happens
				// and this form stays open.
				XmlDocument xDoc = YMAScreenStack.GetInstance().PopScreen();
				if (null != xDoc){
					YMAForm previousForm = YMAUtil.ProcessForm(xDoc, 0);
					if (null != previousForm){
						End();
					}
				}
			}else if (type == YMAUtil.YMA_COMMAND_BTN){
				String url = fldData.GetUrl();
				// A command without a url posts to the form target with action formName + "Upd" +
				// field name.
				if (url == null || url.Equals("")){
					url = target + "?action="+ formName + "Upd" + fldData.GetControlName();
				}

				string formData = YMAUtil.GetFormData(this);
				
					handlingLostFocusEvent = true;
					Cursor.Current = Cursors.WaitCursor;
					YMAUtil.SendRequest(formData, url, this);
				
			}
		}
		/// <summary>
		/// Event Handler for Key events on the form
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Form_KeyUp(object sender, KeyEventArgs e){

			if( (sender is TextBox && YMAUtil.enablePasteFunction) && ( e.KeyData.ToString().Trim().Equals("V, Control")  ) ){
				YMAUtil.performPaste();
				return; 
			}
			int hotKey = -1;
			switch(e.KeyCode) {
				case Keys.Enter :
					hotKey = YMAUtil.YMA_ENTER_KEY;
					break;
				case Keys.F1 :
				case DeviceKeyF1 :
					hotKey = YMAUtil.YMA_HOTKEY_HELP;
					break;
				case Keys.F2:
				case DeviceKeyF2 :
					hotKey = YMAUtil.YMA_HOTKEY_F2;
					break;
				case Keys.F3:
				case DeviceKeyF3 :
					hotKey = YMAUtil.YMA_HOTKEY_F3;
					break;
				case Keys.F4 :
				case DeviceKeyF4 :
					hotKey = YMAUtil.YMA_HOTKEY_F4;
					break;
				case Keys.F5 :
				case DeviceKeyF5 :
					hotKey = YMAUtil.YMA_HOTKEY_F5;
					break;
				case Keys.F6 :
					hotKey = YMAUtil.YMA_HOTKEY_F6;
					break;
				case Keys.F7 :
					hotKey = YMAUtil.YMA_HOTKEY_F7;
					break;
				case Keys.F8 :
					hotKey = YMAUtil.YMA_HOTKEY_F8;
					break;
				case Keys.F9 :
					hotKey = YMAUtil.YMA_HOTKEY_F9;
					break;
				case Keys.F10 :
					hotKey = YMAUtil.YMA_HOTKEY_F10;
					break;
				case Keys.F11 :
					hotKey = YMAUtil.YMA_HOTKEY_F11;
					break;
				case Keys.F12 :
					hotKey = YMAUtil.YMA_HOTKEY_F12;
					break;
			}
			// Enter only clicks buttons; in other controls it does nothing.
			if (hotKey == YMAUtil.YMA_ENTER_KEY){
				if (sender is Button)
					this.button_Click(sender, e);
			}else{
				YMAFieldData fldData = GetFieldDataForHotKey(hotKey);
				// A field bound to a key takes precedence over the built-in F1 help and F10 menu.
				// The hotKey > 0 test keeps unmapped keys from matching fields whose hot key is
				// -1.
				if (fldData != null && hotKey > 0) {
					switch (hotKey) {
						case YMAUtil.YMA_HOTKEY_F4 : 
						case YMAUtil.YMA_HOTKEY_F5 :
						case  YMAUtil.YMA_HOTKEY_F7 :
						{
						 	break ; 
						}
						// Keys other than F4, F5 and F7 refuse to run the command while the last
						// focused field is mandatory and empty.
						default:  
							if(null == lastFocusField) {
								if( sender is TextBox ) {
									lastFocusField = (TextBox)sender ;
								}
							} 
							if(null != lastFocusField) {
								YMAFieldData lastFieldData = GetFieldDataForControl(lastFocusField);
								if (lastFieldData != null){
									int mandatoryFlag = lastFieldData.GetMandatoryFlag();
									if (mandatoryFlag == YMAUtil.YMA_MANDATORY_TRUE && lastFocusField.Text.Equals("")){
										handlingLostFocusEvent = true;
										YMAUtil.ShowError("Entry is mandatory");
										lastFocusField.Focus();
										handlingLostFocusEvent = false;
										return;
									}
								}
							}
						break; 
					}

					this.ProcessCommand(fldData);
				}else if (hotKey == YMAUtil.YMA_HOTKEY_HELP){
					handlingLostFocusEvent = true;
					string message = "F1=This Help";
					// The label "F" + ctr relies on the hot-key constants from F2 to F12 being
					// numbered 2 to 12. An unbound F10 is listed as the menu key handled below.
					for (int ctr = YMAUtil.YMA_HOTKEY_F2; ctr <= YMAUtil.YMA_HOTKEY_F12; ctr++)
					{
						fldData = GetFieldDataForHotKey(ctr);
						if (fldData != null)
							message = message + "\nF" + ctr + "=" + fldData.GetControl().Text;
						else if ( ctr == YMAUtil.YMA_HOTKEY_F10){
							message = message + "\nF" + ctr + "=Back to Menu";
						}
					}
					fldData = GetInfoFieldData("ResourceId");
					if (fldData != null){
						message = message + "\nResourceId=" + fldData.GetControl().Text;
					}
					fldData = GetInfoFieldData("FormName");
					if (fldData != null){
						message = message + "\nFormName=" + fldData.GetControl().Text;
					}

					DialogResult result = MessageBox.Show(message, "Key Help");
					if (lastFocusField != null)
					{
						lastFocusField.Focus();
					}
				}else if (hotKey == YMAUtil.YMA_HOTKEY_F10){
					handlingLostFocusEvent = true;
					Cursor.Current = Cursors.WaitCursor;
					String url = "/console/rfmenu.ppc?CurrentInnerPanelID='rfmenuD1IP1'";
					YMAUtil.SendRequest("" , url, this);
					
				}
			}
			// Every path except the paste shortcut ends with the flag cleared, including the early
			// return after the mandatory error.
			handlingLostFocusEvent = false;
		}

		public void End(){
			// Set first so focus changes while the form closes do not trigger validation requests.
			handlingLostFocusEvent = true;
			fieldsHashTable = null;
			focusFieldName = null;
			formName = null ;
			passthroughData = null ;
			target = null ; 
			xmlDoc = null ;
			this.Close();
			this.Dispose(true );
			executeActionTarget = null ;
			executeActionFieldName = null ;

		}
		protected override void Dispose(bool disposing )
		{
			// Only the most recent poller is referenced and disposed here.
			if (null != timer)
				timer.Dispose();
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			// 
			// panel1
			// 
			this.panel1.Size = new System.Drawing.Size(656, 304);
			// 
			// YMAForm
			// 
			this.ClientSize = new System.Drawing.Size(658, 320);
			this.Controls.Add(this.panel1);
			this.Text = "Contoso Mobile Application";

		}

		/// <summary>
		/// Used to set the timer for the tasks
		/// </summary>
		public void SetTimer(int interval, string url, string data){
			// The interval is in milliseconds. The Windows Forms timer ticks on the UI thread, so
			// each poll request runs there.
			timer = new TaskPoller(url, interval, data, this);
			timer.Enabled = true;
			
		}
		/// <summary>
		/// Post Data for Task Poller
		/// </summary>
		/// <returns> Form data of the task poller</returns>
		public string GetTimerPostData(){
			string timerPostData = null;
			if (timer != null)
				timerPostData = timer.GetFormData();
			return timerPostData;
		}
		/// <summary>
		/// Timer that periodically sends a poll request for the form.
		/// </summary>
		private class TaskPoller : Timer{
			string url = null;
			string data = null;
			YMAForm form = null; 

			/// <summary>
			/// Creator for the Task Poller
			/// </summary>
			/// <param name="url"></param>
			/// <param name="interval"></param>
			/// <param name="data"></param>
			/// <param name="form"></param>
			public TaskPoller(string url, int interval, string data, YMAForm form){
				this.url = url;
				this.data = data;
				this.form = form;
				this.Interval = interval;
				this.Tick += new System.EventHandler(PollTasks);
			}
			/// <summary>
			/// Returns the url
			/// </summary>
			/// <returns>url as String</returns>
			public string GetURL(){
				return url;
			}
			/// <summary>
			/// Returns the form data.
			/// </summary>
			/// <returns>the form data</returns>
			public string GetFormData(){
				return data;
			}
			/// <summary>
			/// Called when the timer ticks. sends the poll request
			/// </summary>
			/// <param name="timer"></param>
			/// <param name="args"></param>
			private void PollTasks(Object timer, EventArgs args){
				YMAUtil.SendRequest(data, url, this.form);

			}
		}
	}
}
