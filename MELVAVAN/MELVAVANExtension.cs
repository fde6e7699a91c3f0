/*
 * Hosts a MELVAVAN case inside ArcMap. The extension holds one case object, the dockable tree
 * window that shows it, and a timestamped log file, and it opens, saves, closes and creates cases.
 * CheckMELVAVAN must create a case object before NewCase does anything, and CloseCase drops that
 * object again. Startup stores the application and launches Netica.exe from the add-in's folder,
 * and Shutdown asks the last process named Netica to close its main window. The toolbar lists
 * three command ids, and the command shows or hides the tree window while a case object exists.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.ArcMapUI;

namespace MELVAVAN
{
	/// <summary>
	/// Extension for building Land Use Inference Network (MELVAVAN), calculating predictions,
	/// save and display results.
	/// </summary>
	[Guid("04A0CED3-447B-4c41-B0BC-B6B597662561")]
	public class MELVAVANExtension : IExtension, IExtensionConfig
	{
		/// <summary>
		/// Each construction starts the log afresh, so the log holds only messages written since
		/// the extension was last created.
		/// </summary>
		public MELVAVANExtension()
		{	StartLogFile();
		}
		/// <summary>
		/// Drops the case reference and writes a final "Finished" line to the log.
		/// </summary>
		~MELVAVANExtension()
		{	ext_melvavan = null;
			MessageToLogFile("Finished");
		}


		/// <summary>
		/// Read and written through the State property. Startup sets it to enabled, and
		/// MELVAVANCommand.Enabled checks for that value.
		/// </summary>
		private esriExtensionState m_extensionState;
		private IApplication m_application;

		/// <summary>
		/// None of the methods here assign ext_dockWinForm. OpenCase, CloseCase and NewCase use its
		/// tree, so it must hold the window form before they run.
		/// </summary>
		public MELVAVANDockWinForm ext_dockWinForm = null;
		public IDockableWindow ext_dockWin = null;
        /// <summary>
        /// The single case object, or null when none exists. OpenCase, CloseCase and SaveCase treat
        /// a case whose classifyLayer is null as having nothing open.
        /// </summary>
        public MELVAVANClass ext_melvavan = null;

		/* Log file functions */
		private static string m_logFile = null;
		// The finalizer writes from the collector's thread, so every write takes this lock.
		private static readonly object m_logLock = new object();

		/// <summary>
		/// Starts MELVAVAN.log beside the add-in afresh.
		/// </summary>
		public static void StartLogFile()
		{
			lock (m_logLock)
			{
				// The log sits in the directory of the executing assembly, and WriteAllText
				// empties any earlier log there.
				m_logFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "MELVAVAN.log");
				System.IO.File.WriteAllText(m_logFile, "");
			}
		}
		/// <summary>
		/// Each call appends one line: the local time as year-month-day hour:minute:second, a
		/// space, then the message. StartLogFile must run first so that m_logFile holds a path.
		/// </summary>
		public static void MessageToLogFile(string s)
		{
			lock (m_logLock)
				System.IO.File.AppendAllText(m_logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + s + Environment.NewLine);
		}

			
		/// <summary>
		/// Only the first call, made while no case object exists, creates the case and fetches the
		/// dockable window. Later calls do nothing until CloseCase sets ext_melvavan back to null.
		/// </summary>
		public void CheckMELVAVAN()
		{	if (ext_melvavan == null)
			{	MessageToLogFile("Create MELVAVAN class");
				ext_melvavan = new MELVAVANClass();
				MessageToLogFile("Create Window for MELVAVAN Components"); 
				IDockableWindowManager dwm = m_application as IDockableWindowManager;
				UID uid = new UIDClass();
				uid.Value = "{A980CEC9-8F51-481b-856F-430CDC83C561}";
				// The window is looked up by the UID set above and kept hidden until a case is
				// opened or created.
				ext_dockWin = dwm.GetDockableWindow(uid);
				ext_dockWin.Show(false);
				return;
			}
		}

		/// <summary>
		/// Returns quietly when no case is open or the case has no classification layer. Choosing
		/// Cancel, or cancelling the save, leaves the case open, while Yes saves first and then
		/// closes.
		/// </summary>
		public void CloseCase()
		{
            
            System.Windows.Forms.DialogResult res;
            if (ext_melvavan == null) return;
			MessageToLogFile("Close MELVAVAN case");
			if (ext_melvavan.classifyLayer == null) return;
            res = System.Windows.Forms.MessageBox.Show("Do you want to save current case...", "MELVAVAN Extension", System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question);
			if (res == System.Windows.Forms.DialogResult.Yes)
				SaveCase(false);
			else if (res == System.Windows.Forms.DialogResult.Cancel)
				return;
			// A case still without a file was not saved: its file dialog was cancelled.
			if (res == System.Windows.Forms.DialogResult.Yes && (ext_melvavan.filename == null || ext_melvavan.filename == ""))
				return;
			// The tree is cleared and the window hidden before the case is dropped, so the next
			// CheckMELVAVAN call builds a fresh case object.
			ext_dockWinForm.treeMELVAVAN.Nodes.Clear();
			ext_dockWin.Show(false);
			ext_melvavan = null;
		}

		/// <summary>
		/// Returns true only when the file was read, its classification layer was found and
		/// DeserializeUpdate filled the tree. An empty filename prompts for an .xlu file. Returns
		/// false at once while a case with a layer is already open.
		/// </summary>
		public bool OpenCase(string filename)
		{	
			if (ext_melvavan != null && ext_melvavan.classifyLayer != null) return false;
			MessageToLogFile("Open MELVAVAN case " + filename);
			if (filename == "") 
			{	System.Windows.Forms.OpenFileDialog fdlg = new System.Windows.Forms.OpenFileDialog();
				fdlg.Filter = "xml files (*.xlu)|*.xlu";
				fdlg.FilterIndex = 1;
				fdlg.RestoreDirectory = true;
				if (fdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filename = fdlg.FileName;                 
                }
				else
					return false;
			}
			MELVAVANStore tstore = new MELVAVANStore();

			// Tag is cleared before deserializing and set to the new case afterwards, so if
			// Deserialize throws, the tree is left with no case attached.
			ext_dockWinForm.treeMELVAVAN.Tag = null;
            
            ext_melvavan = tstore.Deserialize(filename);
			ext_melvavan.filename = filename;
			
            ext_dockWinForm.treeMELVAVAN.Tag = ext_melvavan;
			
			// Looks up the layer named in the case file. A null result offers the user a choice of
			// a replacement layer.
			ILayer ilayer = ext_melvavan.DeseralizeGetLayer(ref m_application);
			if (ilayer == null)
			{	System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show("Classification layer '" + ext_melvavan.s_classifyLayer + "' not found, do you want to find by other name...", "MELVAVAN Extension", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
				if (res == System.Windows.Forms.DialogResult.Yes)
				{	IMxDocument mxdoc = m_application.Document as IMxDocument;
					UID uid = new UIDClass();
					uid.Value = "{E156D7E5-22AF-11D3-9F99-00C04F6BC78E}";
					// Lists the focus map's layers that match the interface id in uid, including
					// those inside group layers (second argument true). Each one is cast to
					// IFeatureLayer below.
					IEnumLayer ele =  mxdoc.ActiveView.FocusMap.get_Layers(uid,true);
					ele.Reset();
					ilayer = ele.Next();
					System.Collections.ArrayList layers = new System.Collections.ArrayList();
					while (ilayer!=null)
					{	IFeatureLayer lay = (IFeatureLayer)ilayer;
						// Only personal geodatabase feature classes that have the case's
						// classification field are offered.
						if (lay.DataSourceType == "Personal Geodatabase Feature Class" && lay.FeatureClass.Fields.FindField(ext_melvavan.s_classifyField) >=0)
							layers.Add(ilayer.Name);
						ilayer = ele.Next();
					}
					if (layers.Count>0)
					{	ESRI.ArcGIS.Framework.IListDialog ldlg = new ESRI.ArcGIS.Framework.ListDialogClass();
						foreach (string lname in layers)
							ldlg.AddString(lname);
	
						if (ldlg.DoModal("Pick other layer",0,m_application.hWnd))
						{	ext_melvavan.s_classifyLayer = (string)layers[ldlg.Choice];
							ilayer = ext_melvavan.DeseralizeGetLayer(ref m_application);
						}
					}
					else
						System.Windows.Forms.MessageBox.Show("No suitable layers found");
				}
			}
			// Either failure, no layer or a failed update, keeps the case object but sets
			// classifyLayer to null, which the other methods treat as no open case.
			if (ilayer == null || ext_melvavan.DeserializeUpdate(ilayer, ext_dockWinForm.treeMELVAVAN) == false) 
			{	ext_melvavan.classifyLayer = null; 
				ext_dockWin.Show(false);
				return false;
			}
			ext_dockWin.Show(true);
			return true;
		}

		/// <summary>
		/// With asflag true the save-as dialog always appears; otherwise it appears only when the
		/// case has no filename yet. Cancelling it returns before anything is written, and
		/// CloseCase detects this through the filename that is still empty.
		/// </summary>
		public void SaveCase(bool asflag)
		{	if (ext_melvavan == null) return;
			MessageToLogFile("Save MELVAVAN case");
			if (ext_melvavan.classifyLayer == null) return;
			if (ext_melvavan.filename == null || ext_melvavan.filename == "" || asflag)
			{	// save as...
				System.Windows.Forms.SaveFileDialog fdlg = new System.Windows.Forms.SaveFileDialog();
				fdlg.Filter = "xml files (*.xlu)|*.xlu";
				fdlg.FilterIndex = 1;
				fdlg.RestoreDirectory = true;
				if (fdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ext_melvavan.filename = fdlg.FileName;
                }
				else
					return;
			}
			MELVAVANStore tstore = new MELVAVANStore();
			// SerializePrepare runs on the case before the store writes it to the .xlu file.
			ext_melvavan.SerializePrepare();
			tstore.Serialize(ext_melvavan.filename, ext_melvavan);
            // The network file is a separate, optional save. It needs networks to exist in the
            // case and writes them, for the classification attributes, to a chosen .dne path.
            System.Windows.Forms.DialogResult dlgres = System.Windows.Forms.MessageBox.Show("Do you also want to save network file...", "MELVAVAN", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
            if (dlgres == System.Windows.Forms.DialogResult.Yes)
            {   if (ext_melvavan.HasBNets() == false)
                    System.Windows.Forms.MessageBox.Show("No open network files, run first...");
                else
                {   System.Windows.Forms.SaveFileDialog fdlg = new System.Windows.Forms.SaveFileDialog();
                    fdlg.Filter = "netica files (*.dne)|*.dne";
                    fdlg.FilterIndex = 1;
                    if (fdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        ext_melvavan.SaveBNets(ext_melvavan.classifyAttributes, fdlg.FileName);
                }
            }
        }

		/// <summary>
		/// Does nothing unless CheckMELVAVAN has already created a case object. The current case is
		/// then replaced without a save prompt.
		/// </summary>
		public void NewCase(IFeatureLayer layer, IField fld, string[] attrs)
		{	if (ext_melvavan == null) return;
			MessageToLogFile("New MELVAVAN case");
			// The new case is linked to the tree before CheckRequiredSchemes and Init run, and the
			// tree's Tag is set last.
			ext_melvavan = new MELVAVANClass();
			ext_melvavan.components = ext_dockWinForm.treeMELVAVAN;
			ext_melvavan.CheckRequiredSchemes();
			ext_melvavan.Init(ref m_application, layer, fld, attrs);
			ext_dockWin.Show(true);
			ext_dockWinForm.treeMELVAVAN.Tag = ext_melvavan;
		}



		#region Registration
		/// <summary>
		/// Adds the class to the ArcMap extension category when the assembly is registered for COM,
		/// and Unreg removes it again.
		/// </summary>
		[ComRegisterFunction()]
		private static void Reg(string regKey)
		{	ESRI.ArcGIS.ADF.CATIDs.MxExtension.Register(regKey); }

		[ComUnregisterFunction()]
		private static void Unreg(string regKey)
		{	ESRI.ArcGIS.ADF.CATIDs.MxExtension.Unregister(regKey);  }	
		#endregion
        #region IExtension interface
        public esriExtensionState State
        {
            get
            {
                return m_extensionState;
            }
            set
            {
                m_extensionState = value;
            }
        }
        public string Description
        {
            get
            {
                return "Land Use Impact Model (MELVAVAN) Extension";
            }
        }
        public string Name
        {
            get
            {
                return "MELVAVANExtension";
            }
        }
        public string ProductName
        {
            get
            {
                return "MELVAVAN Extension";
            }
        }
        #endregion
        #region IExtension interface
        /// <summary>
        /// Stores the application from the initialization data, then starts Netica.exe from the
        /// add-in's folder, minimized and with a password argument, and finally marks the extension
        /// enabled.
        /// </summary>
        public void Startup(ref object initializationData)
        {
            m_application = (IApplication)initializationData;
            MessageToLogFile("Set Netica license");
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            System.IO.DirectoryInfo parent = System.IO.Directory.GetParent(asm.Location);
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo pui = new System.Diagnostics.ProcessStartInfo(parent.FullName + "\\Netica.exe");
            pui.Arguments = "-password +NETICA_LICENSE_PLACEHOLDER";
            pui.WindowStyle = System.Diagnostics.ProcessWindowStyle.Minimized;
            p = System.Diagnostics.Process.Start(pui);
            MessageToLogFile("Netica started");

            m_extensionState = esriExtensionState.esriESEnabled;
        }
        /// <summary>
        /// Asks the last process named Netica in the list from GetProcessesByName to close its main
        /// window. Nothing happens when no such process exists, and any exception is ignored.
        /// </summary>
        public void Shutdown()
        {
            // try to kill our netica instance
            try
            {   System.Diagnostics.Process[] pl = System.Diagnostics.Process.GetProcessesByName("Netica");
				if (pl.Length > 0)
					pl[pl.Length - 1].CloseMainWindow();

			}
            catch
            { }
        }
        #endregion
        


    }

	/// <summary>
	/// Toolbar for the MELVAVAN Extension.
	/// (Currently just one component).
	/// </summary>
	[Guid("D4497A5C-DAB8-464d-A399-17FB4C538C6E")]
	public class MELVAVANToolbar : IToolBarDef
	{
		public MELVAVANToolbar()
		{	
		}
		#region Registration
		[ComRegisterFunction()]
		private static void Reg(string regKey)
		{	ESRI.ArcGIS.ADF.CATIDs.MxCommandBars.Register(regKey); }

		[ComUnregisterFunction()]
		private static void Unreg(string regKey)
		{	ESRI.ArcGIS.ADF.CATIDs.MxCommandBars.Unregister(regKey);  }	
		#endregion
		#region IToolBarDef interface
		/// <summary>
		/// Positions 0 to 2 map to three command CLSIDs, matching ItemCount 3, and position 2 is
		/// the Guid of MELVAVANCommand. Any other position leaves itemDef unchanged.
		/// </summary>
		public void GetItemInfo(int pos, IItemDef itemDef)
		{
			switch (pos)
			{
				case 0:
					itemDef.ID = "{D0E7F7E0-0887-43cf-A1DF-772896BB1037}";
					break;
				case 1:
					itemDef.ID = "{FBB155F2-572E-4384-A8A2-C259AAC2A927}";
					break;
				case 2:
					itemDef.ID = "{1433676E-E85E-47b7-A3E0-058583E851AD}";
					break;
			default :
				break;
			}
		}

		public string Caption
		{
			get
			{
				return "MELVAVAN Extension Toolbar";
			}
		}

		public string Name
		{
			get
			{
				return "MELVAVANToolbar";
			}
		}

		public int ItemCount
		{
			get
			{
				return 3;
			}
		}
		#endregion
	}

	/// <summary>
	/// Command for the MELVAVAN to open a tree dockable window displaying
	/// building components of the Land Use Inference Model.
	/// </summary>
	[Guid("1433676E-E85E-47b7-A3E0-058583E851AD")]
	public class MELVAVANCommand : ESRI.ArcGIS.SystemUI.ICommand
	{
		/// <summary>
		/// A GDI handle made from m_bitmap in the constructor and returned by Bitmap. The finalizer
		/// frees it with DeleteObject.
		/// </summary>
		private System.Drawing.Bitmap m_bitmap;
		private System.IntPtr m_hBitmap;

		[System.Runtime.InteropServices.DllImport("gdi32.dll")] 
		private static extern bool DeleteObject(System.IntPtr hObject); 

		public MELVAVANCommand()
		{	System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();
			// Loads the embedded tree.bmp resource and makes the colour at pixel (1,1) transparent
			// before taking the handle.
			m_bitmap = new System.Drawing.Bitmap(assem.GetManifestResourceStream("MELVAVAN_GIS.tree.bmp"));
			m_bitmap.MakeTransparent(m_bitmap.GetPixel(1, 1));
			m_hBitmap = m_bitmap.GetHbitmap();
		}
		~MELVAVANCommand()
		{	if (m_hBitmap.ToInt32() != 0) 
			{	DeleteObject(m_hBitmap); 
			} 
		}
		#region Registration
		[ComRegisterFunction()]
		private static void Reg(string regKey)
		{	ESRI.ArcGIS.ADF.CATIDs.MxCommands.Register(regKey); }

		[ComUnregisterFunction()]
		private static void Unreg(string regKey)
		{	ESRI.ArcGIS.ADF.CATIDs.MxCommands.Unregister(regKey);  }	
		#endregion
		#region ICommand interface
		private ESRI.ArcGIS.Framework.IApplication m_application = null;
		public void OnCreate(object hook)
		{	m_application = hook as ESRI.ArcGIS.Framework.IApplication;
		}
		public void OnClick()
		{
			ESRI.ArcGIS.esriSystem.UID uid = new ESRI.ArcGIS.esriSystem.UIDClass();
			uid.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";
			// Finds the extension by the Guid on MELVAVANExtension. With no case object it shows a
			// message; otherwise it flips the tree window's visibility.
			MELVAVANExtension luimext = m_application.FindExtensionByCLSID(uid) as MELVAVANExtension;
			if (luimext.ext_melvavan == null)
			{	System.Windows.Forms.MessageBox.Show("No open cases, use menu to create or open a case...");
				return;
            }
            if (luimext.ext_dockWin != null)
                luimext.ext_dockWin.Show(!luimext.ext_dockWin.IsVisible());
		}

		public string Message
		{
			get	{	return "Show/Hide tree view for MELVAVAN case..."; }
		}

		public int Bitmap
		{
			get	{	return m_hBitmap.ToInt32();		}
		}

		public string Caption
		{
			get	{	return "Display tree view"; }
		}

		public string Tooltip
		{
			get	{	return "Display tree view"; }
		}

		public int HelpContextID
		{
			get	{	return 0;	}
		}
		public string Name
		{
			get	{	return "MELVAVAN_ExtensionCommand";	}
		}
		public bool Checked
		{
			get	{	return false; }
		}
		/// <summary>
		/// The command is enabled only while the MELVAVAN extension is found and its state is enabled.
		/// </summary>
		public bool Enabled
		{
			get
			{	
				if (m_application == null)
					return false;

				ESRI.ArcGIS.esriSystem.UID uid = new ESRI.ArcGIS.esriSystem.UIDClass();
				uid.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";
				ESRI.ArcGIS.esriSystem.IExtensionConfig extC = m_application.FindExtensionByCLSID(uid) as ESRI.ArcGIS.esriSystem.IExtensionConfig;
				if (extC != null)
                {
                    if (extC.State == ESRI.ArcGIS.esriSystem.esriExtensionState.esriESEnabled)
                        return true;
                    else
						return false;
				}
				else
					return false;
			}
		}
		public string HelpFile
		{
			get {	return null;	}
		}
		public string Category
		{
			get {	return "Land Use Impact Model";	}
		}
		#endregion
	}
}
