using Microsoft.VisualBasic;
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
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
			this.SuspendLayout();
			// 
			// map
			// 
			this.map.Dock = System.Windows.Forms.DockStyle.Fill;
			this.map.Name = "map";
			this.map.TabIndex = 0;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 600);
			this.Controls.Add(this.map);
			this.Name = "MainForm";
			this.Text = "SPIDER";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		internal MapPoint.Map map;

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
	}
}
