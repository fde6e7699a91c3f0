// Stand-in for the host's ESRI.ArcGIS.Geodatabase namespace: fields, rows, cursors, tables and a
// personal-geodatabase feature class backed by a CSV file. Store, AddField and DeleteField write
// the CSV back, so results can be read in the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace ESRI.ArcGIS.Geodatabase
{
	public enum esriFieldType
	{
		esriFieldTypeSmallInteger = 0,
		esriFieldTypeInteger = 1,
		esriFieldTypeSingle = 2,
		esriFieldTypeDouble = 3,
		esriFieldTypeString = 4,
		esriFieldTypeOID = 6,
		esriFieldTypeGeometry = 7
	}

	public interface IField
	{
		string Name { get; }
		esriFieldType Type { get; }
		int Length { get; }
		int VarType { get; }
	}

	public interface IFieldEdit : IField
	{
		new string Name { get; set; }
		new esriFieldType Type { get; set; }
		new int Length { get; set; }
	}

	public class FieldClass : IFieldEdit
	{
		public string Name { get; set; }
		public esriFieldType Type { get; set; }
		public int Length { get; set; }

		/// <summary>
		/// The COM variant type of the field's values: 2 small integer, 3 integer and OID, 4 single,
		/// 5 double, 8 string, 9 geometry.
		/// </summary>
		public int VarType
		{
			get
			{
				switch (Type)
				{
					case esriFieldType.esriFieldTypeSmallInteger: return 2;
					case esriFieldType.esriFieldTypeInteger:
					case esriFieldType.esriFieldTypeOID: return 3;
					case esriFieldType.esriFieldTypeSingle: return 4;
					case esriFieldType.esriFieldTypeDouble: return 5;
					case esriFieldType.esriFieldTypeString: return 8;
					default: return 9;
				}
			}
		}
	}

	public interface IFields
	{
		int FieldCount { get; }
		IField get_Field(int index);
		int FindField(string name);
	}

	public interface IRow
	{
		int OID { get; }
		object get_Value(int index);
		void set_Value(int index, object value);
		void Store();
	}

	public interface ICursor
	{
		IRow NextRow();
		void UpdateRow(IRow row);
	}

	public interface IQueryFilter
	{
		string WhereClause { get; set; }
	}

	public class QueryFilterClass : IQueryFilter
	{
		public string WhereClause { get; set; }
	}

	public interface ITable
	{
		IFields Fields { get; }
		int FindField(string name);
		void AddField(IField field);
		void DeleteField(IField field);
		ICursor Search(IQueryFilter filter, bool recycling);
		ICursor Update(IQueryFilter filter, bool recycling);
	}

	public interface IFeatureClass : ITable
	{
	}

	public interface IWorkspace
	{
	}

	public interface IDataset
	{
		string Name { get; }
		IWorkspace Workspace { get; }
	}

	public interface IQueryDef
	{
		string Tables { get; set; }
		string SubFields { get; set; }
		ICursor Evaluate();
	}

	public interface IFeatureWorkspace
	{
		IQueryDef CreateQueryDef();
	}

	public enum esriSchemaLock
	{
		esriSharedSchemaLock = 1,
		esriExclusiveSchemaLock = 2
	}

	public interface ISchemaLock
	{
		void ChangeSchemaLock(esriSchemaLock schemaLock);
	}

	/// <summary>
	/// A feature class read from a CSV file with a header row. An OBJECTID field and a Shape field
	/// stand in front of the file's columns, whose types are found from their values: integer,
	/// double, or else string. An empty cell is a null value.
	/// </summary>
	public class CsvFeatureClass : IFeatureClass, IFields, IDataset, ISchemaLock
	{
		public const string DataSourceType = "Personal Geodatabase Feature Class";

		private string m_path;
		private List<FieldClass> m_fields = new List<FieldClass>();
		private List<CsvRow> m_rows = new List<CsvRow>();

		public CsvFeatureClass(string path)
		{
			m_path = path;
			List<string[]> lines = new List<string[]>();
			foreach (string line in File.ReadAllLines(path))
				if (line.Trim() != "") lines.Add(SplitLine(line));
			NewField("OBJECTID", esriFieldType.esriFieldTypeOID);
			NewField("Shape", esriFieldType.esriFieldTypeGeometry);
			for (int c = 0; c < lines[0].Length; c++)
				NewField(lines[0][c], TypeOfColumn(lines, c));
			for (int r = 1; r < lines.Count; r++)
			{
				CsvRow row = new CsvRow(this);
				row.Values.Add(r);
				row.Values.Add(DBNull.Value);
				for (int c = 0; c < lines[0].Length; c++)
					row.Values.Add(Parse(c < lines[r].Length ? lines[r][c] : "", m_fields[c + 2].Type));
				m_rows.Add(row);
			}
		}

		public string Name
		{
			get { return Path.GetFileNameWithoutExtension(m_path); }
		}

		public IWorkspace Workspace
		{
			get { return new CsvWorkspace(Path.GetDirectoryName(Path.GetFullPath(m_path))); }
		}

		public IFields Fields
		{
			get { return this; }
		}

		public int FieldCount
		{
			get { return m_fields.Count; }
		}

		public IField get_Field(int index)
		{
			return m_fields[index];
		}

		public int FindField(string name)
		{
			return m_fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public void AddField(IField field)
		{
			if (FindField(field.Name) != -1) throw new ArgumentException("Field " + field.Name + " already exists");
			FieldClass added = NewField(field.Name, field.Type);
			added.Length = field.Length;
			foreach (CsvRow row in m_rows) row.Values.Add(DBNull.Value);
			Save();
		}

		public void DeleteField(IField field)
		{
			int index = FindField(field.Name);
			m_fields.RemoveAt(index);
			foreach (CsvRow row in m_rows) row.Values.RemoveAt(index);
			Save();
		}

		/// <summary>
		/// Does nothing, so any number of callers may change the schema; in ArcObjects it takes or
		/// releases a lock and fails while another holder has a conflicting one.
		/// </summary>
		public void ChangeSchemaLock(esriSchemaLock schemaLock)
		{
		}

		/// <summary>
		/// recycling is ignored, so each row stays its own object; in ArcObjects a recycling cursor
		/// hands back one reused row object.
		/// </summary>
		public ICursor Search(IQueryFilter filter, bool recycling)
		{
			return new CsvCursor(m_rows.FindAll(Where(filter == null ? null : filter.WhereClause)));
		}

		public ICursor Update(IQueryFilter filter, bool recycling)
		{
			return Search(filter, recycling);
		}

		/// <summary>
		/// The one where clause form supported: Field = 'value', with '' for a quote inside the
		/// value. An empty clause matches every row.
		/// </summary>
		private Predicate<CsvRow> Where(string clause)
		{
			if (string.IsNullOrEmpty(clause)) return row => true;
			Match m = Regex.Match(clause, @"^\s*(\w+)\s*=\s*'((?:[^']|'')*)'\s*$");
			if (!m.Success) throw new ArgumentException("Unsupported where clause: " + clause);
			int index = FindField(m.Groups[1].Value);
			if (index == -1) throw new ArgumentException("Field not found: " + m.Groups[1].Value);
			string value = m.Groups[2].Value.Replace("''", "'");
			return row => Convert.ToString(row.Values[index], CultureInfo.InvariantCulture) == value;
		}

		/// <summary>
		/// The one query definition supported: SubFields DISTINCT(Field), giving each value of the
		/// field once, in the order of first appearance.
		/// </summary>
		internal ICursor Distinct(string subFields)
		{
			Match m = Regex.Match(subFields, @"^\s*DISTINCT\s*\(\s*(\w+)\s*\)\s*$", RegexOptions.IgnoreCase);
			if (!m.Success) throw new ArgumentException("Unsupported sub fields: " + subFields);
			int index = FindField(m.Groups[1].Value);
			if (index == -1) throw new ArgumentException("Field not found: " + m.Groups[1].Value);
			List<CsvRow> rows = new List<CsvRow>();
			List<object> seen = new List<object>();
			foreach (CsvRow row in m_rows)
			{
				if (seen.Contains(row.Values[index])) continue;
				seen.Add(row.Values[index]);
				CsvRow distinct = new CsvRow(null);
				distinct.Values.Add(row.Values[index]);
				rows.Add(distinct);
			}
			return new CsvCursor(rows);
		}

		internal object ToFieldType(int index, object value)
		{
			return value == null || value is DBNull ? DBNull.Value : Parse(Convert.ToString(value, CultureInfo.InvariantCulture), m_fields[index].Type);
		}

		/// <summary>
		/// Writes the file's columns back, leaving out OBJECTID and Shape.
		/// </summary>
		internal void Save()
		{
			StringBuilder sb = new StringBuilder();
			List<string> cells = new List<string>();
			for (int c = 2; c < m_fields.Count; c++) cells.Add(Quote(m_fields[c].Name));
			sb.AppendLine(string.Join(",", cells));
			foreach (CsvRow row in m_rows)
			{
				cells.Clear();
				for (int c = 2; c < m_fields.Count; c++)
					cells.Add(Quote(Convert.ToString(row.Values[c], CultureInfo.InvariantCulture)));
				sb.AppendLine(string.Join(",", cells));
			}
			File.WriteAllText(m_path, sb.ToString());
		}

		private FieldClass NewField(string name, esriFieldType type)
		{
			FieldClass field = new FieldClass();
			field.Name = name;
			field.Type = type;
			m_fields.Add(field);
			return field;
		}

		private static esriFieldType TypeOfColumn(List<string[]> lines, int c)
		{
			bool isInt = true, isDouble = true, any = false;
			int i;
			double d;
			for (int r = 1; r < lines.Count; r++)
			{
				string s = c < lines[r].Length ? lines[r][c] : "";
				if (s == "") continue;
				any = true;
				isInt &= int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i);
				isDouble &= double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
			}
			if (!any) return esriFieldType.esriFieldTypeString;
			if (isInt) return esriFieldType.esriFieldTypeInteger;
			return isDouble ? esriFieldType.esriFieldTypeDouble : esriFieldType.esriFieldTypeString;
		}

		private static object Parse(string s, esriFieldType type)
		{
			if (s == "") return DBNull.Value;
			switch (type)
			{
				case esriFieldType.esriFieldTypeSmallInteger: return short.Parse(s, CultureInfo.InvariantCulture);
				case esriFieldType.esriFieldTypeInteger: return int.Parse(s, CultureInfo.InvariantCulture);
				case esriFieldType.esriFieldTypeSingle: return float.Parse(s, CultureInfo.InvariantCulture);
				case esriFieldType.esriFieldTypeDouble: return double.Parse(s, CultureInfo.InvariantCulture);
				default: return s;
			}
		}

		/// <summary>
		/// Splits one CSV line; a cell in double quotes may hold commas, and "" stands for a quote.
		/// </summary>
		private static string[] SplitLine(string line)
		{
			List<string> cells = new List<string>();
			StringBuilder cell = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < line.Length; i++)
			{
				char ch = line[i];
				if (quoted && ch == '"' && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
				else if (ch == '"') quoted = !quoted;
				else if (ch == ',' && !quoted) { cells.Add(cell.ToString()); cell.Length = 0; }
				else cell.Append(ch);
			}
			cells.Add(cell.ToString());
			return cells.ToArray();
		}

		private static string Quote(string s)
		{
			return s.IndexOfAny(new char[] { ',', '"' }) == -1 ? s : "\"" + s.Replace("\"", "\"\"") + "\"";
		}
	}

	internal class CsvRow : IRow
	{
		private CsvFeatureClass m_table;
		public List<object> Values = new List<object>();

		public CsvRow(CsvFeatureClass table)
		{
			m_table = table;
		}

		public int OID
		{
			get { return (int)Values[0]; }
		}

		public object get_Value(int index)
		{
			return Values[index];
		}

		/// <summary>
		/// Changes the row the table keeps, so later searches see the new value before Store; in
		/// ArcObjects an edit reaches the data only when the row is stored.
		/// </summary>
		public void set_Value(int index, object value)
		{
			Values[index] = m_table.ToFieldType(index, value);
		}

		/// <summary>
		/// Writes the whole file with every row's current values, not this row alone as Store does
		/// in ArcObjects.
		/// </summary>
		public void Store()
		{
			m_table.Save();
		}
	}

	internal class CsvCursor : ICursor
	{
		private List<CsvRow> m_rows;
		private int m_next;

		public CsvCursor(List<CsvRow> rows)
		{
			m_rows = rows;
		}

		public IRow NextRow()
		{
			return m_next < m_rows.Count ? m_rows[m_next++] : null;
		}

		public void UpdateRow(IRow row)
		{
			row.Store();
		}
	}

	/// <summary>
	/// The folder of CSV files; a query definition's Tables names a file in it without its
	/// extension.
	/// </summary>
	internal class CsvWorkspace : IWorkspace, IFeatureWorkspace
	{
		private string m_folder;

		public CsvWorkspace(string folder)
		{
			m_folder = folder;
		}

		public IQueryDef CreateQueryDef()
		{
			return new QueryDef(m_folder);
		}

		private class QueryDef : IQueryDef
		{
			private string m_folder;

			public QueryDef(string folder)
			{
				m_folder = folder;
			}

			public string Tables { get; set; }
			public string SubFields { get; set; }

			public ICursor Evaluate()
			{
				return new CsvFeatureClass(Path.Combine(m_folder, Tables + ".csv")).Distinct(SubFields);
			}
		}
	}
}
