/*
 * Shows the model's components in a tree inside a dockable window. The tree's Tag holds the
 * MELVAVANClass model, and its nodes carry attribute objects in their own Tags. A right-click
 * selects the node under the pointer, and the context menu is rebuilt on each popup from the
 * node's text, its parent's text and its Tag type. Menu handlers open modal editors with the
 * model, or run, remove and map classification runs whose number is parsed back from the menu item
 * text. FormAddMethod creates or edits a derived attribute, but only after checking that the named
 * ArcToolbox tool has the required three-parameter signature.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.GeoprocessingUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;

namespace MELVAVAN
{
	/// <summary>
	/// Dockable window holding the MELVAVAN component tree.
	/// </summary>
	public class MELVAVANDockWinForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Disposed with the form in Dispose, but only when it is non-null.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Every handler casts this tree's Tag to MELVAVANClass, so the model must be stored there
		/// before the context menu is used.
		/// </summary>
		public System.Windows.Forms.TreeView treeMELVAVAN;                                 // TREE VIEW OF MELVAVAN COMPONENTS
		/// <summary>
		/// Gives the land-use and run handlers the focus map, so it must be assigned before those
		/// menu items are clicked.
		/// </summary>
		public IMxDocument mxArcGIS;                                                   // MAPPING DOCUMENT IN ARCMAP
		/// <summary>
		/// Attached to the tree in InitializeComponent, and its items are rebuilt by
		/// mnuMELVAVAN_Popup on every opening.
		/// </summary>
		private System.Windows.Forms.ContextMenu mnuMELVAVAN;                              // CONTEXT MENU 
		public System.Windows.Forms.HelpProvider helpMELVAVAN;                             // MELVAVAN HELP OVERVIEW AND TOPICS


		public MELVAVANDockWinForm()
		{
			InitializeComponent();

			// Make sure the dockable window is visible.
			this.Visible = true;
		}

		~MELVAVANDockWinForm()
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Wires a right-click to node selection and the menu popup to its builder, then starts the
		/// form minimized with a zero client height.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MELVAVANDockWinForm));
			this.treeMELVAVAN = new System.Windows.Forms.TreeView();
			this.mnuMELVAVAN = new System.Windows.Forms.ContextMenu();
			this.helpMELVAVAN = new System.Windows.Forms.HelpProvider();
			this.SuspendLayout();
			// 
			// treeMELVAVAN
			// 
			this.treeMELVAVAN.ContextMenu = this.mnuMELVAVAN;
			this.treeMELVAVAN.ImageIndex = -1;
			this.treeMELVAVAN.Location = new System.Drawing.Point(30, 12);
			this.treeMELVAVAN.Name = "treeMELVAVAN";
			this.treeMELVAVAN.SelectedImageIndex = -1;
			this.treeMELVAVAN.Size = new System.Drawing.Size(232, 52);
			this.treeMELVAVAN.TabIndex = 1;
			this.treeMELVAVAN.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeMELVAVAN_MouseDown);
			// 
			// mnuMELVAVAN
			// 
			this.mnuMELVAVAN.Popup += new System.EventHandler(this.mnuMELVAVAN_Popup);
			// 
			// helpMELVAVAN
			// 
			this.helpMELVAVAN.HelpNamespace = ".\\MELVAVAN_Help.chm";
			// 
			// MELVAVANDockWinForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(176, 0);
			this.Controls.Add(this.treeMELVAVAN);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "MELVAVANDockWinForm";
			this.Text = "MELVAVAN Form";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Clears and rebuilds the menu on every popup, so the items always match the node selected
		/// by the right-click that opened it.
		/// </summary>
		private void mnuMELVAVAN_Popup(object sender, System.EventArgs e)
		{
			// CONSTRUCT CONTEXT MENU

			mnuMELVAVAN.MenuItems.Clear();
			// The model is read before the null check. Later branches dereference melvavan, so the
			// tree Tag must hold a MELVAVANClass whenever a node is selected.
			MELVAVANClass melvavan =  (MELVAVANClass)treeMELVAVAN.Tag;

			// A null selection returns after the Clear, leaving the menu empty.
			if(treeMELVAVAN.SelectedNode == null) return;

			if(treeMELVAVAN.SelectedNode.Tag != null && treeMELVAVAN.SelectedNode.Tag is MELVAVANAttr)
			{
				// MELVAVANDerivedAttr, MELVAVANConstPercent and MELVAVANAttrPercent are tested before the
				// general case so that each opens its own editor. Any other MELVAVANAttr falls through
				// to the plain attribute dialog.
				if(treeMELVAVAN.SelectedNode.Tag is MELVAVANDerivedAttr)
					mnuMELVAVAN.MenuItems.Add("Properties...", new System.EventHandler(this.AddMethodComponent));
				else
					if(treeMELVAVAN.SelectedNode.Tag is MELVAVANConstPercent)
					mnuMELVAVAN.MenuItems.Add("Properties...", new System.EventHandler(this.AddConstPercentComponent));
				else
					if(treeMELVAVAN.SelectedNode.Tag is MELVAVANAttrPercent)
					mnuMELVAVAN.MenuItems.Add("Properties...", new System.EventHandler(this.AddAttrPercentComponent));
				else
					mnuMELVAVAN.MenuItems.Add("Properties...", new System.EventHandler(this.AddAttrComponent));

				// Delete is offered for every attribute node, whatever its subtype.
				mnuMELVAVAN.MenuItems.Add("Delete...", new System.EventHandler(this.DelAttrComponent));
			}

			// The Add submenu appears on the Susceptibility, Sensitivity and Management-child
			// nodes. Asset_Value gets it only when assetsUseNetwork is false; with the network on,
			// Asset_Value offers the assets table instead.
			if((treeMELVAVAN.SelectedNode.Text == "Susceptibility" || treeMELVAVAN.SelectedNode.Text == "Sensitivity" ||
				(treeMELVAVAN.SelectedNode.Text == "Asset_Value" && !melvavan.assetsUseNetwork)) 
				|| (treeMELVAVAN.SelectedNode.Parent != null && treeMELVAVAN.SelectedNode.Parent.Text == "Management") )
			{
				MenuItem mnuAdd = new MenuItem("Add");
				mnuAdd.MenuItems.Add("Attribute Value...", new System.EventHandler(this.AddAttrComponent));
				mnuAdd.MenuItems.Add("Constant Probability...", new System.EventHandler(this.AddConstPercentComponent));
				mnuAdd.MenuItems.Add("Attribute Probability...", new System.EventHandler(this.AddAttrPercentComponent));
				mnuAdd.MenuItems.Add("ArcToolbox Function...", new System.EventHandler(this.AddMethodComponent));
				mnuMELVAVAN.MenuItems.Add(mnuAdd);
			}	
			
			// Only the Management and Likelihood nodes offer land-use editing.
			if(treeMELVAVAN.SelectedNode.Text == "Management" || treeMELVAVAN.SelectedNode.Text == "Likelihood")
				mnuMELVAVAN.MenuItems.Add("Land uses ...", new System.EventHandler(this.ManageLandUse));

			// Table items go on the five top-level group nodes and on the children of Management
			// or Likelihood. Asset_Value switches to the network assets table only when
			// assetsUseNetwork is set.
			if((treeMELVAVAN.SelectedNode.Text == "Susceptibility" || treeMELVAVAN.SelectedNode.Text == "Sensitivity" ||
				treeMELVAVAN.SelectedNode.Text == "Asset_Value" || treeMELVAVAN.SelectedNode.Text == "Consequence" ||
				treeMELVAVAN.SelectedNode.Text == "Risk") ||
				(treeMELVAVAN.SelectedNode.Parent != null &&
				( treeMELVAVAN.SelectedNode.Parent.Text == "Management" || treeMELVAVAN.SelectedNode.Parent.Text == "Likelihood")))
			{
				if(treeMELVAVAN.SelectedNode.Text == "Asset_Value" && melvavan.assetsUseNetwork)
				{
					mnuMELVAVAN.MenuItems.Add("Table...", new System.EventHandler(this.AddAssetsTable));
					mnuMELVAVAN.MenuItems.Add("Clear Table...", new System.EventHandler(this.ClearTable));
				}
				else
				{
					mnuMELVAVAN.MenuItems.Add("Table...", new System.EventHandler(this.AddClassifyTable));
					mnuMELVAVAN.MenuItems.Add("Clear Table...", new System.EventHandler(this.ClearTable));
				}
			}

			// Run items appear only on the seven top-level names. For example, a RunCount of 2
			// gives Run 1, Run 2, Run..., then Remove Run 1, Remove Run 2, then Map Run 1, Map Run
			// 2, with separators between the groups.
			if(treeMELVAVAN.SelectedNode.Text == "Susceptibility" || treeMELVAVAN.SelectedNode.Text == "Sensitivity" ||
				treeMELVAVAN.SelectedNode.Text == "Management" || treeMELVAVAN.SelectedNode.Text == "Likelihood" ||
				treeMELVAVAN.SelectedNode.Text == "Asset_Value" || treeMELVAVAN.SelectedNode.Text == "Consequence" ||
				treeMELVAVAN.SelectedNode.Text == "Risk")
			{
				mnuMELVAVAN.MenuItems.Add("-");
				for(int i = 1; i <= melvavan.RunCount(); i++)
					mnuMELVAVAN.MenuItems.Add("Run " + i.ToString(), new System.EventHandler(this.RunClassify));
				// "Run..." has no digit at index 4, so RunClassify passes -1 for it.
				mnuMELVAVAN.MenuItems.Add("Run...", new System.EventHandler(this.RunClassify));

				mnuMELVAVAN.MenuItems.Add("-");
				for(int i = 1; i <= melvavan.RunCount(); i++)
					mnuMELVAVAN.MenuItems.Add("Remove Run " + i.ToString(), new System.EventHandler(this.RemoveRunClassify));

				mnuMELVAVAN.MenuItems.Add("-");
				for(int i = 1; i <= melvavan.RunCount(); i++)
					mnuMELVAVAN.MenuItems.Add("Map Run " + i.ToString(), new System.EventHandler(this.MapRunClassify));
			}
		}
		
		/// <summary>
		/// Opens FormCase on the focus map, seeded with the model's current layer, field and
		/// land-use list. On OK it brings the model into line with the dialog's list; on Cancel
		/// nothing changes, and the dialog is disposed either way.
		/// </summary>
		private void ManageLandUse(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan =  (MELVAVANClass)treeMELVAVAN.Tag;
			FormCase fClass = new FormCase(mxArcGIS.ActiveView.FocusMap);

			// INITIALIZE DIALOG WITH CLASSIFIED ARRAY
			fClass.InitEdit(melvavan.classifyLayer, melvavan.classifyField, melvavan.classifyAttributes);

			// SHOW UPDATE CLASSIFICATION ARRAY
			if(fClass.ShowDialog() == DialogResult.OK)
			{
				// Remove classified attributes
				string[] opts = (string[])melvavan.classifyAttributes.Clone();
				// Walks a copy taken before any removal, so the loop is unaffected if
				// RemoveLandUse changes classifyAttributes. For example, a model with {A, B} and a
				// dialog with {B, C}: A is removed, then C is appended.
				for(int i = 0; i< opts.Length; i++)
				{
					if(!SA_Contains(fClass.LanduseAttributes, opts[i]))
						melvavan.RemoveLandUse(opts[i]);
				}

				// Append new classified attributes					
				for(int i=0; i<fClass.LanduseAttributes.Length; i++)
				{
					// Checks against the model's list as it stands after the removals, so entries
					// already present are not appended twice.
					if(!SA_Contains(melvavan.classifyAttributes, fClass.LanduseAttributes[i]))
						melvavan.AppendLandUse(fClass.LanduseAttributes[i]);
				}
			}
			fClass.Dispose();
		}

		/// <summary>
		/// Linear search using string equality, which is case-sensitive; an empty array returns
		/// false.
		/// </summary>
		private bool SA_Contains(string[] a, string s)
		{
			for(int i=0; i<a.Length; i++)
				if(a[i] == s)
					return true;
			return false;
		}
		
		/// <summary>
		/// Only right-clicks change the selection, so the popup that follows sees the clicked node.
		/// Clicking empty space clears the selection, which leaves the menu empty.
		/// </summary>
		private void treeMELVAVAN_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// SET TREE NODE FROM X AND Y COORDINATES OF MOUSE 
			if(e.Button == MouseButtons.Right)
			{
				TreeNode node = treeMELVAVAN.GetNodeAt(e.X, e.Y);
				if(node != null)
					treeMELVAVAN.SelectedNode = node;
				else
					treeMELVAVAN.SelectedNode = null;
			}
		}

		/// <summary>
		/// Each of the four Add handlers opens its dialog modally with the model and disposes it on
		/// close. The dialog itself decides whether to edit the selected node or create a new
		/// entry.
		/// </summary>
		private void AddMethodComponent(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan =  (MELVAVANClass)treeMELVAVAN.Tag;
			FormAddMethod fdlg = new FormAddMethod(melvavan);
			fdlg.ShowDialog();
			fdlg.Dispose();
		}

		private void AddAttrComponent(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan =  (MELVAVANClass)treeMELVAVAN.Tag;
			FormAddAttr fdlg = new FormAddAttr(melvavan);
			fdlg.ShowDialog();
			fdlg.Dispose();
		}

		private void AddConstPercentComponent(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan =  (MELVAVANClass)treeMELVAVAN.Tag;
			FormAddConstPercent fdlg = new FormAddConstPercent(melvavan);
			fdlg.ShowDialog();
			fdlg.Dispose();
		}

		private void AddAttrPercentComponent(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan =  (MELVAVANClass)treeMELVAVAN.Tag;
			FormAddAttrPercent fdlg = new FormAddAttrPercent(melvavan);
			fdlg.ShowDialog();
			fdlg.Dispose();
		}

		/// <summary>
		/// On Yes, clears the parent node's Tag and removes the node from the tree. This assumes
		/// the selected node has a parent.
		/// </summary>
		private void DelAttrComponent(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show("Hit yes if you wish to delete " + treeMELVAVAN.SelectedNode.Text + "...", "MELVAVAN", MessageBoxButtons.YesNo);
			if (result == DialogResult.Yes)
			{
				// delete from schema
				treeMELVAVAN.SelectedNode.Parent.Tag=null;
				treeMELVAVAN.SelectedNode.Remove();
			}
		}

		/// <summary>
		/// Attaches a new MELVAVANAssets to the model's selected node only when that node has no
		/// Tag and Init succeeds; an existing Tag is reused. The asset dialog opens only if the
		/// default BN is valid.
		/// </summary>
		private void AddAssetsTable(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan =  (MELVAVANClass)treeMELVAVAN.Tag;
			if(melvavan.SelectedNode.Tag == null)
			{
				MELVAVANAssets a = new MELVAVANAssets();
				if(a.Init(melvavan, melvavan.classifyField.Name, melvavan.classifyAttributes))
					melvavan.SelectedNode.Tag = a;
			}

			if(!melvavan.isValidBNet())
			{
				MessageBox.Show("Invalid default BN file...");
				return;
			}

			FormAssets fdlg = new FormAssets(melvavan);
			fdlg.ShowDialog();
			fdlg.Dispose();
		}
			
		/// <summary>
		/// Drops whatever table object is held in the Tag of the model's selected node.
		/// </summary>
		private void ClearTable(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan =  (MELVAVANClass)treeMELVAVAN.Tag;
			melvavan.SelectedNode.Tag = null;
		}
			
		private void AddClassifyTable(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan =  (MELVAVANClass)treeMELVAVAN.Tag;
			FormTable fTable = new FormTable(melvavan);
			fTable.ShowDialog();
			fTable.Dispose();
		}
		
		/// <summary>
		/// "Run 12" has a digit at index 4, so Substring(4) gives 12 and ClassifyBNet(12) runs.
		/// "Run..." has '.' at index 4, so it calls ClassifyBNet(-1).
		/// </summary>
		private void RunClassify(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan =  (MELVAVANClass)treeMELVAVAN.Tag;
			MenuItem mnuItem = (MenuItem)sender;
			if(Char.IsNumber(mnuItem.Text, 4))
			{
				// The menu text is "Run N", so the number starts at index 4.
				int i = int.Parse(mnuItem.Text.Substring(4));
				melvavan.ClassifyBNet(i);
			}
			else
				melvavan.ClassifyBNet(-1);
		}
		
		/// <summary>
		/// Parses N from "Remove Run N" (for example, "Remove Run 3" gives 3). It deletes the first
		/// feature layer in the focus map named after that run's field, if one exists, then removes
		/// the run from the model.
		/// </summary>
		private void RemoveRunClassify(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan =  (MELVAVANClass)treeMELVAVAN.Tag;
			MenuItem mnuItem = (MenuItem)sender;
			// The menu text is "Remove Run N", so the number starts at index 11.
			int i = int.Parse(mnuItem.Text.Substring(11));

			string strRunField = melvavan.RunFieldName(i);

			for(int j=0; j<mxArcGIS.ActiveView.FocusMap.LayerCount; j++)
			{
				ILayer l = mxArcGIS.ActiveView.FocusMap.get_Layer(j);
				if(l is IFeatureLayer && l.Name == strRunField)
				{
					mxArcGIS.ActiveView.FocusMap.DeleteLayer(l);
					break;
				}
			}

			melvavan.RunFieldRemove(i);
		}

		/// <summary>
		/// Refuses to continue if a feature layer with the run field's name already exists, or if
		/// the classify layer lacks that field. Otherwise it adds a new layer over the same feature
		/// class, rendered by the run field's unique values.
		/// </summary>
		private void MapRunClassify(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan =  (MELVAVANClass)treeMELVAVAN.Tag;
			MenuItem mnuItem = (MenuItem)sender;
			// The menu text is "Map Run N", so the number starts at index 8.
			int i = int.Parse(mnuItem.Text.Substring(8));

			string strRunField = melvavan.RunFieldName(i);

			// CHECK TO SEE IF MAP LAYER EXISTS ALREADY
			for(int j=0; j<mxArcGIS.ActiveView.FocusMap.LayerCount; j++)
			{
				ILayer l = mxArcGIS.ActiveView.FocusMap.get_Layer(j);
				if(l is IFeatureLayer && l.Name == strRunField)
				{
					MessageBox.Show("Map layer " + strRunField + " already exists");
					return;
				}
			}

			// This cast requires classifyLayer to implement IGeoFeatureLayer.
			IGeoFeatureLayer leftLayer = (IGeoFeatureLayer) melvavan.classifyLayer;
			if(leftLayer.FeatureClass.FindField(strRunField) < 0)
			{
				MessageBox.Show("Field not found, run " + strRunField + " first");
				return;
			}

			// FIND WHICH SCHEME WAS ACTUALLY USED
			IGeoFeatureLayer joinLayer = new FeatureLayerClass();
			joinLayer.FeatureClass = leftLayer.FeatureClass;
			joinLayer.Name = strRunField;
			
			// The default symbol is a backward-diagonal fill with a null colour. Because
			// UseDefaultSymbol is false, it is not used to draw values outside the scheme.
			IUniqueValueRenderer renLayer = new UniqueValueRendererClass();
			ISimpleFillSymbol symLayer = new SimpleFillSymbolClass();
			IRgbColor color = new RgbColorClass();
			color.NullColor=true;
			symLayer.Color = color;
			symLayer.Style = esriSimpleFillStyle.esriSFSBackwardDiagonal;
			
			string strScheme;
			// The Management node is drawn with the management scheme; every other node uses the
			// default scheme.
			if(melvavan.SelectedNode.Text == "Management")
				strScheme = melvavan.defaultMngtScheme;
			else
				strScheme = melvavan.defaultScheme;

			renLayer.FieldCount = 1;
			renLayer.DefaultSymbol = (ISymbol)symLayer;
			renLayer.UseDefaultSymbol = false;
			renLayer.ColorScheme = strScheme;
			renLayer.set_Field(0, strRunField);

			// Requires the scheme to be a MELVAVANSchemeDiscrete. Each of its countEntries entries
			// adds one value string, with its colour from Colors[j] and its label from LabelOf.
			MELVAVANSchemeDiscrete lsd = (MELVAVANSchemeDiscrete)melvavan.GetScheme(strScheme);
			for(int j=0; j< lsd.countEntries; j++)
			{
				symLayer = new SimpleFillSymbolClass();
				symLayer.Style = esriSimpleFillStyle.esriSFSBackwardDiagonal;
				color = new RgbColorClass();
				color.RGB = (int)lsd.Colors[j];
				symLayer.Color = color;
				renLayer.AddValue(lsd.Vals[j].ToString(), strScheme, (ISymbol)symLayer);
				renLayer.set_Label(lsd.Vals[j].ToString(), lsd.LabelOf(lsd.Vals[j]));
			}

			// The renderer must be set before the layer is added to the focus map.
			joinLayer.Renderer = (IFeatureRenderer)renLayer;
			mxArcGIS.ActiveView.FocusMap.AddLayer(joinLayer);
		}

		private void showMessage(object sender, System.EventArgs e)
		{
			MessageBox.Show("Hi from " + sender.GetType().FullName);
		}

	}

	/// <summary>
	/// Summary description for FormAddMethod.
	/// </summary>
	public class FormAddMethod : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tboxName;
		private System.Windows.Forms.Button btnApply;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.ComboBox cboxScheme;
		private System.Windows.Forms.Label lblScheme;
		private System.Windows.Forms.Label lblName;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblTool;
		private System.Windows.Forms.TextBox tboxTool;

		/// <summary>
		/// Set once in the constructor when the model's selected node already holds a
		/// MELVAVANDerivedAttr. btnApply_Click then edits that object and tells AddAttr it is an
		/// update.
		/// </summary>
		private bool isUpdate = false;
		
		public FormAddMethod(MELVAVANClass melvavan)
		{
			// btnApply_Click reads the model back from this Tag.
			this.Tag = melvavan;
			InitializeComponent();

			cboxScheme.Items.Clear();
			// The combo lists the scheme names in model order; it is a DropDownList, so its Text
			// is always one of these names.
			for(int i=0; i<melvavan.schemes.Count; i++)
			{
				MELVAVANScheme s = (MELVAVANScheme)melvavan.schemes[i];
				cboxScheme.Items.Add(s.name);
			}

			// Only a MELVAVANDerivedAttr tag is edited here; any other node gets a new variable.
			if(melvavan.SelectedNode.Tag != null &&
				melvavan.SelectedNode.Tag is MELVAVANDerivedAttr)
				isUpdate = true;

			if(isUpdate)
			{
				MELVAVANDerivedAttr da = (MELVAVANDerivedAttr)melvavan.SelectedNode.Tag;
				tboxName.Text = da.name;
				// IndexOf returns -1 if the saved scheme is no longer listed. That leaves no
				// selection, and Apply stops at the scheme check.
				cboxScheme.SelectedIndex = cboxScheme.Items.IndexOf(da.scheme);
				tboxTool.Text = da.toolname;
			}
			else
			{
				// Defaults to the first scheme, which requires the model to hold at least one.
				cboxScheme.SelectedIndex = 0;
				tboxTool.Text = "";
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
			this.tboxName = new System.Windows.Forms.TextBox();
			this.btnApply = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.cboxScheme = new System.Windows.Forms.ComboBox();
			this.lblScheme = new System.Windows.Forms.Label();
			this.lblTool = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.tboxTool = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// tboxName
			// 
			this.tboxName.Location = new System.Drawing.Point(104, 24);
			this.tboxName.Name = "tboxName";
			this.tboxName.Size = new System.Drawing.Size(184, 20);
			this.tboxName.TabIndex = 11;
			this.tboxName.Text = "";
			// 
			// btnApply
			// 
			this.btnApply.Location = new System.Drawing.Point(104, 184);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(64, 24);
			this.btnApply.TabIndex = 17;
			this.btnApply.Text = "Apply";
			this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(224, 184);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(56, 24);
			this.btnCancel.TabIndex = 16;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// cboxScheme
			// 
			this.cboxScheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxScheme.Location = new System.Drawing.Point(104, 72);
			this.cboxScheme.Name = "cboxScheme";
			this.cboxScheme.Size = new System.Drawing.Size(184, 21);
			this.cboxScheme.TabIndex = 15;
			// 
			// lblScheme
			// 
			this.lblScheme.Location = new System.Drawing.Point(8, 72);
			this.lblScheme.Name = "lblScheme";
			this.lblScheme.Size = new System.Drawing.Size(88, 24);
			this.lblScheme.TabIndex = 14;
			this.lblScheme.Text = "Select Scheme:";
			// 
			// lblTool
			// 
			this.lblTool.Location = new System.Drawing.Point(16, 128);
			this.lblTool.Name = "lblTool";
			this.lblTool.Size = new System.Drawing.Size(72, 32);
			this.lblTool.TabIndex = 12;
			this.lblTool.Text = "Enter Method:";
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(16, 24);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(72, 24);
			this.lblName.TabIndex = 10;
			this.lblName.Text = "Enter Name:";
			// 
			// tboxTool
			// 
			this.tboxTool.Location = new System.Drawing.Point(104, 128);
			this.tboxTool.Name = "tboxTool";
			this.tboxTool.Size = new System.Drawing.Size(184, 20);
			this.tboxTool.TabIndex = 18;
			this.tboxTool.Text = "";
			// 
			// FormAddMethod
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(304, 222);
			this.Controls.Add(this.tboxTool);
			this.Controls.Add(this.tboxName);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.cboxScheme);
			this.Controls.Add(this.lblScheme);
			this.Controls.Add(this.lblTool);
			this.Controls.Add(this.lblName);
			this.Name = "FormAddMethod";
			this.Text = "Add Method ArcToolbox";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Checks run in order: name, blank tool, tool signature, then scheme. Any failure shows a
		/// message and keeps the dialog open. Fields are written only after every check passes, so
		/// an edited attribute is never partly changed.
		/// </summary>
		private void btnApply_Click(object sender, System.EventArgs e)
		{
			MELVAVANClass melvavan =  (MELVAVANClass)this.Tag;
			MELVAVANDerivedAttr da;
			
			if(isUpdate)
				da = (MELVAVANDerivedAttr)melvavan.SelectedNode.Tag;
			else
				da = new MELVAVANDerivedAttr();

			string strMsg="";
			
			if(!da.ValidName(this.tboxName.Text, ref strMsg))
			{
				MessageBox.Show(strMsg, "MELVAVAN Attribute");
				return;
			}

			if(this.tboxTool.Text == "")
			{
				MessageBox.Show("Tool name cannot be blank...", "MELVAVAN Attribute");
				return;
			}

			// CHECK TOOL AGAINST SYNTAX
			try
			{
				// Finds the ArcToolbox extension by its ProgID through the model's application,
				// then looks up the tool by the name typed in.
				UID uid = new UIDClass();
				uid.Value = "esriGeoprocessingUI.ArcToolboxExtension";
				IArcToolboxExtension tbx = (IArcToolboxExtension)melvavan.appArcGIS.FindExtensionByCLSID(uid);
				IArcToolbox tb = tbx.ArcToolbox;
				IGPTool t = tb.GetToolbyNameString(tboxTool.Text);
				IArray parameters = t.ParameterInfo;
				// The tool must take exactly three parameters: an input feature layer, an input
				// long, and an output string or double. For example, a tool with two parameters is
				// rejected here.
				if(parameters.Count != 3)
				{
					MessageBox.Show("Tool does not have required input/output parameters...\nExpected Syntax: Tool_Name <Feature_Layer> <Long> <String or Double>", "MELVAVAN Attribute");
					return;
				}
				IGPParameter p = (IGPParameter)parameters.get_Element(0);
				if(!(p.DataType is IGPFeatureLayerType && p.Direction == esriGPParameterDirection.esriGPParameterDirectionInput))
				{
					MessageBox.Show("Tool does not have required input for first (input) parameters...\nExpected Syntax: Tool_Name <Feature_Layer> <Long> <String or Double>", "MELVAVAN Attribute");
					return;
				}
				p = (IGPParameter)parameters.get_Element(1);
				if(!(p.DataType is IGPLongType && p.Direction == esriGPParameterDirection.esriGPParameterDirectionInput))
				{
					MessageBox.Show("Tool does not have required input for second (input) parameters...\nExpected Syntax: Tool_Name <Feature_Layer> <Long> <String or Double>", "MELVAVAN Attribute");
					return;
				}
				p = (IGPParameter)parameters.get_Element(2);
				if(!((p.DataType is IGPStringType || p.DataType is IGPDoubleType)
					&& p.Direction == esriGPParameterDirection.esriGPParameterDirectionOutput))
				{
					MessageBox.Show("Tool does not have required input for third (output) parameters...\nExpected Syntax: Tool_Name <Feature_Layer> <Long> <String or Double>", "MELVAVAN Attribute");
					return;
				}
			}
			catch
			{
				// Any exception from the lookup or the parameter checks ends here and is reported
				// as a tool not found.
				MessageBox.Show("Tool not found in ArcToolbox...", "MELVAVAN Attribute");
				return;
			}
			if(cboxScheme.SelectedIndex == -1)
			{
				MessageBox.Show("Please select a scheme...", "MELVAVAN Attribute");
				return;
			}
						
			da.name = tboxName.Text;
			da.scheme = cboxScheme.Text;
			da.toolname = tboxTool.Text;

			// isUpdate tells the model whether da is already stored, and the components are
			// refreshed before the dialog closes.
			melvavan.AddAttr(da, isUpdate);
			melvavan.components.Refresh();

			this.Close();
		}

		/// <summary>
		/// Closes without touching the model.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
