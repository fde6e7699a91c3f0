/*
 * Exercises the add-in's case menu and land-use handling through a Session, with each test's steps
 * run inside Ui.Run. The reply to any dialog is given with Ui.Answer before the click or menu call
 * that shows it, either as a callback on the form, as a message text with the button to press, or
 * as a file to pick. The tests then check the component tree, the case object, the node tags and
 * the files written. Replies such as No or Cancel are used to check that a case, a scheme or a
 * layer is left as it was.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using Xunit;

namespace MELVAVAN.Tests
{
	/// <summary>
	/// Jobs 3 to 8 and 16: the case menu and the land uses of a case.
	/// </summary>
	public class CaseTests
	{
		/// <summary>
		/// The seven root nodes a new case must show, in this order; the whole top level of the
		/// tree is compared against it, so an extra or reordered component fails.
		/// </summary>
		private static readonly string[] Components = { "Susceptibility", "Management", "Likelihood", "Sensitivity", "Asset_Value", "Consequence", "Risk" };

		[Fact]
		public void NewCaseBuildsTheComponentTree()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest", "Urban");
					string[] texts = new string[s.Tree.Nodes.Count];
					for (int i = 0; i < texts.Length; i++) texts[i] = s.Tree.Nodes[i].Text;
					Assert.Equal(Components, texts);
					// Two land uses were given, so Management holds one child for each; the bare
					// Node calls below look up children by path and their results are not used.
					Assert.Equal(2, s.Node("Management").Nodes.Count);
					s.Node("Management/Urban");
					s.Node("Likelihood/Forest");
					Assert.Same(s.Layer, s.Case.classifyLayer);
					// All six default schemes must exist right after a new case, including the
					// five-point ones that Options switches to later.
					foreach (string scheme in new string[] { "Default-Ascii", "Default-Type", "Default-Management", "DefaultYesNo", "Default-Ascii-5pt", "Default-Management-5pt" })
						Assert.NotNull(s.Case.GetScheme(scheme));
				});
			}
		}

		[Fact]
		public void NewCaseTakesTheChosenLayerAndOffersNoBlankLandUse()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					// Appends a row whose first field is empty, so that the check on lboxChoice
					// below can show no DBNull entry is offered as a land use.
					File.AppendAllText(s.LayerFile, ",Low,1,0,Good,3.5,20,30,50,100\n");
					string other = Path.Combine(s.Dir, "other.csv");
					File.Copy(s.LayerFile, other);
					// A second layer over a copy of the same CSV is added, and the combo lists it
					// first, so picking landuse by name checks that the case takes the chosen
					// layer rather than the first one.
					IFeatureLayer first = new FeatureLayerClass();
					first.FeatureClass = new CsvFeatureClass(other);
					first.Name = "other";
					s.Host.Map.AddLayer(first);
					Ui.Answer(form =>
					{
						ComboBox layers = Ui.Find<ComboBox>(form, "cboxLayer");
						Assert.Equal(new object[] { "other", "landuse" }, layers.Items.Cast<object>().ToArray());
						layers.SelectedItem = "landuse";
						Ui.Find<ComboBox>(form, "cboxField").SelectedItem = "LandUse";
						ListBox choice = Ui.Find<ListBox>(form, "lboxChoice");
						Assert.DoesNotContain(DBNull.Value, choice.Items.Cast<object>());
						choice.SelectedItems.Add("Forest");
						Ui.Press(form, "Add");
						Ui.Press(form, "Accept");
					});
					s.Click("MELVAVAN Case", "New");
					Assert.Same(s.Layer, s.Case.classifyLayer);
				});
			}
		}

		[Fact]
		public void NewCaseNeedsALandUse()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					Ui.Answer(form =>
					{
						Ui.Find<ComboBox>(form, "cboxField").SelectedItem = "LandUse";
						// Pressing Accept with no land use chosen shows this warning, so its reply
						// is given first; the form stays open, and Cancel leaves the case with no
						// classification layer.
						Ui.Answer(Ui.Message("You must select one or more land use"));
						Ui.Press(form, "Accept");
						Assert.True(form.Visible);
						Ui.Press(form, "Cancel");
					});
					s.Click("MELVAVAN Case", "New");
					Assert.Null(s.Case.classifyLayer);
				});
			}
		}

		[Fact]
		public void SavedCaseOpensAgainstItsLayerOrAChosenOne()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					string file = Path.Combine(s.Dir, "case.xlu");
					s.NewCase("Forest", "Urban");
					s.Save("Save", file);
					// The saved case names its layer, and the reopen after renaming below relies
					// on that stored name.
					Assert.Contains("<s_classifyLayer>landuse</s_classifyLayer>", File.ReadAllText(file));

					// Opening while a case is open only shows a message, so the case is closed
					// before the file is picked.
					Ui.Answer(Ui.Message("MELVAVAN case already open", "OK"));
					s.Click("MELVAVAN Case", "Open");
					s.Close();
					Ui.Answer(Ui.File(file));
					s.Click("MELVAVAN Case", "Open");
					Assert.Same(s.Layer, s.Case.classifyLayer);
					Assert.Equal(file, s.Case.filename);
					s.Node("Likelihood/Urban");
					Assert.True(s.Host.DockArea.Visible);

					s.Close();
					// After the rename the stored name no longer matches: No opens the case
					// without a layer, while Yes lists the map's layers (here only renamed), and
					// the choice sets both the layer and s_classifyLayer.
					s.Layer.Name = "renamed";
					Ui.Answer(Ui.File(file), Ui.Message("Classification layer 'landuse' not found", "No"));
					s.Click("MELVAVAN Case", "Open");
					Assert.Null(s.Case.classifyLayer);
					Ui.Answer(Ui.File(file), Ui.Message("Classification layer 'landuse' not found", "Yes"), list =>
					{
						Assert.Equal(new object[] { "renamed" }, new System.Collections.ArrayList(((ListBox)Ui.All(list).Find(c => c is ListBox)).Items).ToArray());
						Ui.Press(list, "OK");
					});
					s.Click("MELVAVAN Case", "Open");
					Assert.Same(s.Layer, s.Case.classifyLayer);
					Assert.Equal("renamed", s.Case.s_classifyLayer);
				});
			}
		}

		[Fact]
		public void CloseEmptiesTheTreeAndDropsTheCase()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					// Cancel on the save prompt keeps the case, and Yes followed by cancelling the
					// save dialog keeps it too; only the session's Close then drops the case,
					// empties the tree and hides the dock area.
					Ui.Answer(Ui.Message("Do you want to save current case", "Cancel"));
					s.Click("MELVAVAN Case", "Close");
					Assert.NotNull(s.Case);
					Ui.Answer(Ui.Message("Do you want to save current case", "Yes"), dialog => Ui.Press(dialog, "Cancel"));
					s.Click("MELVAVAN Case", "Close");
					Assert.NotEmpty(s.Tree.Nodes);
					s.Close();
					Assert.Null(s.Case);
					Assert.Empty(s.Tree.Nodes);
					Assert.False(s.Host.DockArea.Visible);
				});
			}
		}

		[Fact]
		public void SaveAsAsksForTheFileEachTime()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					string first = Path.Combine(s.Dir, "first.xlu"), second = Path.Combine(s.Dir, "second.xlu");
					s.NewCase("Forest");
					// Save As shows the file dialog each time, even once the case has a file name,
					// and the first file stays on disk.
					s.Save("Save As", first);
					s.Save("Save As", second);
					Assert.Equal(second, s.Case.filename);
					Assert.True(File.Exists(first));
					Assert.Contains("<string>Forest</string>", File.ReadAllText(second));
					// Once the case has a file name, a plain Save is answered only with this
					// prompt about the network file.
					Ui.Answer(Ui.Message("save network file", "No"));
					s.Click("MELVAVAN Case", "Save");
				});
			}
		}

		[Fact]
		public void OptionsChangeTheDefaultSchemesAndClearTables()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest");
					// With no table open, choosing the five-point labels sets both defaults
					// without any prompt.
					s.Options(form =>
					{
						Ui.Press(form, "Very Low, Low, Medium, High, Very High");
						Ui.Press(form, "Excellent, Good, Fair, Poor, Very Poor");
						Ui.Press(form, "OK");
					});
					Assert.Equal("Default-Ascii-5pt", s.Case.defaultScheme);
					Assert.Equal("Default-Management-5pt", s.Case.defaultMngtScheme);

					// With every table open, each change asks first: No keeps Default-Ascii-5pt,
					// while Yes switches to Default-Management and clears the Management tables
					// but leaves Risk.
					s.OpenAllTables();
					s.Options(form =>
					{
						Ui.Answer(Ui.Message("will clear classifications", "No"));
						Ui.Press(form, "Low, Medium, High");
						Ui.Answer(Ui.Message("will clear classifications", "Yes"));
						Ui.Press(form, "Good, Fair, Poor");
						Ui.Press(form, "OK");
					});
					Assert.Equal("Default-Ascii-5pt", s.Case.defaultScheme);
					Assert.Equal("Default-Management", s.Case.defaultMngtScheme);
					Assert.Null(s.Node("Management/Forest").Tag);
					Assert.NotNull(s.Node("Risk").Tag);

					// Yes on both prompts resets the likelihood scheme and clears Risk as well,
					// and choosing Netica Network sets the network file to Assets.dne.
					s.Options(form =>
					{
						Ui.Answer(Ui.Message("will clear classifications", "Yes"));
						Ui.Press(form, "Low, Medium, High");
						Ui.Answer(Ui.Message("will clear Asset Value", "Yes"));
						Ui.Press(form, "Netica Network");
						Ui.Press(form, "OK");
					});
					Assert.Equal("Default-Ascii", s.Case.defaultScheme);
					Assert.Null(s.Node("Risk").Tag);
					Assert.Equal("Assets.dne", s.Case.fileNetwork);
				});
			}
		}

		[Fact]
		public void LandUsesAreAddedAndRemoved()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest", "Urban");
					s.NetworkAssets();
					// After the table form is cancelled, the node's Tag holds a MELVAVANAssets
					// whose rows must follow the land-use edits below.
					Ui.Answer(form => Ui.Press(form, "Cancel"));
					s.TreeMenu("Asset_Value", "Table...");
					MELVAVANAssets assets = (MELVAVANAssets)s.Node("Asset_Value").Tag;
					Ui.Answer(form =>
					{
						ListBox chosen = Ui.Find<ListBox>(form, "lboxAttr");
						Assert.Equal(new object[] { "Forest", "Urban" }, new System.Collections.ArrayList(chosen.Items).ToArray());
						chosen.SelectedItem = "Forest";
						// Removing Forest and adding Pasture puts Pasture last, so every list
						// shifts: the case's attributes, the Management and Likelihood children,
						// and the first cell of each asset row.
						Ui.Press(form, "btnDel");
						Ui.Find<ListBox>(form, "lboxChoice").SelectedItems.Add("Pasture");
						Ui.Press(form, "Add");
						Ui.Press(form, "Accept");
					});
					s.TreeMenu("Likelihood", "Land uses ...");
					Assert.Equal(new string[] { "Urban", "Pasture" }, s.Case.classifyAttributes);
					Assert.Equal("Pasture", s.Node("Management").Nodes[1].Text);
					Assert.Equal("Urban", s.Node("Likelihood").Nodes[0].Text);
					Assert.Equal(2, s.Node("Likelihood").Nodes.Count);
					Assert.Equal("Urban", assets.dataEcon[0][0]);
					Assert.Equal("Pasture", assets.dataSocial[1][0]);
					Assert.Equal(2, assets.dataEnviro.Length);
				});
			}
		}

		[Fact]
		public void LandUsesAreNeverDoubledAndUnknownOnesAreNotRemoved()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.NewCase("Forest", "Urban");
					s.NetworkAssets();
					// Built by hand and placed in the Tag so that the case's land-use calls reach
					// it; the calls below repeat an existing land use or remove an unknown one,
					// and must change nothing.
					MELVAVANAssets assets = new MELVAVANAssets();
					Assert.True(assets.Init(s.Case, "LandUse", s.Case.classifyAttributes));
					s.Node("Asset_Value").Tag = assets;
					s.Case.AppendLandUse("Urban");
					assets.AppendLandUse("Forest");
					s.Case.RemoveLandUse("Pasture");
					assets.RemoveLandUse("Pasture");
					Assert.Equal(new string[] { "Forest", "Urban" }, s.Case.classifyAttributes);
					Assert.Equal(2, s.Node("Management").Nodes.Count);
					Assert.Equal(2, assets.dataEcon.Length);
					s.Case.AppendLandUse("Pasture");
					Assert.Equal(3, assets.dataSocial.Length);
					// Adding a land use must leave the economic categories as they were.
					Assert.Equal(new string[] { "Land_Value", "Production" }, assets.catEcon);
					s.Case.RemoveLandUse("Forest");
					// Removing Forest through the case also drops its asset row, so Urban moves up
					// to the first row.
					Assert.Equal(new string[] { "Urban", "Pasture" }, new string[] { assets.dataEnviro[0][0], assets.dataEnviro[1][0] });
					Assert.Equal("Pasture", s.Node("Likelihood").Nodes[1].Text);
				});
			}
		}
	}
}
