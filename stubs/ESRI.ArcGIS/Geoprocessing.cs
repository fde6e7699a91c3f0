// Stand-in for the host's ESRI.ArcGIS.Geoprocessing namespace: tools, their parameters and
// values, and the environment, cancel tracker and message classes that the add-in creates.
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geoprocessing
{
	public interface IGPValue
	{
		string GetAsText();
	}

	public class GPValueClass : IGPValue
	{
		private string m_text;

		public GPValueClass(string text)
		{
			m_text = text;
		}

		public string GetAsText()
		{
			return m_text;
		}
	}

	public interface IGPDataType
	{
		IGPValue CreateValue(string text);
	}

	public interface IGPFeatureLayerType : IGPDataType { }
	public interface IGPLongType : IGPDataType { }
	public interface IGPStringType : IGPDataType { }
	public interface IGPDoubleType : IGPDataType { }

	public class GPFeatureLayerTypeClass : IGPFeatureLayerType
	{
		public IGPValue CreateValue(string text) { return new GPValueClass(text); }
	}

	public class GPLongTypeClass : IGPLongType
	{
		public IGPValue CreateValue(string text) { return new GPValueClass(int.Parse(text).ToString()); }
	}

	public class GPStringTypeClass : IGPStringType
	{
		public IGPValue CreateValue(string text) { return new GPValueClass(text); }
	}

	public class GPDoubleTypeClass : IGPDoubleType
	{
		public IGPValue CreateValue(string text)
		{
			return new GPValueClass(text == "" ? "" : double.Parse(text, System.Globalization.CultureInfo.InvariantCulture).ToString("R", System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	public enum esriGPParameterDirection
	{
		esriGPParameterDirectionInput = 0,
		esriGPParameterDirectionOutput = 1
	}

	public interface IGPParameter
	{
		IGPDataType DataType { get; }
		esriGPParameterDirection Direction { get; }
		IGPValue Value { get; }
	}

	public interface IGPParameterEdit
	{
		IGPValue Value { get; set; }
	}

	public class GPParameterClass : IGPParameter, IGPParameterEdit
	{
		public IGPDataType DataType { get; set; }
		public esriGPParameterDirection Direction { get; set; }
		public IGPValue Value { get; set; }
	}

	public interface IGPEnvironmentManager { }
	/// <summary>
	/// Holds no environment settings, unlike ArcObjects, where the manager carries the workspace,
	/// extent and other environments to tools.
	/// </summary>
	public class GPEnvironmentManagerClass : IGPEnvironmentManager { }

	public interface IGPMessages { }
	/// <summary>
	/// Collects no messages, unlike ArcObjects, where a tool's messages are added to it.
	/// </summary>
	public class GPMessagesClass : IGPMessages { }

	public interface IGPTool
	{
		IArray ParameterInfo { get; }
		void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message);
	}
}
