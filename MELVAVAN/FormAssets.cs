/*
 * Shows the economic, environmental and social asset tables of the selected tree node's
 * MELVAVANAssets in three read-only grids, and lets the user set one influence weight per
 * category. The constructor loads the saved weights and the tables, then builds two combo boxes
 * that are not placed on the form. A mouse-down on a grid cell hosts one of these combo boxes
 * inside that cell's text box, and picking an item writes it into the bound DataTable. Changing
 * any weight redraws the pie chart of relative influence. Accept writes the weights and the three
 * tables back through UpdateTables before closing, while Cancel only closes.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

namespace MELVAVAN
{
	/// <summary>
	/// Dialog for the assets of the tree node selected in MELVAVANClass. Only Accept calls UpdateTables
	/// and copies the weights back to the node's MELVAVANAssets.
	/// </summary>
	public class FormAssets : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabsAssets;
		private System.Windows.Forms.TabPage tabEcon;
		private System.Windows.Forms.TabPage tabEnviro;
		private System.Windows.Forms.TabPage tabSocial;
		private System.Windows.Forms.DataGrid gridEcon;
		private System.Windows.Forms.DataGrid gridEnviro;
		private System.Windows.Forms.DataGrid gridSocial;
		private System.Windows.Forms.ComboBox gridcb_val;
		private System.Windows.Forms.ComboBox gridcb_inf;
		private System.Windows.Forms.Button btnassets_Accept;
		private System.Windows.Forms.Button btnassets_Cancel;
		private System.Windows.Forms.ComboBox cboxWghtSocial;
		private System.Windows.Forms.Label lblWghtSocial;
		private System.Windows.Forms.Label lblWghtEnviron;
		private System.Windows.Forms.ComboBox cboxWghtEnviron;
		private System.Windows.Forms.Label lblWghtEcon;
		private System.Windows.Forms.ComboBox cboxWghtEcon;
		private PercentChart weightChart;
		private System.ComponentModel.Container components = null;

		//global variable
		private TreeNode treenode_ta = null;

		public FormAssets(MELVAVANClass melvavan)
		{
			InitializeComponent();

			//Saving reference to the Treenode that is assets
			treenode_ta = melvavan.SelectedNode;
			// The node's Tag must hold a MELVAVANAssets, because the cast throws otherwise;
			// PopulateTables and the Accept handler read the same Tag again.
			MELVAVANAssets lumi_ta = (MELVAVANAssets)treenode_ta.Tag;

			//Initializing the user interface
			cboxWghtEcon.SelectedItem = lumi_ta.wghtEcon;
			cboxWghtEnviron.SelectedItem = lumi_ta.wghtEnviro;
			cboxWghtSocial.SelectedItem = lumi_ta.wghtSocial;

			//Chart is drawn without outline
			weightChart.ChartOutline = false;

			//Populating the data into the datagrids
			PopulateTables();
			
			//Initialize ComboBox
			//User can select value
				this.gridcb_val = new System.Windows.Forms.ComboBox();
				this.gridcb_val.Cursor = System.Windows.Forms.Cursors.Arrow;
				this.gridcb_val.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
				this.gridcb_val.Dock = System.Windows.Forms.DockStyle.Fill;
				this.gridcb_val.Items.AddRange(new object[3] {"Low", "Moderate", "High"});
				this.gridcb_val.SelectedIndexChanged += new System.EventHandler(datacomboCtl_SelectedIndexChanged);

			//User can select influence
				this.gridcb_inf = new System.Windows.Forms.ComboBox();
				this.gridcb_inf.Cursor = System.Windows.Forms.Cursors.Arrow;
				this.gridcb_inf.Font = new System.Drawing.Font(this.gridcb_inf.Font, this.gridcb_inf.Font.Style | System.Drawing.FontStyle.Italic);
				this.gridcb_inf.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
				this.gridcb_inf.Dock = System.Windows.Forms.DockStyle.Fill;
				// Row 0 of each table offers the node's own rank list, while every other row uses
				// the fixed Low/Moderate/High scale above.
				this.gridcb_inf.Items.AddRange(lumi_ta.ranks);
				this.gridcb_inf.SelectedIndexChanged += new System.EventHandler(datacomboCtl_SelectedIndexChanged);

		}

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

		private void PopulateTables()
		{
			MELVAVANAssets lumi_ta = (MELVAVANAssets)treenode_ta.Tag;
			this.gridEcon.DataSource = lumi_ta.PopulateEconomicTable();
			this.gridEnviro.DataSource = lumi_ta.PopulateEnvironmentalTable();
			this.gridSocial.DataSource = lumi_ta.PopulateSocialTable();
			DataGridTextBoxColumn col = new DataGridTextBoxColumn();

			//Econ        
			this.gridEcon.TableStyles.Add(new DataGridTableStyle());
			this.gridEcon.TableStyles[0].AllowSorting = false;
			this.gridEcon.TableStyles[0].GridColumnStyles.Add(col);

			//Enviro        
			this.gridEnviro.TableStyles.Add(new DataGridTableStyle());
			this.gridEnviro.TableStyles[0].AllowSorting = false;
			this.gridEnviro.TableStyles[0].GridColumnStyles.Add(col);
        
			//Social
			this.gridSocial.TableStyles.Add(new DataGridTableStyle());
			this.gridSocial.TableStyles[0].AllowSorting = false;
			this.gridSocial.TableStyles[0].GridColumnStyles.Add(col);

		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.tabsAssets = new System.Windows.Forms.TabControl();
			this.tabEcon = new System.Windows.Forms.TabPage();
			this.lblWghtEcon = new System.Windows.Forms.Label();
			this.cboxWghtEcon = new System.Windows.Forms.ComboBox();
			this.gridEcon = new System.Windows.Forms.DataGrid();
			this.tabEnviro = new System.Windows.Forms.TabPage();
			this.lblWghtEnviron = new System.Windows.Forms.Label();
			this.cboxWghtEnviron = new System.Windows.Forms.ComboBox();
			this.gridEnviro = new System.Windows.Forms.DataGrid();
			this.tabSocial = new System.Windows.Forms.TabPage();
			this.gridSocial = new System.Windows.Forms.DataGrid();
			this.lblWghtSocial = new System.Windows.Forms.Label();
			this.cboxWghtSocial = new System.Windows.Forms.ComboBox();
			this.btnassets_Accept = new System.Windows.Forms.Button();
			this.btnassets_Cancel = new System.Windows.Forms.Button();
			this.weightChart = new MELVAVAN.PercentChart();
			this.tabsAssets.SuspendLayout();
			this.tabEcon.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridEcon)).BeginInit();
			this.tabEnviro.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridEnviro)).BeginInit();
			this.tabSocial.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridSocial)).BeginInit();
			this.SuspendLayout();
			// 
			// tabsAssets
			// 
			this.tabsAssets.Controls.Add(this.tabEcon);
			this.tabsAssets.Controls.Add(this.tabEnviro);
			this.tabsAssets.Controls.Add(this.tabSocial);
			this.tabsAssets.Dock = System.Windows.Forms.DockStyle.Top;
			this.tabsAssets.Location = new System.Drawing.Point(0, 0);
			this.tabsAssets.Name = "tabsAssets";
			this.tabsAssets.SelectedIndex = 0;
			this.tabsAssets.Size = new System.Drawing.Size(576, 224);
			this.tabsAssets.TabIndex = 1;
			// 
			// tabEcon
			// 
			this.tabEcon.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.tabEcon.Controls.Add(this.lblWghtEcon);
			this.tabEcon.Controls.Add(this.cboxWghtEcon);
			this.tabEcon.Controls.Add(this.gridEcon);
			this.tabEcon.Location = new System.Drawing.Point(4, 22);
			this.tabEcon.Name = "tabEcon";
			this.tabEcon.Size = new System.Drawing.Size(568, 198);
			this.tabEcon.TabIndex = 0;
			this.tabEcon.Text = "Economic";
			// 
			// lblWghtEcon
			// 
			this.lblWghtEcon.Location = new System.Drawing.Point(328, 160);
			this.lblWghtEcon.Name = "lblWghtEcon";
			this.lblWghtEcon.Size = new System.Drawing.Size(112, 16);
			this.lblWghtEcon.TabIndex = 9;
			this.lblWghtEcon.Text = "Influence Economic:";
			this.lblWghtEcon.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cboxWghtEcon
			// 
			this.cboxWghtEcon.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxWghtEcon.Items.AddRange(new object[] {
															  "Very strong",
															  "Strong",
															  "Medium",
															  "Weak",
															  "None"});
			this.cboxWghtEcon.Location = new System.Drawing.Point(456, 160);
			this.cboxWghtEcon.Name = "cboxWghtEcon";
			this.cboxWghtEcon.Size = new System.Drawing.Size(96, 21);
			this.cboxWghtEcon.TabIndex = 8;
			this.cboxWghtEcon.SelectedIndexChanged += new System.EventHandler(this.cboxWght_SelectedIndexChanged);
            // 
            // gridEcon
            // 
            this.gridEcon.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.gridEcon.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gridEcon.CaptionBackColor = System.Drawing.SystemColors.Control;
            this.gridEcon.DataMember = "";
            this.gridEcon.Dock = System.Windows.Forms.DockStyle.Top;
            this.gridEcon.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.gridEcon.Location = new System.Drawing.Point(0, 0);
            this.gridEcon.Name = "gridEcon";
            this.gridEcon.ReadOnly = true;
            this.gridEcon.RowHeadersVisible = false;
            this.gridEcon.Size = new System.Drawing.Size(564, 144);
            this.gridEcon.TabIndex = 0;
            this.gridEcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.assetTable_MouseDown);
            //
            // tabEnviro
            // 
            this.tabEnviro.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabEnviro.Controls.Add(this.lblWghtEnviron);
            this.tabEnviro.Controls.Add(this.cboxWghtEnviron);
            this.tabEnviro.Controls.Add(this.gridEnviro);
            this.tabEnviro.Location = new System.Drawing.Point(4, 22);
            this.tabEnviro.Name = "tabEnviro";
            this.tabEnviro.Size = new System.Drawing.Size(568, 198);
            this.tabEnviro.TabIndex = 1;
            this.tabEnviro.Text = "Environmental";
            // 
            // lblWghtEnviron
            // 
            this.lblWghtEnviron.Location = new System.Drawing.Point(304, 160);
            this.lblWghtEnviron.Name = "lblWghtEnviron";
            this.lblWghtEnviron.Size = new System.Drawing.Size(136, 16);
            this.lblWghtEnviron.TabIndex = 7;
            this.lblWghtEnviron.Text = "Influence Environmental:";
            this.lblWghtEnviron.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cboxWghtEnviron
            // 
            this.cboxWghtEnviron.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxWghtEnviron.Items.AddRange(new object[] {
                                                                 "Very strong",
                                                                 "Strong",
                                                                 "Medium",
                                                                 "Weak",
                                                                 "None"});
            this.cboxWghtEnviron.Location = new System.Drawing.Point(456, 160);
            this.cboxWghtEnviron.Name = "cboxWghtEnviron";
            this.cboxWghtEnviron.Size = new System.Drawing.Size(96, 21);
            this.cboxWghtEnviron.TabIndex = 6;
            this.cboxWghtEnviron.SelectedIndexChanged += new System.EventHandler(this.cboxWght_SelectedIndexChanged);
            // 
            // gridEnviro
            // 
            this.gridEnviro.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.gridEnviro.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gridEnviro.CaptionBackColor = System.Drawing.SystemColors.Control;
            this.gridEnviro.DataMember = "";
            this.gridEnviro.Dock = System.Windows.Forms.DockStyle.Top;
            this.gridEnviro.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.gridEnviro.Location = new System.Drawing.Point(0, 0);
            this.gridEnviro.Name = "gridEnviro";
            this.gridEnviro.ReadOnly = true;
            this.gridEnviro.RowHeadersVisible = false;
            this.gridEnviro.Size = new System.Drawing.Size(564, 140);
            this.gridEnviro.TabIndex = 1;
            this.gridEnviro.MouseDown += new System.Windows.Forms.MouseEventHandler(this.assetTable_MouseDown);
            // 
            // tabSocial
            // 
            this.tabSocial.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tabSocial.Controls.Add(this.gridSocial);
            this.tabSocial.Controls.Add(this.lblWghtSocial);
            this.tabSocial.Controls.Add(this.cboxWghtSocial);
            this.tabSocial.Location = new System.Drawing.Point(4, 22);
            this.tabSocial.Name = "tabSocial";
            this.tabSocial.Size = new System.Drawing.Size(568, 198);
            this.tabSocial.TabIndex = 2;
            this.tabSocial.Text = "Social";
            // 
            // gridSocial
            // 
            this.gridSocial.AllowSorting = false;
            this.gridSocial.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.gridSocial.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gridSocial.CaptionBackColor = System.Drawing.SystemColors.ActiveBorder;
            this.gridSocial.CaptionVisible = false;
            this.gridSocial.DataMember = "";
            this.gridSocial.Dock = System.Windows.Forms.DockStyle.Top;
            this.gridSocial.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.gridSocial.Location = new System.Drawing.Point(0, 0);
            this.gridSocial.Name = "gridSocial";
            this.gridSocial.PreferredColumnWidth = 80;
            this.gridSocial.ReadOnly = true;
            this.gridSocial.RowHeadersVisible = false;
            this.gridSocial.Size = new System.Drawing.Size(564, 140);
            this.gridSocial.TabIndex = 3;
            this.gridSocial.MouseDown += new System.Windows.Forms.MouseEventHandler(this.assetTable_MouseDown);
            // 
            // lblWghtSocial
            // 
            this.lblWghtSocial.Location = new System.Drawing.Point(352, 160);
            this.lblWghtSocial.Name = "lblWghtSocial";
            this.lblWghtSocial.Size = new System.Drawing.Size(88, 16);
            this.lblWghtSocial.TabIndex = 5;
            this.lblWghtSocial.Text = "Influence Social:";
            this.lblWghtSocial.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cboxWghtSocial
            // 
            this.cboxWghtSocial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxWghtSocial.Items.AddRange(new object[] {
                                                                "Very strong",
                                                                "Strong",
                                                                "Medium",
                                                                "Weak",
                                                                "None"});
            this.cboxWghtSocial.Location = new System.Drawing.Point(456, 160);
            this.cboxWghtSocial.Name = "cboxWghtSocial";
            this.cboxWghtSocial.Size = new System.Drawing.Size(96, 21);
            this.cboxWghtSocial.TabIndex = 4;
            this.cboxWghtSocial.SelectedIndexChanged += new System.EventHandler(this.cboxWght_SelectedIndexChanged);
			// 
			// btnassets_Accept
			// 
			this.btnassets_Accept.Location = new System.Drawing.Point(24, 248);
			this.btnassets_Accept.Name = "btnassets_Accept";
			this.btnassets_Accept.Size = new System.Drawing.Size(72, 24);
			this.btnassets_Accept.TabIndex = 2;
			this.btnassets_Accept.Text = "Accept";
			this.btnassets_Accept.Click += new System.EventHandler(this.btnassets_Accept_Click);
			// 
			// btnassets_Cancel
			// 
			this.btnassets_Cancel.Location = new System.Drawing.Point(120, 248);
			this.btnassets_Cancel.Name = "btnassets_Cancel";
			this.btnassets_Cancel.Size = new System.Drawing.Size(64, 24);
			this.btnassets_Cancel.TabIndex = 3;
			this.btnassets_Cancel.Text = "Cancel";
			this.btnassets_Cancel.Click += new System.EventHandler(this.btnassets_Cancel_Click);
			// 
			// weightChart
			// 
			this.weightChart.Location = new System.Drawing.Point(352, 232);
			this.weightChart.Name = "weightChart";
			this.weightChart.Size = new System.Drawing.Size(208, 56);
			this.weightChart.TabIndex = 4;
			// 
			// FormAssets
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(576, 294);
			this.Controls.Add(this.weightChart);
			this.Controls.Add(this.btnassets_Cancel);
			this.Controls.Add(this.btnassets_Accept);
			this.Controls.Add(this.tabsAssets);
			this.Name = "FormAssets";
			this.Text = "Assets";
			this.tabsAssets.ResumeLayout(false);
			this.tabEcon.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridEcon)).EndInit();
			this.tabEnviro.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridEnviro)).EndInit();
			this.tabSocial.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridSocial)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Column 0 holds descriptions and is never edited; in any other cell, the previous editor
		/// is removed before one combo box is docked into the column's text box.
		/// </summary>
		private void assetTable_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DataGrid dg = (DataGrid)sender;
			DataGrid.HitTestInfo hit;
			DataGridTableStyle myStyle;
			DataGridTextBoxColumn tboxCol;
			int x = e.X, y = e.Y;
			hit = dg.HitTest(x, y);

			// if this is in a cell other than the first column (description)
			if (hit.Type == DataGrid.HitTestType.Cell &&
				hit.Column > 0)
			{
				myStyle = dg.TableStyles[0];
				tboxCol = (DataGridTextBoxColumn)(myStyle.GridColumnStyles[hit.Column]);
				tboxCol.TextBox.Controls.Clear();
				if(hit.Row == 0)
				{
					// Clearing the selection first makes the change handler ignore this reset, and
					// it lets choosing the same item as before still raise a change.
					gridcb_inf.SelectedIndex=-1;
					tboxCol.TextBox.Controls.Add(gridcb_inf);
				}
				else if(hit.Column > 0)
				{
					gridcb_val.SelectedIndex=-1;
					tboxCol.TextBox.Controls.Add(gridcb_val);
				}

			}
		}

		private void datacomboCtl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ComboBox comboCtl = (ComboBox)sender;
			if(comboCtl.SelectedIndex == -1)
				return;
			// The combo box sits inside the DataGridTextBox, which sits inside the grid, so two
			// Parent steps reach the DataGrid whose DataSource is the DataTable.
			DataGridTextBox textBoxCtl = (DataGridTextBox)comboCtl.Parent;
			DataGrid dataCtl = (DataGrid)textBoxCtl.Parent;
			DataTable dataTable = (DataTable)dataCtl.DataSource;
			// The grid and column are made writable only around the single assignment, so typing
			// into cells stays blocked.
			dataCtl.ReadOnly = false;
			dataTable.Columns[dataCtl.CurrentCell.ColumnNumber].ReadOnly = false;
			dataTable.Rows[dataCtl.CurrentCell.RowNumber][dataCtl.CurrentCell.ColumnNumber] = comboCtl.Items[comboCtl.SelectedIndex];
			dataTable.Columns[dataCtl.CurrentCell.ColumnNumber].ReadOnly = true;
			dataCtl.ReadOnly = true;
		}

		private void btnassets_Accept_Click(object sender, System.EventArgs e)
		{
			MELVAVANAssets lumi_ta = (MELVAVANAssets)treenode_ta.Tag;
			lumi_ta.wghtEcon = (string)cboxWghtEcon.SelectedItem;
			lumi_ta.wghtEnviro = (string)cboxWghtEnviron.SelectedItem;
			lumi_ta.wghtSocial = (string)cboxWghtSocial.SelectedItem;
			// The grid DataSources are the tables returned by the Populate methods, now holding
			// the edits chosen in the cells.
			lumi_ta.UpdateTables((DataTable)gridEcon.DataSource,(DataTable)gridEnviro.DataSource, (DataTable)gridSocial.DataSource);
			this.Close();
		}

		private void btnassets_Cancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void cboxWght_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//Calculate pie chart to summarize proportion of influence
			int maxWeight = cboxWghtEnviron.Items.Count - 1;
			weightChart.ChartData = new float[3];
			double total = maxWeight - cboxWghtEcon.SelectedIndex 
				+ maxWeight - cboxWghtEnviron.SelectedIndex
				+ maxWeight - cboxWghtSocial.SelectedIndex;
			weightChart.ChartData[0] = (float)((maxWeight - cboxWghtEcon.SelectedIndex)/total);
			weightChart.ChartData[1] = (float)((maxWeight - cboxWghtEnviron.SelectedIndex)/total);
			weightChart.ChartData[2] = (float)((maxWeight - cboxWghtSocial.SelectedIndex)/total);

			weightChart.ChartLabels = new string[3];
			weightChart.ChartLabels[0] = "Economic";
			weightChart.ChartLabels[1] = "Environmental";
			weightChart.ChartLabels[2] = "Social";
			
			//Refresh chart
			weightChart.Parent.Refresh();
		}
	}
}
