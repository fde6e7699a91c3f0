// Stand-in for the host's ESRI.ArcGIS.Carto namespace: layers, the map and its active view, and
// the unique value renderer.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Carto
{
	public interface ILayer
	{
		string Name { get; set; }
	}

	public interface IFeatureLayer : ILayer
	{
		IFeatureClass FeatureClass { get; set; }
		string DataSourceType { get; }
	}

	public interface IFeatureRenderer
	{
	}

	public interface IGeoFeatureLayer : IFeatureLayer
	{
		IFeatureRenderer Renderer { get; set; }
	}

	public interface IDisplayTable
	{
		ITable DisplayTable { get; }
	}

	public class FeatureLayerClass : IGeoFeatureLayer, IDisplayTable
	{
		public string Name { get; set; }
		public IFeatureClass FeatureClass { get; set; }
		public IFeatureRenderer Renderer { get; set; }

		public string DataSourceType
		{
			// Gives a fixed text for a CSV-backed class and an empty string for any other class;
			// in ArcObjects the text describes whatever source the layer reads.
			get { return FeatureClass is CsvFeatureClass ? CsvFeatureClass.DataSourceType : ""; }
		}

		public ITable DisplayTable
		{
			get { return FeatureClass; }
		}
	}

	public interface IEnumLayer
	{
		void Reset();
		ILayer Next();
	}

	public interface IMap
	{
		int LayerCount { get; }
		ILayer get_Layer(int index);
		IEnumLayer get_Layers(UID uid, bool recursive);
		void AddLayer(ILayer layer);
		void DeleteLayer(ILayer layer);
	}

	public interface IActiveView
	{
		IMap FocusMap { get; }
	}

	/// <summary>
	/// A map whose layers are kept in drawing order, the first on top. ContentsChanged tells the
	/// host when a layer is added or deleted.
	/// </summary>
	public class MapClass : IMap, IActiveView
	{
		/// <summary>
		/// get_Layers with this UID lists only feature layers that can be drawn (IGeoFeatureLayer).
		/// </summary>
		private const string IGeoFeatureLayerUID = "{E156D7E5-22AF-11D3-9F99-00C04F6BC78E}";
		private List<ILayer> m_layers = new List<ILayer>();

		public event EventHandler ContentsChanged;

		public IMap FocusMap
		{
			get { return this; }
		}

		public int LayerCount
		{
			get { return m_layers.Count; }
		}

		public ILayer get_Layer(int index)
		{
			return m_layers[index];
		}

		public IEnumLayer get_Layers(UID uid, bool recursive)
		{
			// The recursive argument is ignored, and any other UID lists all layers; in ArcObjects
			// the UID filters by the interface it names, and recursive decides whether layers
			// inside group layers are listed.
			bool geoOnly = uid != null && string.Equals((string)uid.Value, IGeoFeatureLayerUID, StringComparison.OrdinalIgnoreCase);
			return new EnumLayer(m_layers.FindAll(l => !geoOnly || l is IGeoFeatureLayer));
		}

		public void AddLayer(ILayer layer)
		{
			m_layers.Insert(0, layer);
			if (ContentsChanged != null) ContentsChanged(this, EventArgs.Empty);
		}

		public void DeleteLayer(ILayer layer)
		{
			m_layers.Remove(layer);
			if (ContentsChanged != null) ContentsChanged(this, EventArgs.Empty);
		}

		private class EnumLayer : IEnumLayer
		{
			private List<ILayer> m_list;
			private int m_next;

			public EnumLayer(List<ILayer> list)
			{
				m_list = list;
			}

			public void Reset()
			{
				m_next = 0;
			}

			public ILayer Next()
			{
				return m_next < m_list.Count ? m_list[m_next++] : null;
			}
		}
	}

	public interface IUniqueValueRenderer : IFeatureRenderer
	{
		int FieldCount { get; set; }
		string get_Field(int index);
		void set_Field(int index, string field);
		ISymbol DefaultSymbol { get; set; }
		bool UseDefaultSymbol { get; set; }
		string ColorScheme { get; set; }
		void AddValue(string Value, string Heading, ISymbol Symbol);
		int ValueCount { get; }
		string get_Value(int index);
		string get_Label(string Value);
		void set_Label(string Value, string Label);
		ISymbol get_Symbol(string Value);
	}

	/// <summary>
	/// Keeps the fields, values, labels and symbols, so the host can show them.
	/// </summary>
	public class UniqueValueRendererClass : IUniqueValueRenderer
	{
		private string[] m_fields = new string[0];
		private List<string> m_values = new List<string>();
		private Dictionary<string, string> m_labels = new Dictionary<string, string>();
		private Dictionary<string, ISymbol> m_symbols = new Dictionary<string, ISymbol>();

		public ISymbol DefaultSymbol { get; set; }
		public bool UseDefaultSymbol { get; set; }
		public string ColorScheme { get; set; }

		public int FieldCount
		{
			get { return m_fields.Length; }
			set { Array.Resize(ref m_fields, value); }
		}

		public string get_Field(int index)
		{
			return m_fields[index];
		}

		public void set_Field(int index, string field)
		{
			m_fields[index] = field;
		}

		public void AddValue(string Value, string Heading, ISymbol Symbol)
		{
			// Heading is ignored here; in ArcObjects it places the value under that heading in the
			// legend.
			m_values.Add(Value);
			m_labels[Value] = Value;
			m_symbols[Value] = Symbol;
		}

		public int ValueCount
		{
			get { return m_values.Count; }
		}

		public string get_Value(int index)
		{
			return m_values[index];
		}

		public string get_Label(string Value)
		{
			return m_labels[Value];
		}

		public void set_Label(string Value, string Label)
		{
			m_labels[Value] = Label;
		}

		public ISymbol get_Symbol(string Value)
		{
			return m_symbols[Value];
		}
	}
}
