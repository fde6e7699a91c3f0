using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using GisHost;
using Xunit;

namespace MELVAVAN.Tests
{
	/// <summary>
	/// The host program with the sample layer copied to a folder of its own, the add-in
	/// registered and started as the host's Main does it. Everything runs on the UI thread.
	/// </summary>
	public class Session : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "melvavan-" + Guid.NewGuid().ToString("N"));
		public string LayerFile;
		public HostApplication Host;
		public MELVAVANExtension Ext;

		public Session()
		{
			Directory.CreateDirectory(Dir);
			LayerFile = Path.Combine(Dir, "landuse.csv");
			File.Copy(Path.Combine(AddinFolder, "landuse.csv"), LayerFile);
			Ui.Run(() =>
			{
				Host = new HostApplication(new string[] { LayerFile });
				Host.Register(typeof(MELVAVANExtension).Assembly);
				Host.Start();
				Host.MainWindow.Show();
				UID uid = new UIDClass();
				uid.Value = "{04A0CED3-447B-4c41-B0BC-B6B597662561}";
				Ext = (MELVAVANExtension)Host.FindExtensionByCLSID(uid);
			});
		}

		public static string AddinFolder
		{
			get { return Path.GetDirectoryName(typeof(MELVAVANExtension).Assembly.Location); }
		}

		public MELVAVANClass Case
		{
			get { return Ext.ext_melvavan; }
		}

		public TreeView Tree
		{
			get { return Ext.ext_dockWinForm.treeMELVAVAN; }
		}

		public IFeatureLayer Layer
		{
			get { return (IFeatureLayer)Host.Map.get_Layer(Host.Map.LayerCount - 1); }
		}

		/// <summary>
		/// Opens a menu of the main menu, which asks its commands whether they are enabled, and
		/// clicks one of them.
		/// </summary>
		public void Click(string menu, string item)
		{
			foreach (ToolStripMenuItem top in Host.MainMenu.Items)
			{
				if (top.Text != menu) continue;
				top.ShowDropDown();
				top.HideDropDown();
				foreach (ToolStripItem sub in top.DropDownItems)
				{
					if (sub.Text != item) continue;
					Assert.True(sub.Enabled, item + " is disabled");
					sub.PerformClick();
					return;
				}
			}
			throw new Exception("No menu item " + menu + " > " + item);
		}

		/// <summary>
		/// Finds a tree node by its path of texts, such as "Management/Forest".
		/// </summary>
		public TreeNode Node(string path)
		{
			TreeNodeCollection nodes = Tree.Nodes;
			TreeNode found = null;
			foreach (string text in path.Split('/'))
			{
				found = null;
				foreach (TreeNode n in nodes) if (n.Text == text) found = n;
				Assert.True(found != null, "No tree node " + path);
				nodes = found.Nodes;
			}
			return found;
		}

		/// <summary>
		/// Right-clicks a tree node: selects it and pops up the tree's context menu, whose items
		/// the add-in builds; returns their texts, and clicks the item at the given path if any.
		/// </summary>
		public string[] TreeMenu(string node, params string[] item)
		{
			Tree.SelectedNode = Node(node);
			ContextMenu menu = Tree.ContextMenu;
			typeof(ContextMenu).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { EventArgs.Empty });
			Menu.MenuItemCollection items = menu.MenuItems;
			string[] texts = new string[items.Count];
			for (int i = 0; i < items.Count; i++) texts[i] = items[i].Text;
			foreach (string text in item)
			{
				MenuItem found = null;
				foreach (MenuItem m in items) if (m.Text == text) found = m;
				Assert.True(found != null, "No tree menu item " + text + " in " + string.Join(", ", texts));
				if (found.MenuItems.Count == 0) found.PerformClick();
				items = found.MenuItems;
			}
			return texts;
		}

		/// <summary>
		/// Case > New, choosing the sample layer's LandUse field and the given land uses.
		/// </summary>
		public void NewCase(params string[] landUses)
		{
			Ui.Answer(form =>
			{
				Ui.Find<ComboBox>(form, "cboxField").SelectedItem = "LandUse";
				ListBox choice = Ui.Find<ListBox>(form, "lboxChoice");
				foreach (string landUse in landUses) choice.SelectedItems.Add(landUse);
				Ui.Press(form, "Add");
				Ui.Press(form, "Accept");
			});
			Click("MELVAVAN Case", "New");
		}

		/// <summary>
		/// Case > Save or Save As, answering the file dialog and declining to save the networks.
		/// </summary>
		public void Save(string item, string file)
		{
			Ui.Answer(Ui.File(file), Ui.Message("save network file", "No"));
			Click("MELVAVAN Case", item);
		}

		/// <summary>
		/// Case > Close without saving.
		/// </summary>
		public void Close()
		{
			Ui.Answer(Ui.Message("Do you want to save current case", "No"));
			Click("MELVAVAN Case", "Close");
		}

		public void Options(Action<Form> answer)
		{
			Ui.Answer(answer);
			Click("MELVAVAN Case", "Options");
		}

		/// <summary>
		/// Options: asset value from the sample network.
		/// </summary>
		public void NetworkAssets()
		{
			Options(form =>
			{
				Ui.Answer(Ui.Message("will clear Asset Value", "Yes"));
				Ui.Press(form, "Netica Network");
				Ui.Press(form, "OK");
			});
		}

		/// <summary>
		/// Opens and cancels the table of every component, which creates its classification table.
		/// </summary>
		public void OpenAllTables()
		{
			foreach (string node in TableNodes())
			{
				Ui.Answer(form => Ui.Press(form, "Cancel"));
				TreeMenu(node, "Table...");
			}
		}

		public string[] TableNodes()
		{
			System.Collections.Generic.List<string> nodes = new System.Collections.Generic.List<string> { "Susceptibility", "Sensitivity", "Asset_Value", "Consequence", "Risk" };
			foreach (string landUse in Case.classifyAttributes)
			{
				nodes.Add("Management/" + landUse);
				nodes.Add("Likelihood/" + landUse);
			}
			return nodes.ToArray();
		}

		public void Dispose()
		{
			Ui.Run(() => Host.MainWindow.Close());
			KillNetica();
			Directory.Delete(Dir, true);
		}

		/// <summary>
		/// Under Mono the add-in's Shutdown cannot find Netica.exe by name, so the test ends the
		/// copies it started.
		/// </summary>
		private static void KillNetica()
		{
			foreach (Process p in Process.GetProcesses())
			{
				try
				{
					if (File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("Netica.exe")) p.Kill();
				}
				catch (IOException) { }
			}
		}
	}
}
