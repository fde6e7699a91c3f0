// Stand-in for the GIS desktop host, the project's start: it takes CSV files as layers of its
// map, registers the add-in as its installer would on Windows, loads its extension and dockable
// window, builds menus and a toolbar from its definitions, and shows a table of contents and a
// dock area. It does the host's part and no more.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.SystemUI;

namespace GisHost
{
	public class HostApplication : IApplication, IDockableWindowManager
	{
		public readonly Form MainWindow = new Form();
		public readonly MenuStrip MainMenu = new MenuStrip();
		public readonly ToolStrip Toolbar = new ToolStrip();
		public readonly TreeView Contents = new TreeView();
		public readonly Panel DockArea = new Panel();
		private MxDocumentClass m_document = new MxDocumentClass();
		private Dictionary<Guid, Type> m_classes = new Dictionary<Guid, Type>();
		private Dictionary<Guid, ICommand> m_commands = new Dictionary<Guid, ICommand>();
		private Dictionary<Guid, DockableWindow> m_dockWindows = new Dictionary<Guid, DockableWindow>();
		private Dictionary<Guid, IExtension> m_extensions = new Dictionary<Guid, IExtension>();
		private Toolbox m_toolbox;

		public HostApplication(string[] csvFiles)
		{
			m_toolbox = new Toolbox(Map);
			foreach (string file in csvFiles)
			{
				IFeatureLayer layer = new FeatureLayerClass();
				layer.FeatureClass = new CsvFeatureClass(file);
				layer.Name = Path.GetFileNameWithoutExtension(file);
				Map.AddLayer(layer);
			}
			MainWindow.Text = "GIS host";
			MainWindow.ClientSize = new Size(800, 500);
			Contents.Dock = DockStyle.Fill;
			DockArea.Dock = DockStyle.Right;
			DockArea.Width = 260;
			DockArea.Visible = false;
			MainWindow.Controls.Add(Contents);
			MainWindow.Controls.Add(DockArea);
			MainWindow.Controls.Add(Toolbar);
			MainWindow.Controls.Add(MainMenu);
			MainWindow.MainMenuStrip = MainMenu;
			((MapClass)Map).ContentsChanged += delegate { ShowContents(); };
			MainWindow.FormClosed += delegate { Shutdown(); };
			ShowContents();
		}

		public IMap Map
		{
			get { return m_document.ActiveView.FocusMap; }
		}

		/// <summary>
		/// Calls each [ComRegisterFunction] method of the add-in's classes with the class's registry
		/// key, as the installer does on Windows, so the component categories record the classes.
		/// </summary>
		public void Register(Assembly addin)
		{
			foreach (Type type in addin.GetTypes())
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!method.IsDefined(typeof(ComRegisterFunctionAttribute), false)) continue;
					m_classes[type.GUID] = type;
					method.Invoke(null, new object[] { "HKEY_CLASSES_ROOT\\CLSID\\{" + type.GUID.ToString().ToUpper() + "}" });
				}
			}
		}

		/// <summary>
		/// Loads what the add-in registered: extensions (Startup), dockable windows (OnCreate, the
		/// child control placed in the dock area), root-level menus and toolbars.
		/// </summary>
		public void Start()
		{
			foreach (Guid clsid in MxExtension.Category.CLSIDs)
			{
				IExtension extension = (IExtension)Activator.CreateInstance(m_classes[clsid]);
				m_extensions[clsid] = extension;
				object hook = this;
				extension.Startup(ref hook);
			}
			foreach (Guid clsid in MxDockableWindows.Category.CLSIDs)
			{
				IDockableWindowDef def = (IDockableWindowDef)Activator.CreateInstance(m_classes[clsid]);
				def.OnCreate(this);
				m_dockWindows[clsid] = new DockableWindow(def, DockArea);
			}
			foreach (Guid clsid in MxCommandBars.Category.CLSIDs)
			{
				object bar = Activator.CreateInstance(m_classes[clsid]);
				if (bar is IRootLevelMenu) MainMenu.Items.Add(FillMenu(new ToolStripMenuItem(), (IMenuDef)bar));
				else if (bar is IToolBarDef) AddToolbar((IToolBarDef)bar);
			}
			RefreshEnabled(Toolbar.Items);
		}

		private void Shutdown()
		{
			foreach (IExtension extension in m_extensions.Values) extension.Shutdown();
			foreach (DockableWindow window in m_dockWindows.Values) window.Def.OnDestroy();
		}

		/// <summary>
		/// Creates the command of this CLSID once, with OnCreate given the application.
		/// </summary>
		private ICommand CommandOf(string id)
		{
			Guid clsid = new Guid(id);
			if (!m_commands.ContainsKey(clsid))
			{
				m_commands[clsid] = (ICommand)Activator.CreateInstance(m_classes[clsid]);
				m_commands[clsid].OnCreate(this);
			}
			return m_commands[clsid];
		}

		/// <summary>
		/// Fills a menu or a toolbar's drop-down button from a menu definition; Group puts a
		/// separator before its item.
		/// </summary>
		private ToolStripDropDownItem FillMenu(ToolStripDropDownItem menu, IMenuDef def)
		{
			menu.Text = def.Caption;
			for (int pos = 0; pos < def.ItemCount; pos++)
			{
				ItemDef item = new ItemDef();
				def.GetItemInfo(pos, item);
				if (item.Group) menu.DropDownItems.Add(new ToolStripSeparator());
				menu.DropDownItems.Add(NewItem(new ToolStripMenuItem(), CommandOf(item.ID)));
			}
			menu.DropDownOpening += delegate { RefreshEnabled(menu.DropDownItems); };
			return menu;
		}

		private void AddToolbar(IToolBarDef def)
		{
			for (int pos = 0; pos < def.ItemCount; pos++)
			{
				ItemDef item = new ItemDef();
				def.GetItemInfo(pos, item);
				if (item.Group) Toolbar.Items.Add(new ToolStripSeparator());
				Type type = m_classes[new Guid(item.ID)];
				if (typeof(IMenuDef).IsAssignableFrom(type))
					Toolbar.Items.Add(FillMenu(new ToolStripDropDownButton(), (IMenuDef)Activator.CreateInstance(type)));
				else
					Toolbar.Items.Add(NewItem(new ToolStripButton(), CommandOf(item.ID)));
			}
		}

		private ToolStripItem NewItem(ToolStripItem item, ICommand command)
		{
			item.Text = command.Caption;
			item.ToolTipText = command.Tooltip;
			item.Tag = command;
			item.Click += delegate
			{
				command.OnClick();
				RefreshEnabled(Toolbar.Items);
			};
			return item;
		}

		/// <summary>
		/// Asks each command whether it is enabled, before its item is shown.
		/// </summary>
		private static void RefreshEnabled(ToolStripItemCollection items)
		{
			foreach (ToolStripItem item in items)
				if (item.Tag is ICommand) item.Enabled = ((ICommand)item.Tag).Enabled;
		}

		/// <summary>
		/// The table of contents: each layer and, under a layer drawn by a unique value renderer,
		/// its values with their labels and colours.
		/// </summary>
		private void ShowContents()
		{
			Contents.Nodes.Clear();
			for (int i = 0; i < Map.LayerCount; i++)
			{
				ILayer layer = Map.get_Layer(i);
				TreeNode node = Contents.Nodes.Add(layer.Name);
				IUniqueValueRenderer renderer = layer is IGeoFeatureLayer ? ((IGeoFeatureLayer)layer).Renderer as IUniqueValueRenderer : null;
				if (renderer == null) continue;
				for (int v = 0; v < renderer.ValueCount; v++)
				{
					string value = renderer.get_Value(v);
					TreeNode child = node.Nodes.Add(value + ": " + renderer.get_Label(value));
					ISimpleFillSymbol symbol = renderer.get_Symbol(value) as ISimpleFillSymbol;
					if (symbol != null && symbol.Color != null && !symbol.Color.NullColor) child.BackColor = ColorTranslator.FromWin32(symbol.Color.RGB);
				}
				node.Expand();
			}
		}

		#region IApplication
		public IDocument Document
		{
			get { return m_document; }
		}

		public int hWnd
		{
			get { return MainWindow.Handle.ToInt32(); }
		}

		/// <summary>
		/// The registered extensions by CLSID, and the toolbox extension by its ProgID.
		/// </summary>
		public IExtension FindExtensionByCLSID(UID extensionCLSID)
		{
			string id = (string)extensionCLSID.Value;
			if (id == "esriGeoprocessingUI.ArcToolboxExtension") return m_toolbox;
			IExtension extension;
			return m_extensions.TryGetValue(new Guid(id), out extension) ? extension : null;
		}
		#endregion

		public IDockableWindow GetDockableWindow(UID dockWinID)
		{
			return m_dockWindows[new Guid((string)dockWinID.Value)];
		}

		private class ItemDef : IItemDef
		{
			public string ID { get; set; }
			public bool Group { get; set; }
		}

		/// <summary>
		/// A dockable window whose child control, found from ChildHWND, is shown in the dock area.
		/// </summary>
		private class DockableWindow : IDockableWindow
		{
			public readonly IDockableWindowDef Def;
			private Panel m_area;
			private bool m_visible;

			public DockableWindow(IDockableWindowDef def, Panel area)
			{
				Def = def;
				m_area = area;
				Control child = Control.FromHandle(new IntPtr(def.ChildHWND));
				child.Parent = area;
				child.Dock = DockStyle.Fill;
			}

			public void Show(bool show)
			{
				m_visible = show;
				m_area.Visible = show;
			}

			public bool IsVisible()
			{
				return m_visible;
			}
		}
	}
}
