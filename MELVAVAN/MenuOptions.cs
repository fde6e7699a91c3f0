/*
 * ArcMap command that opens the MELVAVAN options dialog for the current case. OnClick finds the
 * extension by CLSID and checks that its model has a classify layer. Only then does it show
 * FormOptions modally with the application and that model, disposing the form once it closes.
 * Enabled reflects just whether the extension is switched on, so with no case open the click does
 * nothing.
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
	/// Summary description for MenuOptions.
	/// </summary>
	[Guid("262F4048-2FE0-4041-9488-96B109FFA54A")]
    public class MenuOptions : ESRI.ArcGIS.SystemUI.ICommand
    {
        #region COM Registration Function(s)
        [ComRegisterFunction()]
        static void RegisterFunction(string regKey)
        {
            // Adds the command to ArcMap's command category; MenuCases shows it last, in its own
            // group.
            MxCommands.Register(regKey);
        }

        [ComUnregisterFunction()]
        static void UnregisterFunction(string regKey)
        {
            MxCommands.Unregister(regKey);
        }
        #endregion

        private IApplication m_application;

        public MenuOptions()
        {
        }

        public void OnCreate(object hook)
        {
            // A hook that is not an IApplication leaves this null, which Enabled turns into a
            // disabled command.
            m_application = hook as IApplication;
        }

        /// <summary>
        /// Options need an open case because the dialog is given the current MELVAVANClass.
        /// </summary>
        public void OnClick()
        {
            UID uid = new UIDClass();
            uid.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";

            MELVAVANExtension ext = m_application.FindExtensionByCLSID(uid) as MELVAVANExtension;

            // ext_melvavan is tested first because classifyLayer is read through it.
            if (ext.ext_melvavan != null && ext.ext_melvavan.classifyLayer != null)
            {
                FormOptions f = new FormOptions(m_application, ext.ext_melvavan);
                // ShowDialog blocks until the dialog closes, so the Dispose below runs only after
                // the user is done with it.
                f.ShowDialog();
                // A form shown with ShowDialog is hidden, not disposed, when it closes, so it is
                // released explicitly here.
                f.Dispose();
            }
        }

        public string Message
        {
            get { return "Options..."; }
        }

        public string Caption
        {
            get { return "Options"; }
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
            get { return "MELVAVANOptions"; }
        }

        public string HelpFile
        {
            get { return null; }
        }

        public string Tooltip
        {
            get { return "Options command"; }
        }

        public string Category
        {
            get { return "Land Use Impact Model"; }
        }
    }
}
