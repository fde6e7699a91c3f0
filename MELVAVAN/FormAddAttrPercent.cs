/*
 * Dialog that creates or edits a percentage attribute: the user names it, picks a scheme, and for
 * each of the scheme's states chooses a numeric field of the classify layer that holds that
 * state's percentage. Choosing a scheme rebuilds a two-column State/Percentage table. Clicking a
 * Percentage cell floats a field combo into that cell, and the combo's selection is written
 * straight into the current row. Apply checks the inputs, copies the row values in state order
 * into the attribute's field list and hands it to the manager with the update flag. The manager
 * travels in Tag, which has to be set before any handler runs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace MELVAVAN
{
	public class FormAddAttrPercent : System.Windows.Forms.Form
	{
		private System.Windows.Forms.DataGrid datagrid;
		private System.Windows.Forms.Label lbl_mixed;
		private System.Windows.Forms.ComboBox cboxScheme;
		private System.Windows.Forms.Label lblScheme;
		private System.Windows.Forms.TextBox tboxName;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnApply;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.DataGridTableStyle dataGridStyle;
		private System.Data.DataTable datatable;
		private System.Windows.Forms.DataGridTextBoxColumn stateCol;
		private System.Windows.Forms.DataGridTextBoxColumn percentCol;
		private System.Windows.Forms.ComboBox cboxField;
		/// <summary>
		/// True when the manager's selected tree node already holds a percentage attribute; Apply
		/// then changes that object in place instead of creating a new one.
		/// </summary>
		private bool isUpdate = false;

		public FormAddAttrPercent(MELVAVANClass melvavan)
		{
			// Stored before anything else because setting cboxScheme.SelectedIndex later in this
			// constructor runs cboxScheme_SelectedIndexChanged, which reads the manager from Tag.
			this.Tag = melvavan;

			InitializeComponent();

			// Created in code rather than in InitializeComponent and not added to the form here;
			// it only appears once datagrid_MouseUp places it inside the Percentage cell's edit
			// box.
			cboxField = new ComboBox();

			datatable = new DataTable("Data");
			datatable.Columns.Add(new DataColumn("State",typeof(string))); 
			datatable.Columns.Add(new DataColumn("Percentage",typeof(string)));
	
			stateCol = new DataGridTextBoxColumn();
			percentCol = new DataGridTextBoxColumn();

			dataGridStyle = new DataGridTableStyle();
			dataGridStyle.RowHeadersVisible = false;
			dataGridStyle.PreferredRowHeight = 24;
			dataGridStyle.AllowSorting = false;
			dataGridStyle.MappingName = "Data";

			stateCol.MappingName = "State";
			stateCol.HeaderText = "State";
			stateCol.ReadOnly = true;
			// The two widths add up to the grid width minus 4, e.g. a width of 216 gives 94 and
			// 118.
			stateCol.Width = datagrid.Size.Width/2 - 14;

			percentCol.MappingName = "Percentage";
			percentCol.HeaderText = "Percentage";
			percentCol.Width = datagrid.Size.Width/2 + 10;
			
			dataGridStyle.GridColumnStyles.Add(stateCol);
			dataGridStyle.GridColumnStyles.Add(percentCol);

			datagrid.DataSource = this.datatable;
			datagrid.TableStyles.Add(dataGridStyle);
			// The grid takes no typed edits; Percentage values reach the table only through
			// cboxField_SelectedIndexChanged.
			datagrid.ReadOnly = true;

			//Add all the schemes
			cboxScheme.Items.Clear();
			for(int i=0; i<melvavan.schemes.Count; i++)
			{
				MELVAVANScheme sh = (MELVAVANScheme)melvavan.schemes[i];
				cboxScheme.Items.Add(sh.name);
			}

			//Add all the fields
			cboxField.Items.Clear();
			// Only double, single, integer and small-integer fields are offered, so each state's
			// percentage comes from a numeric column.
			for(int i=0; i<melvavan.classifyLayer.FeatureClass.Fields.FieldCount; i++)
			{
				//Only load data fields.
				if( melvavan.classifyLayer.FeatureClass.Fields.get_Field(i).Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeDouble ||
					melvavan.classifyLayer.FeatureClass.Fields.get_Field(i).Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeSingle ||
					melvavan.classifyLayer.FeatureClass.Fields.get_Field(i).Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeInteger ||
					melvavan.classifyLayer.FeatureClass.Fields.get_Field(i).Type == ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeSmallInteger )
						cboxField.Items.Add(melvavan.classifyLayer.FeatureClass.Fields.get_Field(i).Name);
				
			}

			//If this variable is being updated, take these values...
			if( melvavan.SelectedNode.Tag != null && melvavan.SelectedNode.Tag is MELVAVANAttrPercent)
				isUpdate = true;

			//If updating
			if( isUpdate )
			{
				MELVAVANAttrPercent attr = (MELVAVANAttrPercent)melvavan.SelectedNode.Tag;
				tboxName.Text = attr.name;
				// Selecting the scheme fires cboxScheme_SelectedIndexChanged, which builds one row
				// per state; the copy below relies on those rows already existing.
				cboxScheme.SelectedIndex = this.cboxScheme.Items.IndexOf(attr.scheme);

				// Fields past the scheme's states, or all of them when the stored scheme is gone,
				// have no row and are dropped.
				for(int i=0; i<attr.percentfield.Length && i<this.datatable.Rows.Count; i++)
					this.datatable.Rows[i]["Percentage"] = attr.percentfield[i];

			}
			else // new entry
			{
				// This runs before the field combo's handler is attached at the end of the
				// constructor, so the default selection writes nothing into the table.
				cboxField.SelectedIndex = 0;
				cboxScheme.SelectedIndex = 0;
			}

			cboxField.Cursor = System.Windows.Forms.Cursors.Hand;
			cboxField.Dock = DockStyle.Fill;
			cboxField.DropDownStyle = ComboBoxStyle.DropDownList;
			cboxField.SelectedIndexChanged += new EventHandler(cboxField_SelectedIndexChanged);

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.tboxName = new System.Windows.Forms.TextBox();
			this.lblScheme = new System.Windows.Forms.Label();
			this.cboxScheme = new System.Windows.Forms.ComboBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.datagrid = new System.Windows.Forms.DataGrid();
			this.lbl_mixed = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.datagrid)).BeginInit();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(24, 16);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(72, 24);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Enter Name:";
			// 
			// tboxName
			// 
			this.tboxName.Location = new System.Drawing.Point(112, 16);
			this.tboxName.Name = "tboxName";
			this.tboxName.Size = new System.Drawing.Size(184, 20);
			this.tboxName.TabIndex = 1;
			this.tboxName.Text = "";
			this.tboxName.TextChanged += new System.EventHandler(this.tboxName_TextChanged);
			// 
			// lblScheme
			// 
			this.lblScheme.Location = new System.Drawing.Point(16, 64);
			this.lblScheme.Name = "lblScheme";
			this.lblScheme.Size = new System.Drawing.Size(88, 24);
			this.lblScheme.TabIndex = 6;
			this.lblScheme.Text = "Select Scheme:";
			// 
			// cboxScheme
			// 
			this.cboxScheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxScheme.Location = new System.Drawing.Point(112, 64);
			this.cboxScheme.Name = "cboxScheme";
			this.cboxScheme.Size = new System.Drawing.Size(184, 21);
			this.cboxScheme.TabIndex = 7;
			this.cboxScheme.SelectedIndexChanged += new System.EventHandler(this.cboxScheme_SelectedIndexChanged);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(280, 256);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(56, 24);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(120, 256);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(64, 24);
			this.btnApply.TabIndex = 9;
			this.btnApply.Text = "Apply";
			this.btnApply.Click += new System.EventHandler(this.btnattr_accept_Click);
			// 
			// datagrid
			// 
			this.datagrid.AllowSorting = false;
			this.datagrid.BackgroundColor = System.Drawing.SystemColors.ControlLight;
			this.datagrid.CaptionBackColor = System.Drawing.SystemColors.InactiveBorder;
			this.datagrid.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.datagrid.CaptionForeColor = System.Drawing.SystemColors.ControlText;
			this.datagrid.CaptionVisible = false;
			this.datagrid.DataMember = "";
			this.datagrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.datagrid.Location = new System.Drawing.Point(120, 112);
			this.datagrid.Name = "datagrid";
			this.datagrid.RowHeadersVisible = false;
			this.datagrid.Size = new System.Drawing.Size(216, 128);
			this.datagrid.TabIndex = 11;
			this.datagrid.MouseUp += new System.Windows.Forms.MouseEventHandler(this.datagrid_MouseUp);
			// 
			// lbl_mixed
			// 
			this.lbl_mixed.Location = new System.Drawing.Point(16, 128);
			this.lbl_mixed.Name = "lbl_mixed";
			this.lbl_mixed.Size = new System.Drawing.Size(96, 64);
			this.lbl_mixed.TabIndex = 13;
			this.lbl_mixed.Text = "Select data field for percentages for each state";
			// 
			// FormAddAttrPercent
			// 
			this.AcceptButton = this.btnApply;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(354, 296);
			this.Controls.Add(this.lbl_mixed);
			this.Controls.Add(this.tboxName);
			this.Controls.Add(this.datagrid);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.cboxScheme);
			this.Controls.Add(this.lblScheme);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormAddAttrPercent";
			this.Text = "Add Percentage Probabilities";
			((System.ComponentModel.ISupportInitialize)(this.datagrid)).EndInit();
			this.ResumeLayout(false);

		}

		
		private void cboxScheme_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			MELVAVANClass mgr = (MELVAVANClass)this.Tag;
			// SelectedIndex indexes mgr.schemes directly because the combo was filled from that
			// list in the same order.
			MELVAVANScheme sh = (MELVAVANScheme)mgr.schemes[cboxScheme.SelectedIndex];
			
			// A new empty table drops any percentages already chosen; changing scheme restarts the
			// field assignment. The table is replaced and bound again rather than cleared and refilled
			// in place, which leaves Mono's DataGrid stuck on its first row once the form is shown.
			datatable = datatable.Clone();

			// Add each state to grid...
			for(int i=0; i<sh.countStates; i++)
			{
				DataRow dr = this.datatable.NewRow();
				dr["State"] = sh.States[i];
				this.datatable.Rows.Add(dr);
			}
			datagrid.DataSource = this.datatable;
		}

		private void datagrid_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DataGrid.HitTestInfo myHitTest = this.datagrid.HitTest(e.X, e.Y);
			// Column 1 is Percentage; clicks on State or outside the cells do nothing.
			if( myHitTest != null && myHitTest.Column == 1)
			{
				// Embeds the field combo in the column's edit text box so it covers the cell, then
				// preselects the field already stored for the current row; a blank cell matches
				// nothing and keeps the previous selection.
				this.percentCol.TextBox.Controls.Add(this.cboxField);
				for(int i=0; i<this.cboxField.Items.Count; i++)
					if( this.cboxField.Items[i].ToString()==this.datagrid[datagrid.CurrentRowIndex, 1].ToString())
						this.cboxField.SelectedIndex = i;
			}

		}

		private void cboxField_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Writes to the row under the grid's current cell, which is the one datagrid_MouseUp
			// worked on; the table is written directly because the grid is read-only.
			this.datatable.Rows[this.datagrid.CurrentRowIndex][1] = this.cboxField.Text;
		}

		/// <summary>
		/// Returns false at the first space, '.' or '-' in the name and shows a matching message
		/// box only when message is true; an empty name passes here and is caught in Apply.
		/// </summary>
		private bool tboxNameValidate(bool message)
		{
			if(this.tboxName.Text.IndexOf(" ") != -1)
			{
				if(message == true)
					MessageBox.Show("States cannot have spaces...");
				return false;
			}
			if(this.tboxName.Text.IndexOf(".") != -1)
			{
				if(message == true)
					MessageBox.Show("States cannot contain '.'...");
				return false;
			}
			if(this.tboxName.Text.IndexOf("-") != -1)
			{
				if(message == true)
					MessageBox.Show("States cannot contain '-'...");
				return false;
			}

			return true;
		}

		private void tboxName_TextChanged(object sender, System.EventArgs e)
		{
			// Runs on every keystroke, so a bad character brings up a message box at once while
			// the text stays as typed.
			this.tboxNameValidate(true);
		}

		private void btnattr_accept_Click(object sender, System.EventArgs e)
		{
			if(this.tboxName.Text == "") { MessageBox.Show("Please enter a name for variable...", "MELVAVAN"); return; }
			if(!this.tboxNameValidate(true))
				return;
			if(this.cboxScheme.SelectedIndex == -1) { MessageBox.Show("Please select a scheme...", "MELVAVAN"); return; }
			// A Percentage still DBNull means no field was chosen for that state, and Apply stops
			// until every state has one.
			foreach(DataRow dr in this.datatable.Rows)
				if(dr["Percentage"] == DBNull.Value) { MessageBox.Show("Please select a field for each state...", "MELVAVAN"); return; }
			
			MELVAVANClass mgr = (MELVAVANClass)this.Tag;
			MELVAVANAttrPercent attr;
			
			if(this.isUpdate )
			{
				// Edits the attribute object held by the selected node, so the node keeps
				// referring to the same instance.
				attr = (MELVAVANAttrPercent)mgr.SelectedNode.Tag;
			}
			else
			{
				attr = new MELVAVANAttrPercent();
			}

			attr.name = tboxName.Text;
			// A percentage attribute reads one field per state rather than a single field, so
			// field is left empty.
			attr.field = "";
			attr.scheme = cboxScheme.Text;

			// One entry per table row, in the scheme's States order that
			// cboxScheme_SelectedIndexChanged used to build the rows.
			attr.percentfield = new string[this.datatable.Rows.Count];
			for(int i=0; i<this.datatable.Rows.Count; i++)
				attr.percentfield[i] = (string)this.datatable.Rows[i]["Percentage"];

			// The flag tells the manager whether attr is new or already in place.
			mgr.AddAttr(attr,this.isUpdate);
			mgr.components.Refresh();
			this.Close();
		}

	}
}
