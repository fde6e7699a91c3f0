/*
 * Builds and runs a Bayesian-network risk classifier over a feature layer, one network per land
 * use, and writes the result of each run into new fields on that layer. The classifier's design is
 * held in a WinForms TreeView. Its top-level component nodes (Susceptibility, Management,
 * Likelihood, Sensitivity, Asset_Value, Consequence, Risk) carry classification tables in their
 * Tag, and attribute children carry attribute objects. OpenBNet lays out the fixed network
 * skeleton, and CreateBNet fills it from the tree for one land-use index. ClassifyBNet then enters
 * each matching row's values as findings and stores the most probable state of the selected
 * component plus an uncertainty score. For XML persistence, SerializePrepare must copy the tree
 * into s_components before saving. After loading, DeseralizeGetLayer and DeserializeUpdate rebind
 * the layer, field and tree.
 */
using System;
using System.Configuration.Install;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Remoting;
using System.Reflection;
using System.Security;

using ESRI.ArcGIS.esriSystem;

using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.GeoprocessingUI;

using Netica;

using IApplication = ESRI.ArcGIS.Framework.IApplication;

namespace MELVAVAN
{
	/// <summary>
	/// Interface for the Analyse LU/Risk tool
	/// Stores Land use classification schemes and associated data
	/// Provides operations for creating and running the classfier on selected landuses/organises data 
	/// for the external assessor interface
	/// 
	/// Also provides serialization operations to save to/from pre-formatted TreeView
	/// </summary>
	/// 
	public class MELVAVANClass
	{
		/// <summary>
		/// Serialized with the rest of the public state, so saved files carry the version string
		/// they were written with.
		/// </summary>
		public string version = "0.9.3";

		/// <summary>
		/// The ArcMap application handle is set by Init or DeseralizeGetLayer and is used later to
		/// find the ArcToolbox extension; it is excluded from XML.
		/// </summary>
		[XmlIgnore] public IApplication appArcGIS = null;
		[XmlIgnore] public string filename = "";

		/// <summary>
		/// Owns every Netica network this class creates; the finalizer drops it after closing the
		/// per-land-use nets.
		/// </summary>
		private Netica.Application appNetica = null;
		
		/// <summary>
		/// Holds MELVAVANScheme objects looked up by name through GetScheme; CheckRequiredSchemes
		/// inserts any default schemes that are absent.
		/// </summary>
		[XmlArray("Schemes", IsNullable=true)] 
		public ArrayList schemes = new ArrayList();

		/// <summary>
		/// The live tree must be assigned before Init or any other tree method is used, because
		/// nearly every method dereferences it without a null check.
		/// </summary>
		[XmlIgnore] public TreeView components = null;
		/// <summary>
		/// A serializable copy of the tree, filled by SerializePrepare before saving and replayed
		/// into a TreeView by DeserializeUpdate after loading.
		/// </summary>
		public TreeViewData s_components = null;

		/// <summary>
		/// Names the scheme whose states become the states of the Risk, Likelihood, Consequence,
		/// Susceptibility, Sensitivity and Asset_Value nodes in OpenBNet and CreateBNet.
		/// </summary>
		public string defaultScheme = "Default-Ascii";
		public string defaultMngtScheme = "Default-Management";
		/// <summary>
		/// A non-empty value switches asset handling to a prebuilt network file read from the
		/// assembly folder; see assetsUseNetwork.
		/// </summary>
		public string fileNetwork = "";

		/// <summary>
		/// The layer and field names are saved as strings so that the COM objects, which are not
		/// serializable, can be found again by name after loading.
		/// </summary>
		public string s_classifyLayer = "";
		public string s_classifyField = "";

		[XmlIgnore] public IFeatureLayer classifyLayer = null;
		[XmlIgnore] public IField classifyField = null;
		/// <summary>
		/// The list of land-use values. Index i here matches child i of the Management and
		/// Likelihood nodes and the argument m passed to CreateBNet.
		/// </summary>
		public string[] classifyAttributes = null;

		/// <summary>
		/// Passed to Netica as the display style for every node created here.
		/// </summary>
		private const string Netica_Node_Style = "BeliefBars";


		/// <summary>
		/// Constructor
		/// </summary>
		public MELVAVANClass() {
			// create Netica application object for
			// 2nd layer classification operations
			this.appNetica = new Netica.ApplicationClass();
		}

		// destructor (clean up Netica objects)
		~MELVAVANClass() {
			// Networks are titled with land-use names, so closing by each attribute name removes
			// the nets this classifier opened.
			if(this.classifyAttributes != null)
				this.CloseBNets(this.classifyAttributes);
			this.components = null;
			this.appNetica = null;
		}

		// setup a classifer with user-specified dw layer, dw field and malleable dw attributes
		//
		// REQUIRES: a valid IApplication object
		//           a valid IFeatureLayer object
		//           a valid IField object
		//           an array of strings corresponding to land uses
		//
		// MODIFIES: classifyAttributes, classifyLayer, classifyField, components
		//
		// EFFECTS : rebuilds the component tree with the default categories and land uses
		public bool Init(ref IApplication app, 
			             IFeatureLayer layer, IField fld, string[] attrs) {
			
			// Stores the layer and field both as live objects and by name, so a later save and
			// load can rebind them.
			this.appArcGIS = app;

			this.classifyLayer = layer;
			this.s_classifyLayer = layer.Name;
			this.classifyField = fld;
			this.s_classifyField = fld.Name;
			// Cloned so that later edits by RemoveLandUse and AppendLandUse do not change the
			// caller's array.
			this.classifyAttributes = (string[])attrs.Clone();
			
			// default code system, just initialize categories and default data structures
			
			components.BeginUpdate();

			// Clearing discards any tables held in node tags, so a fresh Init always starts with
			// an unclassified tree.
			components.Nodes.Clear();			

			TreeNode node = new TreeNode("Susceptibility");
			this.components.Nodes.Add(node);
			
			TreeNode mgmt = new TreeNode("Management");
			this.components.Nodes.Add(mgmt);

			// Management gets one child per land use, in the same order as classifyAttributes;
			// CreateBNet and ClassifyBNet reach these children by index.
			for(int i=0; i<this.classifyAttributes.Length; i++) {
				node = new TreeNode(this.classifyAttributes[i]);
				mgmt.Nodes.Add(node);
			}

			// The mgmt variable is reused for the Likelihood node, which receives its own parallel
			// set of land-use children.
			mgmt = new TreeNode("Likelihood");
			this.components.Nodes.Add(mgmt);

			for(int i=0; i<this.classifyAttributes.Length; i++) {
				node = new TreeNode(this.classifyAttributes[i]);
				mgmt.Nodes.Add(node);
			}
			
			// The remaining four components are leaves at this point; attribute children are added
			// later through AddAttr.
			node = new TreeNode("Sensitivity");
			this.components.Nodes.Add(node);
			node = new TreeNode("Asset_Value");
			this.components.Nodes.Add(node);
			node = new TreeNode("Consequence");
			this.components.Nodes.Add(node);
			node = new TreeNode("Risk");
			this.components.Nodes.Add(node);
			
			this.components.EndUpdate();

			return true;
		}

		/// <summary>
		/// True when a network file name is set; Asset_Value is then built from the file's score
		/// nodes instead of from attribute children.
		/// </summary>
		public bool assetsUseNetwork {
			get { return this.fileNetwork != ""; }
		}

		/// <summary>
		/// Searches only the top-level component nodes, by exact text, and returns null if there is
		/// no match.
		/// </summary>
		public TreeNode FindNode(string name) {
			for(int i=0; i<components.Nodes.Count; i++) {
				if(this.components.Nodes[i].Text == name)
					return this.components.Nodes[i];
			}
			return null;
		}

		/// <summary>
		/// Rebuilds classifyAttributes without the given name; for example, {"A","B","C"} with "B"
		/// removed becomes {"A","C"}. A name that is not present leaves everything unchanged.
		/// </summary>
		public void RemoveLandUse(string name) {
			bool found = false;
			int j=0, i;
			for(i=0; i<this.classifyAttributes.Length; i++) {
				if(this.classifyAttributes[i] == name)
					found = true;
			}
			// Returning early here means the array is only shrunk when the name exists, so the
			// length-1 allocation never goes negative on a name that is missing.
			if(!found) return;
			string[] temp = (string[])this.classifyAttributes.Clone();
			this.classifyAttributes= new string[temp.Length-1];
			for(i=0; i<temp.Length; i++) {
				if(temp[i] != name)
					this.classifyAttributes[j++] = temp[i];
			}

			// prune and rebuild nodes

			TreeNode mgmt = this.FindNode("Management");
			// Removes the matching land-use child under Management, and then under Likelihood, so
			// both lists stay aligned with classifyAttributes.
			foreach (TreeNode n in mgmt.Nodes) {
				if(n.Text == name)
					n.Remove();						
			}			
			mgmt = this.FindNode("Likelihood");
			foreach(TreeNode n in mgmt.Nodes) {
				if(n.Text == name)
					n.Remove();						
			}
			// When a network file drives assets, the asset table held on Asset_Value also keeps
			// per-land-use rows and has to drop this one.
			if(this.assetsUseNetwork) {
				mgmt = this.FindNode("Asset_Value");
				if(mgmt.Tag == null) return;
				MELVAVANAssets assets = (MELVAVANAssets)mgmt.Tag;
				assets.RemoveLandUse(name);
			}

		}	

		/// <summary>
		/// Adds a land use to the end of classifyAttributes and of the Management and Likelihood
		/// child lists; a name already in the array is ignored.
		/// </summary>
		public void AppendLandUse(string name) {
			
			// find if present
			bool found = false;
			int i;
			for(i=0; i<this.classifyAttributes.Length; i++) {
				if(this.classifyAttributes[i] == name)
					found = true;
			}
			if(found) return;

			// Copies the old array into one that is one element longer; for example, {"A"} plus
			// "B" gives {"A","B"}.
			string[] temp = (string[])this.classifyAttributes.Clone();
			this.classifyAttributes= new string[temp.Length+1];
			for(i=0; i<temp.Length; i++) {
				this.classifyAttributes[i] = temp[i];
			}
			this.classifyAttributes[temp.Length] = name;

			TreeNode n, mgmt = new TreeNode(name);

			TreeNode m = this.FindNode("Management");
			// If a child with this name already exists under Management, the method stops here,
			// after the array has already grown.
			foreach (TreeNode u in m.Nodes) {
				if(u.Text == name)
					return;						
			}			
			m.Nodes.Add(mgmt);

			n = new TreeNode(name);
			m = this.FindNode("Likelihood");
			foreach(TreeNode u in m.Nodes) {
				if(u.Text == name)
					return;						
			}
			m.Nodes.Add(n);

			// The asset table, if one exists, gets a matching row so that its data indices keep
			// lining up with land-use indices.
			if(this.assetsUseNetwork) {
				m = this.FindNode("Asset_Value");
				if(m.Tag == null) return;
				MELVAVANAssets assets = (MELVAVANAssets)m.Tag;
				assets.AppendLandUse(name);

			}
		}
		
		// add a new attribute
		//
		// REQUIRES: MELVAVANAttr class
		//
		// MODIFIES: treeview to add attrbute to component node or
		//           changes component node and removes old attribute
		//
		// EFFECTS : adds attribute to appropriate node depending on the selected node, and if it has a tag
		//
		public void AddAttr(MELVAVANAttr attr, bool isUpdate) {
			// On update, the selected node is the attribute node itself, so its text and tag are
			// replaced. The parent component's table is cleared because it was built from the old
			// attribute.
			if(isUpdate) {
				this.components.SelectedNode.Text = attr.name;
				this.components.SelectedNode.Tag = attr;
				this.components.SelectedNode.Parent.Tag = null;
			} else {
				// Otherwise, the selected node is the component; the new attribute becomes its
				// child and the component's table is cleared. HasClassification will then report
				// that the table must be created again.
				TreeNode node = new TreeNode(attr.name);
				node.Tag = attr;
				this.components.SelectedNode.Nodes.Add(node);
				this.components.SelectedNode.Tag = null;
			}
		}
		/// <summary>
		/// This overload does the same for derived attributes, whose values ClassifyBNet obtains by
		/// running an ArcToolbox tool.
		/// </summary>
		public void AddAttr(MELVAVANDerivedAttr attr, bool isUpdate) {
			if(isUpdate) {
				this.components.SelectedNode.Text = attr.name;
				this.components.SelectedNode.Tag = attr;
				this.components.SelectedNode.Parent.Tag = null;
			} else {
				TreeNode node = new TreeNode(attr.name);
				node.Tag = attr;
				this.components.SelectedNode.Nodes.Add(node);
				this.components.SelectedNode.Tag = null;
			}
		}
		
		/// <summary>
		/// Run fields are named from the selected component node; for example, selecting Risk for
		/// run 4 gives "Risk_4".
		/// </summary>
		public string RunFieldName(int num) {
			return this.SelectedNode.Text + "_" + num;
		}	
		/// <summary>
		/// Pairs with RunFieldName; for run 4 on Risk, this gives "RiskUncertainty_4", which holds
		/// the integer uncertainty score.
		/// </summary>
		public string RunFieldUncertainty(int num) {
			return this.SelectedNode.Text + "Uncertainty_" + num;
		}

		/// <summary>
		/// Returns the highest run number among fields named with a component prefix, or 0 if there
		/// are none; fields "Risk_3" and "Susceptibility_12" give 12.
		/// </summary>
		public int RunCount() {
			IDisplayTable dispTable = (IDisplayTable)this.classifyLayer;
			ITable attributeTable = dispTable.DisplayTable;
			
			int num=0, max = 0;
			for(int i=0; i<attributeTable.Fields.FieldCount; i++) {
				string name = attributeTable.Fields.get_Field(i).Name;
				// The Substring offsets equal each prefix length, so the remaining text is parsed
				// as the run number; a suffix that is not an integer makes Int32.Parse throw.
				if(name.StartsWith("Susceptibility_"))
					num = Int32.Parse(name.Substring(15));
				else if(name.StartsWith("Management_"))
					num = Int32.Parse(name.Substring(11));
				else if(name.StartsWith("Likelihood_"))
					num = Int32.Parse(name.Substring(11));
				else if(name.StartsWith("Sensitivity_"))
					num = Int32.Parse(name.Substring(12));
				else if(name.StartsWith("Asset_Value_"))
					num = Int32.Parse(name.Substring(12));
				else if(name.StartsWith("Consequence_"))
					num = Int32.Parse(name.Substring(12));
				else if(name.StartsWith("Risk_"))
					num = Int32.Parse(name.Substring(5));
				// num is not reset for fields that match no prefix, so it keeps the previous
				// value, which is never above max.
				if(num > max) max = num;
			}
			return max;
		}

		/// <summary>
		/// Ensures the result field and the uncertainty field exist for a run and returns the
		/// result field's name.
		/// </summary>
		public string RunFieldAdd(int num) {
			string name = this.RunFieldName(num);
			int index = this.classifyLayer.FeatureClass.FindField(name);
			// A missing field is added under an exclusive schema lock, which is then lowered back
			// to shared. Any failure is swallowed, so the caller must look the field up again to
			// confirm it.
			if(index == -1) {
				// schema lock
				try {
					ISchemaLock sl = (ISchemaLock)this.classifyLayer.FeatureClass;
					sl.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
					IFieldEdit newField = new FieldClass();
					newField.Name = name;
					newField.Type = esriFieldType.esriFieldTypeString;
					newField.Length = 10;
					this.classifyLayer.FeatureClass.AddField(newField);
					sl.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
				} catch {}			
			} else {
				// If the field already exists, it is reused for the rerun: every row's value is
				// reset to DBNull through an update cursor with an empty query filter.
				object nullVal = System.DBNull.Value;
				IQueryFilter qf = new QueryFilterClass();
				ITable table = this.classifyLayer.FeatureClass as ITable;

				// does not support edits!!
				ICursor cur = table.Update(qf, false);
				IRow row = cur.NextRow();
				while(row != null) {
					row.set_Value(index,nullVal);
					cur.UpdateRow(row);
					row = cur.NextRow();
				}
			}
			
			// The uncertainty field goes through the same add-or-clear steps, but it is created as
			// an integer field.
			string nameUncert = this.RunFieldUncertainty(num);
			int indexUncert = this.classifyLayer.FeatureClass.FindField(nameUncert);
			if(indexUncert == -1) {
				// schema lock
				try {
					ISchemaLock sl = (ISchemaLock)this.classifyLayer.FeatureClass;
					sl.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
					IFieldEdit newField = new FieldClass();
					newField.Name = nameUncert;
					newField.Type = esriFieldType.esriFieldTypeInteger;
					newField.Length = 10;
					this.classifyLayer.FeatureClass.AddField(newField);
					sl.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
				} catch {}			
			} else {
				object nullVal = System.DBNull.Value;
				IQueryFilter qf = new QueryFilterClass();
				ITable table = this.classifyLayer.FeatureClass as ITable;

				// does not support edits!!
				ICursor cur = table.Update(qf, false);
				IRow row = cur.NextRow();
				while(row != null) {
					row.set_Value(indexUncert,nullVal);
					cur.UpdateRow(row);
					row = cur.NextRow();
				}
			}
			return name;
		}

		/// <summary>
		/// Deletes both fields of a run, if present, under an exclusive schema lock; errors are
		/// ignored.
		/// </summary>
		public void RunFieldRemove(int num) {
			ITable table = this.classifyLayer.FeatureClass as ITable;
			string name = this.RunFieldName(num);
			int index = table.FindField(name);
			if(index != -1) {
				try {
					ISchemaLock sl = (ISchemaLock)table;
					sl.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
					table.DeleteField(table.Fields.get_Field(index));
					sl.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
				} catch {}
			}
			string nameUncert = this.RunFieldUncertainty(num);
			int indexUncert = table.FindField(nameUncert);
			if(indexUncert != -1) {
				try {
					ISchemaLock sl = (ISchemaLock)table;
					sl.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);
					table.DeleteField(table.Fields.get_Field(indexUncert));
					sl.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
				} catch {}
			}
		}

		// serialize preparation
		//
		// REQUIRES: components is initialized
		//
		// MODIFIES: s_components
		//
		// EFFECTS : converts any non-serializable components to strings
		public void SerializePrepare() {
			// Must be called before XML serialization, since components itself is marked
			// XmlIgnore.
			this.s_components = new TreeViewData(this.components);
		}

		// deserialize from layer
		public ILayer DeseralizeGetLayer(ref IApplication app) {
			// Keeps the application handle for later use and searches the focus map's layers,
			// including those inside groups, filtered by the given UID.
			this.appArcGIS = app;
			IMxDocument doc = this.appArcGIS.Document as IMxDocument;
			IActiveView view = doc.ActiveView;

			// try to get feature layer
			UID uid = new UIDClass();
			// This UID limits the enumeration to one interface type of layer.
			uid.Value = "{E156D7E5-22AF-11D3-9F99-00C04F6BC78E}";

			// find layer
			IEnumLayer layers = view.FocusMap.get_Layers(uid, true);
			layers.Reset();
			ILayer pLayer = layers.Next();
			while (pLayer != null) {
				// A layer is accepted only if its name equals the saved s_classifyLayer and its
				// data source is a personal geodatabase feature class; otherwise the method
				// returns null.
				if(pLayer.Name == this.s_classifyLayer) {
					IFeatureLayer layer = (IFeatureLayer)pLayer;
					if(layer.DataSourceType == "Personal Geodatabase Feature Class")
						return pLayer;
				}
				pLayer = layers.Next();
			}
			
			// bail out if not found
			return null;
		}

		// deserialize update
		//
		// REQUIRES: s_components is initialized from XML file
		//           tv is correctly initialized
		//
		// MODIFIES: components, classifyLayer, classifyField, schemes
		//
		// EFFECTS : deserializes classifier from xml at filename into classifier data
		public bool DeserializeUpdate(ILayer pLayer, TreeView tv) {
			// assign UI object
			this.components = tv;

			// get layer
			if(pLayer.Name != this.s_classifyLayer) {
				// Returns false, leaving the classifier partly rebound, if the layer name differs
				// from the saved one or the saved field is not found on it.
				return false;
			}
			else {
				this.classifyLayer = (IFeatureLayer)pLayer;
				// The field is located by its saved name, so renaming it in the data breaks the
				// rebinding.
				int index = this.classifyLayer.FeatureClass.Fields.FindField(s_classifyField);
				if(index<0) {
					return false;
				}
				else {
					this.classifyField = this.classifyLayer.FeatureClass.Fields.get_Field(index);
				}
			}

			// validate schemes and fields
			this.CheckRequiredSchemes();

			// rebuild tree component
			this.s_components.PopulateTree(this.components);

			// Default schemes are added before the tree is rebuilt, so components that reference
			// them can resolve their scheme names.
			return true;
		}

		/// <summary>
		/// In network-file mode, this compares how many economic, environmental and social
		/// categories the stored asset table has with the parents of each score node in the file.
		/// Any mismatch is reported and returns false.
		/// </summary>
		public bool isValidBNet() {
			if(this.assetsUseNetwork) {
				TreeNode assetNode = this.FindNode("Asset_Value");
				if(assetNode.Tag != null) {
					MELVAVANAssets assets = (MELVAVANAssets)assetNode.Tag;
					string[] econ = null;
					string[] envr = null;
					string[] soci = null;
					// The first land use is used only to open a network that can be queried; it
					// needs at least one land use in classifyAttributes.
					if(this.QueryAssettsBNet(this.classifyAttributes[0],ref econ,ref envr,ref soci)==false) return false;					
					if(assets.catEcon.Length != econ.Length) {
						MessageBox.Show("Stored case does not match assets categories in default BN file, \n" +
							"Either use correct BN file or clear the table ...");						
						return false;
					}
					if(assets.catEnviro.Length != envr.Length) {
						MessageBox.Show("Stored case does not match assets categories in default BN file, \n" +
							"Either use correct BN file or clear the table ...");						
						return false;
					}
					if(assets.catSocial.Length != soci.Length) {
						MessageBox.Show("Stored case does not match assets categories in default BN file, \n" +
							"Either use correct BN file or clear the table ...");						
						return false;
					}
				}
			}
			return true;
		}

		// has classification
		//
		// EFFECTS returns true if all components in the first layer have some classification design
		public bool HasClassification(bool checkValues,bool showMessage) {
			// check each component
			for(int i=0; i<components.Nodes.Count; i++) {
				// Checks that every risk component has its classification table. Likelihood is
				// checked per land-use child, and Management is left to
				// HasManagementClassification.
				TreeNode component = components.Nodes[i];
				// LIKELIHOOD - Use land use based association
				if(component.Text == "Likelihood") {
					for(int j=0; j<component.Nodes.Count; j++) {
						// Stops at the first missing or invalid table, optionally telling the user
						// which one.
						if(component.Nodes[j].Tag == null) {
							if(showMessage)
								MessageBox.Show("Classification table for '" +
									component.Text + "' land use"
									+ component.Nodes[j].Text + " component needs to be created...");
							return false;
						}
						// checkValues additionally requires that the stored table has no null
						// cells, according to ValidValues.
						if(checkValues) {
							MELVAVANTableClassify table = (MELVAVANTableClassify)component.Nodes[j].Tag;
							if(!table.ValidValues()) {
								if(showMessage)
									MessageBox.Show("Classification table for '" +
										component.Text + "' land use"
										+ component.Nodes[j].Text + " has some null values...");
								return false;
							}
						}
					}
				} else if(component.Text == "Susceptibility" || 		// BLOCK - Use single scheme
					component.Text == "Sensitivity" ||
					component.Text == "Asset_Value" ||
					component.Text == "Consequence" ||
					component.Text == "Risk")
				{
					if(component.Tag == null) {
						if(showMessage)
							MessageBox.Show("Classification table for " +
								component.Text + " component needs to be created...");
						return false;
					}
					
					if(checkValues) {
						// processing asset with default data
						if(component.Text == "Asset_Value" && this.assetsUseNetwork) {
							MELVAVANAssets assets = (MELVAVANAssets)component.Tag;
							if(!assets.ValidEconValues()) {
								if(showMessage)
									MessageBox.Show("Classification for '" +
										component.Text + "' Economic table has some null values...");
								return false;
							}
							if(!assets.ValidEnviroValues()) {
								if(showMessage)
									MessageBox.Show("Classification for '" +
										component.Text + "' Environmental table has some null values...");
								return false;
							}
							if(!assets.ValidSocialValues()) {
								if(showMessage)
									MessageBox.Show("Classification for '" +
										component.Text + "' Social table has some null values...");
								return false;
							}
						} else {
							// Every other single-table component is expected to hold a
							// MELVAVANTableClassify in its tag.
							MELVAVANTableClassify table = (MELVAVANTableClassify)component.Tag;
							if(!table.ValidValues()) {
								if(showMessage)
									MessageBox.Show("Classification table for '" +
										component.Text + "' has some null values...");
								return false;
							}
						}
					}
				}
			}	
			return true;
		}

		/// <summary>
		/// Same checks as HasClassification, applied to the per-land-use tables under Management.
		/// </summary>
		public bool HasManagementClassification(bool checkValues,bool showMessage) {
			// check each component
			for(int i=0; i<components.Nodes.Count; i++) {
				TreeNode component = components.Nodes[i];
				// MANAGEMENT - Use land use based association
				if(component.Text == "Management") {
					for(int j=0; j<component.Nodes.Count; j++) {
						if(component.Nodes[j].Tag == null) {
							if(showMessage)
								MessageBox.Show("Classification table for '" +
									component.Text + "' land use"
									+ component.Nodes[j].Text + " component needs to be created...");
							return false;
						}
						if(checkValues) {
							MELVAVANTableClassify table = (MELVAVANTableClassify)component.Nodes[j].Tag;
							if(!table.ValidValues()) {
								if(showMessage)
									MessageBox.Show("Classification table for '" +
										component.Text + "' land use"
										+ component.Nodes[j].Text + " has some null values...");
								return false;
							}
						}
					}
				}
			}
			return true;
		}

		// clear classifer to empty schemes
		//
		// MODIFIES: component node tags
		public void ClearClassification() {
			// clear component tags
			for(int i=0; i<components.Nodes.Count; i++) {
				// Clears the tables of the risk components, leaving attribute children in place;
				// Management tables are cleared separately.
				TreeNode component = components.Nodes[i];				
				if(component.Text == "Likelihood") {
					foreach (TreeNode node in component.Nodes) {
						node.Tag = null;
					}
				} else if(component.Text == "Susceptibility" || 
					component.Text == "Sensitivity" ||
					component.Text == "Asset_Value" ||
					component.Text == "Consequence" ||
					component.Text == "Risk")
				{
					component.Tag = null;
				}
			}
		}

		/// <summary>
		/// Clears only the per-land-use tables under the Management node.
		/// </summary>
		public void ClearManagementClassification() {
			for(int i=0; i<components.Nodes.Count; i++) {
				TreeNode component = components.Nodes[i];				
				if(component.Text == "Management") {
					foreach (TreeNode node in component.Nodes) {
						node.Tag = null;
					}
				} 
			}
		}

		/// <summary>
		/// Builds a compiled network for land-use index m, titled with name. Any open net with that
		/// title is closed first, so repeated runs do not pile up duplicates.
		/// </summary>
		public Netica.BNet CreateBNet(int m, string name) {
			this.CloseBNet(name);
			
			// The skeleton from OpenBNet already holds the component nodes and their links; this
			// method adds attribute nodes and fills in the tables.
			Netica.BNode node;
			Netica.BNet net = this.OpenBNet(name);
			if(net == null) return null;
			net.AutoUpdate = 0;
			net.RetractFindings();

			MELVAVANScheme scheme;
			MELVAVANAttr attr;
			MELVAVANTableClassify cl;
			MELVAVANAssets assets;

			// for each attribute node make a net node & set of findings
			for(int c=0; c<this.components.Nodes.Count; c++) {
				
				// Each branch below handles one component type, chosen by the node's text.
				TreeNode component = this.components.Nodes[c];

				// SUSCIP/SENSIT/ASSET componets
				if(component.Text == "Susceptibility" || 
					component.Text == "Sensitivity" || (component.Text == "Asset_Value" && !this.assetsUseNetwork))
				{
					
					// Each attribute child becomes a Netica node whose states come from its scheme
					// and whose starting probabilities come from StartProbabilities.
					for(int j=0; j<component.Nodes.Count; j++) {
						attr = (MELVAVANAttr)component.Nodes[j].Tag;
						scheme = GetScheme(attr.scheme);
						node = net.NewNode(component.Nodes[j].Text, scheme.countStates, Netica_Node_Style);

						// set node states from scheme
						for(int k=0; k<scheme.countStates; k++) {
							node.set_StateName(k,(string)scheme.States[k]);
						}

						// set CPT (start tables)
						float[] tuple = attr.StartProbabilities(scheme);
						node.set_CPTable("",tuple);
					}

					// build classification CPT and values
					cl = (MELVAVANTableClassify)component.Tag;
					scheme = GetScheme(this.defaultScheme);

					// find susceptibility node
					node = net.Nodes[component.Text];

					// link attribute nodes to susceptibility node with findings
					for(int j=0; j<component.Nodes.Count; j++) {
						// AddLink makes each attribute node a parent of the component node, so the
						// component's table is indexed by the attribute states.
						node.AddLink(net.Nodes[component.Nodes[j].Text]);
					}

					// enter findings from table
					for(int k=0; k<cl.data.Length; k++) {
						string tuple = "";
						for(int l=0; l<cl.data[k].Length-1; l++) {
							tuple += cl.data[k][l] + ",";
						}
						tuple = tuple.TrimEnd(",".ToCharArray());
						node.set_StateFuncTable(tuple,cl.data[k][cl.data[k].Length-1]);						
					}
				}
					// MANAGEMENT
					// ----------
				else if(component.Text == "Management") {
					
					// Only the Management child for land use m is used, so each land use's net
					// gets that land use's own management attributes and table.
					TreeNode mangtComp = component.Nodes[m];

					for(int j=0; j<mangtComp.Nodes.Count; j++) {
						attr = (MELVAVANAttr)mangtComp.Nodes[j].Tag;
						scheme = GetScheme(attr.scheme);
						node = net.NewNode(mangtComp.Nodes[j].Text, scheme.countStates, Netica_Node_Style);

						// set node states from scheme
						for(int k=0; k<scheme.countStates; k++) {
							node.set_StateName(k,(string)scheme.States[k]);
						}

						// set CPT (start tables)
						float[] tuple = attr.StartProbabilities(scheme);
						node.set_CPTable("",tuple);
					}

					// build classification CPT and values
					cl = (MELVAVANTableClassify)mangtComp.Tag;
					scheme = GetScheme(this.defaultMngtScheme);

					// find managemengt node
					node = net.Nodes[component.Text];

					// link attribute nodes to management node with findings
					for(int j=0; j<mangtComp.Nodes.Count; j++) {
						node.AddLink(net.Nodes[mangtComp.Nodes[j].Text]);
					}

					// enter findings from table
					for(int k=0; k<cl.data.Length; k++) {
						string tuple = "";
						for(int l=0; l<cl.data[k].Length-1; l++) {
							tuple += cl.data[k][l] + ",";
						}
						tuple = tuple.TrimEnd(",".ToCharArray());
						node.set_StateFuncTable(tuple,cl.data[k][cl.data[k].Length-1]);						
					}
				}
					// LIKELIHOOD components
					// ------
				else if(component.Text == "Likelihood") {
					// Likelihood has no attribute children; its parents, Susceptibility and
					// Management, come from OpenBNet, and its table is the one for land use m.
					TreeNode mngtComp = component.Nodes[m];
					cl = (MELVAVANTableClassify)mngtComp.Tag;
					scheme = GetScheme(this.defaultScheme);

					// find  node
					node = net.Nodes[component.Text];

					// set node states from scheme
					for(int k=0; k<scheme.countStates; k++) {
						node.set_StateName(k,(string)scheme.States[k]);
					}

					// enter findings from table
					for(int k=0; k<cl.data.Length; k++) {
						string tuple = "";
						for(int l=0; l<cl.data[k].Length-1; l++) {
							tuple += cl.data[k][l] + ",";
						}
						tuple = tuple.TrimEnd(",".ToCharArray());
						node.set_StateFuncTable(tuple,cl.data[k][cl.data[k].Length-1]);						
					}
				}

					// CONSEQUENCE + RISK components
					// -----------
				else if(component.Text == "Consequence" || component.Text == "Risk") {

					// Consequence and Risk are also filled from a single table over the parents
					// that OpenBNet linked to them.
					cl = (MELVAVANTableClassify)component.Tag;
					scheme = GetScheme(this.defaultScheme);

					// find node
					node = net.Nodes[component.Text];
						
					// set node states from scheme
					for(int k=0; k<scheme.countStates; k++) {
						node.set_StateName(k,(string)scheme.States[k]);
					}

					// enter findings from table
					for(int k=0; k<cl.data.Length; k++) {
						string tuple = "";
						for(int l=0; l<cl.data[k].Length-1; l++) {
							tuple += cl.data[k][l] + ",";
						}
						tuple = tuple.TrimEnd(",".ToCharArray());
						node.set_StateFuncTable(tuple,cl.data[k][cl.data[k].Length-1]);						
					}
				}
					// get ASSET component
					// -----------
				else if(component.Text == "Asset_Value" && this.assetsUseNetwork) {
					// In network-file mode, asset category nodes already exist in the file; land
					// use m's row in each data table is entered as findings.
					assets = (MELVAVANAssets)component.Tag;
					double denoms = 0.0;
					string equat, label;
					label = equat = "";
					int i;
					// Entry i+1 of the data and influence arrays pairs with category i. The weight
					// of a category is its rank position divided by the sum of the positions.
					for(i=0; i<assets.catEcon.Length; i++) {
						node = net.Nodes[assets.catEcon[i]];
						node.EnterFinding(assets.dataEcon[m][i+1]);
						denoms += Array.IndexOf(assets.ranks, assets.inflEcon[i+1]);
					}
					for(i=0; i<assets.catEcon.Length; i++) {
						node = net.Nodes[assets.catEcon[i]];
						label += assets.catEcon[i];
						if(i != assets.catEcon.Length-1)
							label += ",";
						// For example, positions 1, 2 and 3 give a sum of 6 and weights 0.167,
						// 0.333 and 0.500, formatted to three decimals in the equation.
						double wght = Array.IndexOf(assets.ranks, assets.inflEcon[i+1])/denoms;
						equat += "(" + assets.catEcon[i] + "*" + String.Format("{0:f3}",wght) + ")";
						if(i != assets.catEcon.Length-1)
							equat += "+";
					}
					node = net.Nodes["Economic_Score"];
					// The weighted sum becomes the score node's Netica equation, which
					// EquationToTable turns into a table.
					node.Equation = "Economic_Score (" + label + ")=" + equat;
					node.EquationToTable(100,false,false);

					denoms = 0.0;
					equat = label = "";
					for(i=0; i<assets.catEnviro.Length; i++) {
						node = net.Nodes[assets.catEnviro[i]];
						node.EnterFinding(assets.dataEnviro[m][i+1]);
						denoms += Array.IndexOf(assets.ranks, assets.inflEnviro[i+1]);
					}
					for(i=0; i<assets.catEnviro.Length; i++) {
						node = net.Nodes[assets.catEnviro[i]];
						label += assets.catEnviro[i];
						if(i != assets.catEnviro.Length-1)
							label += ",";
						double wght = Array.IndexOf(assets.ranks, assets.inflEnviro[i+1])/denoms;
						equat += "(" + assets.catEnviro[i] + "*" + String.Format("{0:f3}",wght) + ")";
						if(i != assets.catEnviro.Length-1)
							equat += "+";
					}
					node = net.Nodes["Environmental_Score"];
					node.Equation = "Environmental_Score (" + label + ")=" + equat;
					node.EquationToTable(100,false,false);

					denoms = 0.0;
					equat = label = "";
					for(i=0; i<assets.catSocial.Length; i++) {
						node = net.Nodes[assets.catSocial[i]];
						node.EnterFinding(assets.dataSocial[m][i+1]);
						denoms += Array.IndexOf(assets.ranks, assets.inflSocial[i+1]);
					}
					for(i=0; i<assets.catSocial.Length; i++) {
						node = net.Nodes[assets.catSocial[i]];
						label += assets.catSocial[i];
						if(i != assets.catSocial.Length-1)
							label += ",";
						double wght = Array.IndexOf(assets.ranks, assets.inflSocial[i+1])/denoms;
						equat += "(" + assets.catSocial[i] + "*" + String.Format("{0:f3}",wght) + ")";
						if(i != assets.catSocial.Length-1)
							equat += "+";
					}
					node = net.Nodes["Social_Score"];
					node.Equation = "Social_Score (" + label + ")=" + equat;
					node.EquationToTable(100,false,false);

					// wighted sum for Asset_value
					label = equat = "";
					// Asset_Value is weighted the same way across the three scores, using the rank
					// positions of the three top-level weights.
					denoms = Array.IndexOf(assets.ranks, assets.wghtEcon) + Array.IndexOf(assets.ranks, assets.wghtEnviro) + Array.IndexOf(assets.ranks, assets.wghtSocial);
					double wgt = Array.IndexOf(assets.ranks, assets.wghtEcon)/denoms;
					equat = "(Economic_Score*" + String.Format("{0:f3}",wgt) + ")+";
					wgt = Array.IndexOf(assets.ranks, assets.wghtEnviro)/denoms;
					equat += "(Environmental_Score*" + String.Format("{0:f3}",wgt) + ")+";
					wgt = Array.IndexOf(assets.ranks, assets.wghtSocial)/denoms;				
					equat += "(Social_Score*" + String.Format("{0:f3}",wgt) + ")";
					node = net.Nodes["Asset_Value"];
					node.Equation = "Asset_Value(Economic_Score,Environmental_Score,Social_Score)= " + equat;
					node.EquationToTable(100,false,false);

				}
				// END - for all attributes
			}
			// The net is compiled only after every node and table is set, so that ClassifyBNet can
			// read beliefs from it.
			net.Compile();
			return net;
		}

		/// <summary>
		/// Returns a network that holds the fixed layout, or null if Netica is missing or the
		/// network file cannot be opened.
		/// </summary>
		public Netica.BNet OpenBNet(string name) {
			if(this.appNetica == null) return null;
			Netica.BNet net;
			if(this.assetsUseNetwork) {
				Assembly asm = Assembly.GetAssembly(this.GetType());
				DirectoryInfo D = Directory.GetParent(asm.Location);
				// The network file is looked up next to the assembly that holds this class, not
				// relative to the working directory.
				String fileDNE = D + @"\" + this.fileNetwork;
				Netica.Streamer stream = this.appNetica.NewStream(fileDNE,"");
				if(stream == null) return null;
				net = stream.ReadBNet(2);
			} else {
				// Without a file, the new net gets a name from the current tick count modulo 999,
				// while its Title is set to the land-use name.
				long uuq = DateTime.Now.Ticks%999;
				String str = "temp" + uuq;
				net = this.appNetica.NewBNet(str);
			}
			

			net.Title = name;
			MELVAVANScheme scheme = GetScheme(this.defaultScheme);
			MELVAVANScheme schemeMgmt = GetScheme(this.defaultMngtScheme);

			// Builds the skeleton: Likelihood and Consequence are parents of Risk, Susceptibility
			// and Management are parents of Likelihood, and Sensitivity and Asset_Value are
			// parents of Consequence.
			Netica.BNode risk = net.NewNode("Risk", scheme.countStates, Netica_Node_Style);
			risk.set_VisualPosition("",new int[2] {1026, 792} );
			for(int j=0; j<scheme.countStates; j++) {
				risk.set_StateName(j,(string)scheme.States[j]);
			}

			Netica.BNode like = net.NewNode("Likelihood", scheme.countStates, Netica_Node_Style);
			like.set_VisualPosition("",new int[2] {798, 612} );
			for(int j=0; j<scheme.countStates; j++) {
					like.set_StateName(j,(string)scheme.States[j]);
			}
			risk.AddLink(like);

			Netica.BNode cons = net.NewNode("Consequence", scheme.countStates, Netica_Node_Style);
			cons.set_VisualPosition("",new int[2] {1284, 606} );
			for(int j=0; j<scheme.countStates; j++) {
				cons.set_StateName(j,(string)scheme.States[j]);
			}				
			risk.AddLink(cons);

			Netica.BNode susc = net.NewNode("Susceptibility", scheme.countStates, Netica_Node_Style);
			susc.set_VisualPosition("",new int[2] {222, 612} );
			for(int j=0; j<scheme.countStates; j++) {
				susc.set_StateName(j,(string)scheme.States[j]);
			}
			like.AddLink(susc);

			// Management uses the management scheme's states; every other component here uses
			// defaultScheme.
			Netica.BNode mgmt = net.NewNode("Management", schemeMgmt.countStates, Netica_Node_Style);
			mgmt.set_VisualPosition("",new int[2] {798, 372} );
			for(int j=0; j<schemeMgmt.countStates; j++) {
				mgmt.set_StateName(j,(string)schemeMgmt.States[j]);
			}
			like.AddLink(mgmt);

			Netica.BNode sens = net.NewNode("Sensitivity", scheme.countStates, Netica_Node_Style);
			sens.set_VisualPosition("",new int[2] {1284, 366} );			
			for(int j=0; j<scheme.countStates; j++) {
				sens.set_StateName(j,(string)scheme.States[j]);
			}
			cons.AddLink(sens);

			Netica.BNode asset;
			// In network-file mode, Asset_Value must already exist in the file, and it is only
			// linked here.
			if(this.assetsUseNetwork)
				asset = net.Nodes["Asset_Value"];
			else {
				asset = net.NewNode("Asset_Value", scheme.countStates, Netica_Node_Style);
				asset.set_VisualPosition("", new int[2] {1554, 612} );			
				for(int j=0; j<scheme.countStates; j++) {
					asset.set_StateName(j,(string)scheme.States[j]);
				}
			}
			cons.AddLink(asset);

			return net;
		}
		/// <summary>
		/// Walks Netica's open nets by index and deletes the first one whose Title equals name. The
		/// walk ends on a net with no nodes or on any exception.
		/// </summary>
		public void CloseBNet(string name) {
			if(this.appNetica == null) return;
			
			try {
				for(int i=0; ; i++) {
					Netica.BNet net = this.appNetica.GetBNet(i);
					if(net.Nodes == null) return;
					if(net.Title == name) {
						net.Delete();							
						return;
					}
				}
			} catch {}
		}

		/// <summary>
		/// Closes the net for each given land use.
		/// </summary>
		public void CloseBNets(string[] landuses) {
			string landuse;
			if(this.appNetica == null) return;
			for(int i=0; i<landuses.Length; i++) {
				landuse = landuses[i];
				this.CloseBNet(landuse);
			}
		}

		// save all LU BNets into files the under specified root
		// root = "Classify" - landuse-nnnnnn.dne
		public void SaveBNets(string[] landuses,string filename) {
			// Writes one .dne file per land-use net by way of SaveBNet.
			string landuse;
			if(this.appNetica == null) return;
			for(int i=0; i<landuses.Length; i++) {
				landuse = landuses[i];
				this.SaveBNet(landuse, filename);
			}
		}

		public void SaveBNet(string name, string filename) {
			if(this.appNetica == null) return;
			
			try {
				for(int i=0; ; i++) {
					Netica.BNet net = this.appNetica.GetBNet(i);
					if(net.Nodes == null) return;
					if(net.Title == name) {
						// The land-use name is placed before the extension; for example,
						// "runs.dne" with "Urban" gives "runs Urban.dne".
						string str = filename.Replace(".dne"," " + name + ".dne");
						net.SaveAs(str);
						return;
					}
				}
			} catch {}
		}

		// check if there are any BN's open at all
		public bool HasBNets() {
			// Reports whether Netica holds at least one net, judged by whether the first index can
			// be fetched and has nodes.
			if(this.appNetica == null) return false;
			try {
				Netica.BNet net = this.appNetica.GetBNet(0);
				if(net.Nodes != null) return true;
				else return false;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Reopens the named net and returns, through the ref arrays, the parent names of the three
		/// score nodes; any failure returns false.
		/// </summary>
		public bool QueryAssettsBNet(string name,ref string[] econ,ref string[] envr,ref string[] soc) {
			try {
				this.CloseBNet(name);
				Netica.BNet net = this.OpenBNet(name);
				if(net == null) return false;

				BNode node;

				node = net.Nodes["Economic_Score"];
				econ = new string[node.Parents.Count];
				for(int i=0; i<node.Parents.Count; i++)
					econ[i] = node.Parents[i].Name;

				node = net.Nodes["Environmental_Score"];
				envr = new string[node.Parents.Count];
				for(int i=0; i<node.Parents.Count; i++)
					envr[i] = node.Parents[i].Name;

				node = net.Nodes["Social_Score"];
				soc = new string[node.Parents.Count];
				for(int i=0; i<node.Parents.Count; i++)
					soc[i] = node.Parents[i].Name;

				return true;
			} catch {
				return false;
			}
		}

		// ClassifyBNets
		//
		// set dw fields from currently set selection set of dws
		public void ClassifyBNet(int classify_run) {
			
			// Runs the whole classification for run number classify_run, or for the next free
			// number if -1, and writes results into that run's fields.
			TreeNode node_component;

			// validate networks and classification tables
			if(!this.isValidBNet()) return;
			// Validation runs in order: network shape first, then Management tables, then the
			// other tables. Each one reports its own problem and the run stops without changing
			// the layer.
			if(!this.HasManagementClassification(true,true)) return;
			if(!this.HasClassification(true,true)) return;

			// event based classify run
			// ------------------------

			ITable table = (ITable)this.classifyLayer.FeatureClass;
			String fieldName;
			int index;
			int indexHNC;

			// create a run
			if(classify_run == -1) classify_run = this.RunCount()+1;
			fieldName = RunFieldAdd(classify_run);
			index = table.FindField(fieldName);
			indexHNC = table.FindField(this.RunFieldUncertainty(classify_run));
			// The field index is looked up again because RunFieldAdd swallows errors when it adds
			// a field.
			if(index == -1) {
				MessageBox.Show("Uable to add  field " + fieldName + " to layer");
				return;
			}

			// when more than one classificaiton dealt with
			for(int runs=0; runs < this.classifyAttributes.Length; runs++) {

				// get bayesian network for this run (state based)
				Netica.BNet net = this.CreateBNet(runs,this.classifyAttributes[runs]);
				if(net == null) {
					MessageBox.Show("Failed to create BN");
					return;
				}

				// list each bn node object
				ArrayList n = new ArrayList();

				// Collects the attribute objects whose values come from the row, and binds each to
				// its node in this net and to the layer table.
				node_component = this.FindNode("Susceptibility");
				for(int i=0; i<node_component.Nodes.Count; i++) {
					MELVAVANAttr attr = (MELVAVANAttr)node_component.Nodes[i].Tag;
					attr.Initialise(net.Nodes[attr.name],(ITable)this.classifyLayer.FeatureClass);
					n.Add(attr);
				}

				node_component = this.FindNode("Management");
				// Uses only the management attributes of the current land use, matching the child
				// that CreateBNet used.
				TreeNode mngtComp = node_component.Nodes[runs];
				for(int j=0; j<mngtComp.Nodes.Count; j++) {
					MELVAVANAttr attr = (MELVAVANAttr)mngtComp.Nodes[j].Tag;
					attr.Initialise(net.Nodes[attr.name],(ITable)this.classifyLayer.FeatureClass);
					n.Add(attr);
				}


				node_component = this.FindNode("Sensitivity");
				for(int i=0; i<node_component.Nodes.Count; i++) {
					MELVAVANAttr attr = (MELVAVANAttr)node_component.Nodes[i].Tag;
					attr.Initialise(net.Nodes[attr.name],(ITable)this.classifyLayer.FeatureClass);
					n.Add(attr);
				}

				if(this.assetsUseNetwork == false) {
					node_component = this.FindNode("Asset_Value");
					for(int i=0; i<node_component.Nodes.Count; i++) {
						MELVAVANAttr attr = (MELVAVANAttr)node_component.Nodes[i].Tag;
						attr.Initialise(net.Nodes[attr.name],(ITable)this.classifyLayer.FeatureClass);
						n.Add(attr);
					}
				}

				IQueryFilter qf = new QueryFilterClass();
				// Restricts the cursor to rows of the current land use; single quotes are doubled,
				// so a value a'b is queried as 'a''b'.
				qf.WhereClause = this.classifyField.Name + " = '" + this.classifyAttributes[runs].Replace("'", "''") + "'";
				ICursor pCursor = table.Search(qf, false);
				IRow pRow = pCursor.NextRow();				
				
				// find risk node
				Netica.BNode risk = net.Nodes[SelectedNode.Text];

				// get ArcToolbox extension
				UID pUID = new UIDClass();
				// The toolbox is needed only for derived attributes, but it is looked up once per
				// land use.
				pUID.Value = "esriGeoprocessingUI.ArcToolboxExtension";

				IArcToolboxExtension atExtension = (IArcToolboxExtension)appArcGIS.FindExtensionByCLSID(pUID);
				IArcToolbox arcToolbox = atExtension.ArcToolbox;
										
				while(pRow != null) {
					// A row with any missing or unmappable input is skipped, and its run fields
					// keep the DBNull set by RunFieldAdd.
					bool isNullAttr = false;	// not all attributes are set
					object val;
					for(int i=0; i<n.Count && !isNullAttr; i++) {
						// MELVAVANConstPercent is tested before MELVAVANAttrPercent and MELVAVANAttr, and
						// MELVAVANDerivedAttr before MELVAVANAttr. With the general types first, the
						// specific branches would never be reached.
						if(n[i] is MELVAVANConstPercent) {
							// dont enter findings
						} else if(n[i] is MELVAVANAttrPercent) {
							MELVAVANAttrPercent attr = (MELVAVANAttrPercent)n[i];
							attr.cl_bn.RetractFindings();
							// Percentage fields are normalized into a probability table; for
							// example, 20, 30 and 50 become 0.2, 0.3 and 0.5.
							double[] prob = new double[attr.cl_pctfld.Length];
							double denom = 0;
							for(int ii=0; ii<attr.cl_pctfld.Length; ii++) {
								val = pRow.get_Value(attr.cl_pctfld[ii]);
								if(val == null || val == System.DBNull.Value) {
									isNullAttr = true;
								} else {
									prob[ii] = Convert.ToDouble(val);
									denom += prob[ii];
								}
							}
							if(!isNullAttr) {
								float[] val2 = new float[attr.cl_pctfld.Length];
								for(int ii=0; ii<attr.cl_pctfld.Length; ii++) {
									val2[ii] = (float)(prob[ii]/denom);
								}
								attr.cl_bn.set_CPTable("",val2);
							}
						} else if(n[i] is MELVAVANDerivedAttr) {
							MELVAVANDerivedAttr attr = (MELVAVANDerivedAttr)n[i];

							try {
							
								// connect to selected toolbox
								IGPTool tool = arcToolbox.GetToolbyNameString(attr.toolname);
							
								// The tool is called with the layer name as parameter 0 and the
								// row's OID as parameter 1, and its output is read as text from
								// parameter 2.
								IArray pArray = tool.ParameterInfo;
								IGPParameter pParameter = (IGPParameter)pArray.get_Element(0);
								IGPParameterEdit pParameterEdit = (IGPParameterEdit)pParameter;
								pParameterEdit.Value = pParameter.DataType.CreateValue(this.classifyLayer.Name);
								IGPParameter pParameter1 = (IGPParameter)pArray.get_Element(1);
								IGPParameterEdit pPEdit = (IGPParameterEdit)pParameter1;
								
								pPEdit.Value = pParameter1.DataType.CreateValue(pRow.OID.ToString());


								IGPEnvironmentManager pGpEnvMgr = new GPEnvironmentManagerClass();

								ITrackCancel pTrkCan = new CancelTrackerClass();

								IGPMessages pMsgs = new GPMessagesClass();

								tool.Execute(pArray,pTrkCan,pGpEnvMgr,pMsgs);

								pParameter = (IGPParameter)pArray.get_Element(2);
								val = pParameter.Value.GetAsText();
							} catch {
								// A tool failure ends the whole run at this point, leaving the
								// rows already stored in place.
								MessageBox.Show("Error in finding or using ArcToolbox Tool " + attr.toolname + " ...","MELVAVAN");
								return;
							}
							if(val == null || val.ToString() == "") {
								isNullAttr = true;
							} else {
								MELVAVANScheme s = this.GetScheme(attr.scheme);
								// Raw values are mapped to state labels through the attribute's
								// scheme; an empty label counts as missing.
								string lbl = s.LabelOf(val);
								if(lbl == "") {
									isNullAttr = true;
								} else {
									attr.cl_bn.RetractFindings();
									attr.cl_bn.EnterFinding(lbl);
								}
							}

						} else if(n[i] is MELVAVANAttr) {	// catch classifications

							MELVAVANAttr attr = (MELVAVANAttr)n[i];
							val = pRow.get_Value(attr.cl_fld);
							if(val == null || val.ToString() == "") {
								isNullAttr = true;
							} else {
								MELVAVANScheme s = this.GetScheme(attr.scheme);
								string lbl = s.LabelOf(val);
								if(lbl == "") {
									isNullAttr = true;
								} else {
									attr.cl_bn.RetractFindings();
									attr.cl_bn.EnterFinding(lbl);
								}
							}
						}
					}
					if(!isNullAttr) {
						// Switching AutoUpdate on and off makes the beliefs read next reflect the
						// findings just entered.
						net.AutoUpdate = 1;
						net.AutoUpdate = 0;
						double best = 0;
						int index1 = 0;
						// Picks the state with the highest belief; a tie keeps the earlier state.
						for(int i=0; i<risk.NumberStates; i++) {
							if(risk.GetBelief(i) > best) {
								best = risk.GetBelief(i);
								index1 = i;
							}
						}
						pRow.set_Value(index,risk.get_StateName(index1));
						// Uncertainty is 100 times one minus the top belief, truncated; a best
						// belief of 0.72 stores 28.
						pRow.set_Value(indexHNC,(int)(100*(1-best)));
						pRow.Store();
					}
					pRow = pCursor.NextRow();
				}
			}

			// Reports the run as completed after every land use has been processed.
			MessageBox.Show("Run " + classify_run + " completed, " + fieldName + " field updated...","MELVAVAN");
		}

		//
		// PRIVATE METHODS
		//

		// Selected Node
		//
		// EFFECT - returns the selected node of components treeview
		[XmlIgnore]
		public TreeNode SelectedNode {	
			// Used by RunFieldName and ClassifyBNet, so the selected node decides both the field
			// names and which network node is read.
			get { return this.components.SelectedNode; }
		}

		/// <summary>
		/// Returns the first scheme with this exact name, or null; callers here use the result
		/// without checking for null.
		/// </summary>
		public MELVAVANScheme GetScheme(string s) {
			foreach(MELVAVANScheme scheme in this.schemes) {
				if(scheme.name == s)
					return scheme;
			}
			return null;
		}

		/// <summary>
		/// Matches on each scheme's ToString() text, not on the name field that GetScheme compares.
		/// </summary>
		private int GetSchemeIndex(string s) {
			for(int i=0; i<this.schemes.Count; i++) {
				if(this.schemes[i].ToString() == s)
					return i;
			}
			return -1;
		}
		
		/// <summary>
		/// Adds each missing default scheme. New ones are inserted at position count, and when a
		/// scheme already exists, count is set to that scheme's index.
		/// </summary>
		public void CheckRequiredSchemes() {
			MELVAVANSchemeDiscrete ds;
			IRgbColor color;
			int count = 0, index;

			// Default-Ascii is a three-state scheme that maps text values to the same labels.
			index = this.GetSchemeIndex("Default-Ascii");
			if(index == -1) {
				ds = new MELVAVANSchemeDiscrete();
				ds.name = "Default-Ascii";
				color = new RgbColorClass();
				color.Red = 155;
				color.Green = 255;
				color.Blue = 155;
				ds.addState("Low",color.RGB);
				color = new RgbColorClass();
				color.Red = 255;
				color.Green = 255;
				color.Blue = 155;
				ds.addState("Moderate",color.RGB);
				color = new RgbColorClass();
				color.Red = 255;
				color.Green = 155;
				color.Blue = 155;
				ds.addState("High",color.RGB);
				ds.addEntry("Low","Low");
				ds.addEntry("Moderate","Moderate");
				ds.addEntry("High","High");
				this.schemes.Insert(count++,ds);
			} else count = index;

			// Default-Type uses the same three states but maps the integer codes 1 to 3 to Low,
			// Moderate and High.
			index = this.GetSchemeIndex("Default-Type");
			if(index == -1) {
				ds = new MELVAVANSchemeDiscrete();
				ds.name = "Default-Type";
				color = new RgbColorClass();
				color.Red = 155;
				color.Green = 255;
				color.Blue = 155;
				ds.addState("Low",color.RGB);
				color = new RgbColorClass();
				color.Red = 255;
				color.Green = 255;
				color.Blue = 155;
				ds.addState("Moderate",color.RGB);
				color = new RgbColorClass();
				color.Red = 255;
				color.Green = 155;
				color.Blue = 155;
				ds.addState("High",color.RGB);
				ds.addEntry(1,"Low");
				ds.addEntry(2,"Moderate");
				ds.addEntry(3,"High");
				this.schemes.Insert(count++,ds);
			} else count = index;

			// Default-Management backs defaultMngtScheme and so supplies the states of the
			// Management node in OpenBNet.
			index = this.GetSchemeIndex("Default-Management");
			if(index == -1) {
				ds = new MELVAVANSchemeDiscrete();
				ds.name = "Default-Management";
				color = new RgbColorClass();
				color.Red = 100;
				color.Green = 100;
				color.Blue = 255;
				ds.addState("Good",color.RGB);
				color = new RgbColorClass();
				color.Red = 255;
				color.Green = 200;
				color.Blue = 255;
				ds.addState("Fair",color.RGB);
				color = new RgbColorClass();
				color.Red = 128;
				color.Green = 128;
				color.Blue = 128;
				ds.addState("Poor",color.RGB);
				ds.addEntry("Good","Good");
				ds.addEntry("Fair","Fair");
				ds.addEntry("Poor","Poor");
				this.schemes.Insert(count++,ds);
			} else count = index;



			// Maps 0 to No and 1 to Yes.
			index = this.GetSchemeIndex("DefaultYesNo");
			if(index == -1) {
				ds = new MELVAVANSchemeDiscrete();
				ds.name = "DefaultYesNo";
				color = new RgbColorClass();
				color.Red = 255;
				color.Green = 255;
				color.Blue = 155;
				ds.addState("No",color.RGB);
				color = new RgbColorClass();
				color.Red = 155;
				color.Green = 255;
				color.Blue = 155;
				ds.addState("Yes",color.RGB);

				ds.addEntry(0,"No");
				ds.addEntry(1,"Yes");
				this.schemes.Insert(count++,ds);
			} else count = index;



			// The five-point variants add very low and very high end states, with entries that map
			// each text value to itself.
			index = this.GetSchemeIndex("Default-Ascii-5pt");
			if(index == -1) {
				ds = new MELVAVANSchemeDiscrete();
				ds.name = "Default-Ascii-5pt";
				color = new RgbColorClass();
				color.Red = 0;
				color.Green = 200;
				color.Blue = 0;
				ds.addState("VeryLow",color.RGB);
				color = new RgbColorClass();
				color.Red = 155;
				color.Green = 255;
				color.Blue = 155;
				ds.addState("Low",color.RGB);
				color = new RgbColorClass();
				color.Red = 255;
				color.Green = 255;
				color.Blue = 155;
				ds.addState("Moderate",color.RGB);
				color = new RgbColorClass();
				color.Red = 255;
				color.Green = 155;
				color.Blue = 155;
				ds.addState("High",color.RGB);
				color = new RgbColorClass();
				color.Red = 255;
				color.Green = 0;
				color.Blue = 0;
				ds.addState("VeryHigh",color.RGB);
				ds.addEntry("VeryLow","VeryLow");
				ds.addEntry("Low","Low");
				ds.addEntry("Moderate","Moderate");
				ds.addEntry("High","High");
				ds.addEntry("VeryHigh","VeryHigh");
				this.schemes.Insert(count++,ds);
			} else count = index;

			index = this.GetSchemeIndex("Default-Management-5pt");
			if(index == -1) {
				ds = new MELVAVANSchemeDiscrete();
				ds.name = "Default-Management-5pt";
				color = new RgbColorClass();
				color.Red = 50;
				color.Green = 100;
				color.Blue = 200;
				ds.addState("Excellent",color.RGB);
				color = new RgbColorClass();
				color.Red = 155;
				color.Green = 155;
				color.Blue = 255;
				ds.addState("Good",color.RGB);
				color = new RgbColorClass();
				color.Red = 255;
				color.Green = 200;
				color.Blue = 255;
				ds.addState("Fair",color.RGB);
				color = new RgbColorClass();
				color.Red = 200;
				color.Green = 200;
				color.Blue = 200;
				ds.addState("Poor",color.RGB);
				color = new RgbColorClass();
				color.Red = 128;
				color.Green = 128;
				color.Blue = 128;
				ds.addState("VeryPoor",color.RGB);
				ds.addEntry("Excellent","Excellent");
				ds.addEntry("Good","Good");
				ds.addEntry("Fair","Fair");
				ds.addEntry("Poor","Poor");
				ds.addEntry("VeryPoor","VeryPoor");
				this.schemes.Insert(count++,ds);
			} else count = index;


		}
	}
}
