/*
 * ArcMap command that opens a MELVAVAN case. OnClick finds the extension by CLSID, prepares its
 * model and refuses while a case is open. Otherwise it calls OpenCase with an empty string.
 * Enabled depends only on the extension being switched on.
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
	/// Summary description for MenuCaseOpen.
	/// </summary>
	[Guid("F58118B5-3869-4160-9C8F-B3EB1B85A862")]
	public class MenuCaseOpen : ESRI.ArcGIS.SystemUI.ICommand
	{
		#region COM Registration Function(s)
		[ComRegisterFunction()]
		static void RegisterFunction(string regKey)
		{
			// Lists the command in ArcMap's command category when registered for COM; MenuCases
			// shows it second.
			MxCommands.Register(regKey);
		}

		[ComUnregisterFunction()]
		static void UnregisterFunction(string regKey)
		{
			MxCommands.Unregister(regKey);
		}
		#endregion

		private IApplication m_application;

        public MenuCaseOpen()
        {
        }

        public void OnCreate(object hook)
		{
			m_application = hook as IApplication;
		}

		public void OnClick()
		{
			UID uid = new UIDClass();
			// CLSID of the MELVAVAN extension, the same value every case command looks up.
			uid.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";

			MELVAVANExtension ext = m_application.FindExtensionByCLSID(uid) as MELVAVANExtension;
            // Called before ext_melvavan is read.
            ext.CheckMELVAVAN();

            // Same open-case test as the New command: a set classifyLayer blocks opening a second
            // case.
            if (ext.ext_melvavan.classifyLayer != null)
            {
                MessageBox.Show("MELVAVAN case already open, close it and retry...");
                return;
            }

			// OpenCase receives an empty string rather than a path chosen in this command.
			ext.OpenCase("");
		}

		public string Message
		{
			get	{return "Open case...";}
		}

		public string Caption
		{
			get	{return "Open";}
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
			get	{return "MELVAVANOpenCase";}
		}

		public string HelpFile
		{
			get {return null;}
		}

		public string Tooltip
		{
			get	{return "Open Case Command";}
		}

		public string Category
		{
			get	{return "Land Use Impact Model";}
		}
	}
}
