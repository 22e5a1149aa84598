using Microsoft.VisualBasic;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using SPIDER;
using SPIDER.My;

namespace SPIDER
{
	public partial class BasesGridForm : Form
	{
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.CrimeSeriesDataGridView = new System.Windows.Forms.DataGridView();
			LabelDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			LatitudeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			LongitudeDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			AddressDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			UsedInCalcDataGridViewCheckBoxColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			Highlight = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.BasesBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.CrimeSeriesDataSet = new CrimeSeriesDataSet();
			this.FlowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.BasesGridFormSelectAllButton = new System.Windows.Forms.Button();
			this.BasesGridFormClearAllButton = new System.Windows.Forms.Button();
			this.BasesGridFormSplitContainer = new System.Windows.Forms.SplitContainer();
			((System.ComponentModel.ISupportInitialize)this.CrimeSeriesDataGridView).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.BasesBindingSource).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.CrimeSeriesDataSet).BeginInit();
			this.FlowLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.BasesGridFormSplitContainer).BeginInit();
			this.BasesGridFormSplitContainer.Panel1.SuspendLayout();
			this.BasesGridFormSplitContainer.Panel2.SuspendLayout();
			this.BasesGridFormSplitContainer.SuspendLayout();
			this.SuspendLayout();
			//
			//CrimeSeriesDataGridView
			//
			this.CrimeSeriesDataGridView.AutoGenerateColumns = false;
			this.CrimeSeriesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.CrimeSeriesDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
				LabelDataGridViewTextBoxColumn,
				LatitudeDataGridViewTextBoxColumn,
				LongitudeDataGridViewTextBoxColumn,
				AddressDataGridViewTextBoxColumn,
				UsedInCalcDataGridViewCheckBoxColumn,
				Highlight
			});
			this.CrimeSeriesDataGridView.DataSource = this.BasesBindingSource;
			this.CrimeSeriesDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.CrimeSeriesDataGridView.Location = new System.Drawing.Point(0, 0);
			this.CrimeSeriesDataGridView.Name = "CrimeSeriesDataGridView";
			this.CrimeSeriesDataGridView.Size = new System.Drawing.Size(798, 231);
			this.CrimeSeriesDataGridView.TabIndex = 0;
			//
			//LabelDataGridViewTextBoxColumn
			//
			LabelDataGridViewTextBoxColumn.DataPropertyName = "Label";
			LabelDataGridViewTextBoxColumn.HeaderText = "Label";
			LabelDataGridViewTextBoxColumn.Name = "LabelDataGridViewTextBoxColumn";
			//
			//LatitudeDataGridViewTextBoxColumn
			//
			LatitudeDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			LatitudeDataGridViewTextBoxColumn.DataPropertyName = "Latitude";
			LatitudeDataGridViewTextBoxColumn.HeaderText = "Latitude";
			LatitudeDataGridViewTextBoxColumn.Name = "LatitudeDataGridViewTextBoxColumn";
			LatitudeDataGridViewTextBoxColumn.Width = 70;
			//
			//LongitudeDataGridViewTextBoxColumn
			//
			LongitudeDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			LongitudeDataGridViewTextBoxColumn.DataPropertyName = "Longitude";
			LongitudeDataGridViewTextBoxColumn.HeaderText = "Longitude";
			LongitudeDataGridViewTextBoxColumn.Name = "LongitudeDataGridViewTextBoxColumn";
			LongitudeDataGridViewTextBoxColumn.Width = 79;
			//
			//AddressDataGridViewTextBoxColumn
			//
			AddressDataGridViewTextBoxColumn.DataPropertyName = "Address";
			AddressDataGridViewTextBoxColumn.HeaderText = "Address";
			AddressDataGridViewTextBoxColumn.Name = "AddressDataGridViewTextBoxColumn";
			AddressDataGridViewTextBoxColumn.Width = 300;
			//
			//UsedInCalcDataGridViewCheckBoxColumn
			//
			UsedInCalcDataGridViewCheckBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			UsedInCalcDataGridViewCheckBoxColumn.DataPropertyName = "UsedInCalc";
			UsedInCalcDataGridViewCheckBoxColumn.HeaderText = "UsedInCalc";
			UsedInCalcDataGridViewCheckBoxColumn.Name = "UsedInCalcDataGridViewCheckBoxColumn";
			UsedInCalcDataGridViewCheckBoxColumn.Width = 68;
			//
			//Highlight
			//
			Highlight.DataPropertyName = "Highlight";
			Highlight.HeaderText = "Highlight";
			Highlight.Name = "Highlight";
			Highlight.Width = 60;
			//
			//BasesBindingSource
			//
			this.BasesBindingSource.DataMember = "Bases";
			this.BasesBindingSource.DataSource = this.CrimeSeriesDataSet;
			//
			//CrimeSeriesDataSet
			//
			this.CrimeSeriesDataSet.DataSetName = "CrimeSeriesDataSet";
			this.CrimeSeriesDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
			//
			//FlowLayoutPanel1
			//
			this.FlowLayoutPanel1.Controls.Add(this.BasesGridFormSelectAllButton);
			this.FlowLayoutPanel1.Controls.Add(this.BasesGridFormClearAllButton);
			this.FlowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.FlowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.FlowLayoutPanel1.Name = "FlowLayoutPanel1";
			this.FlowLayoutPanel1.Size = new System.Drawing.Size(798, 27);
			this.FlowLayoutPanel1.TabIndex = 1;
			//
			//BasesGridFormSelectAllButton
			//
			this.BasesGridFormSelectAllButton.Dock = System.Windows.Forms.DockStyle.Top;
			this.BasesGridFormSelectAllButton.Location = new System.Drawing.Point(3, 3);
			this.BasesGridFormSelectAllButton.Name = "BasesGridFormSelectAllButton";
			this.BasesGridFormSelectAllButton.Size = new System.Drawing.Size(75, 23);
			this.BasesGridFormSelectAllButton.TabIndex = 0;
			this.BasesGridFormSelectAllButton.Text = "Select All";
			this.BasesGridFormSelectAllButton.UseVisualStyleBackColor = true;
			this.BasesGridFormSelectAllButton.Click += new System.EventHandler(this.BasesGridFormSelectAllButton_Click);
			//
			//BasesGridFormClearAllButton
			//
			this.BasesGridFormClearAllButton.Location = new System.Drawing.Point(84, 3);
			this.BasesGridFormClearAllButton.Name = "BasesGridFormClearAllButton";
			this.BasesGridFormClearAllButton.Size = new System.Drawing.Size(75, 23);
			this.BasesGridFormClearAllButton.TabIndex = 1;
			this.BasesGridFormClearAllButton.Text = "Clear All";
			this.BasesGridFormClearAllButton.UseVisualStyleBackColor = true;
			this.BasesGridFormClearAllButton.Click += new System.EventHandler(this.BasesGridFormClearAllButton_Click);
			//
			//BasesGridFormSplitContainer
			//
			this.BasesGridFormSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.BasesGridFormSplitContainer.Location = new System.Drawing.Point(0, 0);
			this.BasesGridFormSplitContainer.Name = "BasesGridFormSplitContainer";
			this.BasesGridFormSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			//
			//BasesGridFormSplitContainer.Panel1
			//
			this.BasesGridFormSplitContainer.Panel1.Controls.Add(this.FlowLayoutPanel1);
			//
			//BasesGridFormSplitContainer.Panel2
			//
			this.BasesGridFormSplitContainer.Panel2.Controls.Add(this.CrimeSeriesDataGridView);
			this.BasesGridFormSplitContainer.Size = new System.Drawing.Size(798, 262);
			this.BasesGridFormSplitContainer.SplitterDistance = 27;
			this.BasesGridFormSplitContainer.TabIndex = 3;
			//
			//BasesGridForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(798, 262);
			this.Controls.Add(this.BasesGridFormSplitContainer);
			this.Name = "BasesGridForm";
			this.Text = "Bases";
			((System.ComponentModel.ISupportInitialize)this.CrimeSeriesDataGridView).EndInit();
			((System.ComponentModel.ISupportInitialize)this.BasesBindingSource).EndInit();
			((System.ComponentModel.ISupportInitialize)this.CrimeSeriesDataSet).EndInit();
			this.FlowLayoutPanel1.ResumeLayout(false);
			this.BasesGridFormSplitContainer.Panel1.ResumeLayout(false);
			this.BasesGridFormSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)this.BasesGridFormSplitContainer).EndInit();
			this.BasesGridFormSplitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}
        internal DataGridView CrimeSeriesDataGridView;
        internal DataGridViewTextBoxColumn LabelDataGridViewTextBoxColumn;
        internal DataGridViewTextBoxColumn LatitudeDataGridViewTextBoxColumn;
        internal DataGridViewTextBoxColumn LongitudeDataGridViewTextBoxColumn;
        internal DataGridViewTextBoxColumn AddressDataGridViewTextBoxColumn;
        internal DataGridViewCheckBoxColumn UsedInCalcDataGridViewCheckBoxColumn;
        internal DataGridViewCheckBoxColumn Highlight;
        internal BindingSource BasesBindingSource;
        internal CrimeSeriesDataSet CrimeSeriesDataSet;
        internal FlowLayoutPanel FlowLayoutPanel1;
        internal Button BasesGridFormSelectAllButton;
        internal Button BasesGridFormClearAllButton;
        internal SplitContainer BasesGridFormSplitContainer;
	}
}
