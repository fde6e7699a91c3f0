/*
 * Three attribute kinds built on MELVAVANAttr that differ in how Initialise binds to the table. A
 * derived attribute and a constant-percentage attribute keep no single field index. A percentage
 * attribute resolves one field per state.
 */
namespace MELVAVAN
{
	public class MELVAVANDerivedAttr : MELVAVANAttr
	{
		public string toolname;
	
		public override void Initialise(Netica.BNode bn, ESRI.ArcGIS.Geodatabase.ITable tab)
		{
			this.cl_bn = bn;
			this.cl_tab = tab;
			this.cl_fld = -1;
		}

	}

	public class MELVAVANConstPercent : MELVAVANAttr
	{
		public int[] percent;
		
		public override float[] StartProbabilities(MELVAVANScheme sh)
		{
			// Normalise Probabilities (should already be normalised)
			float sum = 0;
			// Scales the stored integer percentages by their sum, e.g. 20, 30, 50 give 0.2, 0.3,
			// 0.5 and 1, 1, 2 give 0.25, 0.25, 0.5; only the first countStates entries are used.
			for(int i=0; i < sh.countStates; i++ )
				sum += this.percent[i];

			float[] deflt = new float[sh.countStates];
			for(int i=0; i < sh.countStates; i++ )
				deflt[i] = this.percent[i] / sum;

			return deflt;
		}

		public override void Initialise(Netica.BNode bn, ESRI.ArcGIS.Geodatabase.ITable tab)
		{
			this.cl_bn = bn;
			// Constant values need no table, so none is kept even when one is passed in.
			this.cl_tab = null;
			this.cl_fld = -1;
		}
	}

	public class MELVAVANAttrPercent : MELVAVANAttr
	{
		public string[] percentfield;
		[System.Xml.Serialization.XmlIgnore()]
		public int[] cl_pctfld;

		public override void Initialise(Netica.BNode bn, ESRI.ArcGIS.Geodatabase.ITable tab)
		{
			this.cl_bn = bn;
			this.cl_tab = tab;
			this.cl_fld = -1;
			
			// cl_pctfld[i] is the column index of percentfield[i], in the state order the form
			// saved.
			this.cl_pctfld = new int[this.percentfield.Length];
			for(int i=0; i<this.percentfield.Length; i++)
				this.cl_pctfld[i] = tab.FindField(this.percentfield[i]);
		}

		
	}
}
