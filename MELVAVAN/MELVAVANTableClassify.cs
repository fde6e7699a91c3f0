/*
 * Holds a classification table over the cross product of several schemes' states: one row per
 * state combination, plus a final slot for the output value chosen from vals. Rows follow an
 * odometer order in which the last scheme varies fastest. GetKey, GetIndex and IncCounter convert
 * between row numbers and per-scheme state indices in that order. In reduced mode only rows with
 * at most one non-zero state, plus the last row, are shown by PopulateDataTable and read back by
 * UpdateFromDataTable; the remaining rows are then filled by scaling outcome indices between the
 * first and last rows.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace MELVAVAN
{
	public class MELVAVANTableClassify
	{
		public string[] attrs;
		public int[] dims;
		public string [][] data;
		public string[] vals;
		public bool isReduced;
		/// <summary>
		/// One flag per data row, true for rows shown in reduced mode; null when not reduced.
		/// Rebuilt by ReducedKeyIndices.
		/// </summary>
		public bool[] dataReduced;

		public MELVAVANTableClassify()
		{
			attrs = null;
			data = null;
			vals = null;
			dataReduced = null;
			isReduced = false;
		}

		public MELVAVANTableClassify(string[] names, MELVAVANScheme[] schs, object[] outvals,bool reduced)
		{
			this.attrs = new string[names.Length];
			names.CopyTo(this.attrs, 0);

			this.vals = new string[outvals.Length];
			outvals.CopyTo(this.vals, 0);
			
			// Set up dimensions
			this.dims = new int[schs.Length];
			for(int i = 0; i<schs.Length; i++)
				this.dims[i] = schs[i].countStates;

			// Set up stack for creating data...
			int size = 1;
			int[] counter = new int[this.dims.Length];
			for(int i = 0; i < this.dims.Length; i++) 
			{ 
				counter[i] = 0; 
				// E.g. dims 3 and 2 give size 6, with rows (0,0), (0,1), (1,0), (1,1), (2,0),
				// (2,1).
				size *= this.dims[i];
			}

			//Set up data...
			this.data = new string [size][];

			// do loop size times
			for(int count = 0; count < size; count++)
			{
			
				// The extra last slot holds the output value and stays null until
				// UpdateFromDataTable fills it.
				this.data[count] = new string[schs.Length+1];

				// Enter states for this iteration...
				for(int j = 0; j < schs.Length; j++)
					this.data[count][j] = (string)schs[j].States[counter[j]];

				this.IncCounter(counter);
			}

			this.isReduced = reduced;
			this.ReducedKeyIndices();
		}

		/// <summary>
		/// True only when every row's output slot has been set.
		/// </summary>
		public bool ValidValues()
		{
			for(int i=0; i < this.data.Length; i++)
			{
				int j = this.data[i].Length-1;
				if (this.data[i][j] == null)
					return false;
			}
			return true;
		}

		public void UpdateFromDataTable(System.Data.DataTable dt)
		{
			// The output comes from dt's last column and is written to the same index in each data
			// row, so dt's column count must equal the row width.
			int outindex = dt.Columns.Count - 1;

			if(isReduced)
			{
				int n = 0;
				bool useCurrent = true;

				for(int i = 0; i < this.data.Length; i++)
				{
					// Reduced rows appear in dt in data order, so n walks dt while i walks data;
					// useCurrent stays true only if every reduced row has a non-empty output.
					if(this.dataReduced[i])
					{
						if(useCurrent && (dt.Rows[n][outindex] != DBNull.Value ) 
							&& (dt.Rows[n][outindex].ToString()!=""))
							useCurrent = true;
						else
							useCurrent = false;
						
						this.data[i][outindex] = dt.Rows[n++][outindex].ToString();
					}
				}		
		
				// If any reduced row was blank, the unreduced rows keep their earlier values.
				if(useCurrent) 
				{
					double[] percent = new double[data.Length];
					// With the same outcome in the first and last rows there is no range to scale
					// by, so every fraction is 0 and unreduced rows take the last row's outcome.
					bool hasRange = IndexVal(data[0][outindex]) != IndexVal(data[data.Length-1][outindex]);
					for(int i = 0; i<data.Length; i++)
					{
						// The fraction places the row's outcome index between the last row (0) and
						// the first row (1), e.g. first 2, last 0 and row 1 give 0.5.
						if(this.dataReduced[i] && hasRange)
							percent[i] = (IndexVal(data[i][outindex]) - IndexVal(data[data.Length-1][outindex])) / (IndexVal(data[0][outindex]) - IndexVal(data[data.Length-1][outindex]));
						else
							percent[i] = 0;
					}
		
					// Each unreduced row between the first and last takes its match row's outcome,
					// scaled by the fraction of the reduced row along the differing scheme and
					// truncated to a vals index. With dims 3 and 2, row (1,1) matches (1,0); if
					// (1,0) holds index 2, row (0,1) has fraction 0.5 and the last row is 0, then
					// (2-0)*0.5+0 = 1 gives vals[1].
					for(int i = 1; i < data.Length-1; i++)
					{
						if(!this.dataReduced[i])
						{
							int match = 0; int rindex=0;
							int[] key = this.GetKey(i);
							this.FindMatch(key, ref match, ref rindex);
							
							double val = (IndexVal(data[match][outindex]) - IndexVal(data[data.Length-1][outindex])) * percent[rindex]  
								+ IndexVal(data[data.Length-1][outindex]);

							int index = (int)val;
							data[i][outindex] = vals[index];
						}

					}
				}

			}
			else
			{
				// unreduced source data.
				for(int i = 0; i < data.Length; i++)
					data[i][outindex] = dt.Rows[i][outindex].ToString();
			}

		}

		public DataTable PopulateDataTable()
		{
			DataTable d = new DataTable();
			for(int i = 0; i < attrs.Length; i++)
			{
				DataColumn col = new DataColumn(attrs[i],System.Type.GetType("System.String"));
				col.ReadOnly = true;
				d.Columns.Add(col);
				
			}

			if(this.isReduced)
			{
				// Flags are rebuilt before filtering so they match the current dims and isReduced.
				this.ReducedKeyIndices();
				for(int i = 0; i < data.Length; i++)
				{
					if(dataReduced[i])
						d.Rows.Add(data[i]);
				}
		
			}
			else
			{
				for(int i = 0; i < data.Length; i++)
					d.Rows.Add(data[i]);
			}
		
			return d;
		}


		#region Array operations...

		/// <summary>
		/// Linear search that returns -1 for an unknown entry; the result is a double so the
		/// scaling in UpdateFromDataTable divides without integer truncation.
		/// </summary>
		private double IndexVal(string entry)
		{
			for(int i = 0; i < this.vals.Length; i++)
			{
				if(entry == this.vals[i])
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Replays the odometer from all zeros until it equals key and returns that row number, or
		/// -1.
		/// </summary>
		private int GetIndex(int[] key)
		{		
			int[] counter = new int[this.dims.Length];
			for(int i = 0; i < this.data.Length; i++)
			{
				bool find = true;
				for(int j = 0; j < this.dims.Length; j++)
					find = find && key[j] == counter[j];
				
				if(find)
					return i;
				
				IncCounter(counter);
			}
			return -1;
		}

		/// <summary>
		/// Inverse of GetIndex: advances a zero counter index times, e.g. index 3 with dims 3 and 2
		/// gives (1,1).
		/// </summary>
		private int[] GetKey(int index)
		{
			int[] key = new int[this.dims.Length];
			for(int i = 0; i < index; i++)
				IncCounter(key);
			
			return key;
		}

		/// <summary>
		/// Odometer step in which the last dimension increments first and carries leftward; the
		/// final combination wraps to all zeros, e.g. with dims 3 and 2, (0,1) becomes (1,0) and
		/// (2,1) becomes (0,0).
		/// </summary>
		private void IncCounter(int[] counter)
		{
			for(int i = this.dims.Length-1; i >= 0; i--)
			{	
				if(counter[i] + 1 < this.dims[i])
				{ 
					counter[i]++; 
					return; 
				}
				else
					counter[i] = 0;
			}
		}

		/// <summary>
		/// True when at most one state index is non-zero, which are the rows reduced mode keeps.
		/// </summary>
		private bool isReducedCounter(int[] counter)
		{
			int count = 0;
			for(int i = 0; i < this.dims.Length; i++)
				if(counter[i] > 0) count++;

			return (count <= 1);	
		}

		/// <summary>
		/// Scans rows with target's first state index and stops at the first one that differs from
		/// target in at most one dimension. closest gets that row, and rindex gets the row that
		/// keeps only target's differing coordinate. With no hit, closest is -1 and rindex is 0.
		/// </summary>
		private void FindMatch(int[] target, ref int closest, ref int rindex)
		{		
			int[] counter = new int[this.dims.Length];
			for(closest = 0; closest < this.data.Length; closest++)
			{
				if(target[0] == counter[0])
				{
					int count=0;
					int[] key = new int[this.dims.Length];
					for(int j = 0; j < this.dims.Length; j++)
					{
						if(target[j] == counter[j])
						{
							key[j] = 0;
							count++;
						}
						else
							key[j] = target[j];
					}

					if(count >= this.dims.Length-1) 
					{
						rindex = GetIndex(key);
						return; 
					}
				}

				IncCounter(counter);
			}
			closest = -1;
			rindex=0;
		}

		public void ReducedKeyIndices()
		{
			if(!this.isReduced)
			{
				this.dataReduced = null;
				return;
			}

			int size = 1;
			int[] counter = new int[this.dims.Length];

			for(int i = 0; i < this.dims.Length; i++)
			{ 
				counter[i] = 0; 
				size *= this.dims[i];
			}

			this.dataReduced = new bool[size];

			for(int i = 0; i < size; i++)
			{
				// The last row is always kept as the far end of the scale in UpdateFromDataTable;
				// with dims 3 and 2, five of the six rows are kept and only (1,1) is not.
				if(isReducedCounter(counter) || (i==size-1))
					this.dataReduced[i] = true;
				else
					this.dataReduced[i] = false;
				
				IncCounter(counter);
			}

		}

		#endregion

	}
}
