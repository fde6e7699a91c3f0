/*
 * Installer that registers the assembly for COM on install and unregisters it on uninstall.
 * RunInstaller(true) lets install tools find this class and run it.
 */
using System.Runtime.InteropServices;
using System.Configuration.Install;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using System.ComponentModel;

namespace MELVAVAN_GIS
{
  [RunInstaller(true)]
  public class MELVAVANInstaller : Installer
  {
    private System.ComponentModel.Container components = null;

    public MELVAVANInstaller()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
    }
    #endregion

    protected override void Dispose( bool disposing )
		{
			if (disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

    public override void Install(System.Collections.IDictionary stateSaver)
    {
      base.Install(stateSaver);

      System.Runtime.InteropServices.RegistrationServices regSrv = new System.Runtime.InteropServices.RegistrationServices();
      // SetCodeBase writes the assembly's file location into the registration, so COM can load it
      // from where it was installed.
      regSrv.RegisterAssembly(this.GetType().Assembly, System.Runtime.InteropServices.AssemblyRegistrationFlags.SetCodeBase);
    }

    public override void Uninstall(System.Collections.IDictionary savedState)
    {
      // The base uninstall runs first; unregistering then takes out the COM entries that Install
      // wrote.
      base.Uninstall(savedState);
      System.Runtime.InteropServices.RegistrationServices regSrv = new System.Runtime.InteropServices.RegistrationServices();
      regSrv.UnregisterAssembly(this.GetType().Assembly);
    }
  }
}
