using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;

namespace MELVAVAN
{
	/// <summary>
	/// Represents a MELVAVAN
	/// </summary>
	public class MELVAVANStore
	{
        public MELVAVANStore() { }
        # region methods

        /// <summary>
        /// method to serialize a MELVAVAN
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="lc"></param>
        public void Serialize(string filename, MELVAVANClass lc)
        {
            TextWriter sw = new StreamWriter(filename);

            // XmlSerializer has to be told every concrete type that may appear behind a base-typed
            // member, or serialization throws on the first one it does not know.
            Type[] extraTypes = { 
                                typeof(MELVAVANScheme),
                                typeof(MELVAVANSchemeDiscrete), 
                                typeof(MELVAVANSchemeRange), 
                                typeof(MELVAVANAttr),
                                typeof(MELVAVANDerivedAttr), 
                                typeof(MELVAVANConstPercent),
                                typeof(MELVAVANAttrPercent),
                                typeof(TreeNodeData),
                                typeof(TreeViewData),
                                typeof(MELVAVANTableClassify),
                                typeof(MELVAVANAssets) };
            XmlSerializer xmls = new XmlSerializer(typeof(MELVAVANClass), extraTypes);
            // The file is closed even when Serialize throws.
            try { xmls.Serialize(sw, lc); }
            finally { sw.Close(); }
        }

        // get an instance of a MELVAVAN from file -///////////////////////////////////////////
        // from an XML file with path and given file name
        public MELVAVANClass Deserialize(string filename)
        {
            // This list must match the one in Serialize, or a model written with one derived type
            // cannot be read back.
            Type[] extraTypes = { 
                                typeof(MELVAVANScheme),
                                typeof(MELVAVANSchemeDiscrete), 
                                typeof(MELVAVANSchemeRange), 
                                typeof(MELVAVANAttr),
                                typeof(MELVAVANDerivedAttr), 
                                typeof(MELVAVANConstPercent), 
                                typeof(MELVAVANAttrPercent),
                                typeof(TreeNodeData),
                                typeof(TreeViewData),
                                typeof(MELVAVANTableClassify),
                                typeof(MELVAVANAssets) };
            XmlSerializer xmls = new XmlSerializer(typeof(MELVAVANClass), extraTypes);

            StreamReader reader = new StreamReader(filename);
            string readFromFile = reader.ReadToEnd();
            reader.Close();
            // Older files name the attribute type "MELVAVANAttrLU"; renaming it to "MELVAVANConstPercent"
            // lets them load against the current extraTypes list. The text is replaced anywhere it
            // occurs, including inside attribute values.
            string replacedString = readFromFile.Replace("MELVAVANAttrLU", "MELVAVANConstPercent"); //backward compatibility with < v0.8
            Encoding utf8 = Encoding.UTF8;
            // The whole file is read as a string so the rename can be applied, then turned back
            // into UTF-8 bytes for the serializer.
            MemoryStream memoryStream = new MemoryStream(utf8.GetBytes(replacedString));

            return (MELVAVANClass)xmls.Deserialize(memoryStream);
        }
        # endregion

        #region methods for assets
        /// <summary>
        /// Assets saved here have their own root element, so only Deserialize_Assets can read them
        /// back, not Deserialize.
        /// </summary>
        public void Serialize(string filename, ref MELVAVANAssets assets)
        {
            TextWriter sw = new StreamWriter(filename);
            XmlSerializer xmls = new XmlSerializer(typeof(MELVAVANAssets));
            try { xmls.Serialize(sw, assets); }
            finally { sw.Close(); }
        }

        public MELVAVANAssets Deserialize_Assets(string filename)
        {
            XmlSerializer xmls = new XmlSerializer(typeof(MELVAVANAssets));
            FileStream fs = new FileStream(filename, FileMode.Open);
            try { return (MELVAVANAssets)xmls.Deserialize(fs); }
            finally { fs.Close(); }
        }
        #endregion
    }
}
