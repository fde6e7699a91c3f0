// Stand-in for the host's ESRI.ArcGIS.ArcMapUI namespace: the map document and its events.
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;

namespace ESRI.ArcGIS.ArcMapUI
{
	public delegate void IDocumentEvents_NewDocumentEventHandler();
	public delegate void IDocumentEvents_OpenDocumentEventHandler();

	public interface IDocumentEvents_Event
	{
		event IDocumentEvents_NewDocumentEventHandler NewDocument;
		event IDocumentEvents_OpenDocumentEventHandler OpenDocument;
	}

	public interface IMxDocument
	{
		IActiveView ActiveView { get; }
	}

	public interface MxDocument : IMxDocument, IDocument, IDocumentEvents_Event
	{
	}

	/// <summary>
	/// A document with one map, which is also its active view.
	/// </summary>
	public class MxDocumentClass : MxDocument
	{
		private MapClass m_map = new MapClass();

		public event IDocumentEvents_NewDocumentEventHandler NewDocument;
		public event IDocumentEvents_OpenDocumentEventHandler OpenDocument;

		public IActiveView ActiveView
		{
			get { return m_map; }
		}
	}
}
