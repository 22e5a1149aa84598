using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Interpolation;
using MapPoint;
using Utilities;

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
		/// Miles along a degree of latitude (or of longitude at the equator).
		/// </summary>
		private const double MILES_PER_DEGREE = EARTH_RADIUS_MILES * Math.PI / 180.0;

		/// <summary>
		/// Size in miles of the circle drawn around a highlighted crime or base.
		/// </summary>
		private const double HIGHLIGHT_CIRCLE_MILES = 0.2;

		/// <summary>
		/// Fewest marked crimes the analysis is drawn for: the standard distance deviation divides
		/// by their count less two.
		/// </summary>
		private const int ANALYSIS_MIN_CRIMES = 3;

		/// <summary>
		/// Cells across the offense domain in the NEF grid; its rows follow from the domain's
		/// height, as CGridPointSet makes them.
		/// </summary>
		internal const uint NEF_GRID_COLUMNS = 10;

		/// <summary>
		/// Bandwidth in miles of the negative exponential kernel that scores the NEF cells.
		/// </summary>
		internal const double NEF_INTERVAL_MILES = 2.0;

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
		/// a small circle around each one marked Highlight, and the analysis of the crimes marked
		/// UsedInCalc.
		/// </summary>
		public void RefreshDisplay()
		{
			map.Shapes.Clear();
			map.Pushpins.Clear();
			CMDLonProperty = 0;
			CMDLatProperty = 0;
			CPointSet crimes = new CPointSet();
			crimes.initialize(DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_DEGREES, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS, true, false, false, false, false);
			Queue used = new Queue();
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
					if (t == mainCrimeSeriesDataSet.Crimes && !r.IsNull("UsedInCalc") && (bool)r["UsedInCalc"])
						used.Enqueue(new CSpatialPoint(crimes.getDistanceFunction(), loc.Longitude, loc.Latitude));
				}
			}
			// The analysis of the marked crimes; with fewer than it needs, pins only and a centre of
			// minimum distance of 0.
			if (used.Count >= ANALYSIS_MIN_CRIMES)
			{
				crimes.BuildPointArray(used);
				DrawAnalysis(crimes);
			}
			map.Invalidate();
		}

		/// <summary>
		/// Draws the analysis of the crimes, longitude/latitude points: the centre of minimum
		/// distance (kept in CMDLonProperty/CMDLatProperty), the offense domain (their bounding
		/// box), the axes of their standard deviational ellipse, the profile circle (one standard
		/// distance deviation around the centre of minimum distance) and the NEF cells, the domain
		/// split into a grid whose cells hold their negative exponential kernel density.
		/// </summary>
		private void DrawAnalysis(CPointSet crimes)
		{
			// Spherical distances are in meters.
			double metersPerMile = crimes.getDistConversion(COV_UNIT_TYPE.COVUNIT_MILES);
			CCalcMcmd mcmd = new CCalcMcmd();
			mcmd.PerformCalculations(crimes, 0, null);
			CMDLonProperty = mcmd.GetMinDistanceCenterX();
			CMDLatProperty = mcmd.GetMinDistanceCenterY();
			Location cmd = new Location(CMDLatProperty, CMDLonProperty);
			map.AddPushpin(cmd, "CMD");

			double minLon = 0, minLat = 0, maxLon = 0, maxLat = 0;
			crimes.GetBound(ref minLon, ref minLat, ref maxLon, ref maxLat);
			Location centre = new Location((minLat + maxLat) / 2.0, (minLon + maxLon) / 2.0);
			double height = (maxLat - minLat) * MILES_PER_DEGREE;
			map.Shapes.AddShape(GeoAutoShapeType.geoShapeRectangle, centre, MilesEast(centre.Latitude, maxLon - minLon), height).Name = "offenseDomainRectangle";

			// The ellipse's Y axis is turned clockwise from north by its rotation, its X axis from
			// east; both pass through the mean centre.
			double rotation = 0, x = 0, y = 0, area = 0, meanLon = 0, meanLat = 0, total = 0;
			new CStdDevEllipse(crimes).GetStdEllipse(ref rotation, ref x, ref y, ref area);
			crimes.GetMean(ref meanLon, ref meanLat, ref total);
			x /= metersPerMile;
			y /= metersPerMile;
			AddAxis(meanLat, meanLon, x * Math.Cos(rotation), -x * Math.Sin(rotation));
			AddAxis(meanLat, meanLon, y * Math.Sin(rotation), y * Math.Cos(rotation));

			CCalcMcsd mcsd = new CCalcMcsd();
			mcsd.PerformCalculations(crimes, 0, null);
			double diameter = 2.0 * mcsd.GetStdDis() / metersPerMile;
			map.Shapes.AddShape(GeoAutoShapeType.geoShapeRadius, cmd, diameter, diameter).Name = "ProfileCircle";

			CGridPointSet grid = new CGridPointSet(minLon, minLat, maxLon - minLon, maxLat - minLat, NEF_GRID_COLUMNS, DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_DEGREES, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS);
			CCalcKernelDensityParams param = new CCalcKernelDensityParams();
			param.setKernelSingleSource(KERNEL_SOURCE.KERNEL_SOURCE_PRIMARY);
			param.setKernelSingleMethod(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_NEGATIVE_EXP);
			param.setKernelSingleBandwidth(KERNEL_BANDWIDTH.KERNEL_BANDWIDTH_FIXED_INTERVAL);
			param.setKernelSingleInterval(NEF_INTERVAL_MILES);
			param.setKernelSingleUnit(COV_UNIT_TYPE.COVUNIT_MILES);
			param.setKernelSingleOutUnit(COV_UNIT_TYPE.COVUNIT_MILES);
			param.setCalculationMethod(KERNEL_SINGLE_CALC.KERNEL_SINGLE_CALC_PROBABILITY);
			CCalcKernelDensity kde = new CCalcKernelDensity();
			kde.Initialize(crimes, null, grid, param);
			kde.PerformCalculations(0, null);
			double[] scores = kde.getDensityValues();
			// One cell a grid point, row by row from the south-west corner.
			double cellLon = (maxLon - minLon) / grid.GetColumnCount();
			for (uint i = 0; i < grid.GetPointCount(); i++)
			{
				CSpatialPoint point = grid.GetPoint(i);
				MapPoint.Shape cell = map.Shapes.AddShape(GeoAutoShapeType.geoShapeRectangle, new Location(point.m_dYValue, point.m_dXValue), MilesEast(point.m_dYValue, cellLon), height / grid.GetRowCount());
				cell.Name = "NEF" + (i + 1);
				cell.Text = scores[i].ToString();
			}
		}

		/// <summary>
		/// Draws a line through (lat, lon) between the points east and north miles away from it on
		/// either side.
		/// </summary>
		private void AddAxis(double lat, double lon, double east, double north)
		{
			double dLat = north / MILES_PER_DEGREE;
			double dLon = east / MilesEast(lat, 1.0);
			map.Shapes.AddLine(new Location(lat - dLat, lon - dLon), new Location(lat + dLat, lon + dLon));
		}

		/// <summary>
		/// Miles across dLon degrees of longitude at latitude lat.
		/// </summary>
		private static double MilesEast(double lat, double dLon)
		{
			return dLon * MILES_PER_DEGREE * Math.Cos(lat * Math.PI / 180.0);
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
			new SHPExport().exportMapPointShapes(map, @".\" + Path.GetFileName(ExportFileDialog1.FileName));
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
