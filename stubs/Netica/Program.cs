// Netica.exe of the stand-in: the add-in starts it from its own folder. It shows a minimised
// window titled Netica until it is closed; the password argument is neither checked nor used.
namespace Netica
{
	internal static class Program
	{
		[System.STAThread]
		private static void Main(string[] args)
		{
			System.Windows.Forms.Form window = new System.Windows.Forms.Form();
			window.Text = "Netica";
			window.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			System.Windows.Forms.Application.Run(window);
		}
	}
}
