/*
 * Edits the schemes held by the shared MELVAVANClass passed to the constructor. A combo box picks
 * a scheme by name, and its selection handler rebuilds two read-only grids from that scheme: one
 * of state colours and names, and one of values or range breaks with their state labels. Most edit
 * handlers change a grid's DataTable and the scheme's parallel lists at the same index, so a grid
 * row number must always match a list position in the scheme. Adding a state or an entry changes
 * only the scheme and then reruns the selection handler. Schemes with six built-in names are shown
 * with their edit buttons disabled, and the grid mouse handlers read that through the add buttons'
 * Enabled flags.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace MELVAVAN
{
	/// <summary>
	/// Summary description for FormSchemes.
	/// </summary>
	public class FormSchemes : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox tboxDesc;
		private System.Windows.Forms.Label lblDesc;
		private System.Windows.Forms.Label lblStates;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.ComboBox cboxSchemes;
		private System.Windows.Forms.Button btnNewScheme;
		private System.Windows.Forms.DataGrid gridStates;
		private System.Windows.Forms.Button btnAddState;
		private System.Windows.Forms.Button btnDelState;
		private System.Windows.Forms.DataGrid gridEntries;
		private System.Windows.Forms.Button btnAddEntry;
		private System.Windows.Forms.Button btnDelEntry;
		private System.Windows.Forms.Button btnDelScheme;
		private System.Windows.Forms.ColorDialog cdlgStates;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.Label lblValueType;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lblMinValue;
		private System.Windows.Forms.TextBox tboxMinValue;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormSchemes(MELVAVANClass melvavan)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The dialog keeps the shared MELVAVANClass in Tag, and every handler casts Tag back to it
			// to look up the selected scheme by name.
			this.Tag = melvavan;
			// add existing schemes to combo-box
			foreach (MELVAVANScheme schm in melvavan.schemes)
				cboxSchemes.Items.Add(schm.name);
			// Setting the index raises cboxSchemes_SelectedIndexChanged, which fills the form; it
			// must come after the Tag assignment because that handler reads Tag. With no schemes
			// nothing is selected and the grids stay unbound.
			if (cboxSchemes.Items.Count > 0) cboxSchemes.SelectedIndex = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormSchemes));
			this.lblName = new System.Windows.Forms.Label();
			this.tboxDesc = new System.Windows.Forms.TextBox();
			this.lblDesc = new System.Windows.Forms.Label();
			this.lblStates = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.tboxMinValue = new System.Windows.Forms.TextBox();
			this.lblMinValue = new System.Windows.Forms.Label();
			this.gridEntries = new System.Windows.Forms.DataGrid();
			this.btnAddEntry = new System.Windows.Forms.Button();
			this.btnDelEntry = new System.Windows.Forms.Button();
			this.btnDown = new System.Windows.Forms.Button();
			this.btnUp = new System.Windows.Forms.Button();
			this.cboxSchemes = new System.Windows.Forms.ComboBox();
			this.btnNewScheme = new System.Windows.Forms.Button();
			this.btnDelState = new System.Windows.Forms.Button();
			this.btnAddState = new System.Windows.Forms.Button();
			this.cdlgStates = new System.Windows.Forms.ColorDialog();
			this.gridStates = new System.Windows.Forms.DataGrid();
			this.btnDelScheme = new System.Windows.Forms.Button();
			this.lblType = new System.Windows.Forms.Label();
			this.lblValueType = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridEntries)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridStates)).BeginInit();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(24, 32);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(48, 16);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Name:";
			this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tboxDesc
			// 
			this.tboxDesc.Location = new System.Drawing.Point(80, 72);
			this.tboxDesc.Multiline = true;
			this.tboxDesc.Name = "tboxDesc";
			this.tboxDesc.Size = new System.Drawing.Size(264, 40);
			this.tboxDesc.TabIndex = 3;
			this.tboxDesc.Text = "";
			this.tboxDesc.Leave += new System.EventHandler(this.tboxDesc_Leave);
			// 
			// lblDesc
			// 
			this.lblDesc.Location = new System.Drawing.Point(8, 72);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new System.Drawing.Size(64, 16);
			this.lblDesc.TabIndex = 2;
			this.lblDesc.Text = "Description:";
			this.lblDesc.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblStates
			// 
			this.lblStates.Location = new System.Drawing.Point(32, 184);
			this.lblStates.Name = "lblStates";
			this.lblStates.Size = new System.Drawing.Size(40, 16);
			this.lblStates.TabIndex = 4;
			this.lblStates.Text = "States:";
			this.lblStates.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.tboxMinValue);
			this.groupBox1.Controls.Add(this.lblMinValue);
			this.groupBox1.Controls.Add(this.gridEntries);
			this.groupBox1.Controls.Add(this.btnAddEntry);
			this.groupBox1.Controls.Add(this.btnDelEntry);
			this.groupBox1.Location = new System.Drawing.Point(32, 288);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(320, 232);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Values";
			// 
			// tboxMinValue
			// 
			this.tboxMinValue.Location = new System.Drawing.Point(72, 24);
			this.tboxMinValue.Name = "tboxMinValue";
			this.tboxMinValue.Size = new System.Drawing.Size(112, 20);
			this.tboxMinValue.TabIndex = 19;
			this.tboxMinValue.Text = "";
			this.tboxMinValue.Visible = false;
			this.tboxMinValue.TextChanged += new System.EventHandler(this.tboxMinValue_TextChanged);
			// 
			// lblMinValue
			// 
			this.lblMinValue.Location = new System.Drawing.Point(8, 24);
			this.lblMinValue.Name = "lblMinValue";
			this.lblMinValue.Size = new System.Drawing.Size(56, 24);
			this.lblMinValue.TabIndex = 18;
			this.lblMinValue.Text = "Minimum:";
			this.lblMinValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblMinValue.Visible = false;
			// 
			// gridEntries
			// 
			this.gridEntries.BackgroundColor = System.Drawing.SystemColors.ControlLight;
			this.gridEntries.CaptionBackColor = System.Drawing.SystemColors.Control;
			this.gridEntries.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gridEntries.CaptionForeColor = System.Drawing.SystemColors.ControlText;
			this.gridEntries.DataMember = "";
			this.gridEntries.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.gridEntries.Location = new System.Drawing.Point(32, 64);
			this.gridEntries.Name = "gridEntries";
			this.gridEntries.Size = new System.Drawing.Size(256, 152);
			this.gridEntries.TabIndex = 0;
			this.gridEntries.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridEntries_MouseDown);
			// 
			// btnAddEntry
			// 
			this.btnAddEntry.Location = new System.Drawing.Point(224, 24);
			this.btnAddEntry.Name = "btnAddEntry";
			this.btnAddEntry.Size = new System.Drawing.Size(40, 24);
			this.btnAddEntry.TabIndex = 10;
			this.btnAddEntry.Text = "Add";
			this.btnAddEntry.Click += new System.EventHandler(this.btnAddEntry_Click);
			// 
			// btnDelEntry
			// 
			this.btnDelEntry.Image = ((System.Drawing.Image)(resources.GetObject("btnDelEntry.Image")));
			this.btnDelEntry.Location = new System.Drawing.Point(280, 24);
			this.btnDelEntry.Name = "btnDelEntry";
			this.btnDelEntry.Size = new System.Drawing.Size(24, 24);
			this.btnDelEntry.TabIndex = 17;
			this.btnDelEntry.Click += new System.EventHandler(this.btnDelEntry_Click);
			// 
			// btnDown
			// 
			this.btnDown.Image = ((System.Drawing.Image)(resources.GetObject("btnDown.Image")));
			this.btnDown.Location = new System.Drawing.Point(264, 248);
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new System.Drawing.Size(24, 24);
			this.btnDown.TabIndex = 2;
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// btnUp
			// 
			this.btnUp.Image = ((System.Drawing.Image)(resources.GetObject("btnUp.Image")));
			this.btnUp.Location = new System.Drawing.Point(264, 216);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size(24, 24);
			this.btnUp.TabIndex = 1;
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// cboxSchemes
			// 
			this.cboxSchemes.Location = new System.Drawing.Point(80, 32);
			this.cboxSchemes.Name = "cboxSchemes";
			this.cboxSchemes.Size = new System.Drawing.Size(168, 21);
			this.cboxSchemes.TabIndex = 12;
			this.cboxSchemes.SelectedIndexChanged += new System.EventHandler(this.cboxSchemes_SelectedIndexChanged);
			// 
			// btnNewScheme
			// 
			this.btnNewScheme.Location = new System.Drawing.Point(264, 32);
			this.btnNewScheme.Name = "btnNewScheme";
			this.btnNewScheme.Size = new System.Drawing.Size(40, 24);
			this.btnNewScheme.TabIndex = 13;
			this.btnNewScheme.Text = "New";
			this.btnNewScheme.Click += new System.EventHandler(this.btnNewScheme_Click);
			// 
			// btnDelState
			// 
			this.btnDelState.Image = ((System.Drawing.Image)(resources.GetObject("btnDelState.Image")));
			this.btnDelState.Location = new System.Drawing.Point(320, 176);
			this.btnDelState.Name = "btnDelState";
			this.btnDelState.Size = new System.Drawing.Size(24, 24);
			this.btnDelState.TabIndex = 11;
			this.btnDelState.Click += new System.EventHandler(this.btnDelState_Click);
			// 
			// btnAddState
			// 
			this.btnAddState.Location = new System.Drawing.Point(264, 176);
			this.btnAddState.Name = "btnAddState";
			this.btnAddState.Size = new System.Drawing.Size(40, 24);
			this.btnAddState.TabIndex = 15;
			this.btnAddState.Text = "Add";
			this.btnAddState.Click += new System.EventHandler(this.btnAddState_Click);
			// 
			// gridStates
			// 
			this.gridStates.BackgroundColor = System.Drawing.SystemColors.ControlLight;
			this.gridStates.CaptionBackColor = System.Drawing.SystemColors.ControlLight;
			this.gridStates.CaptionVisible = false;
			this.gridStates.ColumnHeadersVisible = false;
			this.gridStates.DataMember = "";
			this.gridStates.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.gridStates.Location = new System.Drawing.Point(80, 176);
			this.gridStates.Name = "gridStates";
			this.gridStates.PreferredColumnWidth = 40;
			this.gridStates.RowHeadersVisible = false;
			this.gridStates.Size = new System.Drawing.Size(176, 96);
			this.gridStates.TabIndex = 16;
			this.gridStates.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridStates_MouseDown);
			// 
			// btnDelScheme
			// 
			this.btnDelScheme.Image = ((System.Drawing.Image)(resources.GetObject("btnDelScheme.Image")));
			this.btnDelScheme.Location = new System.Drawing.Point(320, 32);
			this.btnDelScheme.Name = "btnDelScheme";
			this.btnDelScheme.Size = new System.Drawing.Size(24, 24);
			this.btnDelScheme.TabIndex = 17;
			this.btnDelScheme.Click += new System.EventHandler(this.btnDelScheme_Click);
			// 
			// lblType
			// 
			this.lblType.Location = new System.Drawing.Point(32, 128);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(32, 16);
			this.lblType.TabIndex = 18;
			this.lblType.Text = "Type:";
			this.lblType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblValueType
			// 
			this.lblValueType.BackColor = System.Drawing.SystemColors.Window;
			this.lblValueType.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblValueType.Location = new System.Drawing.Point(80, 128);
			this.lblValueType.Name = "lblValueType";
			this.lblValueType.Size = new System.Drawing.Size(176, 24);
			this.lblValueType.TabIndex = 19;
			this.lblValueType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(296, 544);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(48, 24);
			this.btnOK.TabIndex = 20;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// FormSchemes
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(376, 582);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblValueType);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.btnDelScheme);
			this.Controls.Add(this.gridStates);
			this.Controls.Add(this.btnAddState);
			this.Controls.Add(this.btnNewScheme);
			this.Controls.Add(this.cboxSchemes);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.lblStates);
			this.Controls.Add(this.tboxDesc);
			this.Controls.Add(this.lblDesc);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.btnUp);
			this.Controls.Add(this.btnDown);
			this.Controls.Add(this.btnDelState);
			this.Name = "FormSchemes";
			this.Text = "Scheme Editor";
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridEntries)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridStates)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Rebuilds the whole form from the selected scheme. The add handlers also call it directly
		/// after changing the scheme, so each run builds fresh tables and table styles instead of
		/// patching the old ones.
		/// </summary>
		private void cboxSchemes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// **** fill in attribute properties ****
			if (cboxSchemes.SelectedIndex == -1) return;
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			MELVAVANScheme scm = melvavan.GetScheme((string)cboxSchemes.SelectedItem);
			if (scm == null) return;
			// disable changes on predefined types
			if (scm.name == "Default-Type" || scm.name == "Default-Ascii" || scm.name == "DefaultYesNo" || scm.name == "Default-Management" || scm.name == "Default-Ascii-5pt" || scm.name == "Default-Management-5pt")
			{
				// Only these controls are switched off; tboxMinValue stays editable. The grid
				// MouseDown handlers check btnAddState and btnAddEntry to tell that the scheme is
				// read-only.
				btnDelScheme.Enabled = false;
				btnAddState.Enabled = false;
				btnDelState.Enabled = false;
				btnUp.Enabled = false;
				btnDown.Enabled = false;
				btnAddEntry.Enabled = false;
				btnDelEntry.Enabled = false;
				tboxDesc.Enabled = false;
			}
			else
			{
				btnDelScheme.Enabled = true;
				btnAddState.Enabled = true;
				btnDelState.Enabled = true;
				btnUp.Enabled = true;
				btnDown.Enabled = true;
				btnAddEntry.Enabled = true;
				btnDelEntry.Enabled = true;
				tboxDesc.Enabled = true;
			}
			// description
			tboxDesc.Text = scm.description;
			// type
			if (scm is MELVAVANSchemeDiscrete) lblValueType.Text = "Discrete";
			else lblValueType.Text = "Continuous";
			// state colors
			DataTable dta = new DataTable("StateTable");
			// Colours are stored as ToString text, and the Int32 column type converts them back to
			// integers. btnUp_Click and btnDown_Click depend on that when they cast the cell to
			// int.
			DataColumn column = new DataColumn("Color", System.Type.GetType("System.Int32"));
			dta.Columns.Add(column);
			column = new DataColumn("State", System.Type.GetType("System.String"));
			dta.Columns.Add(column);
			// Row i holds Colors[i] and States[i], in scheme order, and countStates gives the
			// number of rows.
			for (int i=0;i<scm.countStates;i++)
			{
				DataRow newRow = dta.NewRow();
				newRow[0] = scm.Colors[i].ToString();
				newRow[1] = scm.States[i];
				dta.Rows.Add(newRow);
			}
			DataGridTableStyle dts = new DataGridTableStyle();
			// The grid applies a table style only when its MappingName equals the DataTable's
			// name.
			dts.MappingName = "StateTable";
			dts.RowHeadersVisible = false;
			dts.ColumnHeadersVisible = false;
			dts.AllowSorting = false;
			// first column
			PropertyDescriptorCollection pdc = this.BindingContext[dta].GetItemProperties();
			// The Color column uses the ColumnStyleValueColor style and is 40 wide. The State
			// column gets the grid width less 45: for the 176-wide grid that is 131.
			DataGridColumnStyle aCol = new ColumnStyleValueColor(pdc["StateTable"]);
			aCol.MappingName = "Color";
			aCol.Width = 40;
			dts.GridColumnStyles.Add(aCol);
			// second column
			aCol = new DataGridTextBoxColumn();
			aCol.MappingName = "State";
			aCol.Width = gridStates.Width-45;
			dts.GridColumnStyles.Add(aCol);
			// display
			gridStates.ReadOnly = true;
			// Clearing first keeps reruns from adding a second style with the same MappingName to
			// the collection.
			gridStates.TableStyles.Clear();
			gridStates.TableStyles.Add(dts);
			gridStates.DataSource = dta;

			// **** entries ****
			dta = new DataTable("EntriesTable");
			// No type is given, so Value is a string column; int, double and string scheme values
			// are all shown through ToString.
			column = new DataColumn("Value");
			dta.Columns.Add(column);
			column = new DataColumn("Label", System.Type.GetType("System.String"));
			dta.Columns.Add(column);
			// gather current entries
			for (int i=0;i<scm.countEntries;i++)
			{
				DataRow newRow = dta.NewRow();
				newRow[0] = scm.Vals[i].ToString();
				newRow[1] = scm.Labels[i];
				dta.Rows.Add(newRow);
			}
			// set table styles
			dts = new DataGridTableStyle();
			dts.MappingName = "EntriesTable";
			dts.RowHeadersVisible = false;
			dts.ColumnHeadersVisible = true;
			dts.AllowSorting = false;
			// first column
			aCol = new DataGridTextBoxColumn();
			aCol.MappingName = "Value";
			aCol.HeaderText = "Value";
			aCol.Width = 120;
			dts.GridColumnStyles.Add(aCol);
			// second column
			pdc = this.BindingContext[dta].GetItemProperties();
			aCol = new DataGridTextBoxColumn(pdc["EntriesTable"]);
			aCol.MappingName = "Label";
			aCol.HeaderText = "State";
			// Label gets the grid width less 125, which is the 120 of the Value column plus a
			// margin: 256 - 125 = 131.
			aCol.Width = gridEntries.Width-125;
			dts.GridColumnStyles.Add(aCol);

			// display
			gridEntries.ReadOnly = true;
			gridEntries.TableStyles.Clear();
			gridEntries.TableStyles.Add(dts);
			gridEntries.DataSource = dta;
			// range values
			if (scm is MELVAVANSchemeDiscrete)
			{
				lblMinValue.Visible = false;
				tboxMinValue.Visible = false;
				gridEntries.CaptionText = "Discrete values";
			}
			else
			{
				lblMinValue.Visible = true;
				tboxMinValue.Visible = true;
				// Any scheme that isn't discrete is treated as a range scheme, and
				// btnNewScheme_Click creates only these two kinds. Setting the text raises
				// tboxMinValue_TextChanged, which compares the parsed value with MinVal before
				// writing anything.
				MELVAVANSchemeRange lsr = (MELVAVANSchemeRange)scm;
				tboxMinValue.Text = lsr.MinVal.ToString();
				gridEntries.CaptionText = "Range value breaks";
			}
		}

		private void btnUp_Click(object sender, System.EventArgs e)
		{
			// shouldn't happen
			DataTable dta = (DataTable)gridStates.DataSource;
			// Swaps the current state with the one above it, in both the table and the scheme. It
			// then moves the current cell up with it so that repeated clicks keep moving the same
			// state. Example: rows A,B,C with B current (row 1) become B,A,C with row 0 current.
			int cur = gridStates.CurrentCell.RowNumber;
			if (dta.Rows.Count <= 1 || cur <= 0) return;
			// The upper row is saved before it is overwritten. The scheme swap reuses these saved
			// values, which match the scheme because table and lists were filled in the same
			// order.
			int tmpc = (int)dta.Rows[cur-1][0];
			string tmps = (string)dta.Rows[cur-1][1];
			dta.Rows[cur-1][0] = dta.Rows[cur][0];
			dta.Rows[cur-1][1] = dta.Rows[cur][1];
			dta.Rows[cur][0] = tmpc;
			dta.Rows[cur][1] = tmps;
			gridStates.CurrentCell = new DataGridCell(cur-1,1);
			// **** update scheme ****
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			MELVAVANScheme scm = melvavan.GetScheme((string)cboxSchemes.SelectedItem);
			scm.Colors[cur-1] = scm.Colors[cur];
			scm.States[cur-1] = scm.States[cur];
			scm.Colors[cur] = tmpc;
			scm.States[cur] = tmps;
		}

		private void btnDown_Click(object sender, System.EventArgs e)
		{
			// shouldn't happen
			DataTable dta = (DataTable)gridStates.DataSource;
			int cur = gridStates.CurrentCell.RowNumber;
			// Mirrors btnUp_Click. It returns on the last row because there is nothing below it to
			// swap with.
			if (dta.Rows.Count <= 1 || cur == -1 || cur == dta.Rows.Count-1) return;
			int tmpc = (int)dta.Rows[cur+1][0];
			string tmps = (string)dta.Rows[cur+1][1];
			dta.Rows[cur+1][0] = dta.Rows[cur][0];
			dta.Rows[cur+1][1] = dta.Rows[cur][1];
			dta.Rows[cur][0] = tmpc;
			dta.Rows[cur][1] = tmps;
			gridStates.CurrentCell = new DataGridCell(cur+1,1);
			// **** update scheme ****
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			MELVAVANScheme scm = melvavan.GetScheme((string)cboxSchemes.SelectedItem);
			scm.Colors[cur+1] = scm.Colors[cur];
			scm.States[cur+1] = scm.States[cur];
			scm.Colors[cur] = tmpc;
			scm.States[cur] = tmps;
		}

		private void btnAddState_Click(object sender, System.EventArgs e)
		{
			// create input dialog for state name
			// doesn't allow for empty or existing, spaces, periods or dashes
			ESRI.ArcGIS.Framework.IGetStringDialog gsd = new ESRI.ArcGIS.Framework.GetStringDialogClass();
			// The name must be non-empty, contain no space, '.' or '-', start with a letter, and
			// not already be in States; the Contains check is a case-sensitive string comparison.
			bool ok = gsd.DoModal("Enter string","State:","",0);
			if (ok)
			{
				if (gsd.Value == "") MessageBox.Show("State is empty...");
				else if (gsd.Value.IndexOf(" ") != -1) MessageBox.Show("States cannot have spaces...");
				else if (gsd.Value.IndexOf(".") != -1) MessageBox.Show("States cannot contain '.'...");
				else if (gsd.Value.IndexOf("-") != -1) MessageBox.Show("States cannot contain '-'...");
				else if (!(char.IsLetter(gsd.Value[0]))) MessageBox.Show("States must start with character...");
				else
				{
					MELVAVANClass melvavan = (MELVAVANClass)Tag;
					MELVAVANScheme scm = melvavan.GetScheme((string)cboxSchemes.SelectedItem);
					if (scm.States.Contains(gsd.Value)) MessageBox.Show("States already contains "+gsd.Value+" ...");
					else
					{
						// The new state starts with colour value 0. The grid is not edited here;
						// rerunning the selection handler rebuilds it from the scheme.
						scm.addState(gsd.Value,0);
						cboxSchemes_SelectedIndexChanged(sender,e);
					}
				}
			}
		}

		private void btnDelState_Click(object sender, System.EventArgs e)
		{
			int cur = gridStates.CurrentCell.RowNumber;
			if (cur < 0) return;
			DataTable dta = (DataTable)gridStates.DataSource;
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			MELVAVANScheme scm = melvavan.GetScheme((string)cboxSchemes.SelectedItem);
			// A state still used as an entry label is refused, so entries never name a missing
			// state. Otherwise the table row and the scheme item at the same index are removed
			// together, which keeps the two aligned.
			if (scm.usesState((string)dta.Rows[cur][1])) MessageBox.Show("State '"+dta.Rows[cur][1]+"' must be deleted from entries first...");
			else
			{
				dta.Rows.RemoveAt(cur);
				scm.removeState(cur);
			}
		}

		private void gridStates_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (btnAddState.Enabled == false) return; // disable when not modifiable
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			MELVAVANScheme scm = melvavan.GetScheme((string)cboxSchemes.SelectedItem);
			DataGrid dg = (DataGrid)sender;
			DataTable dta = (DataTable)dg.DataSource;
			DataGrid.HitTestInfo hti = dg.HitTest(e.X,e.Y);
			// Only a click on a cell in the colour column opens the colour dialog. Clicks on the
			// State column or outside the cells do nothing.
			if (hti.Type == DataGrid.HitTestType.Cell && hti.Column == 0)
			{
				if (cdlgStates.ShowDialog() == DialogResult.OK)
				{
					// The colour is written to the grid row and to the scheme at the same index so
					// that both stay in step. The clicked row is read from the hit test, since Mono
					// raises MouseDown before it moves the current cell.
					dta.Rows[hti.Row][0] = ColorTranslator.ToWin32(cdlgStates.Color);
					scm.Colors[hti.Row] = ColorTranslator.ToWin32(cdlgStates.Color);
				}
			}
		}

		private void gridEntries_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (btnAddEntry.Enabled == false) return; // disable when not modifiable
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			MELVAVANScheme scm = melvavan.GetScheme((string)cboxSchemes.SelectedItem);
			DataGrid dg = (DataGrid)sender;
			DataTable dta = (DataTable)dg.DataSource;
			DataGrid.HitTestInfo hti = dg.HitTest(e.X,e.Y);
			// Clicking a label cell lays a combo box of the scheme's states over the column's edit
			// text box, preselected with the row's current label. Because the grid is read-only,
			// this combo is the only way to change a label.
			if (hti.Type == DataGrid.HitTestType.Cell && hti.Column == 1)
			{
				ComboBox cb = new ComboBox();
				cb.Cursor = Cursors.Arrow;
				cb.DropDownStyle = ComboBoxStyle.DropDown;
				cb.Dock = DockStyle.Fill;
				cb.Items.AddRange(scm.States.ToArray());
				cb.SelectedItem = dta.Rows[hti.Row][1];
				cb.SelectedIndexChanged += new EventHandler(gridEntry_SelectedIndexChanged);
				// The cast relies on column 1 being the DataGridTextBoxColumn built in
				// cboxSchemes_SelectedIndexChanged.
				DataGridTextBoxColumn gs = (DataGridTextBoxColumn)dg.TableStyles[0].GridColumnStyles[1];
				// The combo of an earlier click is disposed, which also takes it off the text box.
				while (gs.TextBox.Controls.Count > 0) gs.TextBox.Controls[0].Dispose();
				gs.TextBox.Controls.Add(cb);
			}
		}

		private void gridEntry_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ComboBox cb = (ComboBox)sender;
			DataGridTextBox dgt = (DataGridTextBox)cb.Parent;
			DataGrid dg = (DataGrid)dgt.Parent;
			DataTable dta = (DataTable)dg.DataSource;
			// The grid is made writable only for this assignment and set back to read-only
			// straight after. The same row index is then used for Labels in the scheme.
			dg.ReadOnly = false;
			dta.Rows[dg.CurrentCell.RowNumber][1] = cb.Items[cb.SelectedIndex];
			dg.ReadOnly = true;
			// update scheme
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			MELVAVANScheme scm = melvavan.GetScheme((string)cboxSchemes.SelectedItem);
			scm.Labels[dg.CurrentCell.RowNumber] = cb.Items[cb.SelectedIndex];
		}

		private void btnAddEntry_Click(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			MELVAVANScheme scm = melvavan.GetScheme((string)cboxSchemes.SelectedItem);
			// get value
			ESRI.ArcGIS.Framework.IGetStringDialog gsd = new ESRI.ArcGIS.Framework.GetStringDialogClass();
			if (gsd.DoModal("Enter string","Value:","",0) && gsd.Value != "")
			{
				// seems to be needed
				object value;
				// The first entry fixes the value type: it is parsed as int, else as double, else
				// kept as a string. Later entries must parse as the type of Vals[0]. Example: a
				// first entry "3" stores int 3, so a later "2.5" is refused with a message.
				if (scm.countEntries == 0)
				{
					try {value = int.Parse(gsd.Value);}
					catch 
					{
						try {value = double.Parse(gsd.Value);}
						catch {value = gsd.Value;}
					}
				}
				else if (scm.Vals[0] is int)
				{
					try
					{value = int.Parse(gsd.Value);}
					catch 
					{
						MessageBox.Show("Entered value must be an integer");
						return;
					}
				}
				else if (scm.Vals[0] is double)
				{
					try
					{value = double.Parse(gsd.Value);}
					catch 
					{
						MessageBox.Show("Entered value must be a number");
						return;
					}
				}
				else value = gsd.Value;
				// hasEntry compares the parsed value, so with int entries "03" counts as a
				// duplicate of an existing 3.
				if (scm.hasEntry(value))
					MessageBox.Show("Entries already contains "+gsd.Value+" ...");
				else
				{
					// A new entry is labelled with the first state. Rerunning the selection handler
					// rebuilds both grids from the scheme, as adding a state does: a row added to
					// the empty table of a shown grid leaves Mono's DataGrid stuck on its first row.
					if (scm.addEntry(value,(string)scm.States[0]))
						cboxSchemes_SelectedIndexChanged(sender,e);
					else
						MessageBox.Show("Attempt to add improper entry");
				}			
			}
		}

		private void btnDelEntry_Click(object sender, System.EventArgs e)
		{
			int cur = gridEntries.CurrentCell.RowNumber;
			if (cur < 0) return;
			DataTable dta = (DataTable)gridEntries.DataSource;
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			MELVAVANScheme scm = melvavan.GetScheme((string)cboxSchemes.SelectedItem);
			// The row and the scheme entry at the same index are removed together, keeping the
			// grid aligned with Vals and Labels.
			dta.Rows.RemoveAt(cur);
			scm.removeEntry(cur);
		}

		private void btnNewScheme_Click(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			FormSchemeChoice fsc = new FormSchemeChoice();
			fsc.ShowDialog();
			// A cancelled dialog or an empty name does nothing. A name already in use is refused,
			// because every handler finds its scheme through GetScheme by name.
			if (fsc.DialogResult == DialogResult.OK && fsc.ValueText != "")
			{
				if (melvavan.GetScheme(fsc.ValueText) != null)
				{
					MessageBox.Show("Case already contains scheme named "+fsc.ValueText+" ...");
					return;
				}
				MELVAVANScheme tmpscm;
				if (fsc.ValueDiscrete) tmpscm = new MELVAVANSchemeDiscrete();
				else tmpscm = new MELVAVANSchemeRange();
				tmpscm.name = fsc.ValueText;
				melvavan.schemes.Add(tmpscm);
				cboxSchemes.Items.Add(tmpscm.name);
				// Selecting the new name raises the selection handler, which shows the empty
				// scheme and enables its controls.
				cboxSchemes.SelectedItem = tmpscm.name;
			} 
		}

		private void btnDelScheme_Click(object sender, System.EventArgs e)
		{
			if (cboxSchemes.SelectedIndex == -1) return;
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			// check if scheme is used by an attribute
			// Management's attributes sit one level down, under its land-use nodes.
			System.Collections.ArrayList nodes = new System.Collections.ArrayList(melvavan.components.Nodes);
			foreach (TreeNode tn in melvavan.components.Nodes)
				if (tn.Text == "Management") nodes.AddRange(tn.Nodes);
			foreach (TreeNode tn in nodes)
			{
				// Only attributes under Susceptibility, Sensitivity, Asset_Value, or a node whose
				// parent is Management are checked. Their child nodes carry MELVAVANAttr in Tag.
				if ((tn.Text == "Susceptibility" || tn.Text == "Sensitivity" || tn.Text == "Asset_Value" || 
					(tn.Parent != null && tn.Parent.Text == "Management")))
				{
					foreach (TreeNode tnd in tn.Nodes)
					{
						MELVAVANAttr attr = (MELVAVANAttr)tnd.Tag;
						if (attr.scheme == (string)cboxSchemes.SelectedItem)
						{
							MessageBox.Show("Scheme in use by "+tnd.Text+" for "+tn.Text+" component...");
							return;
						}
					}
				}
			}
			MELVAVANScheme scm = melvavan.GetScheme((string)cboxSchemes.SelectedItem);
			melvavan.schemes.Remove(scm);
			cboxSchemes.Items.RemoveAt(cboxSchemes.SelectedIndex);
			// Selecting index 0 refreshes the form for the first remaining scheme.
			cboxSchemes.SelectedIndex = 0;
		}

		private void tboxMinValue_TextChanged(object sender, System.EventArgs e)
		{
			if (cboxSchemes.SelectedIndex == -1) return;
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			MELVAVANSchemeRange scm = (MELVAVANSchemeRange)melvavan.GetScheme((string)cboxSchemes.SelectedItem);
			try
			{
				// This runs on every keystroke. Text that doesn't parse as a number shows a
				// message and leaves MinVal unchanged.
				double d = double.Parse(tboxMinValue.Text);
				if (scm.MinVal.Equals(d)) return;
				if (scm.Vals.Count > 0)
				{
					// The minimum must stay below the first range break. Example: with Vals[0] at
					// 10, typing 10 is refused, while 9.5 is stored.
					if (d >= (double)scm.Vals[0])
					{
						MessageBox.Show("Attempt to set minimum greater than first range value");
						return;
					}
				}
				scm.MinVal = d;
			}
			catch {MessageBox.Show("Entered value must be a number");}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Edits were applied to the shared schemes as they were made, so closing needs no
			// separate save step.
			Close();
		}

		private void tboxDesc_Leave(object sender, System.EventArgs e)
		{
			// The description is written to the scheme only when the box loses focus, and the
			// scheme is found by the name selected at that moment.
			if (cboxSchemes.SelectedIndex == -1) return;
			// update description
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			MELVAVANScheme scm = melvavan.GetScheme((string)cboxSchemes.SelectedItem);
			if (scm == null) return;
			scm.description = tboxDesc.Text;
		}

	}
}
