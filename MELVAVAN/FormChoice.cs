/*
 * Lets the user pick one field of the layer being classified and then one of that field's distinct
 * values. The constructor lists every field name in cboxAttr. Selecting index 0 fills cboxValue
 * through cboxAttr_SelectedIndexChanged, which queries the workspace for distinct values. Apply
 * and Cancel only set DialogResult, and the caller reads the public combo boxes afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;


namespace MELVAVAN
{
	public class FormChoice : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnChoice_Cancel;
		private System.Windows.Forms.Label lblAttr;
		public System.Windows.Forms.ComboBox cboxValue;
		public System.Windows.Forms.ComboBox cboxAttr;
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.Button btnchoice_Apply;

		private System.ComponentModel.Container components;

		public FormChoice(MELVAVANClass melvavan)
		{
			components = null;
			
			//Saving reference to MELVAVANClass object
			this.Tag = melvavan;

			//Populate list of fields in class being classified
			//with fields in feature class
			InitializeComponent();
			IDisplayTable displayTable = (IDisplayTable)melvavan.classifyLayer;
			ITable table = displayTable.DisplayTable;

			for(int i = 0; i < table.Fields.FieldCount; i++)
				cboxAttr.Items.Add(table.Fields.get_Field(i).Name);
			// At least one field must exist, since index 0 is selected here to fill the values for
			// the first field.
			cboxAttr.SelectedIndex = 0;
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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.btnchoice_Apply = new System.Windows.Forms.Button();
			this.btnChoice_Cancel = new System.Windows.Forms.Button();
			this.lblAttr = new System.Windows.Forms.Label();
			this.cboxValue = new System.Windows.Forms.ComboBox();
			this.cboxAttr = new System.Windows.Forms.ComboBox();
			this.lblValue = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btnchoice_Apply
			// 
			this.btnchoice_Apply.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnchoice_Apply.Location = new System.Drawing.Point(136, 136);
			this.btnchoice_Apply.Name = "btnchoice_Apply";
			this.btnchoice_Apply.Size = new System.Drawing.Size(64, 24);
			this.btnchoice_Apply.TabIndex = 1;
			this.btnchoice_Apply.Text = "Apply";
			// 
			// btnChoice_Cancel
			// 
			this.btnChoice_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnChoice_Cancel.Location = new System.Drawing.Point(232, 136);
			this.btnChoice_Cancel.Name = "btnChoice_Cancel";
			this.btnChoice_Cancel.Size = new System.Drawing.Size(56, 24);
			this.btnChoice_Cancel.TabIndex = 2;
			this.btnChoice_Cancel.Text = "Cancel";
			// 
			// lblAttr
			// 
			this.lblAttr.Location = new System.Drawing.Point(16, 24);
			this.lblAttr.Name = "lblAttr";
			this.lblAttr.Size = new System.Drawing.Size(88, 16);
			this.lblAttr.TabIndex = 3;
			this.lblAttr.Text = "Select attribute:";
			// 
			// cboxValue
			// 
			this.cboxValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxValue.Location = new System.Drawing.Point(112, 80);
			this.cboxValue.Name = "cboxValue";
			this.cboxValue.Size = new System.Drawing.Size(184, 21);
			this.cboxValue.TabIndex = 17;
			// 
			// cboxAttr
			// 
			this.cboxAttr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxAttr.Location = new System.Drawing.Point(112, 24);
			this.cboxAttr.Name = "cboxAttr";
			this.cboxAttr.Size = new System.Drawing.Size(184, 21);
			this.cboxAttr.TabIndex = 16;
			this.cboxAttr.SelectedIndexChanged += new System.EventHandler(this.cboxAttr_SelectedIndexChanged);
			// 
			// lblValue
			// 
			this.lblValue.Location = new System.Drawing.Point(16, 80);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(88, 16);
			this.lblValue.TabIndex = 19;
			this.lblValue.Text = "Select value:";
			// 
			// FormChoice
			// 
			this.AcceptButton = this.btnchoice_Apply;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnChoice_Cancel;
			this.ClientSize = new System.Drawing.Size(310, 182);
			this.Controls.Add(this.lblValue);
			this.Controls.Add(this.cboxValue);
			this.Controls.Add(this.cboxAttr);
			this.Controls.Add(this.lblAttr);
			this.Controls.Add(this.btnChoice_Cancel);
			this.Controls.Add(this.btnchoice_Apply);
			this.Name = "FormChoice";
			this.Text = "Select land use for Asset Value";
			this.ResumeLayout(false);
		}
		#endregion

		private void cboxAttr_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan = (MELVAVANClass)this.Tag;

			IDisplayTable displayTable = (IDisplayTable)melvavan.classifyLayer;
			ITable table = displayTable.DisplayTable;
			IDataset tableDS = (IDataset)table;
			IFeatureWorkspace wSpace = (IFeatureWorkspace)tableDS.Workspace;
			IQueryDef qDef = wSpace.CreateQueryDef();
			qDef.Tables = tableDS.Name;
			// The query returns a single column of distinct values, which is why only get_Value(0)
			// is read.
			qDef.SubFields = "DISTINCT(" + cboxAttr.Text + ")";

			//How to get to unique values of the table
			ICursor curTable;
			curTable = qDef.Evaluate();

			IRow rTable;
			rTable = curTable.NextRow();
			int i = 0;
			cboxValue.Items.Clear();
			while(rTable != null)
			{
				//Don't need more that 20 items in comboBox
				if(i++ >= 20)
				{
					MessageBox.Show("Over 20 unique values, truncated domain list to first 20...");
					break;
				}
				else
				{
					cboxValue.Items.Add(rTable.get_Value(0));
					rTable = curTable.NextRow();
				}
			}
		}


	}
}
