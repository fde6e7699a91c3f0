/*
 * Asks for a scheme name and whether its values are discrete or ranges, with Apply closing as OK
 * and Cancel as Cancel. The choices are handed back through the public fields ValueText and
 * ValueDiscrete, which are filled when the form closes, so a caller reads them after ShowDialog
 * returns.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MELVAVAN
{
	public class FormSchemeChoice : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox tboxName;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.RadioButton rbtnDiscrete;
		private System.Windows.Forms.RadioButton rbtnRange;
		private System.Windows.Forms.Label lblValue;
		private System.Windows.Forms.GroupBox groupValues;
		private System.Windows.Forms.Button btnApply;
		/// <summary>
		/// Name typed by the user; empty until the form closes.
		/// </summary>
		public string ValueText;
		/// <summary>
		/// True for discrete values and false for ranges; it starts true, matching the Discrete
		/// radio checked in the designer.
		/// </summary>
		public bool ValueDiscrete;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormSchemeChoice()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			ValueText = "";
			ValueDiscrete = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ) if(components != null) components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tboxName = new System.Windows.Forms.TextBox();
			this.lblName = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnApply = new System.Windows.Forms.Button();
			this.rbtnDiscrete = new System.Windows.Forms.RadioButton();
			this.rbtnRange = new System.Windows.Forms.RadioButton();
			this.lblValue = new System.Windows.Forms.Label();
			this.groupValues = new System.Windows.Forms.GroupBox();
			this.groupValues.SuspendLayout();
			this.SuspendLayout();
			// 
			// tboxName
			// 
			this.tboxName.Location = new System.Drawing.Point(72, 40);
			this.tboxName.Name = "tboxName";
			this.tboxName.Size = new System.Drawing.Size(152, 20);
			this.tboxName.TabIndex = 0;
			this.tboxName.Text = "";
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(24, 40);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(40, 16);
			this.lblName.TabIndex = 1;
			this.lblName.Text = "Name:";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(168, 168);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(56, 24);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// btnApply
			// 
			this.btnApply.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnApply.Location = new System.Drawing.Point(80, 168);
			this.btnApply.Name = "btnApply";
			this.btnApply.Size = new System.Drawing.Size(64, 24);
			this.btnApply.TabIndex = 3;
			this.btnApply.Text = "Apply";
			// 
			// rbtnDiscrete
			// 
			this.rbtnDiscrete.Checked = true;
			this.rbtnDiscrete.Location = new System.Drawing.Point(16, 16);
			this.rbtnDiscrete.Name = "rbtnDiscrete";
			this.rbtnDiscrete.Size = new System.Drawing.Size(72, 24);
			this.rbtnDiscrete.TabIndex = 5;
			this.rbtnDiscrete.TabStop = true;
			this.rbtnDiscrete.Text = "Discrete";
			// 
			// rbtnRange
			// 
			this.rbtnRange.Location = new System.Drawing.Point(16, 48);
			this.rbtnRange.Name = "rbtnRange";
			this.rbtnRange.Size = new System.Drawing.Size(72, 16);
			this.rbtnRange.TabIndex = 6;
			this.rbtnRange.Text = "Ranges";
			// 
			// lblValue
			// 
			this.lblValue.Location = new System.Drawing.Point(8, 88);
			this.lblValue.Name = "lblValue";
			this.lblValue.Size = new System.Drawing.Size(56, 24);
			this.lblValue.TabIndex = 7;
			this.lblValue.Text = "Values:";
			this.lblValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupValues
			// 
			this.groupValues.Controls.Add(this.rbtnDiscrete);
			this.groupValues.Controls.Add(this.rbtnRange);
			this.groupValues.Location = new System.Drawing.Point(72, 72);
			this.groupValues.Name = "groupValues";
			this.groupValues.Size = new System.Drawing.Size(152, 72);
			this.groupValues.TabIndex = 8;
			this.groupValues.TabStop = false;
			// 
			// FormSchemeChoice
			// 
			this.AcceptButton = this.btnApply;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(248, 206);
			this.Controls.Add(this.groupValues);
			this.Controls.Add(this.lblValue);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnApply);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.tboxName);
			this.Name = "FormSchemeChoice";
			this.Text = "Enter new scheme";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormSchemeChoice_Closing);
			this.groupValues.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Closing is raised for Apply, Cancel and the window's close box alike, so the fields are
		/// copied every time; only the DialogResult tells the caller which way the form was closed.
		/// </summary>
		private void FormSchemeChoice_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ValueText = tboxName.Text;
			ValueDiscrete = rbtnDiscrete.Checked;
		}
	}
}
