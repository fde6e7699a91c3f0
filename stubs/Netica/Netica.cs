// Small working replacement for the Netica Bayesian network engine: only the members the add-in
// calls. Beliefs are the exact posterior of each state given every finding in the net, computed
// by enumeration; equations become deterministic tables; nets are saved and read as .dne text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Netica
{
	public interface Application
	{
		BNet NewBNet(string name);
		Streamer NewStream(string fileName, string env);
		BNet GetBNet(int index);
	}

	/// <summary>
	/// Keeps the nets that are open in this application, in the order they were opened.
	/// </summary>
	public class ApplicationClass : Application
	{
		internal List<BNet> Nets = new List<BNet>();

		public BNet NewBNet(string name)
		{
			BNet net = new BNet(this, name);
			Nets.Add(net);
			return net;
		}

		public Streamer NewStream(string fileName, string env)
		{
			return new Streamer(this, fileName);
		}

		/// <summary>
		/// Throws past the last open net.
		/// </summary>
		public BNet GetBNet(int index)
		{
			return Nets[index];
		}
	}

	public class Streamer
	{
		private ApplicationClass m_app;
		private string m_fileName;

		internal Streamer(ApplicationClass app, string fileName)
		{
			m_app = app;
			m_fileName = fileName;
		}

		/// <summary>
		/// Reads the .dne text that BNet.SaveAs writes and opens the net it holds.
		/// </summary>
		public BNet ReadBNet(int options)
		{
			DneReader reader = new DneReader(File.ReadAllText(m_fileName));
			BNet net = m_app.NewBNet(reader.Word());
			reader.Read(net);
			return net;
		}
	}

	public class BNet
	{
		private ApplicationClass m_app;
		private string m_name;
		internal BNodes m_nodes = new BNodes();
		/// <summary>
		/// Counts the changes to the net, so cached beliefs are recomputed after any change.
		/// </summary>
		internal int Version;

		internal BNet(ApplicationClass app, string name)
		{
			m_app = app;
			m_name = name;
			Title = name;
		}

		public string Title { get; set; }
		public int AutoUpdate { get; set; }

		public BNodes Nodes
		{
			get { return m_nodes; }
		}

		public BNode NewNode(string name, int numStates, string style)
		{
			BNode node = new BNode(this, name, numStates);
			m_nodes.List.Add(node);
			Version++;
			return node;
		}

		public void RetractFindings()
		{
			foreach (BNode node in m_nodes.List) node.Finding = -1;
			Version++;
		}

		/// <summary>
		/// Checks that the links form no cycle.
		/// </summary>
		public void Compile()
		{
			ParentFirst(m_nodes.List);
		}

		public void Delete()
		{
			m_app.Nets.Remove(this);
		}

		public void SaveAs(string fileName)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("// ~->[DNET-1]->~\n\nbnet " + m_name + " {\ntitle = \"" + Title + "\";\n");
			foreach (BNode node in m_nodes.List) node.Write(sb);
			sb.Append("};\n");
			File.WriteAllText(fileName, sb.ToString());
		}

		/// <summary>
		/// Orders the given nodes and all their ancestors so that every parent comes before its
		/// children.
		/// </summary>
		internal static List<BNode> ParentFirst(IEnumerable<BNode> nodes)
		{
			List<BNode> order = new List<BNode>();
			List<BNode> visiting = new List<BNode>();
			foreach (BNode node in nodes) Visit(node, order, visiting);
			return order;
		}

		private static void Visit(BNode node, List<BNode> order, List<BNode> visiting)
		{
			if (order.Contains(node)) return;
			if (visiting.Contains(node)) throw new InvalidOperationException("Net has a cycle through " + node.Name);
			visiting.Add(node);
			foreach (BNode parent in node.m_parents.List) Visit(parent, order, visiting);
			visiting.Remove(node);
			order.Add(node);
		}
	}

	public class BNodes
	{
		internal List<BNode> List = new List<BNode>();

		public int Count
		{
			get { return List.Count; }
		}

		public BNode this[int index]
		{
			get { return List[index]; }
		}

		/// <summary>
		/// Null when the net has no node of that name.
		/// </summary>
		public BNode this[string name]
		{
			get { return List.Find(n => n.Name == name); }
		}
	}

	public class BNode
	{
		private BNet m_net;
		private string[] m_states;
		internal BNodes m_parents = new BNodes();
		/// <summary>
		/// One probability row per combination of parent states, the last parent changing
		/// fastest; a missing row means every state is equally likely.
		/// </summary>
		private Dictionary<int, float[]> m_table = new Dictionary<int, float[]>();
		private int m_finding = -1;
		private int[] m_position;
		private double[] m_beliefs;
		private int m_beliefsVersion = -1;

		internal BNode(BNet net, string name, int numStates)
		{
			m_net = net;
			Name = name;
			m_states = new string[numStates];
			for (int i = 0; i < numStates; i++) m_states[i] = "State" + i;
		}

		public string Name { get; private set; }
		public string Equation { get; set; }

		public int NumberStates
		{
			get { return m_states.Length; }
		}

		public BNodes Parents
		{
			get { return m_parents; }
		}

		internal int Finding
		{
			get { return m_finding; }
			set { m_finding = value; m_net.Version++; }
		}

		public void set_StateName(int state, string name)
		{
			m_states[state] = name;
		}

		public string get_StateName(int state)
		{
			return m_states[state];
		}

		/// <summary>
		/// The argument becomes this node's next parent; the table is cleared, since its rows no
		/// longer match.
		/// </summary>
		public void AddLink(BNode parent)
		{
			m_parents.List.Add(parent);
			m_table.Clear();
			m_net.Version++;
		}

		/// <summary>
		/// parentStates names one state of each parent, joined by commas in link order; it is ""
		/// for a node without parents.
		/// </summary>
		public void set_CPTable(string parentStates, float[] probs)
		{
			m_table[RowOf(parentStates)] = (float[])probs.Clone();
			m_net.Version++;
		}

		/// <summary>
		/// Makes the row deterministic: the named state gets probability 1.
		/// </summary>
		public void set_StateFuncTable(string parentStates, string state)
		{
			SetDeterministic(RowOf(parentStates), StateIndex(state));
		}

		/// <summary>
		/// Evaluates the equation for every combination of parent states, each parent standing for
		/// its state number, and makes each row deterministic at the nearest state, clamped to this
		/// node's states.
		/// </summary>
		public void EquationToTable(int numSamples, bool sampUncertainty, bool addExistingTable)
		{
			string expr = Equation.Substring(Equation.IndexOf('=') + 1);
			int[] states = new int[m_parents.Count];
			for (int row = 0; row < RowCount; row++)
			{
				Dictionary<string, double> vars = new Dictionary<string, double>();
				for (int p = 0; p < states.Length; p++) vars[m_parents[p].Name] = states[p];
				double value = new ExpressionParser(expr, vars).Evaluate();
				int state = (int)Math.Floor(value + 0.5);
				SetDeterministic(row, Math.Max(0, Math.Min(NumberStates - 1, state)));
				Increment(states);
			}
		}

		public void EnterFinding(string state)
		{
			Finding = StateIndex(state);
		}

		public void RetractFindings()
		{
			Finding = -1;
		}

		public void set_VisualPosition(string x, int[] position)
		{
			m_position = (int[])position.Clone();
		}

		/// <summary>
		/// The posterior of the state given every finding in the net.
		/// </summary>
		public double GetBelief(int state)
		{
			if (m_beliefsVersion != m_net.Version)
			{
				m_beliefs = ComputeBeliefs();
				m_beliefsVersion = m_net.Version;
			}
			return m_beliefs[state];
		}

		/// <summary>
		/// Enumerates the states of this node, the nodes with findings and their ancestors, parents
		/// first; nodes outside that set cannot change the result. Branches of probability zero
		/// are cut, so deterministic nodes do not multiply the work.
		/// </summary>
		private double[] ComputeBeliefs()
		{
			List<BNode> start = new List<BNode> { this };
			start.AddRange(m_net.Nodes.List.FindAll(n => n.m_finding != -1));
			List<BNode> order = BNet.ParentFirst(start);
			double[] sums = new double[NumberStates];
			Enumerate(order, 0, new Dictionary<BNode, int>(), 1.0, sums);
			double total = 0;
			foreach (double s in sums) total += s;
			if (total == 0) throw new InvalidOperationException("Findings are inconsistent");
			for (int i = 0; i < sums.Length; i++) sums[i] /= total;
			return sums;
		}

		private void Enumerate(List<BNode> order, int k, Dictionary<BNode, int> assigned, double weight, double[] sums)
		{
			if (k == order.Count)
			{
				sums[assigned[this]] += weight;
				return;
			}
			BNode node = order[k];
			int row = 0;
			foreach (BNode parent in node.m_parents.List) row = row * parent.NumberStates + assigned[parent];
			for (int s = 0; s < node.NumberStates; s++)
			{
				if (node.m_finding != -1 && node.m_finding != s) continue;
				double p = node.m_table.ContainsKey(row) ? node.m_table[row][s] : 1.0 / node.NumberStates;
				if (p == 0) continue;
				assigned[node] = s;
				Enumerate(order, k + 1, assigned, weight * p, sums);
			}
			assigned.Remove(node);
		}

		private int RowCount
		{
			get
			{
				int count = 1;
				foreach (BNode parent in m_parents.List) count *= parent.NumberStates;
				return count;
			}
		}

		private void Increment(int[] states)
		{
			for (int p = states.Length - 1; p >= 0; p--)
			{
				if (++states[p] < m_parents[p].NumberStates) return;
				states[p] = 0;
			}
		}

		private int RowOf(string parentStates)
		{
			string[] names = parentStates == "" ? new string[0] : parentStates.Split(',');
			if (names.Length != m_parents.Count) throw new ArgumentException("Expected " + m_parents.Count + " parent states: " + parentStates);
			int row = 0;
			for (int p = 0; p < names.Length; p++) row = row * m_parents[p].NumberStates + m_parents[p].StateIndex(names[p].Trim());
			return row;
		}

		private int StateIndex(string state)
		{
			int index = Array.IndexOf(m_states, state);
			if (index == -1) throw new ArgumentException("Node " + Name + " has no state " + state);
			return index;
		}

		internal void SetDeterministic(int row, int state)
		{
			float[] probs = new float[NumberStates];
			probs[state] = 1;
			m_table[row] = probs;
			m_net.Version++;
		}

		internal void SetRow(int row, float[] probs)
		{
			m_table[row] = probs;
		}

		internal void SetStates(string[] states)
		{
			m_states = states;
		}

		internal void Write(StringBuilder sb)
		{
			sb.Append("\nnode " + Name + " {\n\tkind = NATURE;\n\tdiscrete = TRUE;\n");
			sb.Append("\tstates = (" + string.Join(", ", m_states) + ");\n");
			List<string> parents = m_parents.List.ConvertAll(p => p.Name);
			sb.Append("\tparents = (" + string.Join(", ", parents) + ");\n");
			if (m_table.Count == RowCount)
			{
				sb.Append("\tprobs = \n\t\t// " + string.Join("  ", m_states) + "\n\t\t");
				int row = 0;
				WriteProbs(sb, 0, ref row);
				sb.Append(";\n");
			}
			if (Equation != null) sb.Append("\tequation = \"" + Equation + "\";\n");
			if (m_position != null) sb.Append("\tcenter = (" + m_position[0] + ", " + m_position[1] + ");\n");
			sb.Append("\t};\n");
		}

		/// <summary>
		/// Writes the rows nested in one pair of parentheses per parent, as Netica does.
		/// </summary>
		private void WriteProbs(StringBuilder sb, int parent, ref int row)
		{
			sb.Append("(");
			if (parent == m_parents.Count)
			{
				string[] cells = Array.ConvertAll(m_table[row++], p => p.ToString("R", CultureInfo.InvariantCulture));
				sb.Append(string.Join(", ", cells));
			}
			else
			{
				for (int s = 0; s < m_parents[parent].NumberStates; s++)
				{
					if (s > 0) sb.Append(", ");
					WriteProbs(sb, parent + 1, ref row);
				}
			}
			sb.Append(")");
		}
	}

	/// <summary>
	/// Reads the bnet block of .dne text: its title and its node blocks with states, parents,
	/// probs and equation. Other attributes and blocks are skipped.
	/// </summary>
	internal class DneReader
	{
		private List<string> m_tokens = new List<string>();
		private int m_next;

		public DneReader(string text)
		{
			for (int i = 0; i < text.Length; )
			{
				char c = text[i];
				if (char.IsWhiteSpace(c)) i++;
				else if (c == '/' && i + 1 < text.Length && text[i + 1] == '/') { while (i < text.Length && text[i] != '\n') i++; }
				else if (c == '"')
				{
					int end = text.IndexOf('"', i + 1);
					m_tokens.Add(text.Substring(i, end - i + 1));
					i = end + 1;
				}
				else if ("{}()=;,".IndexOf(c) != -1) { m_tokens.Add(c.ToString()); i++; }
				else
				{
					int start = i;
					while (i < text.Length && !char.IsWhiteSpace(text[i]) && "{}()=;,\"".IndexOf(text[i]) == -1) i++;
					m_tokens.Add(text.Substring(start, i - start));
				}
			}
			Expect("bnet");
		}

		public string Word()
		{
			return m_tokens[m_next++];
		}

		private void Expect(string token)
		{
			if (Word() != token) throw new FormatException("Expected " + token + " in .dne text");
		}

		public void Read(BNet net)
		{
			Dictionary<BNode, Dictionary<string, object>> blocks = new Dictionary<BNode, Dictionary<string, object>>();
			Expect("{");
			while (m_tokens[m_next] != "}")
			{
				string key = Word();
				if (m_tokens[m_next] == "=")
				{
					m_next++;
					object value = Value();
					if (key == "title") net.Title = (string)value;
				}
				else
				{
					string name = m_tokens[m_next] == "{" ? "" : Word();
					Dictionary<string, object> attrs = Block();
					if (key == "node")
					{
						List<object> states = (List<object>)attrs["states"];
						BNode node = net.NewNode(name, states.Count, "");
						node.SetStates(states.ConvertAll(s => (string)s).ToArray());
						blocks[node] = attrs;
					}
				}
				Expect(";");
			}
			foreach (KeyValuePair<BNode, Dictionary<string, object>> block in blocks)
			{
				BNode node = block.Key;
				if (block.Value.ContainsKey("parents"))
					foreach (object parent in (List<object>)block.Value["parents"]) node.AddLink(net.Nodes[(string)parent]);
				if (block.Value.ContainsKey("equation")) node.Equation = (string)block.Value["equation"];
				if (block.Value.ContainsKey("probs"))
				{
					List<float> probs = new List<float>();
					Flatten(block.Value["probs"], probs);
					for (int row = 0; row * node.NumberStates < probs.Count; row++)
						node.SetRow(row, probs.GetRange(row * node.NumberStates, node.NumberStates).ToArray());
				}
			}
		}

		private Dictionary<string, object> Block()
		{
			Dictionary<string, object> attrs = new Dictionary<string, object>();
			Expect("{");
			while (m_tokens[m_next] != "}")
			{
				string key = Word();
				if (m_tokens[m_next] == "=") { m_next++; attrs[key] = Value(); }
				else { if (m_tokens[m_next] != "{") Word(); Block(); }
				Expect(";");
			}
			m_next++;
			return attrs;
		}

		/// <summary>
		/// A quoted string, a word, or a parenthesised list of values.
		/// </summary>
		private object Value()
		{
			string token = Word();
			if (token.StartsWith("\"")) return token.Substring(1, token.Length - 2);
			if (token != "(") return token;
			List<object> list = new List<object>();
			while (m_tokens[m_next] != ")")
			{
				list.Add(Value());
				if (m_tokens[m_next] == ",") m_next++;
			}
			m_next++;
			return list;
		}

		private static void Flatten(object value, List<float> probs)
		{
			if (value is List<object>)
				foreach (object item in (List<object>)value) Flatten(item, probs);
			else
				probs.Add(float.Parse((string)value, CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// Evaluates an arithmetic expression of numbers and variables with + - * / and parentheses.
	/// </summary>
	internal class ExpressionParser
	{
		private string m_text;
		private int m_pos;
		private Dictionary<string, double> m_vars;

		public ExpressionParser(string text, Dictionary<string, double> vars)
		{
			m_text = text;
			m_vars = vars;
		}

		public double Evaluate()
		{
			double value = Sum();
			if (Peek() != '\0') throw new FormatException("Unexpected '" + Peek() + "' in equation");
			return value;
		}

		private char Peek()
		{
			while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos])) m_pos++;
			return m_pos < m_text.Length ? m_text[m_pos] : '\0';
		}

		private double Sum()
		{
			double value = Product();
			for (char op = Peek(); op == '+' || op == '-'; op = Peek())
			{
				m_pos++;
				value = op == '+' ? value + Product() : value - Product();
			}
			return value;
		}

		private double Product()
		{
			double value = Factor();
			for (char op = Peek(); op == '*' || op == '/'; op = Peek())
			{
				m_pos++;
				value = op == '*' ? value * Factor() : value / Factor();
			}
			return value;
		}

		private double Factor()
		{
			char c = Peek();
			if (c == '-') { m_pos++; return -Factor(); }
			if (c == '(')
			{
				m_pos++;
				double value = Sum();
				if (Peek() != ')') throw new FormatException("Missing ')' in equation");
				m_pos++;
				return value;
			}
			int start = m_pos;
			while (m_pos < m_text.Length && (char.IsLetterOrDigit(m_text[m_pos]) || m_text[m_pos] == '_' || m_text[m_pos] == '.')) m_pos++;
			string word = m_text.Substring(start, m_pos - start);
			if (word == "") throw new FormatException("Unexpected '" + c + "' in equation");
			if (char.IsDigit(word[0]) || word[0] == '.') return double.Parse(word, CultureInfo.InvariantCulture);
			if (!m_vars.ContainsKey(word)) throw new FormatException("Equation names " + word + ", which is not a parent");
			return m_vars[word];
		}
	}
}
