/*
 * Defines the top-level "MELVAVAN Case" menu for ArcMap as a fixed list of six commands. Each item
 * is given to the framework by the GUID of its command class.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Carto;

namespace MELVAVAN
{
	[Guid("D0E7F7E0-0887-43cf-A1DF-772896BB1037")]
	public class MenuCases : ESRI.ArcGIS.Framework.IRootLevelMenu, ESRI.ArcGIS.SystemUI.IMenuDef
	{
		#region COM Registration Function(s)
		[ComRegisterFunction()]
		static void RegisterFunction(string regKey)
		{			
			// MxCommandBars puts this class in the category for menus and toolbars, where the
			// commands use MxCommands instead.
			MxCommandBars.Register(regKey);
		}

		[ComUnregisterFunction()]
		static void UnregisterFunction(string regKey)
		{			
			MxCommandBars.Unregister(regKey);
		}
		#endregion

		public MenuCases()
		{
		}

		#region IMenuDef Members
		public void GetItemInfo(int pos, ESRI.ArcGIS.SystemUI.IItemDef itemDef)
		{
			// pos runs from 0 to ItemCount - 1, in the order New, Open, Close, Save, Save As, then
			// Options. Any other pos leaves itemDef unchanged.
			switch (pos)
			{
				case 0 :			
					itemDef.ID = "{ABB66AD0-C2D8-46bc-AAFD-016E799CF563}";
					break;
				case 1 :			
					itemDef.ID = "{F58118B5-3869-4160-9C8F-B3EB1B85A862}";
					break;				
				case 2 :			
					itemDef.ID = "{1D10FB74-D47F-48ad-8BCE-74C5CBC2404D}";
					break;
				case 3 :			
					itemDef.ID = "{F7ED64D3-486D-43cb-B0B4-41FC6ACC8A52}";
					break;
				case 4 :			
					itemDef.ID = "{0DD6B3D3-0C3B-4202-BA83-E803C3709C4C}";
					break;
				case 5 :			
					itemDef.ID = "{262F4048-2FE0-4041-9488-96B109FFA54A}";
					// Starts a new group at Options, setting it apart from the case commands.
					itemDef.Group = true;
					break;
				default :
					break;
			}
		}

		public string Caption
		{
			get {return "MELVAVAN Case";}
		}

		public string Name
		{
			get {return "MELVAVANMainMenu";}
		}

		public int ItemCount
		{
			// Must equal the number of positions filled in by GetItemInfo.
			get {return 6;}
		}
		#endregion
	}
}
