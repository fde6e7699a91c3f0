using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using ESRI.ArcGIS.Geodatabase;

namespace MELVAVAN
{
	/// <summary>
	/// Summary description for FormAddAttr.
	/// </summary>
	public class FormAddAttr : System.Windows.Forms.Form
	{
		DataTable datatable_mixed;
		DataColumn State;
		DataColumn Percentage;
		private System.Windows.Forms.ComboBox cboxScheme;
		private System.Windows.Forms.Label lblScheme;
		private System.Windows.Forms.TextBox tboxName;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblField;
		private System.Windows.Forms.ComboBox cboxField;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnApply;
		private System.ComponentModel.Container components = null;
		private bool isUpdate = false;

		/// <summary>
		/// Builds the add/edit attribute dialog. The MELVAVANClass passed in is kept in Tag so the
		/// Apply handler can reach it; melvavan.SelectedNode and melvavan.classifyLayer must be non-null
		/// here.
		/// </summary>
		public FormAddAttr(MELVAVANClass melvavan)
		{
			// set Tag
			this.Tag = melvavan;
			// set controls
			InitializeComponent();
			// fill in default/current values
			cboxScheme.Items.Clear();
			// Schemes are listed in the same order as melvavan.schemes, so a combo index is also an
			// index into melvavan.schemes when Apply is pressed.
			for(int i = 0; i < melvavan.schemes.Count; i++)
			{
				MELVAVANScheme ls = (MELVAVANScheme)melvavan.schemes[i];
				cboxScheme.Items.Add(ls.name);
			}
			// Edit mode only when the selected tree node already holds an MELVAVANAttr; any other node
			// means a new attribute is added.
			if(melvavan.SelectedNode.Tag != null && melvavan.SelectedNode.Tag is MELVAVANAttr)
				isUpdate = true;

			// add all fields which are not of type geometry or object id
			cboxField.Items.Clear();
			// Geometry and object-id fields are left out, so combo positions do not line up with
			// field indexes; Apply looks the field up again by name.
			for(int i = 0; i < melvavan.classifyLayer.FeatureClass.Fields.FieldCount; i++)
			{														
				if( melvavan.classifyLayer.FeatureClass.Fields.get_Field(i).Type != esriFieldType.esriFieldTypeGeometry &&
					melvavan.classifyLayer.FeatureClass.Fields.get_Field(i).Type != esriFieldType.esriFieldTypeOID)
						cboxField.Items.Add(melvavan.classifyLayer.FeatureClass.Fields.get_Field(i).Name);
			}
			
			// add items to update/add dependent on this
			if( isUpdate == true )
			{
				MELVAVANAttr a = (MELVAVANAttr)melvavan.SelectedNode.Tag;
				this.tboxName.Text = a.name;
				// IndexOf returns -1 if the stored scheme or field name is no longer listed, which
				// leaves that combo with no selection.
				this.cboxScheme.SelectedIndex = this.cboxScheme.Items.IndexOf(a.scheme);				
				this.cboxField.SelectedIndex = this.cboxField.Items.IndexOf(a.field);
			}
			else // default
			{				
				// Index 0 throws if the layer has no eligible field or there are no schemes.
				this.cboxField.SelectedIndex = 0;				
				this.cboxScheme.SelectedIndex = 0;				
			}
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
			this.lblName = new System.Windows.Forms.Label();
			this.tboxName = new System.Windows.Forms.TextBox();
			this.lblField = new System.Windows.Forms.Label();
			this.cboxField = new System.Windows.Forms.ComboBox();
			this.lblScheme = new System.Windows.Forms.Label();
			this.cboxScheme = new System.Windows.Forms.ComboBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.datatable_mixed = new System.Data.DataTable();
			this.State = new System.Data.DataColumn();
			this.Percentage = new System.Data.DataColumn();
			((System.ComponentModel.ISupportInitialize)(this.datatable_mixed)).BeginInit();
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
			// 
			// lblField
			// 
			this.lblField.Location = new System.Drawing.Point(24, 122);
			this.lblField.Name = "lblField";
			this.lblField.Size = new System.Drawing.Size(72, 22);
			this.lblField.TabIndex = 4;
			this.lblField.Text = "Select Field:";
			// 
			// cboxField
			// 
			this.cboxField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxField.Location = new System.Drawing.Point(112, 121);
			this.cboxField.Name = "cboxField";
			this.cboxField.Size = new System.Drawing.Size(184, 21);
			this.cboxField.TabIndex = 5;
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
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(232, 176);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(56, 24);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(112, 176);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(64, 24);
			this.btnApply.TabIndex = 9;
			this.btnApply.Text = "Apply";
			this.btnApply.Click += new System.EventHandler(this.btnattr_accept_Click);
			// 
			// datatable_mixed
			// 
			this.datatable_mixed.Columns.AddRange(new System.Data.DataColumn[] {
																				   this.State,
																				   this.Percentage});
			// 
			// State
			// 
			this.State.ColumnName = "State";
			this.State.ReadOnly = true;
			// 
			// Percentage
			// 
			this.Percentage.ColumnName = "Percentage";
			this.Percentage.DataType = typeof(int);
			// 
			// FormAddAttr
			// 
			this.AcceptButton = this.btnApply;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(314, 224);
			this.Controls.Add(this.tboxName);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.cboxScheme);
			this.Controls.Add(this.lblScheme);
			this.Controls.Add(this.cboxField);
			this.Controls.Add(this.lblField);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormAddAttr";
			this.Text = "Add Attribute";
			((System.ComponentModel.ISupportInitialize)(this.datatable_mixed)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Checks the name, the field and the scheme match before writing anything, so a failed
		/// check leaves an edited attribute untouched.
		/// </summary>
		private void btnattr_accept_Click(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan = (MELVAVANClass)this.Tag;

			// if checks succesful add new attribute
			MELVAVANAttr attr;
			// In edit mode the existing object is changed in place rather than replaced.
			if( isUpdate == true )
				attr = (MELVAVANAttr)melvavan.SelectedNode.Tag;
			else
				attr = new MELVAVANAttr();

			// check valid name
			string exp = "";
			if( attr.ValidName(tboxName.Text, ref exp) == false)
			{
				MessageBox.Show(exp, "MELVAVAN Attribute");
				return;
			}
			if(cboxField.SelectedIndex == -1)
			{
				MessageBox.Show("Please select a field...", "MELVAVAN Attribute");
				return;
			}
			if(cboxScheme.SelectedIndex == -1)
			{
				MessageBox.Show("Please select a scheme...", "MELVAVAN Attribute");
				return;
			}
			// check if chosen field belongs to chosen scheme
			MELVAVANScheme s = (MELVAVANScheme)melvavan.schemes[cboxScheme.SelectedIndex];
			if( s.validateShallow( (ITable)melvavan.classifyLayer.FeatureClass, melvavan.classifyLayer.FeatureClass.Fields.FindField( (string)cboxField.SelectedItem ) ) == false)
			{
				MessageBox.Show("Attributes entries do not belong to selected scheme, change attribute or select right scheme...", "MELVAVAN Attribute");				
				return;
			}

			// else update attribute
			attr.name   = tboxName.Text;			
			attr.field  = cboxField.Text;
			attr.scheme = cboxScheme.Text;

			// The flag tells AddAttr whether to add a new attribute or update the existing one.
			melvavan.AddAttr(attr, isUpdate);
			melvavan.components.Refresh();
			Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
