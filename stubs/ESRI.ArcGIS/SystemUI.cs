// Stand-in for the host's ESRI.ArcGIS.SystemUI namespace: the command, menu and toolbar
// definitions the add-in implements and the host reads.
namespace ESRI.ArcGIS.SystemUI
{
	public interface ICommand
	{
		int Bitmap { get; }
		string Caption { get; }
		string Category { get; }
		bool Checked { get; }
		bool Enabled { get; }
		int HelpContextID { get; }
		string HelpFile { get; }
		string Message { get; }
		string Name { get; }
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
		string Name { get; }
		int ItemCount { get; }
		void GetItemInfo(int pos, IItemDef itemDef);
	}

	public interface IToolBarDef
	{
		string Caption { get; }
		string Name { get; }
		int ItemCount { get; }
		void GetItemInfo(int pos, IItemDef itemDef);
	}
}
