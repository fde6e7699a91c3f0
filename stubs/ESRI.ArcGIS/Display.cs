// Stand-in for the host's ESRI.ArcGIS.Display namespace: colours and the fill symbol.
namespace ESRI.ArcGIS.Display
{
	public interface IColor
	{
		int RGB { get; set; }
		bool NullColor { get; set; }
	}

	public interface IRgbColor : IColor
	{
		int Red { get; set; }
		int Green { get; set; }
		int Blue { get; set; }
	}

	/// <summary>
	/// RGB packs the channels as Red + 256*Green + 65536*Blue.
	/// </summary>
	public class RgbColorClass : IRgbColor
	{
		public int Red { get; set; }
		public int Green { get; set; }
		public int Blue { get; set; }
		public bool NullColor { get; set; }

		public int RGB
		{
			get { return Red + 256 * Green + 65536 * Blue; }
			set
			{
				Red = value & 0xFF;
				Green = (value >> 8) & 0xFF;
				Blue = (value >> 16) & 0xFF;
			}
		}
	}

	public interface ISymbol
	{
	}

	public enum esriSimpleFillStyle
	{
		esriSFSBackwardDiagonal = 5
	}

	public interface ISimpleFillSymbol : ISymbol
	{
		IColor Color { get; set; }
		esriSimpleFillStyle Style { get; set; }
	}

	public class SimpleFillSymbolClass : ISimpleFillSymbol
	{
		public IColor Color { get; set; }
		public esriSimpleFillStyle Style { get; set; }
	}
}
