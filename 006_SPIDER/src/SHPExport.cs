/*
 * Writes the current crime-series analysis to up to three ESRI shapefiles next to a chosen path: a
 * point file of crimes, offender bases and the centre of minimum distance; a polyline file of
 * outlines drawn on a MapPoint map; and a polygon-with-measure file of named grid cells.
 * exportMapPointShapes reads the main form's data set and CMD coordinates, then walks the map's
 * shapes. It hands each rectangle, circle or cell to one of three private helpers, which turn a
 * centre, height and width into vertices. Every helper converts distances into coordinates through
 * the main form's FindRelativeLocation, so the main form must already hold its data before an
 * export. Records are collected in memory, and each file is written only at the end.
 */
namespace SPIDER {
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using MapPoint;
    using Microsoft.CSharp;
    using ShapeFileLibrary;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// Keeps no fields. Each export builds its three shapefiles inside one call, and the helpers
    /// share only the direction codes and the main form.
    /// </summary>
    public class SHPExport
    {
        /// <summary>
        /// These direction codes are passed as the fourth argument of FindRelativeLocation. The
        /// helpers use all four to find the edges of a shape around its centre.
        /// </summary>
        private const int NORTH = 0;

        private const int EAST = 1;

        private const int SOUTH = 2;

        private const int WEST = 3;

        /// <summary>
        /// Builds the point, polyline and polygon-M files from the data set and from objMap, then
        /// writes each one that ended up with records. Only the folder and base name of path are
        /// used; its own extension is dropped.
        /// </summary>
        public void exportMapPointShapes(Map objMap, string path)
        {
            int slash;
            string folder;
            string fileName;
            string baseName;
            // Splits on the last backslash. For "C:\out\case.shp", folder is "C:\out\" and
            // fileName is "case.shp". With no backslash, slash is -1, so folder is empty and the
            // output names stay relative.
            slash = path.LastIndexOf(@"\");
            folder = path.Substring(0, slash + 1);
            fileName = path.Substring(slash + 1);
            // LastIndexOf takes the last dot, so "case.v2.shp" gives "case.v2". A name with no dot
            // makes Substring receive -1, which throws ArgumentOutOfRangeException.
            baseName = fileName.Substring(0, fileName.LastIndexOf("."));
            // The suffixes PT, PF and NE keep the three outputs apart, giving casePT.SHP,
            // casePF.SHP and caseNE.SHP for the example above.
            ShapeFile pointFile = new ShapeFile(ShapeFile.SHAPETYPE.SHAPETYPE_POINT, folder + baseName + "PT.SHP");
            ShapeFile lineFile = new ShapeFile(ShapeFile.SHAPETYPE.SHAPETYPE_POLYLINE, folder + baseName + "PF.SHP");
            ShapeFile cellFile = new ShapeFile(ShapeFile.SHAPETYPE.SHAPETYPE_POLYGON_M, folder + baseName + "NE.SHP");
            // The point file's fields are SPIDERDesc, then every column of Crimes, then every
            // column of Bases, all as 100-character text. Values of any column type are therefore
            // stored as their string form.
            pointFile.AddAttribute("SPIDERDesc", "CHAR(100)");
            // This try/finally is the expanded form of a foreach. Columns returns a plain
            // IEnumerator, so it is disposed only if it also implements IDisposable.
            IEnumerator enumerator = My.MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Crimes.Columns.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    DataColumn column = (DataColumn)enumerator.Current;
                    pointFile.AddAttribute(column.ColumnName, "CHAR(100)");
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            enumerator = My.MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Bases.Columns.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    DataColumn column = (DataColumn)enumerator.Current;
                    pointFile.AddAttribute(column.ColumnName, "CHAR(100)");
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // The polyline file carries only a description, while each cell carries a numeric
            // Value field.
            lineFile.AddAttribute("SPIDERDesc", "CHAR(100)");
            cellFile.AddAttribute("Value", "Double");
            SHPPointRecord pointRecord = null;
            SHPPolyLineRecord lineRecord = null;
            SHPPolygonMRecord cellRecord = null;
            // Each crime becomes one point at its longitude and latitude, tagged "Crime Scene".
            // Its fields come from the Crimes columns only, so no Bases field is set on these
            // records.
            IEnumerator<CrimeSeriesDataSet.CrimesRow> crimeRows = My.MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Crimes.GetEnumerator();
            try
            {
                while (crimeRows.MoveNext())
                {
                    CrimeSeriesDataSet.CrimesRow row = crimeRows.Current;
                    pointRecord = new SHPPointRecord(row.Longitude, row.Latitude);
                    pointRecord.AddAttribute("SPIDERDesc", "Crime Scene");
                    enumerator = My.MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Crimes.Columns.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            DataColumn column = (DataColumn)enumerator.Current;
                            // A null cell is written as a single space rather than skipped, so
                            // every Crimes field gets a value on every crime record.
                            pointRecord.AddAttribute(column.ColumnName, row.IsNull(column.ColumnName) ? " " : row[column.ColumnName].ToString());
                        }
                    }
                    finally
                    {
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                    pointFile.AddRecord(pointRecord);
                }
            }
            finally
            {
                if (crimeRows != null)
                {
                    crimeRows.Dispose();
                }
            }
            // Offender bases are exported the same way as crimes, tagged "Offender Base" and
            // filled from the Bases columns.
            IEnumerator<CrimeSeriesDataSet.BasesRow> baseRows = My.MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Bases.GetEnumerator();
            try
            {
                while (baseRows.MoveNext())
                {
                    CrimeSeriesDataSet.BasesRow row = baseRows.Current;
                    pointRecord = new SHPPointRecord(row.Longitude, row.Latitude);
                    pointRecord.AddAttribute("SPIDERDesc", "Offender Base");
                    enumerator = My.MyProject.Forms.MainForm.mainCrimeSeriesDataSet.Bases.Columns.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            DataColumn column = (DataColumn)enumerator.Current;
                            pointRecord.AddAttribute(column.ColumnName, row.IsNull(column.ColumnName) ? " " : row[column.ColumnName].ToString());
                        }
                    }
                    finally
                    {
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                    pointFile.AddRecord(pointRecord);
                }
            }
            finally
            {
                if (baseRows != null)
                {
                    baseRows.Dispose();
                }
            }
            // The centre of minimum distance is always added, so the point file has at least one
            // record and is always written. It gets a Label of "CMD" and no data set fields.
            pointRecord = new SHPPointRecord(My.MyProject.Forms.MainForm.CMDLonProperty, My.MyProject.Forms.MainForm.CMDLatProperty);
            pointRecord.AddAttribute("SPIDERDesc", "Center of Minimum Distance");
            pointRecord.AddAttribute("Label", "CMD");
            pointFile.AddRecord(pointRecord);
            // Only shapes whose type and name match the cases below are exported. Any other map
            // shape is passed over.
            enumerator = objMap.Shapes.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    Shape shape = (Shape)enumerator.Current;
                    switch (shape.Type)
                    {
                        case GeoShapeType.geoAutoShape:
                            switch (shape.AutoShapeType)
                            {
                                case GeoAutoShapeType.geoShapeRectangle:
                                    // The offense domain goes to the polyline file as a closed
                                    // outline, not as a polygon.
                                    if (shape.Name == "offenseDomainRectangle")
                                    {
                                        lineRecord = new SHPPolyLineRecord();
                                        this.shapeToVerticesRectangle(lineRecord, shape.Location.Longitude, shape.Location.Latitude, shape.Height, shape.Width);
                                        lineRecord.AddAttribute("SPIDERDesc", "Offense Domain");
                                        lineFile.AddRecord(lineRecord);
                                    }
                                    else if ((shape.Name.Length > 3) && (shape.Name.Substring(0, 3) == "NEF"))
                                    {
                                        // A cell is a rectangle whose name starts with "NEF". Its
                                        // text holds the cell's value, which becomes the measure
                                        // on each of its five vertices.
                                        cellRecord = new SHPPolygonMRecord();
                                        double result = 0.0;
                                        // Text that does not parse gives double.MinValue, so such
                                        // a cell is still exported, with an extreme measure.
                                        if (!double.TryParse(shape.Text, out result))
                                        {
                                            result = double.MinValue;
                                        }
                                        else if (shape.Text == "NaN")
                                        {
                                            // Text that parses and is exactly "NaN" gets a measure
                                            // of 0 rather than NaN.
                                            result = 0.0;
                                        }
                                        this.shapeToVerticesRectangleM(cellRecord, shape.Location.Longitude, shape.Location.Latitude, shape.Height, shape.Width, result);
                                        // The attribute keeps the raw text, so a cell whose
                                        // measure became double.MinValue or 0 still shows what the
                                        // map displayed.
                                        cellRecord.AddAttribute("Value", shape.Text);
                                        cellFile.AddRecord(cellRecord);
                                    }
                                    break;
                                case GeoAutoShapeType.geoShapeRadius:
                                    // Only the radius shape named "ProfileCircle" is exported, as
                                    // a 360-point outline traced by shapeToVerticesCircle.
                                    if (shape.Name == "ProfileCircle")
                                    {
                                        lineRecord = new SHPPolyLineRecord();
                                        this.shapeToVerticesCircle(lineRecord, shape.Location.Longitude, shape.Location.Latitude, shape.Height, shape.Width);
                                        lineRecord.AddAttribute("SPIDERDesc", "Profile Circle");
                                        lineFile.AddRecord(lineRecord);
                                    }
                                    break;
                            }
                            break;
                        // Every map line is exported as an "Axis line", whatever its name.
                        case GeoShapeType.geoLine:
                            {
                                lineRecord = new SHPPolyLineRecord();
                                // Only the first two vertices are exported, so a line with more
                                // points is cut to one segment.
                                Location[] vertices = shape.Vertices;
                                lineRecord.AddPoint(vertices[0].Longitude, vertices[0].Latitude, true);
                                lineRecord.AddPoint(vertices[1].Longitude, vertices[1].Latitude, false);
                                lineRecord.AddAttribute("SPIDERDesc", "Axis line");
                                lineFile.AddRecord(lineRecord);
                                break;
                            }
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // An empty polyline or cell file is not written at all, so those two files may be
            // absent after an export.
            if (pointFile.RecordCount() > 0)
            {
                pointFile.Write();
            }
            if (lineFile.RecordCount() > 0)
            {
                lineFile.Write();
            }
            if (cellFile.RecordCount() > 0)
            {
                cellFile.Write();
            }
        }

        /// <summary>
        /// Approximates an ellipse around the given centre with one vertex per degree, all in a
        /// single part of inrec. Height and width are the full north-south and east-west distances,
        /// halved before being turned into degrees.
        /// </summary>
        private void shapeToVerticesCircle(SHPRecord inrec, double lon, double lat, double height, double width)
        {
            double north = 0.0;
            double west = 0.0;
            double south = 0.0;
            double east = 0.0;
            double scratch = 0.0;
            double pointLat = 0.0;
            double pointLon = 0.0;
            double halfLat = 0.0;
            double halfLon = 0.0;
            int i = 0;
            // Each call moves half the height or width from the centre. Only one of the two ref
            // outputs is wanted each time, and the other is written into a scratch variable.
            My.MyProject.Forms.MainForm.FindRelativeLocation(lat, lon, height / 2.0, NORTH, ref north, ref scratch);
            My.MyProject.Forms.MainForm.FindRelativeLocation(lat, lon, height / 2.0, SOUTH, ref south, ref scratch);
            My.MyProject.Forms.MainForm.FindRelativeLocation(lat, lon, width / 2.0, EAST, ref scratch, ref east);
            My.MyProject.Forms.MainForm.FindRelativeLocation(lat, lon, width / 2.0, WEST, ref scratch, ref west);
            // The results are half-spans in degrees. halfLon is half the east-west longitude span.
            // halfLat is half the difference between the south and north latitudes.
            halfLon = (east - west) / 2.0;
            // When south is the smaller latitude, halfLat is negative, so the sine term moves
            // points south first. i = 0 is the east point, i = 90 the south point, i = 180 the
            // west point and i = 270 the north point.
            halfLat = (south - north) / 2.0;
            // Example: with halfLon 0.02 and halfLat -0.01, i = 90 gives cos 0 and sin 1, so the
            // point sits at lon and lat - 0.01.
            for (i = 0; i <= 359; i++)
            {
                pointLon = lon + (halfLon * Math.Cos((2.0 * Math.PI * i) / 360.0));
                pointLat = lat + (halfLat * Math.Sin((2.0 * Math.PI * i) / 360.0));
                // Only the first vertex passes true, which starts the one part that the other 359
                // vertices extend.
                inrec.AddPoint(pointLon, pointLat, i == 0);
            }
        }

        /// <summary>
        /// Outlines a rectangle of the given full height and width around the centre, as one part
        /// of five vertices.
        /// </summary>
        private void shapeToVerticesRectangle(SHPRecord inrec, double lon, double lat, double height, double width)
        {
            double north = 0.0;
            double west = 0.0;
            double south = 0.0;
            double east = 0.0;
            double scratch = 0.0;
            // The opposite edges are found the same way as in shapeToVerticesCircle.
            My.MyProject.Forms.MainForm.FindRelativeLocation(lat, lon, height / 2.0, NORTH, ref north, ref scratch);
            My.MyProject.Forms.MainForm.FindRelativeLocation(lat, lon, height / 2.0, SOUTH, ref south, ref scratch);
            My.MyProject.Forms.MainForm.FindRelativeLocation(lat, lon, width / 2.0, EAST, ref scratch, ref east);
            My.MyProject.Forms.MainForm.FindRelativeLocation(lat, lon, width / 2.0, WEST, ref scratch, ref west);
            // Corners go north-west, south-west, south-east, north-east, and the fifth vertex
            // repeats the first to close the ring.
            inrec.AddPoint(west, north, true);
            inrec.AddPoint(west, south, false);
            inrec.AddPoint(east, south, false);
            inrec.AddPoint(east, north, false);
            inrec.AddPoint(west, north, false);
        }

        /// <summary>
        /// Draws the same rectangle as shapeToVerticesRectangle, but every vertex carries the
        /// measure M, so the whole cell has one value.
        /// </summary>
        private void shapeToVerticesRectangleM(SHPRecord inrec, double lon, double lat, double height, double width, double M)
        {
            double north = 0.0;
            double west = 0.0;
            double south = 0.0;
            double east = 0.0;
            double scratch = 0.0;
            My.MyProject.Forms.MainForm.FindRelativeLocation(lat, lon, height / 2.0, NORTH, ref north, ref scratch);
            My.MyProject.Forms.MainForm.FindRelativeLocation(lat, lon, height / 2.0, SOUTH, ref south, ref scratch);
            My.MyProject.Forms.MainForm.FindRelativeLocation(lat, lon, width / 2.0, EAST, ref scratch, ref east);
            My.MyProject.Forms.MainForm.FindRelativeLocation(lat, lon, width / 2.0, WEST, ref scratch, ref west);
            // The true flag on the first vertex starts the part, and repeating the north-west
            // corner last closes it.
            inrec.AddPointM(west, north, M, true);
            inrec.AddPointM(west, south, M, false);
            inrec.AddPointM(east, south, M, false);
            inrec.AddPointM(east, north, M, false);
            inrec.AddPointM(west, north, M, false);
        }
    }
}
