/*
 * Writes shapefiles of five shape types through ShapeFile, reads them back and compares part
 * indices, points with any M values, and attribute rows. It also checks that a file read and
 * written again is byte-identical, that a read expecting another type is refused, and that each
 * record type enforces its own rules on where parts may start. ReadBack and Record are shared
 * helpers, and SpiderTests also uses ReadBack. Every test that can show a form runs through
 * SpiderTests.OnUiThread, with Quietly failing on any message box.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ShapeFileLibrary;
using Xunit;

/// <summary>
/// Shares the Forms collection with SpiderTests, so these tests never run alongside the ones that
/// answer dialogs through the process-wide list of open forms.
/// </summary>
[Collection("Forms")]
public class ShapeFileTests
{
    // Reads a shapefile of any type back. Call it on a thread of SpiderTests.OnUiThread.
    public static ShapeFile ReadBack(string path)
    {
        // SHAPETYPE_NULL is passed as the expected type, and the round-trip tests read all five
        // types through this one call and then check FileShapeType; a concrete type that differs
        // from the file's makes Read fail instead.
        ShapeFile file = new ShapeFile(ShapeFile.SHAPETYPE.SHAPETYPE_NULL, path);
        // Read must return true and show no message box, and either failure ends the test.
        SpiderTests.Quietly(() => Assert.True(file.Read()));
        return file;
    }

    /// <summary>
    /// Builds one record of the given type whose coordinates or M values shift with d, so the two
    /// records written per file differ; d = 0 and d = 1 are the values used.
    /// </summary>
    static SHPRecord Record(ShapeFile.SHAPETYPE type, double d)
    {
        switch (type)
        {
            case ShapeFile.SHAPETYPE.SHAPETYPE_POINT:
                return new SHPPointRecord(1 + d, 2 - d);
            case ShapeFile.SHAPETYPE.SHAPETYPE_MULTIPOINT:
                // Points go in without a part flag, since a multipoint record refuses one.
                SHPMultiPointRecord m = new SHPMultiPointRecord();
                m.AddPoint(d, 0);
                m.AddPoint(1, 2 + d);
                return m;
            // Two rings with the same coordinates as the polyline and polygon branch, plus an M
            // per point; only the first M of each ring depends on d, e.g. 1 + d and 5 + d.
            case ShapeFile.SHAPETYPE.SHAPETYPE_POLYGON_M:
                SHPPolygonMRecord pm = new SHPPolygonMRecord();
                pm.AddPointM(0, 0, 1 + d, true);
                pm.AddPointM(0, 1, 2, false);
                pm.AddPointM(1, 1, 3, false);
                pm.AddPointM(0, 0, 4, false);
                pm.AddPointM(5, 5, 5 + d, true);
                pm.AddPointM(5, 6, 6, false);
                pm.AddPointM(6, 6, 7, false);
                pm.AddPointM(5, 5, 8, false);
                return pm;
            default:
                // Polylines and polygons share two four-point parts, each ending on its first
                // point: for d = 1 the first is (1,0), (0,1), (1,1), (1,0), and the second starts
                // at index 4. The cast gives the conditional expression a common type.
                SHPRecord r = type == ShapeFile.SHAPETYPE.SHAPETYPE_POLYGON ? (SHPRecord)new SHPPolygonRecord() : new SHPPolyLineRecord();
                r.AddPoint(d, 0, true);
                r.AddPoint(0, 1, false);
                r.AddPoint(1, 1, false);
                r.AddPoint(d, 0, false);
                r.AddPoint(5, 5, true);
                r.AddPoint(5, 6, false);
                r.AddPoint(6, 6, false);
                r.AddPoint(5, 5, false);
                return r;
        }
    }

    [Fact]
    public void WrittenFileReadsBackForEachType()
    {
        Directory.CreateDirectory("SHPTEST");
        SpiderTests.OnUiThread(() =>
        {
            foreach (ShapeFile.SHAPETYPE type in new[] { ShapeFile.SHAPETYPE.SHAPETYPE_POINT, ShapeFile.SHAPETYPE.SHAPETYPE_POLYLINE,
                ShapeFile.SHAPETYPE.SHAPETYPE_POLYGON, ShapeFile.SHAPETYPE.SHAPETYPE_MULTIPOINT, ShapeFile.SHAPETYPE.SHAPETYPE_POLYGON_M })
            {
                // Each type gets its own file named after the enum member, e.g.
                // SHAPETYPE_POINT.SHP.
                string path = @".\SHPTEST\" + type + ".SHP";
                ShapeFile file = new ShapeFile(type, path);
                file.AddAttribute("Name", "CHAR(20)");
                file.AddAttribute("Value", "Double");
                for (int i = 0; i < 2; i++)
                {
                    SHPRecord r = Record(type, i);
                    r.AddAttribute("Name", "record " + i);
                    // Values are passed as text: 0.5 for the first record and 1.5 for the second.
                    r.AddAttribute("Value", (i + 0.5).ToString());
                    file.AddRecord(r);
                }
                SpiderTests.Quietly(file.Write);

                ShapeFile back = ReadBack(path);
                Assert.Equal(type, back.FileShapeType);
                Assert.Equal(2, back.RecordCount());
                for (int i = 0; i < 2; i++)
                {
                    SHPRecord w = file.SHPRecords[i], r = back.SHPRecords[i];
                    Assert.Equal(w.Parts, r.Parts);
                    // Points are compared as (X, Y, M) with M null for points that are not PointM,
                    // so M values count only for the M type.
                    Assert.Equal(w.Points.Select(p => new { p.X, p.Y, M = (p as PointM)?.M }), r.Points.Select(p => new { p.X, p.Y, M = (p as PointM)?.M }));
                    // Attributes are sorted by key first, so their order inside each record
                    // doesn't affect equality.
                    Assert.Equal(w.Attributes.OrderBy(a => a.Key), r.Attributes.OrderBy(a => a.Key));
                }
            }
        });
    }

    [Fact]
    public void ReadFileWritesBackWhole()
    {
        Directory.CreateDirectory("SHPTEST");
        SpiderTests.OnUiThread(() =>
        {
            foreach (ShapeFile.SHAPETYPE type in new[] { ShapeFile.SHAPETYPE.SHAPETYPE_POINT, ShapeFile.SHAPETYPE.SHAPETYPE_POLYLINE,
                ShapeFile.SHAPETYPE.SHAPETYPE_POLYGON, ShapeFile.SHAPETYPE.SHAPETYPE_MULTIPOINT, ShapeFile.SHAPETYPE.SHAPETYPE_POLYGON_M })
            {
                // Named by the enum's number, so these files stay apart from the first test's.
                string path = @".\SHPTEST\AGAIN" + (int)type + ".SHP";
                ShapeFile file = new ShapeFile(type, path);
                file.AddAttribute("Name", "CHAR(20)");
                SHPRecord w = Record(type, 1);
                w.AddAttribute("Name", "record 1");
                file.AddRecord(w);
                SpiderTests.Quietly(file.Write);
                // Keeps the bytes as first written to compare them with the rewrite to the same
                // path.
                byte[] written = File.ReadAllBytes(path);

                // Read and written again, the file keeps its records' boxes and its table's rows.
                SpiderTests.Quietly(ReadBack(path).Write);
                // The rewrite overwrites the same path, so equal bytes mean reading kept
                // everything Write puts out.
                Assert.Equal(written, File.ReadAllBytes(path));
                Assert.Equal(w.Attributes, ReadBack(path).SHPRecords[0].Attributes);
            }
        });
    }

    [Fact]
    public void ReadRefusesAFileOfAnotherType()
    {
        Directory.CreateDirectory("SHPTEST");
        SpiderTests.OnUiThread(() =>
        {
            ShapeFile file = new ShapeFile(ShapeFile.SHAPETYPE.SHAPETYPE_POINT, @".\SHPTEST\REFUSED.SHP");
            file.AddAttribute("Name", "CHAR(10)");
            SHPPointRecord p = new SHPPointRecord(1, 2);
            p.AddAttribute("Name", "a");
            file.AddRecord(p);
            SpiderTests.Quietly(file.Write);
            string shown = null;
            SpiderTests.Answer<Form>(box => { shown = SpiderTests.MessageText(box); box.Close(); });
            // The file holds points but is read with polyline expected.
            ShapeFile back = new ShapeFile(ShapeFile.SHAPETYPE.SHAPETYPE_POLYLINE, @".\SHPTEST\REFUSED.SHP");
            Assert.False(back.Read());
            Assert.Contains("doesn't match expected type", shown);
            // The refused read leaves no records behind.
            Assert.Equal(0, back.RecordCount());
        });
    }

    [Fact]
    public void PartRulesOfEachRecordType()
    {
        SHPPolyLineRecord line = new SHPPolyLineRecord();
        line.AddPoint(0, 0, true);
        // A polyline refuses to start a second part while the first holds only one point.
        Assert.Throws<ShapeDefinitionException>(() => line.AddPoint(1, 1, true));
        line.AddPoint(1, 1, false);
        line.AddPoint(2, 2, true);
        // Parts holds the index at which each part starts.
        Assert.Equal(new[] { 0, 2 }, line.Parts.ToArray());

        SHPPolygonRecord polygon = new SHPPolygonRecord();
        polygon.AddPoint(0, 0, true);
        polygon.AddPoint(0, 1, false);
        polygon.AddPoint(1, 1, false);
        // A new part is refused after three points that haven't come back to (0,0); once (0,0) is
        // added again, the next part starts at index 4.
        Assert.Throws<ShapeDefinitionException>(() => polygon.AddPoint(0, 0, true));
        polygon.AddPoint(0, 0, false);
        polygon.AddPoint(5, 5, true);
        Assert.Equal(new[] { 0, 4 }, polygon.Parts.ToArray());

        var r = new SHPPolygonMRecord();
        r.AddPointM(0, 0, 1, true);
        r.AddPointM(1, 0, 1, false);
        r.AddPointM(1, 1, 1, false);
        Assert.Throws<ShapeDefinitionException>(() => r.AddPointM(0, 0, 1, true));
        r.AddPointM(0, 0, 1, false);
        r.AddPointM(5, 5, 2, true);
        Assert.Equal(new[] { 0, 4 }, r.Parts.ToArray());

        // A multipoint record refuses any part flag, and a point record refuses a second point.
        Assert.Throws<ShapeDefinitionException>(() => new SHPMultiPointRecord().AddPoint(0, 0, true));
        Assert.Throws<ShapeDefinitionException>(() => new SHPPointRecord(0, 0).AddPoint(1, 1));
    }
}
