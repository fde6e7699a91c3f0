// Stand-in for the host's ESRI.ArcGIS.SystemUI namespace: the command, menu and toolbar
// definitions the add-in implements and the host reads.
namespace ESRI.ArcGIS.SystemUI
{
	public interface ICommand
	{
		string Caption { get; }
		bool Enabled { get; }
		string Tooltip { get; }
		void OnClick();
		void OnCreate(object hook);
	}

	public interface IItemDef
	{
		string ID { get; set; }
		bool Group { get; set; }
	}

	public interface IMenuDef
	{
		string Caption { get; }
		int ItemCount { get; }
		void GetItemInfo(int pos, IItemDef itemDef);
	}

	public interface IToolBarDef
	{
		int ItemCount { get; }
		void GetItemInfo(int pos, IItemDef itemDef);
	}
}
