// Stand-in for the host's ESRI.ArcGIS.Framework namespace: the application interfaces that the
// host program implements, and the list and string dialogs as real modal Windows Forms dialogs.
using System.Windows.Forms;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Framework
{
	public interface IDocument
	{
	}

	public interface IApplication
	{
		IDocument Document { get; }
		int hWnd { get; }
		IExtension FindExtensionByCLSID(UID extensionCLSID);
	}

	public interface IDockableWindow
	{
		void Show(bool Show);
		bool IsVisible();
	}

	public interface IDockableWindowManager
	{
		IDockableWindow GetDockableWindow(UID dockWinID);
	}

	public interface IDockableWindowDef
	{
		void OnCreate(object hook);
		void OnDestroy();
		int ChildHWND { get; }
	}

	public interface IRootLevelMenu
	{
	}

	public interface IListDialog
	{
		void AddString(string str);
		bool DoModal(string Title, int defaultIndex, int hWnd);
		int Choice { get; }
	}

	public interface IGetStringDialog
	{
		bool DoModal(string Title, string Label, string defaultValue, int hWnd);
		string Value { get; }
	}

	/// <summary>
	/// Modal dialog that lets the user pick one of the added strings.
	/// </summary>
	public class ListDialogClass : IListDialog
	{
		private ListBox m_list = new ListBox();
		private int m_choice = -1;

		public void AddString(string str)
		{
			m_list.Items.Add(str);
		}

		/// <summary>
		/// hWnd is ignored, so the dialog opens without an owner; in ArcObjects it is the parent
		/// window.
		/// </summary>
		public bool DoModal(string Title, int defaultIndex, int hWnd)
		{
			Form form = NewDialog(Title, m_list);
			if (defaultIndex < m_list.Items.Count) m_list.SelectedIndex = defaultIndex;
			bool ok = form.ShowDialog() == DialogResult.OK && m_list.SelectedIndex != -1;
			m_choice = ok ? m_list.SelectedIndex : -1;
			return ok;
		}

		public int Choice
		{
			get { return m_choice; }
		}

		/// <summary>
		/// Builds a dialog with the given control above OK and Cancel buttons.
		/// </summary>
		internal static Form NewDialog(string title, Control body)
		{
			Form form = new Form();
			form.Text = title;
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.ClientSize = new System.Drawing.Size(260, 170);
			body.Location = new System.Drawing.Point(10, 10);
			body.Width = 240;
			Button ok = new Button();
			ok.Name = "btnOK";
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new System.Drawing.Point(90, 135);
			Button cancel = new Button();
			cancel.Name = "btnCancel";
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Location = new System.Drawing.Point(175, 135);
			form.Controls.AddRange(new Control[] { body, ok, cancel });
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			return form;
		}
	}

	/// <summary>
	/// Modal dialog that asks for one string.
	/// </summary>
	public class GetStringDialogClass : IGetStringDialog
	{
		private string m_value = "";

		/// <summary>
		/// As in ListDialogClass, hWnd is ignored.
		/// </summary>
		public bool DoModal(string Title, string Label, string defaultValue, int hWnd)
		{
			Panel body = new Panel();
			Label label = new Label();
			label.Text = Label;
			label.Location = new System.Drawing.Point(0, 0);
			TextBox text = new TextBox();
			text.Name = "tboxValue";
			text.Text = defaultValue;
			text.Location = new System.Drawing.Point(0, 30);
			text.Width = 240;
			body.Controls.Add(label);
			body.Controls.Add(text);
			body.Height = 60;
			bool ok = ListDialogClass.NewDialog(Title, body).ShowDialog() == DialogResult.OK;
			if (ok) m_value = text.Text;
			return ok;
		}

		public string Value
		{
			get { return m_value; }
		}
	}
}
