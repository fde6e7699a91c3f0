using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace MELVAVAN
{
	[Guid("A980CEC9-8F51-481b-856F-430CDC83C561")]
public partial class MELVAVANDockWin : IDockableWindowDef
{
		//private member variables
		private IApplication m_app = null;
		private IMxDocument m_mxDoc = null;
		private MxDocument m_mxDocument = null;
		public MELVAVANDockWinForm dockWinForm;
		private IDocumentEvents_NewDocumentEventHandler DNewDocE;
		private IDocumentEvents_OpenDocumentEventHandler DOpenDocE;

		//Registering component
		[ComRegisterFunction()]
			private static void Reg(string regKey)
		{
			// This registration lets ArcMap list the class as a dockable window.
			MxDockableWindows.Register(regKey);
		}
		[ComUnregisterFunction()]
			private static void Unreg(string regKey)
		{
			MxDockableWindows.Unregister(regKey);
		}

	public MELVAVANDockWin()
	{
			// The form is created here so ChildHWND can return its tree's handle before OnCreate.
			dockWinForm = new MELVAVANDockWinForm();
	}

		//IDockableWindow Overrides
		public void OnCreate(Object hook)
		{
			m_app = hook as IApplication;

			m_mxDoc = m_app.Document as IMxDocument;
			// The same document is held through two interfaces. m_mxDocument is the one compared
			// in OnNewOpenDoc.
			m_mxDocument = m_app.Document as MxDocument;
			
			//Set the reference to the map
			dockWinForm.mxArcGIS = m_mxDoc;

			//Get a reference to the extension and set the reference to the form
			UID extUID = new UIDClass();
			// This CLSID has to match the one MELVAVANExtension is registered under. If no match is
			// found, the "as" cast yields null and the next line throws.
			extUID.Value = @"{04A0CED3-447B-4c41-B0BC-B6B597662561}";
			MELVAVANExtension lumi_ext = m_app.FindExtensionByCLSID(extUID) as MELVAVANExtension;
			lumi_ext.ext_dockWinForm = dockWinForm;

			//Add new and open document event so that when it occurs, we re-establish the reference with the map 
			SetupEvents();
		}

		public void OnDestroy()
		{
			m_mxDoc = null;
			m_mxDocument = null;
			m_app = null;
		}

		//Properties
		public int ChildHWND
		{
			get 
			{
				return dockWinForm.treeMELVAVAN.Handle.ToInt32();
			}
		}

		public string Caption
		{
			get
			{
				return "MELVAVAN Dockable Window";
			}
		}

		public string Name
		{
			get
			{
				return "MELVAVAN Dockable Window";
			}
		}

		public object UserData
		{
			get
			{
				return null;
			}
		}

		private void SetupEvents()
		{
			DNewDocE = new IDocumentEvents_NewDocumentEventHandler(OnNewOpenDoc);
			DOpenDocE = new IDocumentEvents_OpenDocumentEventHandler(OnNewOpenDoc);
			((IDocumentEvents_Event)m_mxDoc).NewDocument += DNewDocE;
			((IDocumentEvents_Event)m_mxDoc).OpenDocument += DOpenDocE;
		}

		private void OnNewOpenDoc()
		{
			// Subscribes only when the application's document is no longer the cached one.
			if (m_mxDocument != m_app.Document)
			{
				m_mxDocument = m_app.Document as MxDocument;
				m_mxDoc = m_app.Document as IMxDocument;
				dockWinForm.mxArcGIS = m_mxDoc;
				((IDocumentEvents_Event)m_mxDoc).NewDocument += DNewDocE;
				((IDocumentEvents_Event)m_mxDoc).OpenDocument += DOpenDocE;
			}
		}

	}
}
