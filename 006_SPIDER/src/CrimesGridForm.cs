/*
 * Shows the Crimes table of the main form's shared data set in an editable grid, with a button bar
 * above it for bulk changes to the UsedInCalc flag, for editing the captions and visibility of the
 * ten UserN columns, and for picking cases with a filter query. Every handler reads and writes
 * that one shared data set, either through the grid's binding or directly on its DataRows, so the
 * main form sees changes at once. Editing cells or changing UsedInCalc sets a flag, and when the
 * form closes that flag makes the main form redraw. The Load handler must run before the
 * user-field and query buttons are used, because it fills the data set reference they read and
 * applies the stored captions.
 */
using Microsoft.VisualBasic;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SPIDER
{
	/// <summary>
	/// Lays out a horizontal split: the top panel holds the button bar and the bottom panel holds
	/// the grid. The grid's columns are fixed at design time because AutoGenerateColumns is off,
	/// and the ten user columns start hidden until SetupUserFieldHeadings applies the stored
	/// visibility.
	/// </summary>
	public class CrimesGridForm : System.Windows.Forms.Form
	{

		// Form overrides dispose to clean up the component list.
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container, which owns the binding sources, only on an explicit
			// Dispose and not from a finalizer, then lets the base form release its controls.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

			// Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;
				
			// NOTE: The following procedure is required by the Windows Form Designer
			// It can be modified using the Windows Form Designer.  
			// Do not modify it using the code editor.
		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.CrimeSeriesDataSet = new SPIDER.CrimeSeriesDataSet();
			this.CrimeSeriesDataGridView = new System.Windows.Forms.DataGridView();
			this.LabelDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.LatitudeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.LongitudeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.DaysDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.AddressDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.DateDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Hour = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.UsedInCalcDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.Highlight = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.User1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.User2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.User3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.User4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.User5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.User6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.User7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.User8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.User9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.User10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.CrimesBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.CrimesGridFormFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.CrimesGridFormSelectAllButton = new System.Windows.Forms.Button();
			this.CrimesGridFormClearAllButton = new System.Windows.Forms.Button();
			this.btnUserFields = new System.Windows.Forms.Button();
			this.CrimesGridFormSplitContainer = new System.Windows.Forms.SplitContainer();
			this.CrimeSeriesDataSetBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.btnSelectCases = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)this.CrimeSeriesDataSet).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.CrimeSeriesDataGridView).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.CrimesBindingSource).BeginInit();
			this.CrimesGridFormFlowLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.CrimesGridFormSplitContainer).BeginInit();
			this.CrimesGridFormSplitContainer.Panel1.SuspendLayout();
			this.CrimesGridFormSplitContainer.Panel2.SuspendLayout();
			this.CrimesGridFormSplitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.CrimeSeriesDataSetBindingSource).BeginInit();
			this.SuspendLayout();
			// 
			// CrimeSeriesDataSet
			// 
			this.CrimeSeriesDataSet.DataSetName = "CrimeSeriesDataSet";
			this.CrimeSeriesDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
			// 
			// CrimeSeriesDataGridView
			// 
			this.CrimeSeriesDataGridView.AllowUserToOrderColumns = true;
			this.CrimeSeriesDataGridView.AutoGenerateColumns = false;
			this.CrimeSeriesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.CrimeSeriesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.LabelDataGridViewTextBoxColumn,
			this.LatitudeDataGridViewTextBoxColumn,
			this.LongitudeDataGridViewTextBoxColumn,
			this.DaysDataGridViewTextBoxColumn,
			this.AddressDataGridViewTextBoxColumn,
			this.DateDataGridViewTextBoxColumn,
			this.Hour,
			this.UsedInCalcDataGridViewCheckBoxColumn,
			this.Highlight,
			this.User1,
			this.User2,
			this.User3,
			this.User4,
			this.User5,
			this.User6,
			this.User7,
			this.User8,
			this.User9,
			this.User10});
			this.CrimeSeriesDataGridView.DataSource = this.CrimesBindingSource;
			this.CrimeSeriesDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.CrimeSeriesDataGridView.Location = new System.Drawing.Point(0, 0);
			this.CrimeSeriesDataGridView.Name = "CrimeSeriesDataGridView";
			this.CrimeSeriesDataGridView.Size = new System.Drawing.Size(888, 466);
			this.CrimeSeriesDataGridView.TabIndex = 0;

			// 
			// LabelDataGridViewTextBoxColumn
			// 
			this.LabelDataGridViewTextBoxColumn.DataPropertyName = "Label";
			this.LabelDataGridViewTextBoxColumn.HeaderText = "Label";
			this.LabelDataGridViewTextBoxColumn.Name = "LabelDataGridViewTextBoxColumn";
			// 
			// LatitudeDataGridViewTextBoxColumn
			// 
			this.LatitudeDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.LatitudeDataGridViewTextBoxColumn.DataPropertyName = "Latitude";
			this.LatitudeDataGridViewTextBoxColumn.HeaderText = "Latitude";
			this.LatitudeDataGridViewTextBoxColumn.Name = "LatitudeDataGridViewTextBoxColumn";
			this.LatitudeDataGridViewTextBoxColumn.Width = 70;
			// 
			// LongitudeDataGridViewTextBoxColumn
			// 
			this.LongitudeDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.LongitudeDataGridViewTextBoxColumn.DataPropertyName = "Longitude";
			this.LongitudeDataGridViewTextBoxColumn.HeaderText = "Longitude";
			this.LongitudeDataGridViewTextBoxColumn.Name = "LongitudeDataGridViewTextBoxColumn";
			this.LongitudeDataGridViewTextBoxColumn.Width = 79;
			// 
			// DaysDataGridViewTextBoxColumn
			// 
			this.DaysDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.DaysDataGridViewTextBoxColumn.DataPropertyName = "Days";
			this.DaysDataGridViewTextBoxColumn.HeaderText = "Days";
			this.DaysDataGridViewTextBoxColumn.Name = "DaysDataGridViewTextBoxColumn";
			this.DaysDataGridViewTextBoxColumn.Width = 56;
			// 
			// AddressDataGridViewTextBoxColumn
			// 
			this.AddressDataGridViewTextBoxColumn.DataPropertyName = "Address";
			this.AddressDataGridViewTextBoxColumn.HeaderText = "Address";
			this.AddressDataGridViewTextBoxColumn.Name = "AddressDataGridViewTextBoxColumn";
			this.AddressDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.AddressDataGridViewTextBoxColumn.Width = 200;
			// 
			// DateDataGridViewTextBoxColumn
			// 
			this.DateDataGridViewTextBoxColumn.DataPropertyName = "Date";
			this.DateDataGridViewTextBoxColumn.HeaderText = "DateTime";
			this.DateDataGridViewTextBoxColumn.Name = "DateDataGridViewTextBoxColumn";
			this.DateDataGridViewTextBoxColumn.Width = 75;
			// 
			// Hour
			// 
			this.Hour.DataPropertyName = "Hour";
			this.Hour.HeaderText = "Hour of Day (0-23)";
			this.Hour.Name = "Hour";
			this.Hour.Width = 85;
			// 
			// UsedInCalcDataGridViewCheckBoxColumn
			// 
			this.UsedInCalcDataGridViewCheckBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.UsedInCalcDataGridViewCheckBoxColumn.DataPropertyName = "UsedInCalc";
			this.UsedInCalcDataGridViewCheckBoxColumn.HeaderText = "UsedInCalc";
			this.UsedInCalcDataGridViewCheckBoxColumn.Name = "UsedInCalcDataGridViewCheckBoxColumn";
			this.UsedInCalcDataGridViewCheckBoxColumn.Width = 68;
			// 
			// Highlight
			// 
			this.Highlight.DataPropertyName = "Highlight";
			this.Highlight.HeaderText = "Highlight";
			this.Highlight.Name = "Highlight";
			this.Highlight.Width = 60;
			// 
			// User1
			// 
			this.User1.DataPropertyName = "User1";
			this.User1.HeaderText = "User1";
			this.User1.Name = "User1";
			this.User1.Visible = false;
			// 
			// User2
			// 
			this.User2.DataPropertyName = "User2";
			this.User2.HeaderText = "User2";
			this.User2.Name = "User2";
			this.User2.Visible = false;
			// 
			// User3
			// 
			this.User3.DataPropertyName = "User3";
			this.User3.HeaderText = "User3";
			this.User3.Name = "User3";
			this.User3.Visible = false;
			// 
			// User4
			// 
			this.User4.DataPropertyName = "User4";
			this.User4.HeaderText = "User4";
			this.User4.Name = "User4";
			this.User4.Visible = false;
			// 
			// User5
			// 
			this.User5.DataPropertyName = "User5";
			this.User5.HeaderText = "User5";
			this.User5.Name = "User5";
			this.User5.Visible = false;
			// 
			// User6
			// 
			this.User6.DataPropertyName = "User6";
			this.User6.HeaderText = "User6";
			this.User6.Name = "User6";
			this.User6.Visible = false;
			// 
			// User7
			// 
			this.User7.DataPropertyName = "User7";
			this.User7.HeaderText = "User7";
			this.User7.Name = "User7";
			this.User7.Visible = false;
			// 
			// User8
			// 
			this.User8.DataPropertyName = "User8";
			this.User8.HeaderText = "User8";
			this.User8.Name = "User8";
			this.User8.Visible = false;
			// 
			// User9
			// 
			this.User9.DataPropertyName = "User9";
			this.User9.HeaderText = "User9";
			this.User9.Name = "User9";
			this.User9.Visible = false;
			// 
			// User10
			// 
			this.User10.DataPropertyName = "User10";
			this.User10.HeaderText = "User10";
			this.User10.Name = "User10";
			this.User10.Visible = false;
			// 
			// CrimesBindingSource
			// 
			this.CrimesBindingSource.DataMember = "Crimes";
			this.CrimesBindingSource.DataSource = this.CrimeSeriesDataSet;
			// 
			// CrimesGridFormFlowLayoutPanel
			// 
			this.CrimesGridFormFlowLayoutPanel.Controls.Add(this.CrimesGridFormSelectAllButton);
			this.CrimesGridFormFlowLayoutPanel.Controls.Add(this.CrimesGridFormClearAllButton);
			this.CrimesGridFormFlowLayoutPanel.Controls.Add(this.btnUserFields);
			this.CrimesGridFormFlowLayoutPanel.Controls.Add(this.btnSelectCases);
			this.CrimesGridFormFlowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.CrimesGridFormFlowLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.CrimesGridFormFlowLayoutPanel.Name = "CrimesGridFormFlowLayoutPanel";
			this.CrimesGridFormFlowLayoutPanel.Size = new System.Drawing.Size(888, 29);
			this.CrimesGridFormFlowLayoutPanel.TabIndex = 1;
			// 
			// CrimesGridFormSelectAllButton
			// 
			this.CrimesGridFormSelectAllButton.Location = new System.Drawing.Point(3, 3);
			this.CrimesGridFormSelectAllButton.Name = "CrimesGridFormSelectAllButton";
			this.CrimesGridFormSelectAllButton.Size = new System.Drawing.Size(75, 23);
			this.CrimesGridFormSelectAllButton.TabIndex = 0;
			this.CrimesGridFormSelectAllButton.Text = "Select All";
			this.CrimesGridFormSelectAllButton.UseVisualStyleBackColor = true;
			this.CrimesGridFormSelectAllButton.Click += new System.EventHandler(this.CrimesGridFormSelectAllButton_Click);
			// 
			// CrimesGridFormClearAllButton
			// 
			this.CrimesGridFormClearAllButton.Location = new System.Drawing.Point(84, 3);
			this.CrimesGridFormClearAllButton.Name = "CrimesGridFormClearAllButton";
			this.CrimesGridFormClearAllButton.Size = new System.Drawing.Size(75, 23);
			this.CrimesGridFormClearAllButton.TabIndex = 1;
			this.CrimesGridFormClearAllButton.Text = "Clear All";
			this.CrimesGridFormClearAllButton.UseVisualStyleBackColor = true;
			this.CrimesGridFormClearAllButton.Click += new System.EventHandler(this.CrimesGridFormClearAllButton_Click);
			// 
			// btnUserFields
			// 
			this.btnUserFields.Location = new System.Drawing.Point(165, 3);
			this.btnUserFields.Name = "btnUserFields";
			this.btnUserFields.Size = new System.Drawing.Size(143, 23);
			this.btnUserFields.TabIndex = 2;
			this.btnUserFields.Text = "Show/Edit User Fields...";
			this.btnUserFields.UseVisualStyleBackColor = true;
			this.btnUserFields.Click += new System.EventHandler(this.btnEditUserCaptions_Click);

			// 
			// CrimesGridFormSplitContainer
			// 
			this.CrimesGridFormSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.CrimesGridFormSplitContainer.Location = new System.Drawing.Point(0, 0);
			this.CrimesGridFormSplitContainer.Name = "CrimesGridFormSplitContainer";
			this.CrimesGridFormSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// CrimesGridFormSplitContainer.Panel1
			// 
			this.CrimesGridFormSplitContainer.Panel1.Controls.Add(this.CrimesGridFormFlowLayoutPanel);
			// 
			// CrimesGridFormSplitContainer.Panel2
			// 
			this.CrimesGridFormSplitContainer.Panel2.Controls.Add(this.CrimeSeriesDataGridView);
			this.CrimesGridFormSplitContainer.Size = new System.Drawing.Size(888, 499);
			this.CrimesGridFormSplitContainer.SplitterDistance = 29;
			this.CrimesGridFormSplitContainer.TabIndex = 3;
			// 
			// CrimeSeriesDataSetBindingSource
			// 
			this.CrimeSeriesDataSetBindingSource.DataSource = this.CrimeSeriesDataSet;
			this.CrimeSeriesDataSetBindingSource.Position = 0;
			// 
			// btnSelectCases
			// 
			this.btnSelectCases.Location = new System.Drawing.Point(314, 3);
			this.btnSelectCases.Name = "btnSelectCases";
			this.btnSelectCases.Size = new System.Drawing.Size(106, 23);
			this.btnSelectCases.TabIndex = 3;
			this.btnSelectCases.Text = "Select Cases...";
			this.btnSelectCases.UseVisualStyleBackColor = true;
			this.btnSelectCases.Click += new System.EventHandler(this.btnSelectCases_Click);
			// 
			// CrimesGridForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(888, 499);
			this.Controls.Add(this.CrimesGridFormSplitContainer);
			this.Name = "CrimesGridForm";
			this.Text = "Crimes";
			this.Load += new System.EventHandler(this.CrimesGridForm_Load);
			((System.ComponentModel.ISupportInitialize)this.CrimeSeriesDataSet).EndInit();
			((System.ComponentModel.ISupportInitialize)this.CrimeSeriesDataGridView).EndInit();
			((System.ComponentModel.ISupportInitialize)this.CrimesBindingSource).EndInit();
			this.CrimesGridFormFlowLayoutPanel.ResumeLayout(false);
			this.CrimesGridFormSplitContainer.Panel1.ResumeLayout(false);
			this.CrimesGridFormSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.CrimesGridFormSplitContainer).EndInit();
			this.CrimesGridFormSplitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.CrimeSeriesDataSetBindingSource).EndInit();
			this.ResumeLayout(false);

		}
		/// <summary>
		/// This is the designer-created instance; the constructor points the crimes binding source
		/// at the main form's data set instead, so the grid does not show this one.
		/// </summary>
		internal SPIDER.CrimeSeriesDataSet CrimeSeriesDataSet;
		internal System.Windows.Forms.DataGridView CrimeSeriesDataGridView;
		internal System.Windows.Forms.BindingSource CrimesBindingSource;
		internal System.Windows.Forms.FlowLayoutPanel CrimesGridFormFlowLayoutPanel;
		internal System.Windows.Forms.Button CrimesGridFormSelectAllButton;
		internal System.Windows.Forms.Button CrimesGridFormClearAllButton;
		internal System.Windows.Forms.SplitContainer CrimesGridFormSplitContainer;
		internal System.Windows.Forms.BindingSource CrimeSeriesDataSetBindingSource;
		internal System.Windows.Forms.Button btnUserFields;

		/// <summary>
		/// Set by every path that alters grid cells or UsedInCalc flags (cell edit, Select All,
		/// Clear All, a successful Select Cases query) and read only on close; editing user
		/// captions does not set it.
		/// </summary>
		private bool changed = false;
		private DataGridViewTextBoxColumn LabelDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn LatitudeDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn LongitudeDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn DaysDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn AddressDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn DateDataGridViewTextBoxColumn;
		private DataGridViewTextBoxColumn Hour;
		private DataGridViewCheckBoxColumn UsedInCalcDataGridViewCheckBoxColumn;
		private DataGridViewCheckBoxColumn Highlight;
		/// <summary>
		/// The ten user columns are hidden by default, and their header text here is replaced by
		/// the stored captions on load.
		/// </summary>
		private DataGridViewTextBoxColumn User1;
		private DataGridViewTextBoxColumn User2;
		private DataGridViewTextBoxColumn User3;
		private DataGridViewTextBoxColumn User4;
		private DataGridViewTextBoxColumn User5;
		private DataGridViewTextBoxColumn User6;
		private DataGridViewTextBoxColumn User7;
		private DataGridViewTextBoxColumn User8;
		private DataGridViewTextBoxColumn User9;
		private DataGridViewTextBoxColumn User10;
		private Button btnSelectCases;

		/// <summary>
		/// Asks the main form to redraw only if something was changed here, so opening the grid
		/// just to look costs no refresh.
		/// </summary>
		private void CrimesGridFormCloseHandler(object sender, FormClosedEventArgs e)
		{
			if (changed)
				My.MyProject.Forms.MainForm.RefreshDisplay();
		}

		/// <summary>
		/// CellEndEdit fires whenever a cell leaves edit mode, whether or not its value changed, so
		/// entering and leaving a cell unchanged still marks the form changed.
		/// </summary>
		private void CrimeSeriesDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			changed = true;
		}

		private void CrimesGridFormSelectAllButton_Click(object sender, EventArgs e)
		{
			// Writes the flag straight into every Crimes row of the shared data set rather than
			// into grid cells; the binding carries the new values to the grid.
			foreach (DataRow r in My.MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Tables["Crimes"].Rows)
			{
				r["UsedInCalc"] = true;
			}
			changed = true;

		}

		private void CrimesGridFormClearAllButton_Click(object sender, EventArgs e)
		{
			// Mirror of Select All: every row is set to be left out of the calculation.
			foreach (DataRow r in My.MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Tables["Crimes"].Rows)
			{
				r["UsedInCalc"] = false;
			}
			changed = true;
		}

		/// <summary>
		/// Runs each time a cell enters edit mode and rebuilds the suggestion list from scratch, so
		/// labels and addresses added since the last edit are offered. The direct cast assumes a
		/// TextBox editing control, which the text columns here supply.
		/// </summary>
		private void CrimeSeriesDataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			TextBox txt = null;
			AutoCompleteStringCollection s = new AutoCompleteStringCollection();

			txt = (TextBox)e.Control;
			txt.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			txt.AutoCompleteSource = AutoCompleteSource.CustomSource;
			// Suggestions mix labels and addresses from both the Crimes and Bases tables, so any
			// text column, Address or a user field alike, offers all of them; repeats are kept,
			// and a null cell adds an empty string.
			foreach (DataRow r in My.MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Tables["Crimes"].Rows)
			{
				s.Add(r["Label"].ToString());
				s.Add(r["Address"].ToString());
			}

			foreach (DataRow r in My.MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Tables["Bases"].Rows)
			{
				s.Add(r["Label"].ToString());
				s.Add(r["Address"].ToString());
			}
			txt.AutoCompleteCustomSource = s;
		}

		public CrimesGridForm()
		{

			// This call is required by the Windows Form Designer.
			InitializeComponent();
			// The grid shows and edits the program's one data set, which the buttons work on.
			this.CrimesBindingSource.DataSource = My.MyProject.Forms.MainForm.mainCrimeSeriesDataSet;

			// These handlers are attached in code after InitializeComponent, so the controls they
			// touch already exist.
			this.FormClosed += CrimesGridFormCloseHandler;
			this.CrimeSeriesDataGridView.CellEndEdit += CrimeSeriesDataGridView_CellEndEdit;
			this.CrimeSeriesDataGridView.EditingControlShowing += CrimeSeriesDataGridView_EditingControlShowing;
			this.Load += CrimesGridForm_Load;

		}

		/// <summary>
		/// Null until the Load handler runs; the user-field and query buttons and
		/// SetupUserFieldHeadings all read the data set through this field.
		/// </summary>
		private CrimeSeriesDataSet theDataSet;

		/// <summary>
		/// Copies the ten captions and visibility flags from the single settings row, row 0 of
		/// UserFields, into the dialog. It writes them back only when the dialog returns OK, then
		/// reapplies them to the grid headers; Cancel leaves the data set untouched. The casts need
		/// each caption to be a string and each flag a bool, so a DBNull cell throws.
		/// </summary>
		private void btnEditUserCaptions_Click(object sender, EventArgs e)
		{
			UserFieldCaptionForm f = new UserFieldCaptionForm();
			f.txtUser1.Text = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser1"];
			f.txtUser2.Text = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser2"];
			f.txtUser3.Text = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser3"];
			f.txtUser4.Text = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser4"];
			f.txtUser5.Text = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser5"];
			f.txtUser6.Text = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser6"];
			f.txtUser7.Text = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser7"];
			f.txtUser8.Text = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser8"];
			f.txtUser9.Text = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser9"];
			f.txtUser10.Text = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser10"];
			f.chkVisibleUser1.Checked = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser1"];
			f.chkVisibleUser2.Checked = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser2"];
			f.chkVisibleUser3.Checked = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser3"];
			f.chkVisibleUser4.Checked = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser4"];
			f.chkVisibleUser5.Checked = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser5"];
			f.chkVisibleUser6.Checked = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser6"];
			f.chkVisibleUser7.Checked = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser7"];
			f.chkVisibleUser8.Checked = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser8"];
			f.chkVisibleUser9.Checked = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser9"];
			f.chkVisibleUser10.Checked = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser10"];
			if (f.ShowDialog() == DialogResult.OK)
			{
				theDataSet.Tables["UserFields"].Rows[0]["CaptionUser1"] = f.txtUser1.Text;
				theDataSet.Tables["UserFields"].Rows[0]["CaptionUser2"] = f.txtUser2.Text;
				theDataSet.Tables["UserFields"].Rows[0]["CaptionUser3"] = f.txtUser3.Text;
				theDataSet.Tables["UserFields"].Rows[0]["CaptionUser4"] = f.txtUser4.Text;
				theDataSet.Tables["UserFields"].Rows[0]["CaptionUser5"] = f.txtUser5.Text;
				theDataSet.Tables["UserFields"].Rows[0]["CaptionUser6"] = f.txtUser6.Text;
				theDataSet.Tables["UserFields"].Rows[0]["CaptionUser7"] = f.txtUser7.Text;
				theDataSet.Tables["UserFields"].Rows[0]["CaptionUser8"] = f.txtUser8.Text;
				theDataSet.Tables["UserFields"].Rows[0]["CaptionUser9"] = f.txtUser9.Text;
				theDataSet.Tables["UserFields"].Rows[0]["CaptionUser10"] = f.txtUser10.Text;
				theDataSet.Tables["UserFields"].Rows[0]["VisibleUser1"] = f.chkVisibleUser1.Checked;
				theDataSet.Tables["UserFields"].Rows[0]["VisibleUser2"] = f.chkVisibleUser2.Checked;
				theDataSet.Tables["UserFields"].Rows[0]["VisibleUser3"] = f.chkVisibleUser3.Checked;
				theDataSet.Tables["UserFields"].Rows[0]["VisibleUser4"] = f.chkVisibleUser4.Checked;
				theDataSet.Tables["UserFields"].Rows[0]["VisibleUser5"] = f.chkVisibleUser5.Checked;
				theDataSet.Tables["UserFields"].Rows[0]["VisibleUser6"] = f.chkVisibleUser6.Checked;
				theDataSet.Tables["UserFields"].Rows[0]["VisibleUser7"] = f.chkVisibleUser7.Checked;
				theDataSet.Tables["UserFields"].Rows[0]["VisibleUser8"] = f.chkVisibleUser8.Checked;
				theDataSet.Tables["UserFields"].Rows[0]["VisibleUser9"] = f.chkVisibleUser9.Checked;
				theDataSet.Tables["UserFields"].Rows[0]["VisibleUser10"] = f.chkVisibleUser10.Checked;
				// Reapplies the headings at once so the grid shows the new captions without
				// reopening the form; changed is not set, so this alone does not make the main
				// form redraw on close.
				SetupUserFieldHeadings();
			}
			// ShowDialog does not dispose the dialog when it closes, so it is released here after
			// its values have been read.
			f.Dispose();
		}

		private void CrimesGridForm_Load(object sender, EventArgs e)
		{
			// The reference must be taken before the headings are applied, since
			// SetupUserFieldHeadings reads through theDataSet.
			theDataSet = My.MyProject.Forms.MainForm.mainCrimeSeriesDataSet;
			SetupUserFieldHeadings();
		}

		private void SetupUserFieldHeadings()
		{
			// Finds each grid column by its Name, User1 to User10, and sets its header to the
			// stored caption and its visibility to the stored flag. The columns stay hidden unless
			// row 0 of UserFields marks them visible.
			CrimeSeriesDataGridView.Columns["User1"].HeaderText = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser1"];
			CrimeSeriesDataGridView.Columns["User2"].HeaderText = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser2"];
			CrimeSeriesDataGridView.Columns["User3"].HeaderText = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser3"];
			CrimeSeriesDataGridView.Columns["User4"].HeaderText = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser4"];
			CrimeSeriesDataGridView.Columns["User5"].HeaderText = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser5"];
			CrimeSeriesDataGridView.Columns["User6"].HeaderText = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser6"];
			CrimeSeriesDataGridView.Columns["User7"].HeaderText = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser7"];
			CrimeSeriesDataGridView.Columns["User8"].HeaderText = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser8"];
			CrimeSeriesDataGridView.Columns["User9"].HeaderText = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser9"];
			CrimeSeriesDataGridView.Columns["User10"].HeaderText = (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser10"];
			CrimeSeriesDataGridView.Columns["User1"].Visible = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser1"];
			CrimeSeriesDataGridView.Columns["User2"].Visible = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser2"];
			CrimeSeriesDataGridView.Columns["User3"].Visible = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser3"];
			CrimeSeriesDataGridView.Columns["User4"].Visible = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser4"];
			CrimeSeriesDataGridView.Columns["User5"].Visible = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser5"];
			CrimeSeriesDataGridView.Columns["User6"].Visible = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser6"];
			CrimeSeriesDataGridView.Columns["User7"].Visible = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser7"];
			CrimeSeriesDataGridView.Columns["User8"].Visible = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser8"];
			CrimeSeriesDataGridView.Columns["User9"].Visible = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser9"];
			CrimeSeriesDataGridView.Columns["User10"].Visible = (bool)theDataSet.Tables["UserFields"].Rows[0]["VisibleUser10"];
		}

		/// <summary>
		/// Builds a DataTable.Select filter from the chosen column, operator and value, then makes
		/// exactly the matching rows UsedInCalc. The combo holds the seven fixed column names at
		/// indices 0 to 6 and the ten user captions at 7 to 16.
		/// </summary>
		private void btnSelectCases_Click(object sender, EventArgs e)
		{
			// Open up a SELECT query form for QUERYING.

			QueryCasesForm f = new QueryCasesForm();
			f.cboColumns.Items.Add("Label");
			f.cboColumns.Items.Add("Latitude");
			f.cboColumns.Items.Add("Longitude");
			f.cboColumns.Items.Add("Days");
			f.cboColumns.Items.Add("Address");
			f.cboColumns.Items.Add("Date");
			f.cboColumns.Items.Add("Hour");
			f.cboColumns.Items.Add((string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser1"]);
			f.cboColumns.Items.Add((string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser2"]);
			f.cboColumns.Items.Add((string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser3"]);
			f.cboColumns.Items.Add((string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser4"]);
			f.cboColumns.Items.Add((string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser5"]);
			f.cboColumns.Items.Add((string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser6"]);
			f.cboColumns.Items.Add((string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser7"]);
			f.cboColumns.Items.Add((string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser8"]);
			f.cboColumns.Items.Add((string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser9"]);
			f.cboColumns.Items.Add((string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser10"]);
			string query = null;
			if (f.ShowDialog() == DialogResult.OK)
			{
				// query is set to an empty string before the try, so the error message always has
				// something to append even if a step fails before the filter text is built.
				query = "";
				try
				{
					// An empty value skips the whole query and leaves UsedInCalc and changed as
					// they were.
					if (f.txtExpression.Text.Length != 0)
					{
						// Substring(0, 1) cannot fail because the length was checked above. For
						// example, operator = with value Smith becomes 'Smith', and 5 becomes '5';
						// a value that already starts with a quote is left alone.
						if (f.cboOperator.Text != "IN" && f.txtExpression.Text.Substring(0, 1) != "'")
							// Put quotation marks around the value.
							f.txtExpression.Text = "'" + f.txtExpression.Text + "'";
						// For IN, a list a,b becomes (a,b). The items inside are not quoted, so
						// text values in the list need quotes typed by the user.
						if (f.cboOperator.Text == "IN" && f.txtExpression.Text.Substring(0, 1) != "(")
							// Put parentheses around the value.
							f.txtExpression.Text = "(" + f.txtExpression.Text + ")";
						// The combo lists user captions, but the filter needs the real column
						// name, so a chosen caption is swapped for its UserN column, once: the
						// first caption it equals wins.
						if (f.cboColumns.SelectedIndex >= 0 && f.cboColumns.SelectedIndex < 7 && f.cboColumns.Text == (string)f.cboColumns.SelectedItem)
						{
							// One of the seven fixed columns picked from the list keeps its name,
							// even where a caption repeats it.
						}
						else if (f.cboColumns.Text == (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser1"])
							// Convert to the COLUMN NAME (CaptionUser1).
							f.cboColumns.Text = "User1";
						else if (f.cboColumns.Text == (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser2"])
							// Convert to the COLUMN NAME (CaptionUser2).
							f.cboColumns.Text = "User2";
						else if (f.cboColumns.Text == (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser3"])
							// Convert to the COLUMN NAME (CaptionUser3).
							f.cboColumns.Text = "User3";
						else if (f.cboColumns.Text == (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser4"])
							// Convert to the COLUMN NAME (CaptionUser4).
							f.cboColumns.Text = "User4";
						else if (f.cboColumns.Text == (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser5"])
							// Convert to the COLUMN NAME (CaptionUser5).
							f.cboColumns.Text = "User5";
						else if (f.cboColumns.Text == (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser6"])
							// Convert to the COLUMN NAME (CaptionUser6).
							f.cboColumns.Text = "User6";
						else if (f.cboColumns.Text == (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser7"])
							// Convert to the COLUMN NAME (CaptionUser7).
							f.cboColumns.Text = "User7";
						else if (f.cboColumns.Text == (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser8"])
							// Convert to the COLUMN NAME (CaptionUser8).
							f.cboColumns.Text = "User8";
						else if (f.cboColumns.Text == (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser9"])
							// Convert to the COLUMN NAME (CaptionUser9).
							f.cboColumns.Text = "User9";
						else if (f.cboColumns.Text == (string)theDataSet.Tables["UserFields"].Rows[0]["CaptionUser10"])
							// Convert to the COLUMN NAME (CaptionUser10).
							f.cboColumns.Text = "User10";
						// Example: picking the caption Weapon, stored as CaptionUser3, with
						// operator = and value knife gives [User3] = 'knife'. The brackets let
						// column names with spaces parse. Text typed into the combo that matches
						// no caption passes through unchanged, and an empty operator yields a
						// filter that fails to parse.
						query = "[" + f.cboColumns.Text + "] " + f.cboOperator.Text + " " + f.txtExpression.Text;
						// Matching rows are found before any flag is cleared, so a filter that
						// fails to parse or names an unknown column throws here and leaves the
						// current UsedInCalc selection intact.
						var rows = theDataSet.Tables["Crimes"].Select(query);
						// Turn off all in calc.
						foreach (DataRow r in theDataSet.Tables["Crimes"].Rows)
							r["UsedInCalc"] = false;
						// Select only selected cases.
						foreach (var r in rows)
							r["UsedInCalc"] = true;
						// Set only after the flags were rewritten, so a failed query does not
						// cause a redraw on close.
						changed = true;
					}
				}
				catch (Exception ex)
				{
					// Shows the error text together with the filter string that caused it, so the
					// user can see what was built from their input; the dialog is not shown again.
					MessageBox.Show(ex.Message + "\n\n" + query);
				}
			}
			f.Dispose();
		}
	}
}
