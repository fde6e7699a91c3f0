/*
 * Builds a case by hand with a range scheme, an attribute variable and a classification table,
 * writes it to a file with MELVAVANStore, and reads it back into a new MELVAVANClass. It then
 * rebuilds the layer and tree and checks each part. SerializePrepare runs before Serialize.
 * DeseralizeGetLayer feeds DeserializeUpdate, which fills the given TreeView.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace MELVAVAN.Tests
{
	public class StoreTests
	{
		[Fact]
		public void CaseWithSchemesAttributesAndTableSurvivesSaveAndLoad()
		{
			using (Session s = new Session())
			{
				Ui.Run(() =>
				{
					s.Ext.CheckMELVAVAN();
					s.Ext.NewCase(s.Layer, IFieldOf(s, "LandUse"), new string[] { "Forest", "Urban" });
					// A value of 30 lies above the 10 entry and up to the 45 one, and the check
					// below expects it to read as Steep.
					MELVAVANSchemeRange slope = new MELVAVANSchemeRange();
					slope.name = "Slope";
					slope.MinVal = 0;
					slope.addState("Flat", 0x00FF00);
					slope.addState("Steep", 0x0000FF);
					slope.addEntry(10.0, "Flat");
					slope.addEntry(45.0, "Steep");
					s.Case.schemes.Add(slope);
					MELVAVANAttr attr = new MELVAVANAttr();
					attr.name = "Slope";
					attr.field = "Slope";
					attr.scheme = "Slope";
					TreeNode susc = s.Node("Susceptibility");
					susc.Nodes.Add(new TreeNode("Slope") { Tag = attr });
					// With one parent, row 1 of data is the second Slope state, Steep, and column
					// 1 holds its outcome.
					susc.Tag = new MELVAVANTableClassify(new string[] { "Slope", "Susceptibility" }, new MELVAVANScheme[] { slope }, new object[] { "Low", "Moderate", "High" }, false);
					((MELVAVANTableClassify)susc.Tag).data[1][1] = "High";

					string file = Path.Combine(s.Dir, "case.xlu");
					s.Case.SerializePrepare();
					new MELVAVANStore().Serialize(file, s.Case);
					MELVAVANClass back = new MELVAVANStore().Deserialize(file);
					TreeView tree = new TreeView();
					ESRI.ArcGIS.Framework.IApplication app = s.Host;
					// The host is copied to a local because a property cannot be passed by ref.
					Assert.True(back.DeserializeUpdate(back.DeseralizeGetLayer(ref app), tree));

					MELVAVANSchemeRange slopeBack = (MELVAVANSchemeRange)back.GetScheme("Slope");
					Assert.Equal(new object[] { "Flat", "Steep" }, slopeBack.States.ToArray());
					Assert.Equal("Steep", slopeBack.LabelOf(30.0));
					Assert.Equal(new string[] { "Forest", "Urban" }, back.classifyAttributes);
					TreeNode suscBack = tree.Nodes[0];
					Assert.Equal("Slope", ((MELVAVANAttr)suscBack.Nodes[0].Tag).field);
					Assert.Equal("High", ((MELVAVANTableClassify)suscBack.Tag).data[1][1]);
					// The second root's second child is the second land use given to NewCase.
					Assert.Equal("Urban", tree.Nodes[1].Nodes[1].Text);
				});
			}
		}

		private static ESRI.ArcGIS.Geodatabase.IField IFieldOf(Session s, string name)
		{
			return s.Layer.FeatureClass.Fields.get_Field(s.Layer.FeatureClass.FindField(name));
		}
	}
}
