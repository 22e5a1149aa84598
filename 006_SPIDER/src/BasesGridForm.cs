/*
 * Shows and edits the Bases table of the main form's shared data set. Cell edits, and the Select
 * All and Clear All buttons that set UsedInCalc on every Bases row, set a changed flag. When the
 * form closes, the main form's display is refreshed only if that flag is set. Text cell editors
 * get suggestions from the labels and addresses of all Crimes and Bases rows.
 */
using Microsoft.VisualBasic;
using System;
using System.Data;
using System.Windows.Forms;
using SPIDER;
using SPIDER.My;

namespace SPIDER
{
	public partial class BasesGridForm
	{
		/// <summary>
		/// Stays false until an edit or a button click, so closing an untouched form skips the
		/// refresh.
		/// </summary>
		private bool changed = false;

		public BasesGridForm()
		{
			InitializeComponent();
			// The grid shows and edits the main form's data set, which the buttons work on.
			BasesBindingSource.DataSource = MyProject.Forms.MainForm.mainCrimeSeriesDataSet;
			FormClosed += BasesGridFormCloseHandler;
			CrimeSeriesDataGridView.CellEndEdit += CrimeSeriesDataGridView_CellEndEdit;
			CrimeSeriesDataGridView.EditingControlShowing += CrimeSeriesDataGridView_EditingControlShowing;
		}

		private void BasesGridFormCloseHandler(object sender, FormClosedEventArgs e)
		{
			if (changed) {
				MyProject.Forms.MainForm.RefreshDisplay();
			}
		}

		private void CrimeSeriesDataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			changed = true;
		}

		private void BasesGridFormSelectAllButton_Click(object sender, EventArgs e)
		{
			foreach (DataRow row in MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Tables["Bases"].Rows) {
				row["UsedInCalc"] = true;
			}
			changed = true;
		}

		private void BasesGridFormClearAllButton_Click(object sender, EventArgs e)
		{
			foreach (DataRow row in MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Tables["Bases"].Rows) {
				row["UsedInCalc"] = false;
			}
			changed = true;
		}

		private void CrimeSeriesDataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			TextBox tb = null;
			// A new list is built each time an editor opens, so it includes rows added since the
			// last edit.
			AutoCompleteStringCollection autoComplete = new AutoCompleteStringCollection();

			tb = (TextBox)e.Control;
			tb.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			tb.AutoCompleteSource = AutoCompleteSource.CustomSource;

			foreach (DataRow row in MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Tables["Crimes"].Rows) {
				autoComplete.Add(row["Label"].ToString());
				autoComplete.Add(row["Address"].ToString());
			}
			foreach (DataRow row in MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Tables["Bases"].Rows) {
				autoComplete.Add(row["Label"].ToString());
				autoComplete.Add(row["Address"].ToString());
			}

			tb.AutoCompleteCustomSource = autoComplete;
		}
	}
}
