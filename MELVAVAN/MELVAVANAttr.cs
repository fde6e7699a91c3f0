/*
 * Base attribute of the classification. Name, source field and scheme are saved with the model,
 * while the Netica node, the table and the resolved field index exist only at run time and are
 * filled by Initialise. Subclasses override Initialise and StartProbabilities to change where
 * values come from.
 */
using System;
using System.Windows.Forms;

namespace MELVAVAN
{
	public class MELVAVANAttr
	{
		public string name;
		public string field;
		public string scheme;
		
		// non-serialized...
		[System.Xml.Serialization.XmlIgnore()]
		public Netica.BNode cl_bn;
		[System.Xml.Serialization.XmlIgnore()]
		public ESRI.ArcGIS.Geodatabase.ITable cl_tab;
		[System.Xml.Serialization.XmlIgnore()]
		public int cl_fld;


		/// <summary>
		/// Returns false with a reason in message for a blank name or one containing a space, '.'
		/// or '-'; on success message is set to empty.
		/// </summary>
		public bool ValidName(string name, ref string message)
		{
			if(name == "")
			{
				message = "Names cannot be blank...";
				return false;
			}

			if(name.IndexOf(" ") != -1) 
			{ 
				message = "Names cannot have spaces...";
				return false;
			}
			if(name.IndexOf(".") != -1) 
			{
				message = "Names cannot contain '.'...";
				return false;
			}
			if(name.IndexOf("-") != -1) 
			{
				message = "Names cannot contain '-'...";
				return false;
			}
			
			message = "";
			return true;
		}

		public virtual float[] StartProbabilities(MELVAVANScheme sh)
		{
			// Uniform prior over the scheme's states, e.g. 4 states give 0.25 each.
			float[] deflt = new float[sh.countStates];

			// Default to uninformative prior...
			for(int i=0; i<sh.countStates; i++)
				deflt[i] = 1f/sh.countStates;

			return deflt;
		}

		public virtual void Initialise(Netica.BNode bn, ESRI.ArcGIS.Geodatabase.ITable tab)
		{
			this.cl_bn = bn;
			this.cl_tab = tab;
			// Resolves the column name to its index in tab once, so later reads can use cl_fld.
			this.cl_fld = tab.FindField(field);
		}



	}
}
