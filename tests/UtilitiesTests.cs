using System;
using System.IO;
using System.Runtime.CompilerServices;
using Utilities;
using Xunit;

public class UtilitiesTests
{
    internal static string Data(string name, [CallerFilePath] string source = "")
    {
        return Path.Combine(Path.GetDirectoryName(source), "data", "utilities", name);
    }

    private static CPointSet MakeSet(DISTANCE_TYPE dt, MEASURE_TYPE mt)
    {
        var set = new CPointSet();
        set.initialize(dt, mt, UNIT_TYPE.UNIT_TYPE_METERS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS, true, false, false, false, false);
        return set;
    }

    internal static CAccumulatedPoints MakePoints(params double[] xy)
    {
        var set = new CAccumulatedPoints(MakeSet(DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT));
        for (int i = 0; i < xy.Length; i += 2)
            set.AddPoint(xy[i], xy[i + 1]);
        set.FinishAdd();
        return set;
    }

    [Fact]
    public void DistancesFollowTheSetsDistanceAndMeasureType()
    {
        // Projected: a 3-4-5 triangle, 7 around the block.
        Assert.Equal(5.0, MakeSet(DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT).calcDistance(0, 0, 3, 4), 9);
        Assert.Equal(7.0, MakeSet(DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_LINEAR).calcDistance(0, 0, 3, 4), 9);
        // Spherical: one degree of arc is 111120 m; around the block from (0,0) to (1,1) the
        // northern edge is shorter by cos(1 degree): (3 * 111120 + 111103.08) / 2.
        Assert.Equal(111120.0, MakeSet(DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL, MEASURE_TYPE.MEASURE_TYPE_DIRECT).calcDistance(0, 0, 1, 0), 3);
        Assert.Equal(222231.54, MakeSet(DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL, MEASURE_TYPE.MEASURE_TYPE_LINEAR).calcDistance(0, 0, 1, 1), 0.01);
        // Along the 60th parallel one degree of longitude is a great circle of
        // 2R asin(cos 60 sin 0.5) = 55559.47 m, a little short of half a degree at the equator.
        Assert.Equal(55559.47, MakeSet(DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL, MEASURE_TYPE.MEASURE_TYPE_DIRECT).calcDistance(0, 60, 1, 60), 0.01);
    }

    [Fact]
    public void PointSetReadFromDelimitedFilesThroughCMultiData()
    {
        // x, y and weight in a comma-separated file; intensity and time in a tab-separated one.
        using (var data = new CMultiData(new[] { Data("points.csv"), Data("intensity.txt") }, new[] { ",", "\t" },
            0, 1, 3, 2, 4, DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_FEET, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS))
        using (var set = new CPointSet(data))
        {
            Assert.Equal(4u, set.GetPointCount());
            double minX = 0, minY = 0, maxX = 0, maxY = 0, minT = 0, maxT = 0;
            set.GetBound(ref minX, ref minY, ref maxX, ref maxY);
            Assert.Equal(new[] { 0.0, 0.0, 4.0, 2.0 }, new[] { minX, minY, maxX, maxY });
            set.getTime(ref minT, ref maxT);
            Assert.Equal(new[] { 5.0, 8.0 }, new[] { minT, maxT });

            // Weights 1,3,2,2 and intensities 1,3,5,7 at (0,0), (4,0), (4,2), (0,2).
            double x = 0, y = 0, total = 0;
            set.GetMean(ref x, ref y, ref total);
            Assert.Equal(new[] { 2.0, 1.0, 4.0 }, new[] { x, y, total });
            set.GetMean(ref x, ref y, ref total, true);
            Assert.Equal(new[] { 2.5, 1.0, 8.0 }, new[] { x, y, total });
            set.GetMean(ref x, ref y, ref total, false, true);
            Assert.Equal(new[] { 2.0, 1.5, 16.0 }, new[] { x, y, total });
            set.GetMean(ref x, ref y, ref total, true, true);
            Assert.Equal(76.0 / 34.0, x, 12);
            Assert.Equal(48.0 / 34.0, y, 12);
            Assert.Equal(2.0, set.GetMeanW());
            Assert.Equal(4.0, set.GetMeanI());
            // (9 + 1 + 1 + 9) / 4 around the mean intensity 4.
            Assert.Equal(5.0, set.getVarianceI());
        }
    }

    [Fact]
    public void UnitConversionsAndReportsInMetresFeetAndMiles()
    {
        // Set units per unit given: a mile is 5280 feet, a metre a thousandth of a kilometre;
        // a set in degrees measures in metres.
        Assert.Equal(5280.0, CPointSet.getDistConversion(UNIT_TYPE.UNIT_TYPE_FEET, COV_UNIT_TYPE.COVUNIT_MILES), 9);
        Assert.Equal(0.001, CPointSet.getDistConversion(UNIT_TYPE.UNIT_TYPE_KILOMETERS, COV_UNIT_TYPE.COVUNIT_METERS), 12);
        Assert.Equal(1000.0, CPointSet.getDistConversion(UNIT_TYPE.UNIT_TYPE_DEGREES, COV_UNIT_TYPE.COVUNIT_KILOMETERS), 9);
        Assert.Equal(7.0, CPointSet.getTimeConversion(TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_WEEKS), 12);
        Assert.Equal(24.0, CPointSet.getTimeConversion(TIME_UNIT_TYPE.TIME_UNIT_TYPE_HOURS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS), 12);

        var result = new CResult();
        result.AddReportMeterFeetMile("Length", 5280.0, UNIT_TYPE.UNIT_TYPE_FEET);
        result.AddReportMeterFeetMileSq("Area", 5280.0 * 5280.0, UNIT_TYPE.UNIT_TYPE_FEET);
        string[] lines = result.GetResultAsFormattedText().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal("Length:  1609.344000 meters, 5280.000000 feet, 1.000000 miles", lines[0]);
        Assert.Equal("Area:  2589988.110336 sq meters, 27878400.000000 sq feet, 1.000000 sq miles", lines[1]);
    }

    [Fact]
    public void GridSetCellsAndRowColumnCounts()
    {
        // 100 wide in 4 columns gives cells of 25, and 60 high needs 3 rows of them (of 20 each).
        using (var grid = new CGridPointSet(0, 0, 100, 60, 4u, DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_METERS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS))
        {
            Assert.Equal(new[] { 12u, 3u, 4u }, new[] { grid.GetPointCount(), grid.GetRowCount(), grid.GetColumnCount() });
            Assert.Equal(new[] { 62.5, 30.0 }, new[] { grid.GetPoint(6).m_dXValue, grid.GetPoint(6).m_dYValue });
            CPointSet cells = grid.getCells();
            Assert.Equal(12u, cells.GetPointCount());
            // Each cell keeps its corners: x, y and (as weight and intensity) the opposite corner.
            for (uint i = 0; i < 12; i++)
            {
                Assert.Equal(25.0, cells.GetPoint(i).m_dWeight - cells.GetPoint(i).m_dXValue, 9);
                Assert.Equal(20.0, cells.GetPoint(i).m_dIntensity - cells.GetPoint(i).m_dYValue, 9);
            }
        }
        // A negative width moves the origin to the left edge: 0..100 by 0..50 in cells of 25.
        using (var grid = new CGridPointSet(100, 0, -100, 50, 25.0, DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_METERS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS))
        {
            Assert.Equal(new[] { 8u, 2u, 4u }, new[] { grid.GetPointCount(), grid.GetRowCount(), grid.GetColumnCount() });
            Assert.Equal(new[] { 12.5, 12.5 }, new[] { grid.GetPoint(0).m_dXValue, grid.GetPoint(0).m_dYValue });
        }
        // One row of 4: still a cell a point, each 25 wide.
        using (var grid = new CGridPointSet(0, 0, 100, 10, 4u, DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_METERS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS))
        {
            CPointSet cells = grid.getCells();
            Assert.Equal(4u, cells.GetPointCount());
            Assert.Equal(25.0, cells.GetPoint(3).m_dWeight - cells.GetPoint(3).m_dXValue, 9);
        }
    }

    private static unsafe double[] Row(CDistanceMatrix matrix, uint row)
    {
        using (CRowIteratorParam param = matrix.GetParameters(row))
        {
            var values = new double[param.m_nColumns];
            for (int i = 0; i < values.Length; i++)
                values[i] = param.m_adValues[i];
            return values;
        }
    }

    [Fact]
    public void DistanceMatricesSharedFreshAndRemovedFromTheMap()
    {
        CPointSet from = MakePoints(0, 0, 3, 4);
        CPointSet to = MakePoints(0, 0, 6, 8, 3, 0);
        CDistanceMatrix shared = CDistanceMatrix.GetMatrix(from, to);
        Assert.Same(shared, CDistanceMatrix.GetMatrix(from, to));
        Assert.NotSame(shared, CDistanceMatrix.GetMatrix(to, from));
        CDistanceMatrix unique = CDistanceMatrix.GetUniqueMatrix(from, to);
        Assert.NotSame(shared, unique);
        Assert.NotSame(unique, CDistanceMatrix.GetUniqueMatrix(from, to));
        Assert.Equal(new[] { 5.0, 5.0, 4.0 }, Row(unique, 1));
        Assert.Null(unique.GetParameters(2));

        // CDistanceCalc keeps the pair's shared matrix.
        var calc = new CDistanceCalc();
        calc.Initialize(from, to, "");
        Assert.Same(shared, calc.dMatrix);

        shared.removePointSetFromMap(from, to);
        Assert.NotSame(shared, CDistanceMatrix.GetMatrix(from, to));
    }

    private static void WriteDistanceFile(string path, CPointSet from, CPointSet to, double rowSignature)
    {
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(from.GetPointCount());
            w.Write(to.GetPointCount());
            w.Write(rowSignature);
            w.Write(to.getSignature());
            w.Write(new byte[4096 - 24]);
            for (uint r = 0; r < from.GetPointCount(); r++)
                for (uint c = 0; c < to.GetPointCount(); c++)
                    w.Write(100.0 * r + c);
        }
    }

    [Fact]
    public void DistanceFileOpenedThroughCMemoryMappedDistance()
    {
        // Signatures (the sums of x*y) of their own, so no other test's sets share the file.
        CPointSet from = MakePoints(1, 7, 2, 9);
        CPointSet to = MakePoints(1, 1, 2, 3, 5, 5);
        string path = Path.Combine(Path.GetTempPath(), "util-dist-" + Guid.NewGuid() + ".bin");
        WriteDistanceFile(path, from, to, from.getSignature() + 1);
        Assert.Null(CMemoryMappedDistance.open(path, from, to));

        WriteDistanceFile(path, from, to, from.getSignature());
        CMemoryMappedDistance map = CMemoryMappedDistance.open(path, from, to);
        try
        {
            Assert.Same(map, CMemoryMappedDistance.getMap(from, to));
            Assert.Equal(102.0, map.getCell(1, 2));
            // A matrix made for the pair reads its rows from the file, not from the points.
            Assert.Equal(new[] { 100.0, 101.0, 102.0 }, Row(CDistanceMatrix.GetUniqueMatrix(from, to), 1));
        }
        finally
        {
            map.Dispose();
            File.Delete(path);
        }
        Assert.Null(CMemoryMappedDistance.getMap(from, to));
    }

    [Fact]
    public void DistanceFileOfMoreThanFourGigabytes()
    {
        // 23171 points a set: the last row starts past 2^32 bytes. The file is sparse; only the
        // header and the last row's first cells are written.
        const uint n = 23171;
        double[] xy = new double[2 * n];
        for (int i = 0; i < n; i++)
        {
            xy[2 * i] = i;
            xy[2 * i + 1] = 0.5;
        }
        CPointSet from = MakePoints(xy);
        CPointSet to = MakePoints(xy);
        string path = Path.Combine(Path.GetTempPath(), "util-dist-" + Guid.NewGuid() + ".bin");
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(n);
            w.Write(n);
            w.Write(from.getSignature());
            w.Write(to.getSignature());
            w.BaseStream.SetLength(4096L + 8L * n * n);
            w.BaseStream.Position = 4096L + 8L * n * (n - 1);
            w.Write(7.0);
            w.Write(8.0);
        }
        CMemoryMappedDistance map = CMemoryMappedDistance.open(path, from, to);
        try
        {
            Assert.Equal(8.0, map.getCell(n - 1, 1));
            unsafe
            {
                Assert.Equal(7.0, map.getRow(n - 1)[0]);
            }
        }
        finally
        {
            map.Dispose();
            File.Delete(path);
        }
    }

    [Fact]
    public void SignificanceLevelsAtTheTableEdgesAndStudentT()
    {
        // Below the first critical value nothing is significant; at each value its level is
        // reached; past the last the smallest level stays; the sign of z does not count.
        Assert.Equal(0.0, CMathUtils.lookupProbability(1.6448, true));
        Assert.Equal(0.05, CMathUtils.lookupProbability(1.6449, true));
        Assert.Equal(0.0, CMathUtils.lookupProbability(1.9599, false));
        Assert.Equal(0.05, CMathUtils.lookupProbability(-1.96, false));
        Assert.Equal(0.01, CMathUtils.lookupProbability(2.5758, false));
        Assert.Equal(0.001, CMathUtils.lookupProbability(-3.2905, false));
        Assert.Equal(0.0001, CMathUtils.lookupProbability(3.7190, true));
        Assert.Equal(0.0001, CMathUtils.lookupProbability(40.0, false));
        // With one degree of freedom t is Cauchy: P(T <= 1) = 3/4.
        Assert.Equal(0.75, CMathUtils.computeStudentTest(1, 1.0), 9);
        Assert.Equal(0.5, CMathUtils.computeStudentTest(10, 0.0), 9);
    }
}
