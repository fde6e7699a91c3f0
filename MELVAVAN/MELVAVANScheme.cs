/*
 * Maps raw field values to labelled states. Each scheme keeps paired lists of entry values and
 * labels, plus paired lists of state names and colours, all exposed as XML-serialized array
 * properties. The discrete scheme matches exact values, comparing as integers when a stored value
 * is an int, while the range scheme treats its values as ascending upper bounds above MinVal.
 * validateShallow checks at most the first 1000 rows of a table field against a scheme. A DataGrid
 * column style paints each state's colour as a filled box.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using ESRI.ArcGIS.Geodatabase;

namespace MELVAVAN
{
	/// <summary>
	/// Abstract base class for all other scheme classes.
	/// </summary>
	public abstract class MELVAVANScheme
	{
		public string name;
		public string description;
		/// <summary>
		/// m_states and m_colors stay index-aligned, as do m_vals and m_labels, because the add and
		/// remove methods change both lists of a pair together.
		/// </summary>
		private ArrayList m_states;
		private ArrayList m_colors;

		private ArrayList m_vals;
		private ArrayList m_labels;

		public override string ToString()
		{	return name;
		}

		public MELVAVANScheme()
		{
			m_states = new ArrayList();
			m_colors = new ArrayList();
			m_vals = new ArrayList();
			m_labels = new ArrayList();
		}
		/// <summary>
		/// The setters replace whole lists so that XmlSerializer can fill them on load. Whether the
		/// loaded pairs line up then depends on the file.
		/// </summary>
		[XmlArray(ElementName = "Scheme States", IsNullable = true)]
		public ArrayList States
		{
			get { return m_states; }
			set { m_states = value; }
		}
		[XmlArray(ElementName = "Scheme Colors", IsNullable = true)]
		public ArrayList Colors
		{
			get { return m_colors; }
			set { m_colors = value; }
		}

		[XmlArray(ElementName = "Scheme Vals", IsNullable = true)]
		public ArrayList Vals
		{
			get { return m_vals; }
			set { m_vals = value; }
		}
		[XmlArray(ElementName = "Scheme Labels", IsNullable = true)]
		public ArrayList Labels
		{
			get { return m_labels; }
			set { m_labels = value; }
		}

		/// <summary>
		/// Derived from Vals and left out of the XML.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public int countEntries
		{
			get { return m_vals.Count; }
		}

		[System.Xml.Serialization.XmlIgnore]
		public int countStates
		{
			get { return m_states.Count; }
		}

		/// <summary>
		/// A duplicate state name is ignored and its colour is not added, which keeps the two lists
		/// aligned.
		/// </summary>
		public void addState(string s,int c)
		{	if (m_states.Contains(s))
				return;
			m_states.Add(s);
			m_colors.Add(c);
		}
		public void removeState(int index)
		{
			m_states.RemoveAt(index);
			m_colors.RemoveAt(index);
		}

		/// <summary>
		/// Checks entry labels, not the state list, so a state counts as used only when some entry
		/// carries it as its label.
		/// </summary>
		public bool usesState(string s)
		{	return Labels.Contains(s);
		}

		/// <summary>
		/// The base versions reject every value and entry; the subclasses supply real matching.
		/// </summary>
		public virtual bool hasEntry(object val)
		{	return false;
		}

		public virtual bool addEntry(object break_val, string label)
		{	return false;
		}

		public virtual void removeEntry(int index)
		{
		}

		public virtual string LabelOf(object val)
		{	return "";
		}

		public virtual bool validateShallow(ITable tab, int fld)
		{	return false;
		}
	}

	/// <summary>
	/// Discrete Value Scheme.
	/// (Using also for integer fields).
	/// </summary>
	public class MELVAVANSchemeDiscrete : MELVAVANScheme
	{
		public MELVAVANSchemeDiscrete ()
		{
		}
		
		public override bool hasEntry(object val)
		{
			// DBNull and values with empty text always count as present, so blank cells never fail
			// validation.
			if (val.Equals(System.DBNull.Value) || val.ToString() == "")
				return true;

			foreach (object o in Vals)
			{	if (o is int)
				{	try	
					{	if (o.Equals(System.Convert.ToInt32(val)))
							return true;
					}
					catch
					{	// Dont have any clue yet why this should sometimes fail
					}
				}
				else 
					if (o.Equals(val) == true)
						return true;
			}
			return false;
		}

		public override bool addEntry(object val, string label)
		{
			// Contains uses Equals, so an int 3 and a double 3.0 are kept as two different
			// entries.
			if (Vals.Contains(val))
				return false;
			Vals.Add(val);
			Labels.Add(label);
			return true;
		}

		public override void removeEntry(int index)
		{	
			Vals.RemoveAt(index);
			Labels.RemoveAt(index);
		}

		/// <summary>
		/// Returns the label of the first matching entry, or "". Unlike hasEntry, a failed int
		/// conversion ends the search with "" instead of trying later entries.
		/// </summary>
		public override string LabelOf(object val)
		{	if (val.Equals(System.DBNull.Value))
				return "";
			for (int c=0;c<Vals.Count;c++)
			{	if (Vals[c] is int)
				{	try	
					{	if (Vals[c].Equals(System.Convert.ToInt32(val)))
							return (string)Labels[c];
					}
					catch
					{	return "";
					}
				}
				else
				{	if (Vals[c].Equals(val))
						return (string)Labels[c];
				}
			}
			return "";
		}

		public override bool validateShallow(ITable tab, int fld)
		{	int cnt = 0;
			// A null filter with a recycling cursor walks the rows in table order. An empty table
			// passes.
			ICursor cur = tab.Search(null,true);
			IRow r = cur.NextRow();
			while (r != null && cnt < 1000)
			{	if (hasEntry(r.get_Value(fld)) == false) return false;
				r = cur.NextRow(); cnt++;
			}
			return true;
		}
	}

	/// <summary>
	/// Range Scheme
	/// </summary>
	public class MELVAVANSchemeRange : MELVAVANScheme
	{
		/// <summary>
		/// The lower bound. Each value in Vals is a larger upper bound, so entry c covers values
		/// above the previous bound up to and including Vals[c].
		/// </summary>
		public double MinVal;
		public MELVAVANSchemeRange()
		{	MinVal = 0;
		}
		
		public override bool hasEntry(object val)
		{	double dval = System.Convert.ToDouble(val);
			return MinVal.Equals(dval) || Vals.Contains(dval);
		}

		public bool inRange(object val)
		{	double aval = System.Convert.ToDouble(val);
			// With MinVal 0 and bounds 10 and 20, the value 20 is in range but 20.5 and -1 are
			// not. With no bounds, nothing is in range.
			if (aval < MinVal)
				return false;
			if (Vals.Count>0)
				return (aval <= (double)Vals[Vals.Count-1]);
			return false;
		}

		public override bool addEntry(object break_val, string label)
		{	if (break_val is int == false && break_val is double == false) 
				return false;
			double dval = System.Convert.ToDouble(break_val);
			if (dval <= MinVal)
				return false;
			if (Vals.Count > 0 && dval <= (double)Vals[Vals.Count-1])
				return false;
			Vals.Add(dval);
			Labels.Add(label);
			return true;
		}

		public override void removeEntry(int index)
		{	Vals.RemoveAt(index);
			Labels.RemoveAt(index);
		}

		/// <summary>
		/// With MinVal 0 and bounds 10 (A) and 20 (B), the values 0 and 10 give A, 15 gives B, and
		/// 25 or -1 give "".
		/// </summary>
		public override string LabelOf(object val)
		{	double dval = System.Convert.ToDouble(val);
			if (dval < MinVal)
				return "";
			for (int c=0;c<Vals.Count;c++)
			{	if (dval <= (double)Vals[c])
					return (string)Labels[c];
			}
			return "";
		}

		public override bool validateShallow(ITable tab, int fld)
		{	int cnt = 0;
			// A field whose VarType is above 5 is rejected before any row is read.
			if (tab.Fields.get_Field(fld).VarType > 5)
				return false;
			ICursor cur = tab.Search(null,true);
			IRow r = cur.NextRow();
			while (r != null && cnt < 1000)
			{	object val = r.get_Value(fld);
				// Blank cells never fail validation, as in a discrete scheme.
				if (!(val is System.DBNull) && inRange(val) == false) return false;
				r = cur.NextRow(); cnt++;
			}
			return true;
		}
	}
	/// <summary>
	/// Drawing the state color value
	/// </summary>
	public class ColumnStyleValueColor : System.Windows.Forms.DataGridTextBoxColumn
	{
		/// <summary>
		/// A display-only colour column: the editing hooks do nothing, Commit always reports
		/// success, and the descriptor passed in is ignored.
		/// </summary>
		public ColumnStyleValueColor(System.ComponentModel.PropertyDescriptor pcol)
		{
		}

		protected override void Abort(int RowNum)
		{
		}

		protected override bool Commit(CurrencyManager DataSource,int RowNum)
		{	return true;
		}

		protected override void Edit(CurrencyManager Source,int Rownum,Rectangle Bounds, bool ReadOnly,string InstantText ,bool CellIsVisible)
		{
		}

		protected override int GetMinimumHeight()
		{	return 16;
		}

		protected override int GetPreferredHeight(Graphics g, Object Value)
		{	return 16;
		}

		protected override Size GetPreferredSize(Graphics g,Object Value)
		{	Size s = new Size(40,16);
			return s;
		}

		protected override void Paint(Graphics g,Rectangle Bounds,CurrencyManager Source,int RowNum) 
		{
			// The cell must hold a boxed int Win32 colour. FromWin32 turns it into the fill
			// colour, and a one-pixel black border is drawn around the cell.
			int cval  = (int)GetColumnValueAtRow(Source,RowNum);
			Color c = ColorTranslator.FromWin32(cval);
			Brush b = new SolidBrush(c);
			Pen p = new Pen(Color.Black,1);
			g.FillRectangle(b,Bounds.X,Bounds.Y,Bounds.Width,Bounds.Height);
			g.DrawRectangle(p,Bounds.X,Bounds.Y,Bounds.Width,Bounds.Height);
			b.Dispose();
			p.Dispose();
		}

		protected override void Paint(Graphics g,Rectangle Bounds,CurrencyManager Source,int RowNum,bool AlignToRight)
		{
			int cval  = (int)GetColumnValueAtRow(Source,RowNum);
			Color c = ColorTranslator.FromWin32(cval);
			Brush b = new SolidBrush(c);
			Pen p = new Pen(Color.Black,1);
			g.FillRectangle(b,Bounds.X,Bounds.Y,Bounds.Width,Bounds.Height);
			g.DrawRectangle(p,Bounds.X,Bounds.Y,Bounds.Width,Bounds.Height);
			b.Dispose();
			p.Dispose();
		}

		protected override void Paint(Graphics g,Rectangle Bounds,CurrencyManager Source,int RowNum,Brush BackBrush,Brush ForeBrush,bool AlignToRight)
		{	
			int cval  = (int)GetColumnValueAtRow(Source,RowNum);
			Color c = ColorTranslator.FromWin32(cval);
			// The BackBrush passed in is replaced by a brush of the cell colour, and that brush is
			// disposed here along with the pen.
			BackBrush = new SolidBrush(c);
			Pen p = new Pen(Color.Black,1);
			g.FillRectangle(BackBrush,Bounds.X,Bounds.Y,Bounds.Width,Bounds.Height);
			g.DrawRectangle(p,Bounds.X,Bounds.Y,Bounds.Width,Bounds.Height);
			BackBrush.Dispose();
			p.Dispose();
		}
	}
}
