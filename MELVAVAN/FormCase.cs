/*
 * Dialog that picks a personal-geodatabase feature layer from the map held in Tag, one of its
 * string fields, and some of that field's distinct values, and returns them in LanduseLayer,
 * LanduseField and LanduseAttributes. After construction the caller runs InitNew to offer the
 * matching layers, or InitEdit to show an earlier choice. Choosing a layer fills the field list,
 * and choosing a field queries its distinct values into lboxChoice. Add and the delete button move
 * values into and out of lboxAttr, and Accept copies lboxAttr into LanduseAttributes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Collections;

using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Display;
namespace MELVAVAN{
	public class FormCase : System.Windows.Forms.Form{
		private System.Windows.Forms.ComboBox cboxLayer;
		private System.Windows.Forms.Label lblLayer;
		private System.Windows.Forms.Button btnAccept;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblField;
		private System.Windows.Forms.ComboBox cboxField;
		private System.Windows.Forms.Button btnDel;
		private System.Windows.Forms.ListBox lboxChoice;
		private System.Windows.Forms.Label lblChoice;
		private System.Windows.Forms.ListBox lboxAttr;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Label lblAttr;
        private System.ComponentModel.Container components = null;

		public IFeatureLayer LanduseLayer = null;
		public IField LanduseField = null;
		public string[] LanduseAttributes = null;
		/// <summary>
		/// True only after InitNew; in edit mode it stops the layer handler from replacing
		/// LanduseLayer and the field list.
		/// </summary>
		private bool isNew = false;
		// The layers listed in cboxLayer, in the same order.
		private ArrayList layers = new ArrayList();
		public FormCase(IMap map){
			this.Tag = map;
			InitializeComponent();
		}
		/// <summary>
		/// Keeps cboxLayer and layers index-aligned so the layer handler can map a selected index
		/// back to its layer.
		/// </summary>
		public void InitNew(){
			isNew = true;
			cboxLayer.Items.Clear();
            UID uid = new UIDClass();
			uid.Value = "{E156D7E5-22AF-11D3-9F99-00C04F6BC78E}"; //IGeoFeatureLayer UID
			IMap map = (IMap)this.Tag;
			IEnumLayer enumlayer = map.get_Layers(uid,true);
			enumlayer.Reset();
			ILayer layer =  enumlayer.Next();
			while(layer != null){
				IFeatureLayer featureLayer = (IFeatureLayer)layer;
				if(featureLayer.DataSourceType == "Personal Geodatabase Feature Class"){
					cboxLayer.Items.Add(layer.Name);
					layers.Add(featureLayer);
					// The first match is kept until cboxLayer_SelectedIndexChanged takes the
					// chosen one.
					if(LanduseLayer==null)LanduseLayer = featureLayer;
				}
                layer = enumlayer.Next();
			}
			// Moving the selection from -1 to 0 raises cboxLayer_SelectedIndexChanged, which fills
			// cboxField for the first layer.
			if(cboxLayer.Items.Count>0)cboxLayer.SelectedIndex = 0;
		}
		/// <summary>
		/// Setting cboxField.SelectedIndex raises cboxField_SelectedIndexChanged, which reloads
		/// lboxChoice and clears lboxAttr, so the saved attributes must be added after that line.
		/// </summary>
		public void InitEdit(IFeatureLayer l, IField f, string[] a){
			isNew = false;
			LanduseLayer = l;
			LanduseField = f;
			LanduseAttributes = new string[a.Length];
			for(int i=0; i< a.Length; i++) LanduseAttributes[i] = a[i];
			cboxLayer.Items.Clear();
			cboxLayer.Items.Add(LanduseLayer.Name);
			cboxLayer.SelectedIndex = 0;
			cboxField.Items.Clear();
			cboxField.Items.Add(LanduseField.Name);
			cboxField.SelectedIndex = 0;
			foreach(string attr in LanduseAttributes){
				lboxAttr.Items.Add(attr);
			}
		}
		protected override void Dispose(bool disposing){
			if(disposing){
				if (components != null) { 
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormCase));
			this.cboxLayer = new System.Windows.Forms.ComboBox();
			this.lblLayer = new System.Windows.Forms.Label();
			this.lblField = new System.Windows.Forms.Label();
			this.cboxField = new System.Windows.Forms.ComboBox();
			this.btnAccept = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lboxChoice = new System.Windows.Forms.ListBox();
			this.lblChoice = new System.Windows.Forms.Label();
			this.lboxAttr = new System.Windows.Forms.ListBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnDel = new System.Windows.Forms.Button();
			this.lblAttr = new System.Windows.Forms.Label();
			this.SuspendLayout();
			

			this.cboxLayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxLayer.Location = new System.Drawing.Point(144, 48);
			this.cboxLayer.Name = "cboxLayer";
			this.cboxLayer.Size = new System.Drawing.Size(168, 21);
			this.cboxLayer.TabIndex = 0;
			this.cboxLayer.SelectedIndexChanged += new System.EventHandler(this.cboxLayer_SelectedIndexChanged);
			

			this.lblLayer.Location = new System.Drawing.Point(24, 48);
			this.lblLayer.Name = "lblLayer";
			this.lblLayer.Size = new System.Drawing.Size(104, 24);
			this.lblLayer.TabIndex = 1;
			this.lblLayer.Text = "Select Data Layer :";
			this.lblLayer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			

			this.lblField.Location = new System.Drawing.Point(0, 104);
			this.lblField.Name = "lblField";
			this.lblField.Size = new System.Drawing.Size(128, 24);
			this.lblField.TabIndex = 2;
			this.lblField.Text = "Select Land Use Field :";
			this.lblField.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			

			this.cboxField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxField.Location = new System.Drawing.Point(144, 104);
			this.cboxField.Name = "cboxField";
			this.cboxField.Size = new System.Drawing.Size(168, 21);
			this.cboxField.TabIndex = 3;
			this.cboxField.SelectedIndexChanged += new System.EventHandler(this.cboxField_SelectedIndexChanged);
			

			this.btnAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnAccept.Enabled = false;
			this.btnAccept.Location = new System.Drawing.Point(112, 336);
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.Size = new System.Drawing.Size(72, 24);
			this.btnAccept.TabIndex = 4;
			this.btnAccept.Text = "Accept";
			this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
			

			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(240, 336);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(72, 24);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			

			this.lboxChoice.Location = new System.Drawing.Point(144, 152);
			this.lboxChoice.Name = "lboxChoice";
			this.lboxChoice.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
			this.lboxChoice.Size = new System.Drawing.Size(168, 56);
			this.lboxChoice.TabIndex = 6;
			

			this.lblChoice.Location = new System.Drawing.Point(16, 152);
			this.lblChoice.Name = "lblChoice";
			this.lblChoice.Size = new System.Drawing.Size(112, 24);
			this.lblChoice.TabIndex = 7;
			this.lblChoice.Text = "Select Land Use :";
			this.lblChoice.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			

			this.lboxAttr.Location = new System.Drawing.Point(144, 224);
			this.lboxAttr.Name = "lboxAttr";
			this.lboxAttr.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
			this.lboxAttr.Size = new System.Drawing.Size(168, 82);
			this.lboxAttr.TabIndex = 8;
			

			this.btnAdd.Location = new System.Drawing.Point(88, 184);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(40, 24);
			this.btnAdd.TabIndex = 17;
			this.btnAdd.Text = "Add";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			

            this.btnDel.Image = ((System.Drawing.Image)(resources.GetObject("btnDel.Image")));
			this.btnDel.Location = new System.Drawing.Point(104, 280);
			this.btnDel.Name = "btnDel";
			this.btnDel.Size = new System.Drawing.Size(24, 24);
			this.btnDel.TabIndex = 16;
			this.btnDel.Click += new System.EventHandler(this.btnDel_Click);

			this.lblAttr.Location = new System.Drawing.Point(0, 224);
			this.lblAttr.Name = "lblAttr";
			this.lblAttr.Size = new System.Drawing.Size(128, 40);
			this.lblAttr.TabIndex = 18;
			this.lblAttr.Text = "These attributes are used in Management and Asset Components";
			this.lblAttr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			

			this.AcceptButton = this.btnAccept;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(336, 374);
            this.Controls.Add(this.lblAttr);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnDel);
            this.Controls.Add(this.lboxAttr);
			this.Controls.Add(this.lblChoice);
			this.Controls.Add(this.lboxChoice);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnAccept);
			this.Controls.Add(this.cboxField);
			this.Controls.Add(this.lblField);
			this.Controls.Add(this.lblLayer);
			this.Controls.Add(this.cboxLayer);
			this.Name = "FormCase";
			this.Text = "MELVAVAN New Case";
			this.ResumeLayout(false);

		}
		
		private void cboxLayer_SelectedIndexChanged(object sender, EventArgs e) {
			if(!isNew) return;
			if(LanduseLayer==null) return;
			LanduseLayer = (IFeatureLayer)layers[cboxLayer.SelectedIndex];
			cboxField.Items.Clear();
			for(int i =0; i < LanduseLayer.FeatureClass.Fields.FieldCount; i++){
				IField landuseField = LanduseLayer.FeatureClass.Fields.get_Field(i);
				if(landuseField.Type == esriFieldType.esriFieldTypeString)cboxField.Items.Add(landuseField.Name);
			}
		}
		private void cboxField_SelectedIndexChanged(object sender, EventArgs e) {
			int landuseFieldIdx = LanduseLayer.FeatureClass.FindField((string)cboxField.SelectedItem);
			if(landuseFieldIdx < 0) return;
			LanduseField = LanduseLayer.FeatureClass.Fields.get_Field(landuseFieldIdx);
			ITable table1 = (ITable) LanduseLayer.FeatureClass;
			IDataset d1 = (IDataset)table1;
			IFeatureWorkspace wsp1 = (IFeatureWorkspace)d1.Workspace;
			IQueryDef qdf1 = wsp1.CreateQueryDef();
			qdf1.Tables = d1.Name; 
			// One row per distinct value of the chosen field, read from the layer's own table as
			// column 0.
			qdf1.SubFields = "DISTINCT(" + LanduseField.Name + ")";
			ICursor csr1 = qdf1.Evaluate();
			IRow row1 = csr1.NextRow();
			int cnt = 0;
			btnAccept.Enabled = false;
			lboxAttr.Items.Clear();
			lboxChoice.Items.Clear();
			while(row1 != null){
				// cnt is compared before it is incremented, so rows 1 to 100 are read and the
				// 101st shows the message and stops; with 150 values, 100 rows are read, and one
				// fewer is listed if one of them is null.
				if(cnt++ ==100){ MessageBox.Show("Over 100 unique values, truncated to first 100...");return;}
				// A null value names no land use, so it is not offered.
				if(row1.get_Value(0) != DBNull.Value) lboxChoice.Items.Add(row1.get_Value(0));
				// Any returned row, even a null one, enables Accept; an empty result leaves it
				// disabled.
				btnAccept.Enabled = true;
				row1 = csr1.NextRow();
			}
		}
		private void btnDel_Click(object sender, System.EventArgs e) {
			ArrayList items = new ArrayList();
			// The selection is copied first because removing items while enumerating SelectedItems
			// would change the collection being looped over.
			foreach(string item in lboxAttr.SelectedItems)items.Add(item);
			lboxAttr.ClearSelected();
			foreach(string item in items)lboxAttr.Items.Remove(item);
		}
		private void btnAdd_Click(object sender, System.EventArgs e) {
			foreach(string item in lboxChoice.SelectedItems){
				// The Contains check keeps lboxAttr free of duplicates, so Remove by value in
				// btnDel_Click takes out the only copy.
				if(!lboxAttr.Items.Contains(item)) lboxAttr.Items.Add(item);
			}
			lboxChoice.ClearSelected();
		}
		private void btnAccept_Click(object sender, System.EventArgs e) {
			if(lboxAttr.Items.Count==0){
				MessageBox.Show("You must select one or more land use attribute for case...");
				// The button's OK result is already on the form when Click runs; resetting it to
				// None keeps the dialog open.
				this.DialogResult = DialogResult.None;
			}
			else{
				LanduseAttributes = new string[lboxAttr.Items.Count];
				for(int i=0; i< lboxAttr.Items.Count; i++) LanduseAttributes[i] = (string)lboxAttr.Items[i];
				this.Close();
			}
		}
	}
}
