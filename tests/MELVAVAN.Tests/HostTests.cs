/*
 * Tests the host with the add-in loaded. Each test runs in its own Session, which is disposed at
 * the end, and does its UI work inside Ui.Run. Each dialog is answered by a Ui.Answer call made
 * before the click that raises it. The tests cover the host's registration of the add-in, the
 * menus and toolbar the add-in adds, the tree window's toggle, the Tools commands that need an
 * open case, and the launch of help.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SystemUI;
using Xunit;

namespace MELVAVAN.Tests
{
	/// <summary>
	/// Jobs 1, 2, 10, 11 and 22: loading the add-in, the tree window, scenario analysis, help.
	/// </summary>
	public class HostTests
	{
		[Fact]
		public void HostRegistersAndLoadsTheAddin()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					// Job 22: what the installer registers on Windows, the host's registration did.
					Assert.Contains(typeof(MELVAVANExtension).GUID, MxExtension.Category.CLSIDs);
					Assert.Contains(typeof(MELVAVANDockWin).GUID, MxDockableWindows.Category.CLSIDs);
					Assert.Contains(typeof(MenuHelp).GUID, MxCommands.Category.CLSIDs);
					Assert.Equal(esriExtensionState.esriESEnabled, s.Ext.State);
					Assert.Contains(" Netica started", File.ReadAllText(Path.Combine(Session.AddinFolder, "MELVAVAN.log")));
					// The add-in adds two top-level menus and three toolbar items; Texts lets each
					// list be compared whole and in order.
					Assert.Equal(new string[] { "Tools", "MELVAVAN Case" }, Texts(s.Host.MainMenu.Items));
					Assert.Equal(new string[] { "MELVAVAN Case", "Tools", "Display tree view" }, Texts(s.Host.Toolbar.Items));
					// Showing and then hiding each drop-down makes its commands refresh their
					// enabled state before it is read, so every item except separators must be
					// enabled even with no case open.
					foreach (ToolStripMenuItem menu in s.Host.MainMenu.Items)
					{
						menu.ShowDropDown();
						menu.HideDropDown();
						foreach (ToolStripItem item in menu.DropDownItems)
							if (!(item is ToolStripSeparator)) Assert.True(item.Enabled, item.Text);
					}
					// The empty string is the separator between Save As and Options.
					Assert.Equal(new string[] { "New", "Open", "Close", "Save", "Save As", "", "Options" }, Texts(((ToolStripMenuItem)s.Host.MainMenu.Items[1]).DropDownItems));
					Assert.True(s.Host.Toolbar.Items[2].Enabled);
					// The tree control is docked from the start, but its area stays hidden until a
					// case is opened.
					Assert.Same(s.Tree, s.Host.DockArea.Controls[0]);
					Assert.False(s.Host.DockArea.Visible);
				});
			}
		}

		private static string[] Texts(ToolStripItemCollection items)
		{
			string[] texts = new string[items.Count];
			for (int i = 0; i < items.Count; i++) texts[i] = items[i].Text;
			return texts;
		}

		[Fact]
		public void DisplayTreeViewNeedsACaseThenToggles()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					ToolStripItem display = s.Host.Toolbar.Items[2];
					// With no case, the button only shows this message and the area stays hidden;
					// after New the area shows, and each click then flips it.
					Ui.Answer(Ui.Message("No open cases"));
					display.PerformClick();
					Assert.False(s.Host.DockArea.Visible);
					s.NewCase("Forest");
					Assert.True(s.Host.DockArea.Visible);
					display.PerformClick();
					Assert.False(s.Host.DockArea.Visible);
					display.PerformClick();
					Assert.True(s.Host.DockArea.Visible);
				});
			}
		}

		[Fact]
		public void ScenarioAnalysisNeedsACaseAndIsNotImplemented()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					Ui.Answer(Ui.Message("MELVAVAN case must be opened first"));
					s.Click("Tools", "Scenario Analysis");
					s.NewCase("Forest");
					Ui.Answer(Ui.Message("Scenario analysis not yet implemented"));
					s.Click("Tools", "Scenario Analysis");
				});
			}
		}

		[Fact]
		public void HelpOpensTheGuideBesideTheAddin()
		{
			using (Session s = new Session())
			{
				string args = Path.Combine(s.Dir, "viewer-args");
				string viewer = Path.Combine(s.Dir, "viewer.sh");
				// The viewer script writes its arguments to a file, so the path that help passes
				// can be read back.
				File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" > " + args + "\n");
				Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
				System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
				Ui.Run(() => s.Click("Tools", "Help"));
				// The viewer runs as its own process, so the file is polled up to 100 times at 100
				// ms, about ten seconds, before it is read.
				for (int i = 0; i < 100 && !File.Exists(args); i++) Thread.Sleep(100);
				Assert.Equal(Path.Combine(Session.AddinFolder, "MELVAVAN_User_Guide.chm"), File.ReadAllText(args).Trim());
				Assert.True(File.Exists(Path.Combine(Session.AddinFolder, "MELVAVAN_User_Guide.chm")));
			}
		}
	}
}
