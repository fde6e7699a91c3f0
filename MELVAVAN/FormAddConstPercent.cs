/*
 * Lets the user define or edit a constant-percentage variable: a name, a scheme chosen from the
 * model's schemes, and one integer percentage per state of that scheme. The percentages are edited
 * in a two-column grid backed by a DataTable. The model passed to the constructor is kept in Tag
 * and read back by the handlers. The model's selected tree node decides whether an existing
 * MELVAVANConstPercent is edited in place or a new one is created. Choosing a scheme rebuilds the
 * grid rows with an equal default share, and Apply validates the input, copies the grid into the
 * variable and passes it to AddAttr. The same file also defines a three-item top-level ArcGIS menu
 * and its three commands, which find the model's extension through the host application to open
 * the scheme manager or the user guide.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Data;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ADF.CATIDs;

namespace MELVAVAN
{
	/// <summary>
	/// Dialog for entering constant percentage probabilities per scheme state.
	/// </summary>
	public class FormAddConstPercent : System.Windows.Forms.Form
	{
        /// <summary>
        /// Data source of the grid, with one row per state of the selected scheme: a read-only
        /// State column and an int Percentage column. Row order follows the scheme's States order
        /// and becomes the order of the saved percent array.
        /// </summary>
        private System.Data.DataTable datatable_mixed;
        private System.Windows.Forms.DataGrid grid_mixed;
        private System.Windows.Forms.Label lbl_mixed;
        private System.Data.DataColumn State;
        private System.Data.DataColumn Percentage;
        private System.Windows.Forms.ComboBox cboxScheme;
        private System.Windows.Forms.Label lblScheme;
        private System.Windows.Forms.TextBox tboxName;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnApply;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Set once in the constructor. When true, Apply writes into the selected node's existing
        /// object instead of a new one and passes the flag on to AddAttr.
        /// </summary>
        private bool isUpdate = false;

        public FormAddConstPercent(MELVAVANClass melvavan)
		{
            // The scheme-change handler and Apply cast Tag back to MELVAVANClass, so the model
            // must be stored here before either can run.
            Tag = melvavan;
			InitializeComponent();
            // Half of the grid width per column, so State and Percentage share the visible area
            // between them.
            grid_mixed.PreferredColumnWidth = grid_mixed.Size.Width / 2;
            cboxScheme.Items.Clear();
            // Names are added in the order of melvavan.schemes, which lets the scheme-change
            // handler map a combo index straight back to a scheme.
            for (int i = 0; i < melvavan.schemes.Count; i++)
            {
                MELVAVANScheme s = (MELVAVANScheme)melvavan.schemes[i];
                cboxScheme.Items.Add(s.name);
            }

            // The dialog edits an existing variable only when the selected tree node already
            // carries an MELVAVANConstPercent; any other node means a new variable is being added.
            if (melvavan.SelectedNode.Tag != null && melvavan.SelectedNode.Tag is MELVAVANConstPercent) isUpdate = true;
            if (isUpdate)
            {
                MELVAVANConstPercent cp = (MELVAVANConstPercent)melvavan.SelectedNode.Tag;
                tboxName.Text = cp.name;
                // IndexOf gives -1 when the stored scheme name is not among the current schemes,
                // which leaves the combo with no selection.
                cboxScheme.SelectedIndex = cboxScheme.Items.IndexOf(cp.scheme);
                // The rows must exist before the stored percentages are copied in, so the grid is
                // rebuilt here, ahead of the loop below.
                cboxScheme_SelectedIndexChanged(cboxScheme, null);
                // Entries past the scheme's states, or all of them when no scheme is selected,
                // have no row and are dropped.
                for (int i = 0; i < cp.percent.Length && i < datatable_mixed.Rows.Count; i++)
                {
                    datatable_mixed.Rows[i]["Percentage"] = cp.percent[i];
                }
            }
            else
            {
                // A new variable starts on the first scheme, which needs melvavan.schemes to hold
                // at least one entry.
                cboxScheme.SelectedIndex = 0;
                cboxScheme_SelectedIndexChanged(cboxScheme, null);
            }
		}

		/// <summary>
		/// Rebuilds the grid for the scheme now selected and discards any percentages typed for the
		/// previous scheme. It runs when the user picks a scheme and is also called directly from
		/// the constructor.
		/// </summary>
		private void cboxScheme_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan = (MELVAVANClass)Tag;
			// Removes all rows but keeps the two columns.
			datatable_mixed.Clear();
			// With no selection the grid is left empty.
			if (cboxScheme.SelectedIndex == -1) return;
			// The combo box items were added in the same order as melvavan.schemes, so the selected
			// index maps directly to the scheme.
			MELVAVANScheme s = (MELVAVANScheme)melvavan.schemes[cboxScheme.SelectedIndex];

            // Integer division gives each state an equal default share, rounded down. For example,
            // 4 states get 25 each, while 3 states get 33 each, for a total of 99.
            int perc = 100 / s.countStates;
            for (int i = 0; i < s.countStates; i++)
            {
                DataRow dr = datatable_mixed.NewRow();
                dr["State"] = s.States[i];
                dr["Percentage"] = perc;
                datatable_mixed.Rows.Add(dr);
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
			this.lblScheme = new System.Windows.Forms.Label();
			this.cboxScheme = new System.Windows.Forms.ComboBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.grid_mixed = new System.Windows.Forms.DataGrid();
			this.datatable_mixed = new System.Data.DataTable();
			this.State = new System.Data.DataColumn();
			this.Percentage = new System.Data.DataColumn();
			this.lbl_mixed = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.grid_mixed)).BeginInit();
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
			this.btnCancel.Location = new System.Drawing.Point(240, 256);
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
			// grid_mixed
			// 
			this.grid_mixed.AllowSorting = false;
			this.grid_mixed.BackgroundColor = System.Drawing.SystemColors.ControlLight;
			this.grid_mixed.CaptionBackColor = System.Drawing.SystemColors.InactiveBorder;
			this.grid_mixed.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.grid_mixed.CaptionForeColor = System.Drawing.SystemColors.ControlText;
			this.grid_mixed.CaptionVisible = false;
			this.grid_mixed.DataMember = "";
			this.grid_mixed.DataSource = this.datatable_mixed;
			this.grid_mixed.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.grid_mixed.Location = new System.Drawing.Point(120, 112);
			this.grid_mixed.Name = "grid_mixed";
			this.grid_mixed.RowHeadersVisible = false;
			this.grid_mixed.Size = new System.Drawing.Size(176, 128);
			this.grid_mixed.TabIndex = 11;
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
			// lbl_mixed
			// 
			this.lbl_mixed.Location = new System.Drawing.Point(16, 128);
			this.lbl_mixed.Name = "lbl_mixed";
			this.lbl_mixed.Size = new System.Drawing.Size(96, 64);
			this.lbl_mixed.TabIndex = 13;
			this.lbl_mixed.Text = "Enter percentage for each state";
			// 
			// FormAddConstPercent
			// 
			this.AcceptButton = this.btnApply;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(314, 296);
			this.Controls.Add(this.lbl_mixed);
			this.Controls.Add(this.tboxName);
			this.Controls.Add(this.grid_mixed);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.cboxScheme);
			this.Controls.Add(this.lblScheme);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormAddConstPercent";
			this.Text = "Add Percentage Probabilities";
			((System.ComponentModel.ISupportInitialize)(this.grid_mixed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.datatable_mixed)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Writes the grid into a new or the existing MELVAVANConstPercent, hands it to the model and
        /// closes the dialog.
        /// </summary>
        private void btnattr_accept_Click(object sender, System.EventArgs e)
        {
            // The checks run in this order: empty name, forbidden characters, no scheme, then any
            // empty percentage cell. The first failure shows a message and leaves the dialog open
            // with nothing written.
            if (tboxName.Text == "")
            {
                MessageBox.Show("Please enter a name for variable...", "MELVAVAN"); return;
            }

            if (!tboxNameValidate(true)) return;
            if (cboxScheme.SelectedIndex == -1)
            {
                MessageBox.Show("Please select a scheme...", "MELVAVAN"); return;
            }
            // A cell cleared in the grid holds DBNull.Value, and every row must be filled before
            // anything is written.
            foreach (DataRow dr in datatable_mixed.Rows)
                if (dr["Percentage"] == DBNull.Value)
                {
                    MessageBox.Show("Please enter a percentage for each state...", "MELVAVAN"); return;
                }

            MELVAVANClass melvavan = (MELVAVANClass)Tag;
            MELVAVANConstPercent cp;
            // When editing, the node's object is changed in place, so the new values replace the
            // old ones on that same instance.
            if (isUpdate) cp = (MELVAVANConstPercent)melvavan.SelectedNode.Tag;
            else cp = new MELVAVANConstPercent();
            cp.name = tboxName.Text;
            cp.field = "";
            // For a DropDownList combo box, Text is the selected scheme's name. This is the same
            // string the constructor looks up with IndexOf when editing.
            cp.scheme = cboxScheme.Text;
            // A fresh array sized to the current rows, so its length equals the selected scheme's
            // state count at the moment Apply is pressed.
            cp.percent = new int[datatable_mixed.Rows.Count];
            for (int i = 0; i < datatable_mixed.Rows.Count; i++)
            {
                // The Percentage column is typed as int, and empty cells were refused above.
                cp.percent[i] =(int)datatable_mixed.Rows[i]["Percentage"];
            }
            // isUpdate tells AddAttr whether cp is a new variable or the one already attached to
            // the selected node.
            melvavan.AddAttr(cp, isUpdate);
            melvavan.components.Refresh();
            Close();
        }

        /// <summary>
        /// Returns false at the first forbidden character, checking for a space, then '.', then
        /// '-'. The message argument decides whether a message box is shown. For "a.b-c" only the
        /// '.' message appears.
        /// </summary>
        private bool tboxNameValidate(bool message)
        {
            if (tboxName.Text.IndexOf(" ") != -1) 
            {
                if (message) MessageBox.Show("States cannot have spaces...");
                return false;
            }

         	if (tboxName.Text.IndexOf(".") != -1) 
            {
                if (message) MessageBox.Show("States cannot contain '.'...");
                return false;
            }
            
            if (tboxName.Text.IndexOf("-") != -1) 
            {
                if (message) MessageBox.Show("States cannot contain '-'...");
                return false;
            }
            return true;
        }

        private void tboxName_TextChanged(object sender, System.EventArgs e)
        {
            // Runs on every text change, so a forbidden character shows its message as soon as it
            // is typed. The result is ignored here and checked again when Apply is pressed.
            tboxNameValidate(true);
        }

	}
    /// <summary>
    /// Top-level menu whose three item IDs equal the Guid attributes of MenuToolsSchemes,
    /// MenuScenario and MenuHelp below, in that order.
    /// </summary>
    [Guid("FBB155F2-572E-4384-A8A2-C259AAC2A927")]
    public class MenuTools : ESRI.ArcGIS.Framework.IRootLevelMenu, ESRI.ArcGIS.SystemUI.IMenuDef
    {
        #region COM Registration Function(s)

        /// <summary>
        /// On COM registration the class is added to the MxCommandBars component category, and on
        /// unregistration it is removed. This category membership is how the host application finds
        /// the menu.
        /// </summary>
        [ComRegisterFunction()]
            static void Reg(string regKey)
            {
                MxCommandBars.Register(regKey);
            }

        [ComUnregisterFunction()]
            static void Unreg(string regKey)
            {
                MxCommandBars.Unregister(regKey);
            }

        #endregion

        #region Overriden Class Methods

        public void GetItemInfo(int pos, ESRI.ArcGIS.SystemUI.IItemDef itemDef)
        {
            // Positions 0 to 2 match ItemCount; any other position leaves itemDef unchanged.
            switch (pos)
            {

                case 0:
                    itemDef.ID = "{678CC8EA-6D3A-47a6-8595-331394B827FF}";
                    break;

                case 1:
                    itemDef.ID = "{533374E8-8F07-48ca-AE6F-41C184A67A70}";
                    break;

                case 2:
                    itemDef.ID = "{846DC7DF-5083-4345-AE74-4AE633271E57}";
                    // Marks the help item as the start of a new group within the menu.
                    itemDef.Group = true;
                    break;

            }
        }

        #endregion

        public String Caption
        {
            get
            {
                return "Tools";
            }
        }

        public String Name
        {
            get
            {
                return "ToolsMenu";
            }
        }

        public System.Int32 ItemCount
        {
            get
            {
                // Must stay equal to the number of cases handled in GetItemInfo.
                return 3;
            }
        }
    }
    /// <summary>
    /// Command that opens the scheme manager for the open model, which it reaches through the
    /// extension found by CLSID in the host application.
    /// </summary>
    [Guid("678CC8EA-6D3A-47a6-8595-331394B827FF")]
    public class MenuToolsSchemes : ESRI.ArcGIS.SystemUI.ICommand
    {
        private ESRI.ArcGIS.Framework.IApplication m_application;

        public MenuToolsSchemes()
        {
        }

        #region Component Category Registration
        /// <summary>
        /// Registration in the MxCommands category makes the command available to host menus,
        /// including MenuTools.
        /// </summary>
        [ComRegisterFunction()]
            static void Reg(string regKey)
            {
                MxCommands.Register(regKey);
            }

        [ComUnregisterFunction()]
            static void Unreg(string regKey)
            {
                MxCommands.Unregister(regKey);
            }
        #endregion

        #region ICommand Members

        public void OnCreate(object hook)
        {
            // The cast yields null for a hook that is not an IApplication, and Enabled then
            // reports false.
            m_application = hook as ESRI.ArcGIS.Framework.IApplication;
        }

        public void OnClick()
        {
            ESRI.ArcGIS.Framework.IApplication pApp = m_application;
            ESRI.ArcGIS.esriSystem.UID pUID = new ESRI.ArcGIS.esriSystem.UIDClass();
            pUID.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";
            // The extension is found by its CLSID and cast to MELVAVANExtension, whose
            // ext_melvavan holds the open model.
            MELVAVANExtension ext = pApp.FindExtensionByCLSID(pUID) as MELVAVANExtension;
            // A case counts as open only when the model exists and has a classify layer. Otherwise
            // a message is shown and no form opens.
            if (ext.ext_melvavan == null || ext.ext_melvavan.classifyLayer == null)
            {
                MessageBox.Show("MELVAVAN case must be opened first...");
                return;
            }

            FormSchemes form = new FormSchemes(ext.ext_melvavan);
            // Shown modally, so OnClick returns only after the scheme form closes.
            form.ShowDialog();
        }

        public string Message
        {
            get
            {
                return "Open schemes...";
            }
        }

        public string Caption
        {
            get
            {
                return "Scheme Manager";
            }
        }

        public bool Enabled
        {
            get
            {
                // True only when OnCreate supplied an application, the extension is found, and its
                // state is esriESEnabled; every other path returns false.
                bool enabled = false;
                if (m_application == null) return enabled;

                ESRI.ArcGIS.esriSystem.UID pUID = new ESRI.ArcGIS.esriSystem.UIDClass();
                pUID.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";
                ESRI.ArcGIS.esriSystem.IExtensionConfig pExtConfig = m_application.FindExtensionByCLSID(pUID) as ESRI.ArcGIS.esriSystem.IExtensionConfig;
                if (pExtConfig != null)
                {
                    if (pExtConfig.State == ESRI.ArcGIS.esriSystem.esriExtensionState.esriESEnabled)
                        enabled = true;
                    else enabled = false;
                }
                else
                    enabled = false;

                return enabled;
            }
        }

        public int Bitmap
        {
            get
            {
                return 0;
            }
        }

        public bool Checked
        {
            get
            {
                return false;
            }
        }

        public int HelpContextID
        {
            get
            {
                return 0;
            }
        }

        public string Name
        {
            get
            {
                return "Schemes";
            }
        }

        public string HelpFile
        {
            get
            {
                return null;
            }
        }

        public string Tooltip
        {
            get
            {
                return "Edit schemes";
            }
        }
        public string Category
        {
            get
            {
                return "Land Use Impact Model";
            }
        }
        #endregion
    }
    /// <summary>
    /// Menu command that uses the same extension lookup, open-case check and Enabled rule as
    /// MenuToolsSchemes.
    /// </summary>
    [Guid("533374E8-8F07-48ca-AE6F-41C184A67A70")]
    public class MenuScenario : ESRI.ArcGIS.SystemUI.ICommand
    {
        private ESRI.ArcGIS.Framework.IApplication m_application;
        public MenuScenario()
        {
        }

        #region Component Category Registration
        [ComRegisterFunction()]
            static void Reg(string regKey)
            {
                MxCommands.Register(regKey);
            }

        [ComUnregisterFunction()]
            static void Unreg(string regKey)
            {
                MxCommands.Unregister(regKey);
            }

        #endregion

        #region ICommand Members

        public void OnCreate(object hook)
        {
            m_application = hook as ESRI.ArcGIS.Framework.IApplication;
        }

        public void OnClick()
        {
            ESRI.ArcGIS.Framework.IApplication pApp = m_application;
            ESRI.ArcGIS.esriSystem.UID pUID = new ESRI.ArcGIS.esriSystem.UIDClass();
            pUID.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";
            MELVAVANExtension ext = pApp.FindExtensionByCLSID(pUID) as MELVAVANExtension;
            if (ext.ext_melvavan == null || ext.ext_melvavan.classifyLayer == null)
            {
                MessageBox.Show("MELVAVAN case must be opened first...");
                return;
            }
            MessageBox.Show("Scenario analysis not yet implemented...");
            return;
        }

        public string Message
        {
            get
            {
                return "Scenario analysis...";
            }
        }

        public string Caption
        {
            get
            {
                return "Scenario Analysis";
            }
        }

        public bool Enabled
        {
            get
            {
                bool enabled = false;
                if (m_application == null) return enabled;

                ESRI.ArcGIS.esriSystem.UID pUID = new ESRI.ArcGIS.esriSystem.UIDClass();
                pUID.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";
                ESRI.ArcGIS.esriSystem.IExtensionConfig pExtConfig = m_application.FindExtensionByCLSID(pUID) as ESRI.ArcGIS.esriSystem.IExtensionConfig;
                if (pExtConfig != null)
                {
                    if (pExtConfig.State == ESRI.ArcGIS.esriSystem.esriExtensionState.esriESEnabled)
                        enabled = true;
                    else enabled = false;
                }
                else
                    enabled = false;

                return enabled;
            }
        }

        public int Bitmap
        {
            get
            {
                return 0;
            }
        }

        public bool Checked
        {
            get
            {
                return false;
            }
        }

        public int HelpContextID
        {
            get
            {
                return 0;
            }
        }

        public string Name
        {
            get
            {
                return "ScenarioAnalysis";
            }
        }

        public string HelpFile
        {
            get
            {
                return null;
            }
        }

        public string Tooltip
        {
            get
            {
                return "Run scenario";
            }
        }
        public string Category
        {
            get
            {
                return "Land Use Impact Model";
            }
        }
        #endregion
    }

    /// <summary>
    /// Opens the compiled help file stored in the same folder as this assembly.
    /// </summary>
    [Guid("846DC7DF-5083-4345-AE74-4AE633271E57")]
    public class MenuHelp : ESRI.ArcGIS.SystemUI.ICommand
    {
        private ESRI.ArcGIS.Framework.IApplication m_application;
        public MenuHelp()
        {
        }

        #region Component Category Registration
        [ComRegisterFunction()]
            static void Reg(string regKey)
            {
                MxCommands.Register(regKey);
            }

        [ComUnregisterFunction()]
            static void Unreg(string regKey)
            {
                MxCommands.Unregister(regKey);
            }

        #endregion

        #region ICommand Members

        public void OnCreate(object hook)
        {
            m_application = hook as ESRI.ArcGIS.Framework.IApplication;
        }

        public void OnClick()
        {
            ESRI.ArcGIS.Framework.IApplication pApp = m_application;
            ESRI.ArcGIS.esriSystem.UID pUID = new ESRI.ArcGIS.esriSystem.UIDClass();
            pUID.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";
            MELVAVANExtension ext = pApp.FindExtensionByCLSID(pUID) as MELVAVANExtension;
            System.Reflection.Assembly ass = System.Reflection.Assembly.GetExecutingAssembly();
            // Directory.GetParent of the assembly file path gives its folder. For an assembly at
            // dir\MELVAVAN.dll, the file opened is dir\MELVAVAN_User_Guide.chm.
            System.IO.DirectoryInfo di = System.IO.Directory.GetParent(ass.Location);
            // ext_dockWinForm serves as the parent control for the help window.
            Help.ShowHelp(ext.ext_dockWinForm, di.FullName + "\\MELVAVAN_User_Guide.chm");
        }

        public string Message
        {
            get
            {
                return "Help";
            }
        }

        public string Caption
        {
            get
            {
                return "Help";
            }
        }

        public bool Enabled
        {
            get
            {
                // Unlike the other two commands, help stays enabled whatever the extension's
                // state, and its OnClick does not require an open case.
                return true;
            }
        }

        public int Bitmap
        {
            get
            {
                return 0;
            }
        }

        public bool Checked
        {
            get
            {
                return false;
            }
        }

        public int HelpContextID
        {
            get
            {
                return 0;
            }
        }

        public string Name
        {
            get
            {
                return "MELVAVANHelp";
            }
        }

        public string HelpFile
        {
            get
            {
                return null;
            }
        }

        public string Tooltip
        {
            get
            {
                return "Show help";
            }
        }
        public string Category
        {
            get
            {
                return "Land Use Impact Model";
            }
        }
        #endregion
    }
}
