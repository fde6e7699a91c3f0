/*
 * Shows and edits the classification table behind the map tree's selected node, building a
 * MELVAVANTableClassify for it on first use and keeping it in the node's Tag. The classifier fills
 * a DataTable whose last column holds the results. A click on a result cell puts a combo box of
 * scheme states over that cell's edit box, and picking a state writes it into the table. Accept
 * writes the table back into the classifier. The radio button saves the current edits and rebuilds
 * the table in the other layout.
 */
using System;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geoprocessing;

namespace MELVAVAN {
	/// <summary>
	/// Edits the classification table stored on the selected tree node's Tag; the form's own Tag
	/// holds the MELVAVANClass that every handler casts back.
	/// </summary>
	public class FormTable : System.Windows.Forms.Form{
		private System.Windows.Forms.Label lbltc_name;
		private System.Windows.Forms.Label lbltc_compname;
		private System.Windows.Forms.DataGrid grid_tc;
		private System.Windows.Forms.ComboBox cbox_tc;
		private System.Windows.Forms.Button btntc_Accept;
		private System.Windows.Forms.Button btntc_Cancel;
		private System.Windows.Forms.RadioButton rdbReduced;
		/// <summary>
		/// The table on screen; it is replaced on each layout switch, and Accept reads the current
		/// one.
		/// </summary>
		private System.Data.DataTable m_table;
		private System.ComponentModel.Container components = null;
		public FormTable(MELVAVANClass melvavan) {
            InitializeComponent();
			this.Tag = melvavan;
			TreeNode trnode = melvavan.SelectedNode;
			lbltc_compname.Text = trnode.Text;
			string []dims;
			MELVAVANScheme[] schemes;
			MELVAVANScheme scheme = null;
			MELVAVANTableClassify classify;

			// A classifier left on the node by an earlier opening is reused, with its edits and
			// layout.
			if(trnode.Tag != null) classify = (MELVAVANTableClassify)trnode.Tag;	// already done
			else{
				// Children are the inputs and the node itself is the output: two children "A" and
				// "B" give dims {"A","B",node text}, two input schemes taken from the children,
				// and result labels from the management default under Management or the general
				// default otherwise.
				if(trnode.Text=="Susceptibility" || trnode.Text=="Sensitivity" || trnode.Text=="Asset_Value" ||(trnode.Parent!=null && trnode.Parent.Text == "Management")){
					dims = new string[trnode.Nodes.Count+1];
					schemes = new MELVAVANScheme[ trnode.Nodes.Count];
					for(int i = 0; i < trnode.Nodes.Count; i++){
						dims[i]=trnode.Nodes[i].Text;
						// Every child node must carry an MELVAVANAttr in its Tag, or the cast throws.
						MELVAVANAttr att = (MELVAVANAttr)trnode.Nodes[i].Tag;
						scheme = melvavan.GetScheme(att.scheme);
						schemes[i] = scheme;
					}
					dims[trnode.Nodes.Count] = trnode.Text;
					if(trnode.Parent != null && trnode.Parent.Text == "Management") scheme = melvavan.GetScheme(melvavan.defaultMngtScheme);
					else scheme = melvavan.GetScheme(melvavan.defaultScheme);
					classify = new MELVAVANTableClassify(dims, schemes, scheme.Labels.ToArray(), true);
				}
				else{
					dims = new string[3];
					schemes = new MELVAVANScheme[2];
					// Fixed pairs of inputs: two schemes plus the node's own name as the output
					// dimension; the second input's scheme depends on which pair was chosen.
					if(trnode.Parent!=null && trnode.Parent.Text == "Likelihood" ){
						dims = new string[]{"Susceptibility","Management", "Likelihood"};
					}else if(trnode.Text == "Consequence"){
						dims = new string[]{"Sensitivity", "Asset_Value", "Consequence"};
					}else if(trnode.Text == "Risk"){
						dims = new string[]{"Likelihood", "Consequence", "Risk"};
					}else return;
					schemes[0] = melvavan.GetScheme(melvavan.defaultScheme);
					if(dims[1] == "Management") schemes[1] = melvavan.GetScheme(melvavan.defaultMngtScheme);
					else if(dims[1] == "Asset_Value") schemes[1] = melvavan.GetScheme("Default-Ascii");
					else schemes[1] = melvavan.GetScheme(melvavan.defaultScheme);
					scheme = melvavan.GetScheme(melvavan.defaultScheme);
					classify = new MELVAVANTableClassify(dims, schemes, scheme.Labels.ToArray(), true);
				}
				// Stored at once, so a classifier made here stays on the node even if the dialog
				// is then cancelled.
				trnode.Tag = classify;
			}
			if(classify.isReduced){
				this.rdbReduced.Text = "Minimise Table";
				this.rdbReduced.Checked = true;
			}
			else{
				this.rdbReduced.Text = "View Full Table";
				this.rdbReduced.Checked = false;
			}
			this.m_table = classify.PopulateDataTable();
			this.grid_tc.DataSource = m_table;
			CurrencyManager cm = (CurrencyManager)BindingContext[this.grid_tc.DataSource];
			// The result is the table's last column; a text-box style is built for it so that its
			// TextBox can be hooked below.
			PropertyDescriptor pd = cm.GetItemProperties()[m_table.Columns.Count-1];
			DataGridTextBoxColumn	dgcs_name = new DataGridTextBoxColumn(pd);
			grid_tc.TableStyles.Add(new DataGridTableStyle());
			grid_tc.TableStyles[0].GridColumnStyles.Add(dgcs_name);
			grid_tc.TableStyles[0].AllowSorting = false;
			// The cell being edited is covered by its column's text box, which takes the click
			// instead of the grid: a one-cell table's only cell is edited from the start.
			((DataGridTextBoxColumn)grid_tc.TableStyles[0].GridColumnStyles[m_table.Columns.Count-1]).TextBox.MouseDown += new MouseEventHandler(this.tboxResult_MouseDown);
		}
		protected override void Dispose(bool disposing){
			if(disposing){
				if (components != null) { 
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		void InitializeComponent() {
			this.lbltc_name = new System.Windows.Forms.Label();
			this.lbltc_compname = new System.Windows.Forms.Label();
			this.grid_tc = new System.Windows.Forms.DataGrid();
			this.btntc_Accept = new System.Windows.Forms.Button();
			this.btntc_Cancel = new System.Windows.Forms.Button();
			this.rdbReduced = new System.Windows.Forms.RadioButton();

			((System.ComponentModel.ISupportInitialize)(this.grid_tc)).BeginInit();
			this.SuspendLayout();

			this.lbltc_name.Location = new System.Drawing.Point(32, 32);
			this.lbltc_name.Name = "lbltc_name";
			this.lbltc_name.Size = new System.Drawing.Size(56, 16);
			this.lbltc_name.TabIndex = 0;
			this.lbltc_name.Text = "Name:";

			this.lbltc_compname.BackColor = System.Drawing.SystemColors.ControlLight;
			this.lbltc_compname.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbltc_compname.Location = new System.Drawing.Point(88, 24);
			this.lbltc_compname.Name = "lbltc_compname";
			this.lbltc_compname.Size = new System.Drawing.Size(184, 24);
			this.lbltc_compname.TabIndex = 1;
			this.lbltc_compname.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			this.grid_tc.AllowSorting = false;
			this.grid_tc.BackgroundColor = System.Drawing.SystemColors.ControlLight;
			this.grid_tc.CaptionBackColor = System.Drawing.SystemColors.ActiveBorder;
			this.grid_tc.CaptionVisible = false;
			this.grid_tc.DataMember = "";
			this.grid_tc.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.grid_tc.Location = new System.Drawing.Point(24, 104);
			this.grid_tc.Name = "grid_tc";
			this.grid_tc.PreferredColumnWidth = 80;
			this.grid_tc.ReadOnly = true;
			this.grid_tc.RowHeadersVisible = false;
			this.grid_tc.Size = new System.Drawing.Size(360, 288);
			this.grid_tc.TabIndex = 2;
			this.grid_tc.MouseDown +=  new MouseEventHandler(this.grid_tc_MouseDown);

			this.btntc_Accept.Location = new System.Drawing.Point(24, 408);
			this.btntc_Accept.Name = "btntc_Accept";
            this.btntc_Accept.Size = new System.Drawing.Size(64, 24);
			this.btntc_Accept.TabIndex = 3;
			this.btntc_Accept.Text = "Accept";
			this.btntc_Accept.Click += new EventHandler(this.btntc_Accept_Click);

			this.btntc_Cancel.Location = new System.Drawing.Point(312, 408);
			this.btntc_Cancel.Name = "btntc_Cancel";
			this.btntc_Cancel.Size = new System.Drawing.Size(72, 24);
			this.btntc_Cancel.TabIndex = 4;
			this.btntc_Cancel.Text = "Cancel";
			this.btntc_Cancel.Click += new EventHandler(this.btntc_Cancel_Click);

			this.rdbReduced.AutoCheck = false;
			this.rdbReduced.Checked = true;
			this.rdbReduced.Location = new System.Drawing.Point(32, 64);
			this.rdbReduced.Name = "rdbReduced";
			this.rdbReduced.Size = new System.Drawing.Size(168, 24);
			this.rdbReduced.TabIndex = 5;
			this.rdbReduced.TabStop = true;
			this.rdbReduced.Text = "Minimise Table";
			this.rdbReduced.Click += new EventHandler(this.rdbReduced_Click);

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(408, 454);
			this.Controls.Add(this.btntc_Cancel);
			this.Controls.Add(this.btntc_Accept);
			this.Controls.Add(this.grid_tc);
			this.Controls.Add(this.lbltc_compname);
			this.Controls.Add(this.lbltc_name);
			this.Controls.Add(this.rdbReduced);
			this.Name = "FormTable";
			this.Text = "MELVAVAN Table";
			
			((System.ComponentModel.ISupportInitialize)(this.grid_tc)).EndInit();
			this.ResumeLayout(false);
		}
		private void grid_tc_MouseDown(object sender, MouseEventArgs e){
            MELVAVANClass melvavan = (MELVAVANClass)this.Tag;
			DataGrid dg = (DataGrid) sender;
			DataTable table = (DataTable)dg.DataSource;
			DataGrid.HitTestInfo hit = dg.HitTest(e.X, e.Y);
			// Only cells of the result column react; the input columns stay read-only.
			if(hit.Type == DataGrid.HitTestType.Cell && hit.Column == table.Columns.Count - 1) {
				// on the result column, display a combobox to edit the value; the one shown
				// before is disposed, which also takes it off its text box.
				if(cbox_tc != null) cbox_tc.Dispose();
				cbox_tc = new ComboBox();
				cbox_tc.Cursor = Cursors.Arrow;
				cbox_tc.DropDownStyle = ComboBoxStyle.DropDown;
				cbox_tc.Dock = DockStyle.Fill;
				// Result states come from the management default scheme under Management,
				// otherwise from the general default, as in the constructor.
				if(melvavan.SelectedNode.Parent!=null && melvavan.SelectedNode.Parent.Text=="Management"){
					MELVAVANScheme scheme = melvavan.GetScheme(melvavan.defaultMngtScheme);
					cbox_tc.Items.AddRange(scheme.States.ToArray());
				}else{
					MELVAVANScheme scheme = melvavan.GetScheme(melvavan.defaultScheme);
					cbox_tc.Items.AddRange(scheme.States.ToArray());
				}
				cbox_tc.SelectedIndexChanged += new EventHandler(datacomboCtl_SelectedIndexChanged);
				DataGridTextBoxColumn dgcs = (DataGridTextBoxColumn)dg.TableStyles[0].GridColumnStyles[table.Columns.Count-1];
				// Docked to fill the column's edit box, the combo covers the current cell;
				// datacomboCtl_SelectedIndexChanged relies on this combo, text box and grid parent
				// chain.
				dgcs.TextBox.Controls.Add(cbox_tc);
			}
		}
		/// <summary>
		/// A click on the result column's text box is handed to grid_tc_MouseDown at the grid's
		/// coordinates.
		/// </summary>
		private void tboxResult_MouseDown(object sender, MouseEventArgs e){
			Control box = (Control)sender;
			// Text-box coordinates become grid coordinates: a box at (240, 40) clicked at (5, 3)
			// gives (245, 43), which hits the same cell.
			grid_tc_MouseDown(grid_tc, new MouseEventArgs(e.Button, e.Clicks, box.Left + e.X, box.Top + e.Y, e.Delta));
		}
		private void datacomboCtl_SelectedIndexChanged(object sender, EventArgs e) {
			ComboBox cbo = (ComboBox)sender;
			// Walks up from the combo to its edit box and then to the grid, so the combo must be
			// hosted as grid_tc_MouseDown does.
			DataGridTextBox box  = (DataGridTextBox) cbo.Parent;
			DataGrid dg = (DataGrid) box.Parent;
			DataTable table = (DataTable)dg.DataSource;
			// Grid and column are read-only so only the combo can change results; both are lifted
			// just for this write and restored afterwards.
			dg.ReadOnly = false;
			table.Columns[dg.CurrentCell.ColumnNumber].ReadOnly = false;
			// The value goes into the grid's current cell, the one whose edit box hosts the combo.
			table.Rows[dg.CurrentCell.RowNumber][dg.CurrentCell.ColumnNumber] = cbo.Items[cbo.SelectedIndex];
			table.Columns[dg.CurrentCell.ColumnNumber].ReadOnly = true;
			dg.ReadOnly = true;
		}
		private void btntc_Cancel_Click(object sender, EventArgs e) {
			Close();
		}
		private void btntc_Accept_Click(object sender, EventArgs e) {
            MELVAVANClass melvavan = (MELVAVANClass)this.Tag;
			MELVAVANTableClassify classify = (MELVAVANTableClassify)melvavan.SelectedNode.Tag;
			// Edits live only in m_table until this call copies them into the classifier on the
			// node.
			classify.UpdateFromDataTable(this.m_table);
			Close();
		}
		/// <summary>
		/// AutoCheck is off, and each branch sets Checked to match the table. Each branch first saves
		/// the current grid into the classifier, then rebuilds the table in the other layout.
		/// </summary>
		private void rdbReduced_Click(object sender, EventArgs e) {
            MELVAVANClass melvavan = (MELVAVANClass)this.Tag;
			// The table's own flag is read, since Mono flips Checked before Click even with
			// AutoCheck off.
			if(((MELVAVANTableClassify)melvavan.SelectedNode.Tag).isReduced) {
				// Now it is reduced. Switch to the full table.
				MELVAVANTableClassify classify = (MELVAVANTableClassify)melvavan.SelectedNode.Tag;
				// Saving first keeps edits made in the current layout; rebuilding from the
				// classifier would otherwise drop them.
				classify.UpdateFromDataTable(this.m_table);
				this.rdbReduced.Text = "Use expanded states";
				this.rdbReduced.Checked = false;
				classify.isReduced = false;
				// Called after isReduced changes, before the table is rebuilt in the new layout.
				classify.ReducedKeyIndices();
				this.m_table = classify.PopulateDataTable();
				this.grid_tc.DataSource = m_table;
				this.grid_tc.Refresh();
			}
			else {
				// Not reduced now. Ask to make it reduced:
				DialogResult result = MessageBox.Show("Using minimal states changes some values, do you want to proceed...", "Classify Table", MessageBoxButtons.YesNo);
				if(result == DialogResult.Yes) {
					MELVAVANTableClassify classify = (MELVAVANTableClassify)melvavan.SelectedNode.Tag;
					classify.UpdateFromDataTable(this.m_table);
					this.rdbReduced.Text = "Use minimal states";
					this.rdbReduced.Checked = true;
					classify.isReduced = true;
					classify.ReducedKeyIndices();
					this.m_table = classify.PopulateDataTable();
					this.grid_tc.DataSource = m_table;
					this.grid_tc.Refresh();
				}
			}
		}
	}
}
