// Stand-in for the host's toolbox extension, holding one geoprocessing tool with the signature
// the add-in accepts: ShapeArea <Feature_Layer> <Long> <Double>.
using System;
using System.Globalization;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.GeoprocessingUI;

namespace GisHost
{
	internal class Toolbox : IExtension, IArcToolboxExtension, IArcToolbox
	{
		private ShapeAreaTool m_tool;

		public Toolbox(IMap map)
		{
			m_tool = new ShapeAreaTool(map);
		}

		public void Startup(ref object initializationData)
		{
		}

		public void Shutdown()
		{
		}

		public IArcToolbox ArcToolbox
		{
			get { return this; }
		}

		public IGPTool GetToolbyNameString(string name)
		{
			// Only the name ShapeArea is known to this stub, and any other name throws; the host's
			// real toolbox holds the system tools as well, each found by its own name.
			if (name != "ShapeArea") throw new ArgumentException("No tool named " + name);
			return m_tool;
		}
	}

	/// <summary>
	/// Returns the Shape_Area value of the feature with the given object id in the named layer,
	/// empty where the layer has no such field or feature.
	/// </summary>
	internal class ShapeAreaTool : IGPTool
	{
		private IMap m_map;

		public ShapeAreaTool(IMap map)
		{
			m_map = map;
		}

		public IArray ParameterInfo
		{
			get
			{
				IArray parameters = new ArrayClass();
				parameters.Add(NewParameter(new GPFeatureLayerTypeClass(), esriGPParameterDirection.esriGPParameterDirectionInput));
				parameters.Add(NewParameter(new GPLongTypeClass(), esriGPParameterDirection.esriGPParameterDirectionInput));
				parameters.Add(NewParameter(new GPDoubleTypeClass(), esriGPParameterDirection.esriGPParameterDirectionOutput));
				return parameters;
			}
		}

		private static GPParameterClass NewParameter(IGPDataType type, esriGPParameterDirection direction)
		{
			GPParameterClass parameter = new GPParameterClass();
			parameter.DataType = type;
			parameter.Direction = direction;
			return parameter;
		}

		public void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
		{
			string layerName = ((IGPParameter)paramvalues.get_Element(0)).Value.GetAsText();
			int oid = int.Parse(((IGPParameter)paramvalues.get_Element(1)).Value.GetAsText());
			IGPParameter area = (IGPParameter)paramvalues.get_Element(2);
			string text = "";
			for (int i = 0; i < m_map.LayerCount; i++)
			{
				IFeatureLayer layer = m_map.get_Layer(i) as IFeatureLayer;
				if (layer == null || layer.Name != layerName) continue;
				int field = layer.FeatureClass.FindField("Shape_Area");
				if (field == -1) break;
				ICursor cursor = layer.FeatureClass.Search(null, true);
				for (IRow row = cursor.NextRow(); row != null; row = cursor.NextRow())
					if (row.OID == oid) text = Convert.ToString(row.get_Value(field), CultureInfo.InvariantCulture);
				break;
			}
			((IGPParameterEdit)area).Value = area.DataType.CreateValue(text);
		}
	}
}
