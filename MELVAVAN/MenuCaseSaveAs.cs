/*
 * ArcMap command behind Save As for a MELVAVAN case. It finds the extension by CLSID and, while a
 * case is open, calls SaveCase with true. That argument is the only point where it differs from
 * the Save command, which passes false. Enabled depends only on the extension's on/off state.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Carto;

namespace MELVAVAN
{
	/// <summary>
	/// Summary description for MenuCaseSaveAs.
	/// </summary>
	[Guid("0DD6B3D3-0C3B-4202-BA83-E803C3709C4C")]
    public class MenuCaseSaveAs : ESRI.ArcGIS.SystemUI.ICommand
	{
		#region COM Registration Function(s)
		[ComRegisterFunction()]
		static void RegisterFunction(string regKey)
		{
			// Registers the class in ArcMap's command category; MenuCases places it fifth, just
			// after Save.
			MxCommands.Register(regKey);
		}

		[ComUnregisterFunction()]
		static void UnregisterFunction(string regKey)
		{
			MxCommands.Unregister(regKey);
		}
		#endregion

		private IApplication m_application;
        
        public MenuCaseSaveAs()
        {
        }

        public void OnCreate(object hook)
		{
			// The hook is kept for OnClick and Enabled. A hook that is not an IApplication leaves
			// it null, and the command is then disabled.
			m_application = hook as IApplication;
		}

		public void OnClick()
		{
			UID uid = new UIDClass();
			uid.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";

			MELVAVANExtension ext = m_application.FindExtensionByCLSID(uid) as MELVAVANExtension;
            
            // A null model or a null classifyLayer means no open case, so nothing is saved.
            if (ext.ext_melvavan != null && ext.ext_melvavan.classifyLayer != null)
				ext.SaveCase(true);
		}

		public string Message
		{
			get	{return "Save case as...";}
		}

		public string Caption
		{
			get	{return "Save As";}
		}

		public bool Enabled
		{
			get
			{
				if (m_application == null)
					return false;

				UID uid = new UIDClass();
				uid.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";

				IExtensionConfig extConfig = m_application.FindExtensionByCLSID(uid) as IExtensionConfig;
				// Only the extension state is checked, so the command can look enabled even when
				// no case is open.
				if (extConfig != null && extConfig.State == esriExtensionState.esriESEnabled)
					return true;
				return false;
			}
		}

		public int Bitmap
		{
			get { return 0; }
		}

		public bool Checked
		{
			get { return false; }
		}

		public int HelpContextID
		{
			get { return 0; }
		}

		public string Name
		{
			get	{return "MELVAVANSaveAsCase";}
		}

		public string HelpFile
		{
			get {return null;}
		}

		public string Tooltip
		{
			get	{return "Save Case As Command";}
		}

		public string Category
		{
			get	{return "Land Use Impact Model";}
		}
	}
}
