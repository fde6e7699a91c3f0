// Netica.exe of the stand-in: the add-in starts it from its own folder. It shows a minimised
// window titled Netica until it is closed; the password argument is neither checked nor used.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Netica
{
	internal static class Program
	{
		[DllImport("libc")]
		private static extern int getppid();

		[System.STAThread]
		private static void Main(string[] args)
		{
			Form window = new Form();
			window.Text = "Netica";
			window.WindowState = FormWindowState.Minimized;
			// Under Mono every managed process is named after the runtime, so the add-in's
			// Shutdown cannot find this one by name: it closes when the program that started it
			// ends.
			if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
			{
				int parent = getppid();
				Timer watch = new Timer();
				watch.Interval = 1000;
				watch.Tick += delegate { if (getppid() != parent) window.Close(); };
				watch.Start();
			}
			System.Windows.Forms.Application.Run(window);
		}
	}
}
