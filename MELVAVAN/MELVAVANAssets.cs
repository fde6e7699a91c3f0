/*
 * Holds per-land-use ratings for three asset themes (economic, environmental and social) as
 * parallel jagged string arrays, plus one influence row and one weight per theme. Init ties the
 * object to the model's classify layer and a field, fetches the three themes' category names once
 * through the model, and builds one empty row per field value. The arrays are turned into
 * DataTables for editing and read back from the edited tables by UpdateTables. AppendLandUse and
 * RemoveLandUse add or drop a row in all three themes together, and the Valid methods report
 * whether every cell has been filled.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using ESRI.ArcGIS.Carto;

namespace MELVAVAN
{
    /// <summary>
    /// Economic, environmental and social asset ratings per land use.
    /// </summary>
    public class MELVAVANAssets
    {
        public MELVAVANAssets()
        {
            layerName = fieldName = "";
            fieldValues = null;
            catEcon = catEnviro = catSocial = null;
            ranks = new string[5] { "None", "Weak", "Medium", "Strong", "Very strong" };
        }

        /// <summary>
        /// Returns false when the model cannot supply categories or the layer has no field named
        /// fldname. When the field is missing, the categories and defaults set just before the
        /// check stay in place.
        /// </summary>
        public bool Init(MELVAVANClass melvavan, string fldname, string[] vals)
        {
            IFeatureLayer flayer = melvavan.classifyLayer;
            layerName = flayer.Name;
            fieldName = fldname;
            fieldValues = vals;
            // Only the first Init fetches categories and sets influences and weights to Medium.
            // Later calls keep them and rebuild only the data rows.
            if (catEcon == null)
            {
                if (!melvavan.QueryAssettsBNet(melvavan.classifyAttributes[0], ref catEcon, ref catEnviro, ref catSocial)) return false;
                // Influence rows have one slot more than there are categories: slot 0 holds the
                // label Influence under the Land use column, then one Medium per category. With 3
                // categories the row is Influence, Medium, Medium, Medium.
                inflEcon = new string[catEcon.Length + 1];
                inflEcon[0] = "Influence";
                for (int i = 0; i < catEcon.Length; i++) inflEcon[i + 1] = "Medium";
                inflEnviro = new string[catEnviro.Length + 1];
                inflEnviro[0] = "Influence";
                for (int i = 0; i < catEnviro.Length; i++) inflEnviro[i + 1] = "Medium"; ;
                inflSocial = new string[catSocial.Length + 1];
                inflSocial[0] = "Influence";
                for (int i = 0; i < catSocial.Length; i++) inflSocial[i + 1] = "Medium"; ;
                wghtEnviro = "Medium";
                wghtEcon = "Medium";
                wghtSocial = "Medium";
            }
 
            int field_index = flayer.FeatureClass.FindField(fldname);
            if (field_index == -1) return false;

            // Rows are rebuilt from vals, so ratings entered for an earlier field are dropped.
            // Each row is the land-use value followed by one null cell per category, so a fresh
            // row fails ValidDataValues until every cell is filled.
            dataEcon = new string[vals.Length][];
            dataEnviro = new string[vals.Length][];
            dataSocial = new string[vals.Length][];
            for (int i = 0; i < vals.Length; i++)
            {
                dataEcon[i] = new string[catEcon.Length + 1];
                dataEnviro[i] = new string[catEnviro.Length + 1];
                dataSocial[i] = new string[catSocial.Length + 1];
                dataEcon[i][0] = vals[i];
                dataEnviro[i][0] = vals[i];
                dataSocial[i][0] = vals[i];
            }

            return true;
        }

        /// <summary>
        /// Returns false if any data cell or influence slot is null, including the land-use name in
        /// slot 0 of each row.
        /// </summary>
        private bool ValidDataValues(string[][] data, string[] infl)
        {
            for (int i = 0; i < data.Length; i++)
            {
                for (int j = 0; j < data[i].Length; j++)
                {
                    if (data[i][j] == null) return false;
                }
            }
            for (int i = 0; i < infl.Length; i++)
            {
                if (infl[i] == null) return false;
            }
            return true;
        }

        public bool ValidEconValues()
        {
            return ValidDataValues(dataEcon, inflEcon);
        }

        public bool ValidEnviroValues()
        {
            return ValidDataValues(dataEnviro, inflEnviro);
        }

        public bool ValidSocialValues()
        {
            return ValidDataValues(dataSocial, inflSocial);
        }

        /// <summary>
        /// Presence is checked in dataEcon only, and each theme array then shrinks by exactly one
        /// row, so the name is expected exactly once in each of the three arrays. An unknown name
        /// leaves all three arrays untouched.
        /// </summary>
        public void RemoveLandUse(string name)
        {
            bool found = false;
            for (int i = 0; i < dataEcon.Length; i++)
            {
                if (dataEcon[i][0] == name) found = true;
            }
            if (!found) return;

            int dk = 0;
            string[][] dataNEcon = new string[dataEcon.Length - 1][];
            for (int i = 0; i < dataEcon.Length; i++)
            {
                if (dataEcon[i][0] != name) dataNEcon[dk++] = dataEcon[i];
            }
            this.dataEcon = dataNEcon;

            dk = 0;
            string[][] dataNEnviro = new string[dataEnviro.Length - 1][];
            for (int i = 0; i < dataEnviro.Length; i++)
            {
                if (dataEnviro[i][0] != name) dataNEnviro[dk++] = dataEnviro[i];
            }
            this.dataEnviro = dataNEnviro;

            dk = 0;
            string[][] dataNSocial = new string[dataSocial.Length - 1][];
            for (int i = 0; i < dataSocial.Length; i++)
            {
                if (dataSocial[i][0] != name) dataNSocial[dk++] = dataSocial[i];
            }
            this.dataSocial = dataNSocial;
        }

        /// <summary>
        /// Does nothing if dataEcon already lists the name. Otherwise it appends to each theme a
        /// row sized to the current categories, with empty rating cells. The loop variable i ends
        /// at the old length, which is the new last index.
        /// </summary>
        public void AppendLandUse(string name)
        {
            int i;
            for (i = 0; i < dataEcon.Length; i++)
            {
                if (dataEcon[i][0] == name) return;
            }

            string[][] dataNEcon = new string[dataEcon.Length + 1][];
            for (i = 0; i < dataEcon.Length; i++)
            {
                dataNEcon[i] = dataEcon[i];
            }
            dataNEcon[i] = new string[catEcon.Length + 1];
            dataNEcon[i][0] = name;
            this.dataEcon = dataNEcon;

            string[][] dataNEnviro = new string[dataEnviro.Length + 1][];
            for (i = 0; i < dataEnviro.Length; i++)
            {
                dataNEnviro[i] = dataEnviro[i];
            }
            dataNEnviro[i] = new string[catEnviro.Length + 1];
            dataNEnviro[i][0] = name;
            this.dataEnviro = dataNEnviro;

            string[][] dataNSocial = new string[dataSocial.Length + 1][];
            for (i = 0; i < dataSocial.Length; i++)
            {
                dataNSocial[i] = dataSocial[i];
            }
            dataNSocial[i] = new string[catSocial.Length + 1];
            dataNSocial[i][0] = name;
            this.dataSocial = dataNSocial;
        }

        public DataTable PopulateEconomicTable()
        {
            return PopulateTable(catEcon, inflEcon, dataEcon);
        }

        public DataTable PopulateEnvironmentalTable()
        {
            return PopulateTable(catEnviro, inflEnviro, dataEnviro);
        }

        public DataTable PopulateSocialTable()
        {
            return PopulateTable(catSocial, inflSocial, dataSocial);
        }

        /// <summary>
        /// Column 0 is Land use, followed by one string column per category. Row 0 is the influence
        /// row, whose Influence label sits in the Land use column, and one row per land use follows
        /// it. Each array passed to Rows.Add supplies one value per column, in order.
        /// </summary>
        private DataTable PopulateTable(string[] cats, string[] infl, string[][] data)
        {
            DataTable dt = new DataTable();
            DataColumn dc = new DataColumn("Land use", System.Type.GetType("System.String"));
            dc.ReadOnly = true;
            dt.Columns.Add(dc);
            for (int i = 0; i < cats.Length; i++)
            {
                dc = new DataColumn(cats[i], System.Type.GetType("System.String"));
                dc.ReadOnly = true;
                dt.Columns.Add(dc);
            }

            dt.Rows.Add(infl);
            for (int i = 0; i < data.Length; i++)
            {
                dt.Rows.Add(data[i]);
            }
            return dt;
        }

        /// <summary>
        /// Reverses PopulateTable: category names come from columns 1 onward, row 0 becomes the
        /// influence array and the remaining rows become the data. The table must therefore keep
        /// its influence row first. Categories are replaced too, so they follow whatever columns
        /// the table holds.
        /// </summary>
        private void FromTable(DataTable dt, ref string[] cats, ref string[] infl, ref string[][] data)
        {
            cats = new string[dt.Columns.Count - 1];
            for (int i = 1; i < dt.Columns.Count; i++)
            {
                cats[i - 1] = dt.Columns[i].ColumnName;
            }
            infl = new string[dt.Columns.Count];
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // A direct cast is used here, so a DBNull cell throws; data cells below are read
                // with "as string", which keeps an unfilled cell null for the validity checks.
                infl[i] = (string)dt.Rows[0][i];
            }
            data = new string[dt.Rows.Count - 1][];
            for (int i = 0; i < dt.Rows.Count - 1; i++)
            {
                data[i] = new string[dt.Columns.Count];
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    data[i][j] = dt.Rows[i + 1][j] as string;
                }
            }
        }

        /// <summary>
        /// Each edited table is read back into its own theme, replacing that theme's category,
        /// influence and data arrays.
        /// </summary>
        public void UpdateTables(DataTable dtEcon, DataTable dtEnviro, DataTable dtSocial)
        {
            FromTable(dtEcon, ref catEcon, ref inflEcon, ref dataEcon);
            FromTable(dtEnviro, ref catEnviro, ref inflEnviro, ref dataEnviro);
            FromTable(dtSocial, ref catSocial, ref inflSocial, ref dataSocial);
        }


        /// <summary>
        /// The public fields form the XML-serialized state, and slot 0 of each data row holds the
        /// land-use name.
        /// </summary>
        public string layerName;
        public string fieldName;
        public string[] fieldValues;
        public string[] catEcon, catEnviro, catSocial;
        public string[] inflEcon, inflEnviro, inflSocial;
        public string[][] dataEcon, dataEnviro, dataSocial;
        /// <summary>
        /// Theme weights, set to Medium by the first Init.
        /// </summary>
        public string wghtEcon, wghtEnviro, wghtSocial;

        /// <summary>
        /// Excluded from XML, so after loading, the labels come from the constructor.
        /// </summary>
        [XmlIgnore]
        public string[] ranks;
    }
}
