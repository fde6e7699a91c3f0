// Stand-in for the host's ESRI.ArcGIS.GeoprocessingUI namespace: the toolbox extension, which
// the host program provides.
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.GeoprocessingUI
{
	public interface IArcToolbox
	{
		IGPTool GetToolbyNameString(string name);
	}

	public interface IArcToolboxExtension
	{
		IArcToolbox ArcToolbox { get; }
	}
}
