/*
 * ArcMap command that closes the open MELVAVAN case and hides the extension's dockable window.
 * OnCreate keeps the application hook, and OnClick finds the extension by its CLSID. OnClick acts
 * only when the extension's model exists and has a classify layer, calling CloseCase before hiding
 * the dock window. Enabled follows only the extension's on/off state, so the command stays
 * clickable with no case open, and clicking it then does nothing.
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
	/// Summary description for MenuCaseClose.
	/// </summary>

    [Guid("1D10FB74-D47F-48ad-8BCE-74C5CBC2404D")]
    public class MenuCaseClose : ESRI.ArcGIS.SystemUI.ICommand
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        static void RegisterFunction(string regKey)
        {
            // Adds the class to ArcMap's command category when the assembly is registered for COM,
            // so it can be placed on menus such as MenuCases.
            MxCommands.Register(regKey);
        }

        [ComUnregisterFunction()]
        static void UnregisterFunction(string regKey)
        {
            MxCommands.Unregister(regKey);
        }
        #endregion

        private IApplication m_application;

        public MenuCaseClose()
        {
        }

        public void OnCreate(object hook)
        {
            // Stays null if the hook is not an IApplication, and Enabled then reports false.
            m_application = hook as IApplication;
        }

        public void OnClick()
        {
            UID uid = new UIDClass();
            uid.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";

            MELVAVANExtension ext = m_application.FindExtensionByCLSID(uid) as MELVAVANExtension;

            // A non-null classifyLayer is the sign of an open case that every case command here
            // tests. With no case, the click is a no-op.
            if (ext.ext_melvavan != null && ext.ext_melvavan.classifyLayer != null)
            {
                ext.CloseCase();
                ext.ext_dockWin.Show(false);
            }
        }

        public string Message
        {
            get { return "Close case..."; }
        }

        public string Caption
        {
            get { return "Close"; }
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
            get { return "MELVAVANCloseCase"; }
        }

        public string HelpFile
        {
            get { return null; }
        }

        public string Tooltip
        {
            get { return "Close Case Command"; }
        }

        public string Category
        {
            get { return "Land Use Impact Model"; }
        }
    }
}
