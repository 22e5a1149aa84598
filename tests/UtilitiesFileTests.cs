/*
 * Tests that the Utilities output classes write readable files: vector outputs in each file type,
 * shapefile and xBase tables, and ASCII and polygon grids. Each file is read back on its own,
 * through NetTopologySuite, LINQ to XML or plain line parsing, and compared with what was written.
 * Tests that write files get their own temporary folder and delete it at the end, so runs never
 * share files. The ellipse, convex hull, spherical conversion and mutex tests check the computed
 * values directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using Utilities;
using Xunit;

public class UtilitiesFileTests
{
    private static string TempDir()
    {
        // The "N" format gives 32 hex digits with no hyphens, so every call makes a fresh folder
        // name.
        string dir = Path.Combine(Path.GetTempPath(), "util-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    private static double Num(string s)
    {
        // The invariant culture makes a dot the decimal separator whatever the machine's locale
        // is.
        return double.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The output as the analyses' setOutput make it: the prefix joined to the file name, and
    /// given as the feature name.
    /// </summary>
    private static CFileOutput SetOutput(string prefix, string name, int fileType)
    {
        // SplitPath works on name by reference, and the bare name is then read from sName. For
        // "dir/map.out" with prefix "P", the tests read the files back from "dir/Pmap" with the
        // extension of the file type.
        var util = new CFileUtilsPub();
        string dir = null, ext = null;
        util.SplitPath(ref name, ref dir, ref ext);
        string fname = util.sName;
        return new CFileOutput(prefix, util.InsertPrefix(ref fname, ref prefix), fileType);
    }

    /// <summary>
    /// Each feature of a written file: its name and its x,y pairs.
    /// </summary>
    private static List<KeyValuePair<string, double[]>> ReadBack(string path, int fileType)
    {
        var features = new List<KeyValuePair<string, double[]>>();
        // Type 2 is read as a .mif/.mid pair, 4 as .bln, 8 as a shapefile, and any other type as
        // KML.
        if (fileType == 2)
        {
            string[] mif = File.ReadAllLines(path + ".mif");
            string[] mid = File.ReadAllLines(path + ".mid");
            Assert.Contains("CoordSys Earth Projection 1, 33", mif);
            // Objects start on the line after "Data". A Point keeps its pair on its own line, a
            // Region has its pair count on the next line, and any other object has the count as
            // its second word.
            for (int i = Array.IndexOf(mif, "Data") + 1; i < mif.Length; i++)
            {
                string[] words = mif[i].Trim().Split(' ');
                var xy = new List<double>();
                if (words[0] == "Point")
                    xy.AddRange(new[] { Num(words[1]), Num(words[2]) });
                else
                {
                    // Each mif[++i] moves i onto the line just read, so the loop's i++ lands on
                    // the next object's line.
                    int n = words[0] == "Region" ? int.Parse(mif[++i].Trim()) : int.Parse(words[1]);
                    for (int k = 0; k < n; k++)
                        xy.AddRange(mif[++i].Split(' ').Select(Num));
                }
                // Names come from the .mid file: the line at the same index as the feature, its
                // first comma field, unquoted.
                features.Add(new KeyValuePair<string, double[]>(mid[features.Count].Split(',')[0].Trim('"'), xy.ToArray()));
            }
        }
        else if (fileType == 4)
        {
            string[] bln = File.ReadAllLines(path + ".bln");
            for (int i = 0; i < bln.Length; i++)
            {
                string[] head = bln[i].Split(',');
                var xy = new List<double>();
                // A header's first field is the number of pair lines that follow, and its third
                // field is the quoted name.
                for (int k = int.Parse(head[0]); k > 0; k--)
                    xy.AddRange(bln[++i].Split(',').Select(Num));
                features.Add(new KeyValuePair<string, double[]>(head[2].Trim('"'), xy.ToArray()));
            }
        }
        else if (fileType == 8)
        {
            foreach (var f in Shapefile.ReadAllFeatures(path + ".shp"))
                features.Add(new KeyValuePair<string, double[]>((string)f.Attributes["NAME"], f.Geometry.Coordinates.SelectMany(c => new[] { c.X, c.Y }).ToArray()));
        }
        else
        {
            XNamespace ns = "http://www.opengis.net/kml/2.2";
            foreach (var p in XDocument.Load(path + ".kml").Descendants(ns + "Placemark"))
                features.Add(new KeyValuePair<string, double[]>(p.Element(ns + "name").Value,
                    p.Descendants(ns + "coordinates").Single().Value.Split(' ').SelectMany(c => c.Split(',')).Select(Num).ToArray()));
        }
        return features;
    }

    /// <summary>
    /// The same x,y pairs, in order or (as a shapefile may turn a ring) in reverse order.
    /// </summary>
    private static void AssertSameCoordinates(double[] expected, double[] actual)
    {
        Assert.Equal(expected.Length, actual.Length);
        // The rings under test start and end on the same pair, so the first pair matches either
        // way. A mismatch in the second pair's x means reversed order. For example, 1,2,1,6,…
        // against 1,2,4,2,… gives 1 against 4, so i=2 is checked at j=10-2-2=6.
        bool reversed = expected.Length > 2 && Math.Abs(expected[2] - actual[2]) > 1e-9;
        for (int i = 0; i < expected.Length; i += 2)
        {
            int j = reversed ? expected.Length - 2 - i : i;
            // Values must agree to 9 decimal places.
            Assert.Equal(expected[i], actual[j], 9);
            Assert.Equal(expected[i + 1], actual[j + 1], 9);
        }
    }

    [Theory]
    [InlineData(2)]
    [InlineData(4)]
    [InlineData(8)]
    [InlineData(10)]
    public void EachFileTypeHoldsAPointAPolygonAndAnEllipse(int fileType)
    {
        string dir = TempDir();
        string name = Path.Combine(dir, "map.out");
        var point = new CUtilsPoint("Mean", 3.5, -2.25);
        var square = new CUtilsRectangle("Box", 1, 2, 3, 4);
        var ellipse = new CUtilsEllipse(4, 2, 10, 20, 0.3);
        // The name given here is what the ellipse's feature is read back as.
        Assert.True(ellipse.ComputePoints(12, "Ell1"));

        // Both outputs share one name and differ only in prefix, so they write to two separate
        // files.
        CFileOutput points = SetOutput("P", name, fileType);
        CFileOutput shapes = SetOutput("E", name, fileType);
        // The file is only opened by the first save.
        Assert.False(points.isOpened());
        Assert.True(point.saveToFile(points));
        Assert.True(points.isOpened());
        Assert.True(square.saveToFile(shapes));
        Assert.True(ellipse.saveToFile(shapes, 7));
        points.close();
        shapes.close();

        var pointsBack = ReadBack(Path.Combine(dir, "Pmap"), fileType);
        Assert.Equal("Mean", pointsBack.Single().Key);
        AssertSameCoordinates(point.m_adPoints, pointsBack[0].Value);
        var shapesBack = ReadBack(Path.Combine(dir, "Emap"), fileType);
        Assert.Equal(new[] { "Box", "Ell1" }, shapesBack.Select(f => f.Key));
        // The rectangle runs from x 1 to 4 and y 2 to 6, so its fourth and fifth arguments are
        // added to its first two. The ring is closed, 5 pairs.
        AssertSameCoordinates(new double[] { 1, 2, 1, 6, 4, 6, 4, 2, 1, 2 }, shapesBack[0].Value);
        AssertSameCoordinates(ellipse.m_adPoints, shapesBack[1].Value);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void ShapefileTableHoldsNameValueAndPointCount()
    {
        string dir = TempDir();
        var output = new CFileOutput("E", Path.Combine(dir, "cells.shp"), 8);
        // The feature is stored with attributes NAME, VALUE and POINTS, taken from the first,
        // fourth and fifth arguments.
        Assert.True(output.Write("R1C1", 5, new double[] { 0, 0, 0, 1, 1, 1, 1, 0, 0, 0 }, 2.5, 9));
        // One shapefile holds one shape type.
        Assert.False(output.Write("Mean", 1, new double[] { 0, 0 }, 0, 0));
        output.close();
        // Single proves that the rejected point left no feature behind.
        var feature = Shapefile.ReadAllFeatures(Path.Combine(dir, "cells.shp")).Single();
        Assert.Equal(new object[] { "R1C1", 2.5, 9 }, new[] { feature.Attributes["NAME"], feature.Attributes["VALUE"], feature.Attributes["POINTS"] });
        Assert.True(File.Exists(Path.Combine(dir, "cells.shx")));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void XBaseTableWrittenReadBackAndExtended()
    {
        string dir = TempDir();
        string path = Path.Combine(dir, "result.dbf");
        var table = new CFileXBaseWrap(path);
        // The arguments are the field name, type, width and decimals.
        table.AddField("Cluster", XB_FT.XB_FT_INT, 7, 0);
        table.AddField("Mean X", XB_FT.XB_FT_FLOATING, 15, 6);
        Assert.Equal(2, table.GetFieldCount());
        for (int i = 0; i < 3; i++)
        {
            // Records are addressed by index and field by position.
            table.WriteIntegerAttribute(i, 0, i + 1);
            table.WriteDoubleAttribute(i, 1, 0.5 * i + 0.125);
        }
        table.Close();

        using (var reader = new DbfReader(path, null))
        {
            Assert.Equal(new[] { "Cluster", "Mean X" }, reader.Fields.Select(f => f.Name));
            // The last record is i = 2: cluster 3 and 0.5 * 2 + 0.125 = 1.125.
            Assert.Equal(new object[] { 3, 1.125 }, reader.Last().GetValues());
        }

        // Opened again, the table keeps its records, and a field added goes after the others.
        table = new CFileXBaseWrap(path);
        Assert.Equal(2, table.GetFieldCount());
        // Record 1 holds 2 and 0.5 + 0.125 = 0.625.
        Assert.Equal(2, table.ReadIntegerAttribute(1, 0));
        Assert.Equal(0.625, table.ReadDoubleAttribute(1, 1));
        table.AddField("Points", XB_FT.XB_FT_INT, 7, 0);
        table.WriteIntegerAttribute(2, 2, 42);
        table.Close();
        table = new CFileXBaseWrap(path);
        Assert.Equal(3, table.GetFieldCount());
        // Reading a double from the integer field gives 3.0.
        Assert.Equal(new[] { 3.0, 1.125, 42.0 }, new[] { table.ReadDoubleAttribute(2, 0), table.ReadDoubleAttribute(2, 1), table.ReadDoubleAttribute(2, 2) });
        // A record that was never written in the added field reads back as zero.
        Assert.Equal(0.0, table.ReadDoubleAttribute(0, 2));
        table.Close();
        Directory.Delete(dir, true);
    }

    [Fact]
    public unsafe void StaticMutexHoldsItsHandle()
    {
        CMutex* pMutex = CUtilities.createStaticMutex(null);
        // m_hObject holds a GCHandle pointer, and the object behind it must be a Mutex.
        Assert.IsType<System.Threading.Mutex>(System.Runtime.InteropServices.GCHandle.FromIntPtr(pMutex->m_hObject).Target);
    }

    [Fact]
    public void ConvexHullOfAKnownSet()
    {
        // A 4 by 3 box with points inside and on its edges; the hull is its four corners, closed.
        CPointSet set = UtilitiesTests.MakePoints(1, 1, 0, 0, 4, 0, 2, 0, 4, 3, 2, 2, 0, 3, 0, 1.5, 3, 1);
        var hull = new CUtilsConvexHull(set, "Hull1");
        // The points lying on edges are left out. The hull keeps the four corners plus the first
        // corner again to close it.
        Assert.Equal(5u, hull.m_nPoints);
        // The hull starts at the lower left corner and runs counterclockwise.
        Assert.Equal(new double[] { 0, 0, 4, 0, 4, 3, 0, 3, 0, 0 }, hull.m_adPoints);
    }

    [Fact]
    public void EllipsePointsAndSphericalConversion()
    {
        // Axes 4 by 2 around (10, 20), turned a quarter turn clockwise: the x axis points south
        // and the y axis east.
        var ellipse = new CUtilsEllipse(4, 2, 10, 20, 90);
        // Four points plus the closing repeat of the first make five.
        Assert.True(ellipse.ComputePoints(4));
        Assert.Equal(5u, ellipse.m_nPoints);
        // The axes are full lengths, so the ellipse reaches 2 along its x axis (south, to y 18)
        // and 1 along its y axis (east, to x 11).
        double[] expected = { 10, 18, 11, 20, 10, 22, 9, 20, 10, 18 };
        for (int i = 0; i < expected.Length; i++)
            Assert.Equal(expected[i], ellipse.m_adPoints[i], 9);

        // In metres around longitude 10, latitude 60: a degree of latitude is 111132.9 m, one of
        // longitude at 60 degrees half of 111120 m.
        var spherical = new CUtilsEllipse(111120, 2 * 111132.9, 10, 60, 0);
        spherical.SetConvertFlag(10, 60);
        Assert.True(spherical.ComputePoints(4, "Ell1"));
        // A half axis of 55560 m is one degree of longitude at 60 degrees, so the first point is
        // at (11, 60).
        Assert.Equal(11.0, spherical.m_adPoints[0], 5);
        Assert.Equal(60.0, spherical.m_adPoints[1], 5);
        Assert.Equal(10.0, spherical.m_adPoints[2], 5);
        // A half axis of 111132.9 m is one degree of latitude, so the second point is at (10, 61).
        Assert.Equal(61.0, spherical.m_adPoints[3], 5);

        // Back the other way: a point one degree east and north of (0, 0) lies 111120 m from the
        // prime meridian along its parallel (times cos 1) and 111120 m from the equator.
        double x = 0, y = 0;
        CPointSet.ConvertToXY(1, 1, ref x, ref y);
        // x is checked to the nearest metre, y to 3 decimal places.
        Assert.Equal(111120 * Math.Cos(Math.PI / 180), x, 0);
        Assert.Equal(111120, y, 3);
    }

    [Fact]
    public void GridValuesAsAsciiGridsAndCellPolygons()
    {
        string dir = TempDir();
        // 2 rows of 3 cells of 10 from (0, 0): centres 5, 15, 25 by 5, 15.
        var grid = new CGridPointSet(0, 0, 30, 20, 3u, DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_METERS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS);
        double[] values = { 1, 2, 3, 4, 5, 6 };
        var file = new CFileGrid();
        // Until an output type is set, Write fails.
        Assert.False(file.Write(Path.Combine(dir, "density.txt"), grid, values));
        // Type 32 writes a .grd beside the given name.
        Assert.True(file.SetOutputType(32));
        Assert.True(file.Write(Path.Combine(dir, "density.txt"), grid, values));
        // The lines are columns and rows, the x and y range of the centres, the least and greatest
        // value, and then the rows from lowest y upward.
        Assert.Equal(new[] { "DSAA", "3 2", "5 25", "5 15", "1 6", "1 2 3", "4 5 6" }, File.ReadAllLines(Path.Combine(dir, "density.grd")));
        // Type 128 writes an .asc beside the given name.
        Assert.True(file.SetOutputType(128));
        Assert.True(file.Write(Path.Combine(dir, "density.txt"), grid, values));
        // The .asc lists rows from the top down, so the first three values, the row centred on y
        // 5, come last.
        Assert.Equal(new[] { "ncols 3", "nrows 2", "xllcenter 5", "yllcenter 5", "cellsize 10", "4 5 6", "1 2 3" }, File.ReadAllLines(Path.Combine(dir, "density.asc")));
        // 100 by 60 in 4 columns: cells 25 wide and 20 high, so the rows are centred on 10, 30 and 50.
        var oblong = new CGridPointSet(0, 0, 100, 60, 4u, DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_METERS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS);
        // Twelve values fill 4 columns by 3 rows.
        Assert.True(file.Write(Path.Combine(dir, "oblong.txt"), oblong, new double[12]));
        // With cells that are not square, separate dx and dy lines take the place of cellsize.
        Assert.Equal(new[] { "ncols 4", "nrows 3", "xllcenter 12.5", "yllcenter 10", "dx 25", "dy 20" }, File.ReadAllLines(Path.Combine(dir, "oblong.asc")).Take(6));

        // As polygons, one a cell named by row and column, each with its value.
        var cells = new CFilePseudoGrid(new CFileOutput("", Path.Combine(dir, "cells.bln"), 4));
        Assert.True(cells.Write(grid, values));
        cells.Close();
        // As a using block does after Close.
        cells.Dispose();
        var back = ReadBack(Path.Combine(dir, "cells"), 4);
        // Row 1 is the first row of values, at y centre 5.
        Assert.Equal(new[] { "R1C1", "R1C2", "R1C3", "R2C1", "R2C2", "R2C3" }, back.Select(f => f.Key));
        // Each cell is a closed ring of five pairs.
        Assert.All(back, f => Assert.Equal(10, f.Value.Length));
        Directory.Delete(dir, true);
    }
}
