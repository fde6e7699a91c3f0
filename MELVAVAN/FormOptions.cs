/*
 * Shows an options dialog whose controls read and write settings on the MELVAVANClass instance
 * passed in, which is kept in Tag. The constructor copies the current default scheme, management
 * scheme and asset value method onto radio buttons, and fills the network list with .dne files.
 * Each click handler writes its change to that instance at once. Scheme handlers first ask whether
 * existing classifications should be cleared and drop the change on No. Asset method handlers
 * always ask, and on Yes reset the Tag of the "Asset_Value" tree node. The OK button only closes
 * the form with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ESRI.ArcGIS.Framework;
using System.IO;
using System.Reflection;

namespace MELVAVAN
{
	public class FormOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox gboxNetworks;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.GroupBox grpDefSchemes;
		private System.Windows.Forms.RadioButton rbtnDef3;
		private System.Windows.Forms.RadioButton rbtnDef5;
		private System.Windows.Forms.RadioButton rbtnDefMan5;
		private System.Windows.Forms.RadioButton rbtnDefMan3;
		private System.Windows.Forms.GroupBox grpDefManSchemes;
		private System.Windows.Forms.RadioButton rbtnAssetsAttr;
		private System.Windows.Forms.RadioButton rbtnAssetsBN;
		private System.Windows.Forms.ComboBox cboxAssetsBN;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Host application passed in by the caller; the code shown here only stores it.
		/// </summary>
		IApplication m_application;

		public FormOptions(IApplication app, MELVAVANClass melvavan)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_application = app;
			// Tag carries the MELVAVANClass instance; every handler below casts it back, so it must be
			// set before any handler can fire.
			this.Tag = melvavan;

			// Both scheme groups start disabled in the designer and are switched on here. Any
			// scheme name other than "Default-Ascii" selects the five-point radio, and any name
			// other than "Default-Management" selects the five-point management radio.
			grpDefSchemes.Enabled = true;
			grpDefManSchemes.Enabled = true;
			if (melvavan.defaultScheme == "Default-Ascii")
			{
				rbtnDef3.Checked = true;
				rbtnDef5.Checked = false;
			}
			else
			{
				rbtnDef3.Checked = false;
				rbtnDef5.Checked = true;
			}
			if (melvavan.defaultMngtScheme == "Default-Management")
			{
				rbtnDefMan3.Checked = true;
				rbtnDefMan5.Checked = false;
			}
			else
			{
				rbtnDefMan3.Checked = false;
				rbtnDefMan5.Checked = true;
			}

			// The list holds the bare file name of each .dne file in the folder that contains this
			// assembly, so melvavan.fileNetwork is matched by name alone, without a path.
			Assembly assem = Assembly.GetAssembly(this.GetType());
			DirectoryInfo dirinfo = System.IO.Directory.GetParent(assem.Location);
			FileInfo[] fileinfo = dirinfo.GetFiles("*.dne");
			cboxAssetsBN.Items.Clear();
			foreach (FileInfo fi in fileinfo)
				cboxAssetsBN.Items.Add(fi.Name);
			// The list starts disabled and is enabled only when a saved network file is found in
			// it; with no .dne files the network radio is disabled instead.
			cboxAssetsBN.Enabled = false;
			if (fileinfo.Length == 0) rbtnAssetsBN.Enabled = false;
			else 
			{
				if (melvavan.assetsUseNetwork)
				{
					// Example: with a.dne and b.dne found and fileNetwork "b.dne", v is 1, so
					// b.dne is selected and the list enabled; a name not in the list empties
					// fileNetwork and leaves the list disabled with nothing selected.
					int v = cboxAssetsBN.Items.IndexOf(melvavan.fileNetwork);
					if (v == -1) melvavan.fileNetwork = "";
					else 
					{
						cboxAssetsBN.SelectedIndex = v;
						cboxAssetsBN.Enabled = true;
					}
				}
				// Preselects the first file while the handler is not yet attached, so fileNetwork
				// keeps its value here.
				if (!melvavan.assetsUseNetwork) cboxAssetsBN.SelectedIndex = 0;
			}
			// Subscribed only after the initial selection so that loading the form does not
			// overwrite melvavan.fileNetwork.
			cboxAssetsBN.SelectedIndexChanged += new System.EventHandler(this.cboxAssetsBN_SelectedIndexChanged);
			// The radios follow assetsUseNetwork even when the saved file was not found above.
			if (melvavan.assetsUseNetwork)
			{
				rbtnAssetsAttr.Checked = false;
				rbtnAssetsBN.Checked = true;
			}
			else 
			{
				rbtnAssetsAttr.Checked = true;
				rbtnAssetsBN.Checked = false;
			}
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnOK = new System.Windows.Forms.Button();
			this.gboxNetworks = new System.Windows.Forms.GroupBox();
			this.rbtnAssetsBN = new System.Windows.Forms.RadioButton();
			this.rbtnAssetsAttr = new System.Windows.Forms.RadioButton();
			this.cboxAssetsBN = new System.Windows.Forms.ComboBox();
			this.grpDefSchemes = new System.Windows.Forms.GroupBox();
			this.rbtnDef5 = new System.Windows.Forms.RadioButton();
			this.rbtnDef3 = new System.Windows.Forms.RadioButton();
			this.grpDefManSchemes = new System.Windows.Forms.GroupBox();
			this.rbtnDefMan5 = new System.Windows.Forms.RadioButton();
			this.rbtnDefMan3 = new System.Windows.Forms.RadioButton();
			this.gboxNetworks.SuspendLayout();
			this.grpDefSchemes.SuspendLayout();
			this.grpDefManSchemes.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(256, 328);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(64, 24);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			// 
			// gboxNetworks
			// 
			this.gboxNetworks.Controls.Add(this.rbtnAssetsBN);
			this.gboxNetworks.Controls.Add(this.rbtnAssetsAttr);
			this.gboxNetworks.Controls.Add(this.cboxAssetsBN);
			this.gboxNetworks.Location = new System.Drawing.Point(16, 208);
			this.gboxNetworks.Name = "gboxNetworks";
			this.gboxNetworks.Size = new System.Drawing.Size(304, 104);
			this.gboxNetworks.TabIndex = 9;
			this.gboxNetworks.TabStop = false;
			this.gboxNetworks.Text = "Choose Asset Value Method";
			// 
			// rbtnAssetsBN
			// 
			this.rbtnAssetsBN.Location = new System.Drawing.Point(32, 56);
			this.rbtnAssetsBN.Name = "rbtnAssetsBN";
			this.rbtnAssetsBN.TabIndex = 11;
			this.rbtnAssetsBN.Text = "Netica Network";
			this.rbtnAssetsBN.Click += new System.EventHandler(this.rbtnAssetsBN_Click);
			// 
			// rbtnAssetsAttr
			// 
			this.rbtnAssetsAttr.Checked = true;
			this.rbtnAssetsAttr.Location = new System.Drawing.Point(32, 24);
			this.rbtnAssetsAttr.Name = "rbtnAssetsAttr";
			this.rbtnAssetsAttr.TabIndex = 10;
			this.rbtnAssetsAttr.TabStop = true;
			this.rbtnAssetsAttr.Text = "Attribute";
			this.rbtnAssetsAttr.Click += new System.EventHandler(this.rbtnAssetsAttr_Click);
			// 
			// cboxAssetsBN
			// 
			this.cboxAssetsBN.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxAssetsBN.Location = new System.Drawing.Point(144, 56);
			this.cboxAssetsBN.Name = "cboxAssetsBN";
			this.cboxAssetsBN.Size = new System.Drawing.Size(152, 21);
			this.cboxAssetsBN.TabIndex = 9;
			// 
			// grpDefSchemes
			// 
			this.grpDefSchemes.Controls.Add(this.rbtnDef5);
			this.grpDefSchemes.Controls.Add(this.rbtnDef3);
			this.grpDefSchemes.Enabled = false;
			this.grpDefSchemes.Location = new System.Drawing.Point(16, 16);
			this.grpDefSchemes.Name = "grpDefSchemes";
			this.grpDefSchemes.Size = new System.Drawing.Size(304, 80);
			this.grpDefSchemes.TabIndex = 10;
			this.grpDefSchemes.TabStop = false;
			this.grpDefSchemes.Text = "Choose Default Shemes";
			// 
			// rbtnDef5
			// 
			this.rbtnDef5.AutoCheck = false;
			this.rbtnDef5.Location = new System.Drawing.Point(32, 48);
			this.rbtnDef5.Name = "rbtnDef5";
			this.rbtnDef5.Size = new System.Drawing.Size(240, 24);
			this.rbtnDef5.TabIndex = 1;
			this.rbtnDef5.Text = "Very Low, Low, Medium, High, Very High";
			this.rbtnDef5.Click += new System.EventHandler(this.rbtnDef5_Click);
			// 
			// rbtnDef3
			// 
			this.rbtnDef3.AutoCheck = false;
			this.rbtnDef3.Checked = true;
			this.rbtnDef3.Location = new System.Drawing.Point(32, 24);
			this.rbtnDef3.Name = "rbtnDef3";
			this.rbtnDef3.Size = new System.Drawing.Size(120, 16);
			this.rbtnDef3.TabIndex = 0;
			this.rbtnDef3.TabStop = true;
			this.rbtnDef3.Text = "Low, Medium, High";
			this.rbtnDef3.Click += new System.EventHandler(this.rbtnDef3_Click);
			// 
			// grpDefManSchemes
			// 
			this.grpDefManSchemes.Controls.Add(this.rbtnDefMan5);
			this.grpDefManSchemes.Controls.Add(this.rbtnDefMan3);
			this.grpDefManSchemes.Enabled = false;
			this.grpDefManSchemes.Location = new System.Drawing.Point(16, 112);
			this.grpDefManSchemes.Name = "grpDefManSchemes";
			this.grpDefManSchemes.Size = new System.Drawing.Size(304, 80);
			this.grpDefManSchemes.TabIndex = 11;
			this.grpDefManSchemes.TabStop = false;
			this.grpDefManSchemes.Text = "Choose Default Management Shemes";
			// 
			// rbtnDefMan5
			// 
			this.rbtnDefMan5.AutoCheck = false;
			this.rbtnDefMan5.Location = new System.Drawing.Point(32, 48);
			this.rbtnDefMan5.Name = "rbtnDefMan5";
			this.rbtnDefMan5.Size = new System.Drawing.Size(240, 24);
			this.rbtnDefMan5.TabIndex = 1;
			this.rbtnDefMan5.Text = "Excellent, Good, Fair, Poor, Very Poor";
			this.rbtnDefMan5.Click += new System.EventHandler(this.rbtnDefMan5_Click);
			// 
			// rbtnDefMan3
			// 
			this.rbtnDefMan3.AutoCheck = false;
			this.rbtnDefMan3.Checked = true;
			this.rbtnDefMan3.Location = new System.Drawing.Point(32, 24);
			this.rbtnDefMan3.Name = "rbtnDefMan3";
			this.rbtnDefMan3.Size = new System.Drawing.Size(120, 16);
			this.rbtnDefMan3.TabIndex = 0;
			this.rbtnDefMan3.TabStop = true;
			this.rbtnDefMan3.Text = "Good, Fair, Poor";
			this.rbtnDefMan3.Click += new System.EventHandler(this.rbtnDefMan3_Click);
			// 
			// FormOptions
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 374);
			this.Controls.Add(this.grpDefManSchemes);
			this.Controls.Add(this.grpDefSchemes);
			this.Controls.Add(this.gboxNetworks);
			this.Controls.Add(this.btnOK);
			this.Name = "FormOptions";
			this.Text = "Options";
			this.gboxNetworks.ResumeLayout(false);
			this.grpDefSchemes.ResumeLayout(false);
			this.grpDefManSchemes.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The scheme radios have AutoCheck off, so they change only when a handler sets Checked;
		/// returning on No therefore leaves the earlier choice shown. The prompt appears only when
		/// HasClassification reports something to clear.
		/// </summary>
		private void rbtnDef3_Click(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan = (MELVAVANClass)this.Tag;
			if (melvavan.HasClassification(false, false))
			{
				DialogResult result = MessageBox.Show("Changing default states will clear classifications, do you want to proceed...", "Default scheme", MessageBoxButtons.YesNo);
				if (result == DialogResult.Yes ) 
				{
						melvavan.ClearClassification();
				}
				else return;
			}
			// Only reached after any required clearing is confirmed; the default scheme name is
			// stored on melvavan straight away, with no OK step.
			rbtnDef3.Checked = true;
			rbtnDef5.Checked = false;
			melvavan.defaultScheme = "Default-Ascii";
		}

		/// <summary>
		/// Same confirm-then-apply steps as rbtnDef3_Click, storing the five-point scheme name.
		/// </summary>
		private void rbtnDef5_Click(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan = (MELVAVANClass)this.Tag;
			if (melvavan.HasClassification(false, false))
			{
				DialogResult result = MessageBox.Show("Changing default states will clear classifications, do you want to proceed...", "Default scheme", MessageBoxButtons.YesNo);
				if (result == DialogResult.Yes ) 
				{
					melvavan.ClearClassification();
				}
				else return;
			}
			rbtnDef3.Checked = false;
			rbtnDef5.Checked = true;
			melvavan.defaultScheme = "Default-Ascii-5pt";
		}

		/// <summary>
		/// Management counterpart: checks and clears the management classification, not the default
		/// one, before storing the five-point management name.
		/// </summary>
		private void rbtnDefMan5_Click(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan = (MELVAVANClass)this.Tag;
			if (melvavan.HasManagementClassification(false, false))
			{
				DialogResult result = MessageBox.Show("Changing management states will clear classifications, do you want to proceed...", "Management scheme", MessageBoxButtons.YesNo);
				if (result == DialogResult.Yes ) 
				{
					melvavan.ClearManagementClassification();
				}
				else return;
			}
			rbtnDefMan5.Checked = true;
			rbtnDefMan3.Checked = false;
			melvavan.defaultMngtScheme = "Default-Management-5pt";

		}

		private void rbtnDefMan3_Click(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan = (MELVAVANClass)this.Tag;
			if (melvavan.HasManagementClassification(false, false))
			{
				DialogResult result = MessageBox.Show("Changing management states will clear classifications, do you want to proceed...", "Management scheme", MessageBoxButtons.YesNo);
				if (result == DialogResult.Yes ) 
				{
					melvavan.ClearManagementClassification();
				}
				else return;
			}
			rbtnDefMan3.Checked = true;
			rbtnDefMan5.Checked = false;
			melvavan.defaultMngtScheme = "Default-Management";
		}

		/// <summary>
		/// Unlike the scheme radios, the asset radios check themselves on click, so this radio is
		/// already checked when the prompt appears. On Yes the network file name is emptied and the
		/// Asset_Value node's Tag is reset, while its child nodes are kept.
		/// </summary>
		private void rbtnAssetsAttr_Click(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan = (MELVAVANClass)this.Tag;
			DialogResult result = MessageBox.Show("This will clear Asset Value classification, do you want to proceed...", "MELVAVAN Asset Value", MessageBoxButtons.YesNo);
			if (result == DialogResult.Yes ) 
			{
				melvavan.fileNetwork = "";
				cboxAssetsBN.Enabled = false;
				TreeNode node = melvavan.FindNode("Asset_Value");
				node.Tag = null;
			}	
			else 
			{
				// On No, the radios are set back to the network method so they still match melvavan.
				rbtnAssetsAttr.Checked = false;
				rbtnAssetsBN.Checked = true;
			}
		}

		/// <summary>
		/// On Yes the first listed file becomes the network; this radio stays enabled only when at
		/// least one .dne file exists, so Items[0] is present. Unlike the attribute handler, this
		/// one clears the Asset_Value node's children as well as its Tag.
		/// </summary>
		private void rbtnAssetsBN_Click(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan = (MELVAVANClass)this.Tag;
			DialogResult result = MessageBox.Show("This will clear Asset Value classification, do you want to proceed...", "MELVAVAN Asset Value", MessageBoxButtons.YesNo);
			if (result == DialogResult.Yes ) 
			{
				cboxAssetsBN.Enabled = true;
				// Setting the index also raises SelectedIndexChanged, which writes the same file
				// name to melvavan.fileNetwork.
				cboxAssetsBN.SelectedIndex = 0;
				melvavan.fileNetwork = (string)cboxAssetsBN.Items[0];
				TreeNode node = melvavan.FindNode("Asset_Value");
				node.Nodes.Clear();
				node.Tag = null;
			}	
			else 
			{
				// On No, the radios switch back to the attribute method.
				rbtnAssetsAttr.Checked = true;
				rbtnAssetsBN.Checked = false;
			}
		}

		/// <summary>
		/// Keeps melvavan.fileNetwork in step with whichever file the user picks from the list.
		/// </summary>
		private void cboxAssetsBN_SelectedIndexChanged(object sender,System.EventArgs e)
		{
			MELVAVANClass melvavan = (MELVAVANClass)this.Tag;
			melvavan.fileNetwork = (string)cboxAssetsBN.SelectedItem;
		}

	}
}
