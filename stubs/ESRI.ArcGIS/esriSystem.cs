// Stand-in for the host's ESRI.ArcGIS.esriSystem namespace: only the types and members the
// add-in calls.
using System.Collections;

namespace ESRI.ArcGIS.esriSystem
{
	public interface UID
	{
		object Value { get; set; }
	}

	public class UIDClass : UID
	{
		public object Value { get; set; }
	}

	public enum esriExtensionState
	{
		esriESEnabled = 1
	}

	public interface IExtension
	{
		void Startup(ref object initializationData);
		void Shutdown();
	}

	public interface IExtensionConfig
	{
		esriExtensionState State { get; set; }
	}

	public interface IArray
	{
		int Count { get; }
		object get_Element(int index);
		void Add(object unk);
	}

	public class ArrayClass : IArray
	{
		private ArrayList m_items = new ArrayList();

		public int Count
		{
			get { return m_items.Count; }
		}

		public object get_Element(int index)
		{
			return m_items[index];
		}

		public void Add(object unk)
		{
			m_items.Add(unk);
		}
	}

	public interface ITrackCancel
	{
	}

	/// <summary>
	/// Has no members here; in ArcObjects it also reports and requests cancellation.
	/// </summary>
	public class CancelTrackerClass : ITrackCancel
	{
	}
}
