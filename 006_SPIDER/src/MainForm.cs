using Microsoft.VisualBasic;
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MapPoint;

namespace SPIDER
{
	/// <summary>
	/// The main window: the map of the program's one crime series, and the menu that opens, saves,
	/// edits and exports it.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{

		// Form overrides dispose to clean up the component list.
		[DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

			// Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;

		[DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.map = new MapPoint.Map();
			this.MenuStrip1 = new System.Windows.Forms.MenuStrip();
			this.FileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.OpenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ExportShapesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.CrimesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.BasesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.OpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.SaveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.ExportFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.MenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// map
			// 
			this.map.Dock = System.Windows.Forms.DockStyle.Fill;
			this.map.Name = "map";
			this.map.TabIndex = 0;
			// 
			// MenuStrip1
			// 
			this.MenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.FileToolStripMenuItem,
			this.ViewToolStripMenuItem});
			this.MenuStrip1.Name = "MenuStrip1";
			this.MenuStrip1.TabIndex = 1;
			// 
			// FileToolStripMenuItem
			// 
			this.FileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.OpenToolStripMenuItem,
			this.SaveToolStripMenuItem,
			this.ExportShapesToolStripMenuItem});
			this.FileToolStripMenuItem.Name = "FileToolStripMenuItem";
			this.FileToolStripMenuItem.Text = "&File";
			// 
			// OpenToolStripMenuItem
			// 
			this.OpenToolStripMenuItem.Name = "OpenToolStripMenuItem";
			this.OpenToolStripMenuItem.Text = "&Open...";
			this.OpenToolStripMenuItem.Click += new System.EventHandler(this.OpenToolStripMenuItem_Click);
			// 
			// SaveToolStripMenuItem
			// 
			this.SaveToolStripMenuItem.Name = "SaveToolStripMenuItem";
			this.SaveToolStripMenuItem.Text = "&Save...";
			this.SaveToolStripMenuItem.Click += new System.EventHandler(this.SaveToolStripMenuItem_Click);
			// 
			// ExportShapesToolStripMenuItem
			// 
			this.ExportShapesToolStripMenuItem.Name = "ExportShapesToolStripMenuItem";
			this.ExportShapesToolStripMenuItem.Text = "&Export shapes...";
			this.ExportShapesToolStripMenuItem.Click += new System.EventHandler(this.ExportShapesToolStripMenuItem_Click);
			// 
			// ViewToolStripMenuItem
			// 
			this.ViewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.CrimesToolStripMenuItem,
			this.BasesToolStripMenuItem});
			this.ViewToolStripMenuItem.Name = "ViewToolStripMenuItem";
			this.ViewToolStripMenuItem.Text = "&View";
			// 
			// CrimesToolStripMenuItem
			// 
			this.CrimesToolStripMenuItem.Name = "CrimesToolStripMenuItem";
			this.CrimesToolStripMenuItem.Text = "&Crimes";
			this.CrimesToolStripMenuItem.Click += new System.EventHandler(this.CrimesToolStripMenuItem_Click);
			// 
			// BasesToolStripMenuItem
			// 
			this.BasesToolStripMenuItem.Name = "BasesToolStripMenuItem";
			this.BasesToolStripMenuItem.Text = "&Bases";
			this.BasesToolStripMenuItem.Click += new System.EventHandler(this.BasesToolStripMenuItem_Click);
			// 
			// OpenFileDialog1
			// 
			this.OpenFileDialog1.Filter = "Crime series (*.xml)|*.xml|All files (*.*)|*.*";
			// 
			// SaveFileDialog1
			// 
			this.SaveFileDialog1.DefaultExt = "xml";
			this.SaveFileDialog1.Filter = "Crime series (*.xml)|*.xml|All files (*.*)|*.*";
			// 
			// ExportFileDialog1
			// 
			this.ExportFileDialog1.DefaultExt = "shp";
			this.ExportFileDialog1.Filter = "Shapefiles (*.shp)|*.shp";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.map);
			this.Controls.Add(this.MenuStrip1);
			this.MainMenuStrip = this.MenuStrip1;
			this.Name = "MainForm";
			this.Text = "SPIDER";
			this.MenuStrip1.ResumeLayout(false);
			this.MenuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		internal MapPoint.Map map;
		internal System.Windows.Forms.MenuStrip MenuStrip1;
		internal System.Windows.Forms.ToolStripMenuItem FileToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem OpenToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem SaveToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem ExportShapesToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem ViewToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem CrimesToolStripMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem BasesToolStripMenuItem;
		internal System.Windows.Forms.OpenFileDialog OpenFileDialog1;
		internal System.Windows.Forms.SaveFileDialog SaveFileDialog1;
		internal System.Windows.Forms.SaveFileDialog ExportFileDialog1;

		/// <summary>
		/// Mean radius of the earth in miles, the map's unit.
		/// </summary>
		private const double EARTH_RADIUS_MILES = 3958.8;

		/// <summary>
		/// Size in miles of the circle drawn around a highlighted crime or base.
		/// </summary>
		private const double HIGHLIGHT_CIRCLE_MILES = 0.2;

		/// <summary>
		/// The program's one crime series. The grids, the map and the export all work on it.
		/// </summary>
		public CrimeSeriesDataSet mainCrimeSeriesDataSet = new CrimeSeriesDataSet();

		/// <summary>
		/// The centre of minimum distance of the series.
		/// </summary>
		public double CMDLonProperty { get; set; }
		public double CMDLatProperty { get; set; }

		public MainForm()
		{

			// This call is required by the Windows Form Designer.
			InitializeComponent();

			mainCrimeSeriesDataSet.UserFields.Rows.Add(mainCrimeSeriesDataSet.UserFields.NewRow());
		}

		/// <summary>
		/// Redraws the map from the main data set: a pushpin for each crime and base with a place,
		/// and a small circle around each one marked Highlight.
		/// </summary>
		public void RefreshDisplay()
		{
			map.Shapes.Clear();
			map.Pushpins.Clear();
			foreach (DataTable t in new DataTable[] { mainCrimeSeriesDataSet.Crimes, mainCrimeSeriesDataSet.Bases })
			{
				foreach (DataRow r in t.Rows)
				{
					if (r.RowState == DataRowState.Deleted || r.IsNull("Latitude") || r.IsNull("Longitude"))
						continue;
					Location loc = new Location((double)r["Latitude"], (double)r["Longitude"]);
					map.AddPushpin(loc, r["Label"].ToString());
					if (!r.IsNull("Highlight") && (bool)r["Highlight"])
						map.Shapes.AddShape(GeoAutoShapeType.geoShapeRadius, loc, HIGHLIGHT_CIRCLE_MILES, HIGHLIGHT_CIRCLE_MILES).Name = "Highlight";
				}
			}
			// The analysis of the series (centre of minimum distance, offense domain, axes,
			// profile circle and NEF cells) is drawn here once its libraries join SPIDER.
			map.Invalidate();
		}

		/// <summary>
		/// The point distance miles from (lat, lon) towards north, east, south or west (direction
		/// 0 to 3) along a great circle.
		/// </summary>
		public void FindRelativeLocation(double lat, double lon, double distance, int direction, ref double newLat, ref double newLon)
		{
			double bearing = direction * Math.PI / 2.0;
			double d = distance / EARTH_RADIUS_MILES;
			double lat1 = lat * Math.PI / 180.0;
			double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(d) + Math.Cos(lat1) * Math.Sin(d) * Math.Cos(bearing));
			double dLon = Math.Atan2(Math.Sin(bearing) * Math.Sin(d) * Math.Cos(lat1), Math.Cos(d) - Math.Sin(lat1) * Math.Sin(lat2));
			newLat = lat2 * 180.0 / Math.PI;
			newLon = lon + dLon * 180.0 / Math.PI;
		}

		/// <summary>
		/// Opens a crime series saved by SPIDER in place of the one in the main data set, and
		/// redraws the map.
		/// </summary>
		private void OpenToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (OpenFileDialog1.ShowDialog() != DialogResult.OK)
				return;
			mainCrimeSeriesDataSet.Clear();
			mainCrimeSeriesDataSet.ReadXml(OpenFileDialog1.FileName);
			// A file without user field captions still leaves the set its one UserFields row.
			if (mainCrimeSeriesDataSet.UserFields.Rows.Count == 0)
				mainCrimeSeriesDataSet.UserFields.Rows.Add(mainCrimeSeriesDataSet.UserFields.NewRow());
			RefreshDisplay();
		}

		/// <summary>
		/// Saves the main data set, schema included, as XML.
		/// </summary>
		private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
				mainCrimeSeriesDataSet.WriteXml(SaveFileDialog1.FileName, XmlWriteMode.WriteSchema);
		}

		/// <summary>
		/// Exports the crimes, bases and the shapes on the map as shapefiles named after the chosen
		/// file, while a note asks the user to wait.
		/// </summary>
		private void ExportShapesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (ExportFileDialog1.ShowDialog() != DialogResult.OK)
				return;
			ExportDialog wait = new ExportDialog();
			wait.Show(this);
			wait.Refresh();
			// The export upper-cases its path and splits it at the last backslash, as on Windows:
			// it gets the bare file name in the chosen folder, made current as the Windows dialog
			// does.
			Directory.SetCurrentDirectory(Path.GetDirectoryName(ExportFileDialog1.FileName));
			new SHPExport().exportMappointShapes(map, @".\" + Path.GetFileName(ExportFileDialog1.FileName));
			wait.Close();
		}

		private void CrimesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			new CrimesGridForm().Show(this);
		}

		private void BasesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			new BasesGridForm().Show(this);
		}
	}
}
