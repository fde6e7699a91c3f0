/*
 * ArcMap command that starts a new MELVAVAN case. On click it locates the extension, prepares its
 * model object and refuses to go on while a case is open. It then shows FormCase, built from the
 * focus map of the active view. Only when that dialog returns OK are its chosen landuse layer,
 * field and attributes handed to NewCase; cancelling leaves the extension untouched.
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
    /// Summary description for MenuCaseNew.
    /// </summary>
    [Guid("ABB66AD0-C2D8-46bc-AAFD-016E799CF563")]
    public class MenuCaseNew : ESRI.ArcGIS.SystemUI.ICommand
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        static void RegisterFunction(string regKey)
        {
            // Registers the class in ArcMap's command category. MenuCases finds the command
            // through this class GUID and places it first in its menu.
            MxCommands.Register(regKey);
        }

        [ComUnregisterFunction()]
        static void UnregisterFunction(string regKey)
        {
            MxCommands.Unregister(regKey);
        }
        #endregion

        private IApplication m_application;

        public MenuCaseNew()
        {
        }

        public void OnCreate(object hook)
        {
            // A null result here makes OnClick do nothing and Enabled return false.
            m_application = hook as IApplication;
        }

        public void OnClick()
        {
            // Without an application there is no extension to look up, so the click is ignored.
            if (m_application != null)
            {
                UID uid = new UIDClass();
                // CLSID of the MELVAVAN extension; the same value is used by every case command and
                // must stay in sync with it.
                uid.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";

                MELVAVANExtension ext = m_application.FindExtensionByCLSID(uid) as MELVAVANExtension;
                // Called before reading ext_melvavan, which the later commands check for null instead.
                ext.CheckMELVAVAN();

                // A set classifyLayer means a case is open, and only one case is handled at a
                // time, so the user must close it first.
                if (ext.ext_melvavan.classifyLayer != null)
                {
                    MessageBox.Show("MELVAVAN case already open, close it and retry...");
                    return;
                }

                // get current mapdoc
                IMxDocument mxdoc = m_application.Document as IMxDocument;
                // The focus map of this view is what FormCase is built from below.
                IActiveView activeView = mxdoc.ActiveView;
                
                // bring up dialog box with landuse layers
                FormCase f = new FormCase(activeView.FocusMap);
                // InitNew runs on the form before it is shown modally.
                f.InitNew();
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // The three values are read from the form after it has closed with OK, so they
                    // hold the user's final choices.
                    ext.NewCase(f.LanduseLayer, f.LanduseField, f.LanduseAttributes);
                }
            }
        }

        public string Message
        {
            get { return "New case..."; }
        }

        public string Caption
        {
            get { return "New"; }
        }

        /// <summary>
        /// Enabled only while the MELVAVAN extension exists and is switched on, not when a case is
        /// open.
        /// </summary>
        public bool Enabled
        {
            get
            {
                if (m_application == null)
                    return false;

                UID uid = new UIDClass();
                uid.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";

                IExtensionConfig extConfig = m_application.FindExtensionByCLSID(uid) as IExtensionConfig;
                // Only the extension state is tested here; whether a case is already open is
                // checked in OnClick instead.
                if (extConfig != null && extConfig.State == esriExtensionState.esriESEnabled)
                    return true;
                return false;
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
            get { return false; }
        }

        public int HelpContextID
        {
            get { return 0; }
        }

        public string Name
        {
            get { return "MELVAVANNewCase"; }
        }

        public string HelpFile
        {
            get { return null; }
        }

        public string Tooltip
        {
            get { return "New Case Command"; }
        }

        public string Category
        {
            get { return "Land Use Impact Model"; }
        }
    }
}
