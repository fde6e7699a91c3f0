// The start of the project: the GIS host stand-in with the add-in loaded. Each argument is a
// CSV file opened as a layer of the map.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace GisHost
{
	internal static class Program
	{
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			HostApplication host = new HostApplication(args);
			host.Register(Assembly.Load("MELVAVAN_GIS"));
			host.Start();
			Application.Run(host.MainWindow);
		}
	}
}
