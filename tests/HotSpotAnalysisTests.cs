/*
 * Tests for k-means clustering, nearest-neighbour hierarchical clustering (plain and
 * risk-adjusted), kernel density and STAC, run on small point sets whose results can be worked out
 * by hand. MakeSet turns a flat x,y list into a CPointSet. Block builds 3 by 3 groups, and
 * TwoGroups and Scatter are fixed layouts mixed in with them. Each test initializes a calculation,
 * runs PerformCalculations, and checks the clusters, the error text or the files it writes. The
 * output tests register the dBASE table and the ellipse and hull files before PerformCalculations,
 * then read them back from a fresh temporary folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Interpolation;
using Utilities;
using Xunit;

public class HotSpotAnalysisTests
{
    // Points as x, y pairs; weight and intensity 1.
    private static CPointSet MakeSet(IEnumerable<double> xy)
    {
        // The list is read as pairs, so it must hold an even count; with an odd count, a[k + 1]
        // for the last x throws IndexOutOfRangeException.
        double[] a = xy.ToArray();
        var set = new CPointSet();
        // Projected metres with direct measure, so the distances worked out in the tests' comments
        // are plain straight-line metres.
        set.initialize(DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_METERS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS, true, false, false, false, false);
        var q = new Queue();
        for (int k = 0; k < a.Length; k += 2)
            q.Enqueue(new CSpatialPoint(set.getDistanceFunction(), a[k], a[k + 1]));
        // Every point's weight and intensity are the 1 named above; the set is built from the
        // queue in the order the pairs were given.
        set.BuildPointArray(q);
        return set;
    }

    // A 3 by 3 block of points `step` apart centred on (x, y).
    private static IEnumerable<double> Block(double x, double y, double step = 1.0)
    {
        for (int i = -1; i <= 1; i++)
            for (int j = -1; j <= 1; j++)
            {
                // The loop runs i over columns on the outside, so the first three points are x -
                // step at y - step, y and y + step. Taking 12 numbers (six points) keeps just the
                // two left columns.
                yield return x + i * step;
                yield return y + j * step;
            }
    }

    private static string TempDir()
    {
        // A GUID in "N" form gives every call its own folder, so file-name checks such as counting
        // the folder's files see only this test's output.
        string dir = Path.Combine(Path.GetTempPath(), "hotspot-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // Five points around (10, 10) and six around (50, 50).
    private static readonly double[] TwoGroups = { 9, 9, 11, 9, 9, 11, 11, 11, 10, 10, 49, 49, 51, 49, 49, 51, 51, 51, 50, 50, 50, 51 };

    // Nine apart on a 100 square: far from the blocks and from each other.
    private static readonly double[] Scatter = { 0, 0, 50, 0, 100, 0, 0, 50, 50, 50, 100, 50, 0, 100, 50, 100, 100, 100 };

    private static ResultCluster[] Clusters(CCalcClusterNNH calc)
    {
        // GetClusters returns an untyped collection, so its items are cast to ResultCluster before
        // indexing.
        return calc.GetClusters().Cast<ResultCluster>().ToArray();
    }

    [Fact]
    public void KMeansSplitsTwoSeparatedGroups()
    {
        var calc = new CCalcClusterKMean();
        // Two clusters with a 1 m separation; both groups are about 57 m apart, far beyond it.
        calc.Initialize(MakeSet(TwoGroups), 2, 1.0, 1.0);
        Assert.True(calc.PerformCalculations());
        // Sorting by mean x puts the (10, 10) group first whatever order the clusters come out in.
        ResultKMeansCluster[] res = calc.GetResultClusters().OrderBy(c => c.dMeanX).ToArray();
        Assert.Equal(2, res.Length);
        Assert.Equal(5u, res[0].nPoints);
        Assert.Equal(6u, res[1].nPoints);
        Assert.Equal(10.0, res[0].dMeanX, 1);
        Assert.Equal(10.0, res[0].dMeanY, 1);
        Assert.Equal(50.0, res[1].dMeanX, 0);
        // Four corners 1.414 from the centre and one on it.
        Assert.Equal(4 * 2.0, res[0].dSumOfSquare, 1);

        // Seeds read from a secondary set: one per point, and the clusters follow them.
        var seeded = new CCalcClusterKMean();
        // A fresh calculation, so no state from the first run carries into the seeded one.
        seeded.Initialize(MakeSet(TwoGroups), 2, 1.0, 1.0);
        // Three seed points, so three clusters come out although two were asked for; the 11 points
        // are all still assigned, as the sum checks.
        seeded.UseSecondaryFileForInitialSeeds(MakeSet(new double[] { 0, 0, 12, 12, 60, 60 }));
        Assert.True(seeded.PerformCalculations());
        Assert.Equal(3, seeded.GetResultClusters().Length);
        Assert.Equal(11u, (uint)seeded.GetResultClusters().Sum(c => c.nPoints));
    }

    [Fact]
    public void KMeansRefusesTooFewClustersOrPointsWithItsErrorText()
    {
        var calc = new CCalcClusterKMean();
        // The same object is initialized again for each case, and each failure is read from
        // GetError after PerformCalculations returns false.
        calc.Initialize(MakeSet(TwoGroups), 1, 1.0, 1.0);
        Assert.False(calc.PerformCalculations());
        Assert.Contains("Too few clusters 1!", calc.GetError());

        // 11 clusters for 11 points is refused too, so the number of points must be strictly
        // greater than the number of clusters.
        calc.Initialize(MakeSet(TwoGroups), 11, 1.0, 1.0);
        Assert.False(calc.PerformCalculations());
        Assert.Contains("There are less points 11 than clusters 11!", calc.GetError());

        // A separation wider than the whole set leaves a single starting centre.
        calc.Initialize(MakeSet(TwoGroups), 2, 100.0, 1.0);
        // The widest pair here, (9, 9) to (51, 51), is about 59.4 m apart, so a 100 m separation
        // leaves room for only one centre.
        Assert.False(calc.PerformCalculations());
        Assert.Contains("Unable to find clusters!", calc.GetError());
    }

    [Fact]
    public void KMeansWritesItsTableEllipsesAndHulls()
    {
        string dir = TempDir();
        string dbf = Path.Combine(dir, "km.dbf");
        var calc = new CCalcClusterKMean();
        calc.Initialize(MakeSet(TwoGroups), 2, 1.0, 1.0);
        var table = new CFileXBaseWrap(dbf);
        // The table and both output files are registered before the run; PerformCalculations
        // writes them.
        calc.SaveToDbf(table);
        // File type 2 writes MapInfo .mif and .mid files. The ellipse files come out with the KM
        // prefix and the hull files with the CKM prefix.
        calc.SaveEllipses(Path.Combine(dir, "out.mif"), 2, "Earth Projection", 1, 33);
        calc.SaveHull(Path.Combine(dir, "out.mif"), 2, "Earth Projection", 1, 33);
        Assert.True(calc.PerformCalculations());
        table.Close();

        var read = new CFileXBaseWrap(dbf);
        // The k-means table has ten fields. The calls below read field 9 of records 0 and 1, and
        // those two values are the two clusters' point counts.
        Assert.Equal(10, read.GetFieldCount());
        int[] points = { read.ReadIntegerAttribute(0, 9), read.ReadIntegerAttribute(1, 9) };
        // Sorted, because which cluster is written first is not fixed here.
        Assert.Equal(new[] { 5, 6 }, points.OrderBy(p => p).ToArray());
        read.Close();
        string mid = File.ReadAllText(Path.Combine(dir, "KMout.mid"));
        Assert.Contains("\"Ell1\"", mid);
        Assert.Contains("\"Ell2\"", mid);
        Assert.Contains("\"Hull1\"", File.ReadAllText(Path.Combine(dir, "CKMout.mid")));
    }

    // Blocks of nine around (20, 20), (30, 20), (20, 30) and (80, 80), 8 apart at their nearest;
    // the scatter's threshold is 0.5 * sqrt(10000 / 45) = 7.45.
    private static CPointSet Hierarchy()
    {
        // 36 block points and 9 scatter points make the 45 points in the 100 m square.
        // Neighbouring blocks are nearest at x 21 and x 29, and that 8 m is over the 7.45 m
        // threshold, so every block stays its own cluster.
        return MakeSet(Block(20, 20).Concat(Block(30, 20)).Concat(Block(20, 30)).Concat(Block(80, 80)).Concat(Scatter));
    }

    [Fact]
    public void NearestNeighbourClustersAndTheirSecondOrder()
    {
        var calc = new CCalcClusterNNH();
        // A minimum of 5 points per cluster and a significance of 0.5, for which the one-tailed z
        // below is 0, so the threshold is the mean random distance itself.
        calc.initialize(Hierarchy(), 5, COV_UNIT_TYPE.COVUNIT_METERS, 0.5, 1.0);
        calc.PerformCalculations();
        ResultCluster[] res = Clusters(calc);
        Assert.Equal(0.0, calc.GetZ(), 9);
        Assert.Equal(5, res.Length);
        Assert.All(res.Take(4), c => Assert.Equal(1u, c.nOrder));
        Assert.All(res.Take(4), c => Assert.Equal(9u, c.nPoints));
        // First-order clusters come out numbered in the order their blocks were built: (20, 20),
        // (30, 20), (20, 30), (80, 80).
        Assert.Equal(new[] { 20.0, 30.0, 20.0, 80.0 }, res.Take(4).Select(c => Math.Round(c.dMeanX, 9)));
        Assert.Equal(new uint[] { 1, 2, 3, 4 }, res.Take(4).Select(c => c.nCluster));
        // The three centres within the second order's threshold 0.5 * sqrt(10000 / 4) = 25.
        Assert.Equal(2u, res[4].nOrder);
        Assert.Equal(1u, res[4].nCluster);
        Assert.Equal(3u, res[4].nPoints);
        // The mean of the centres' x values, (20 + 30 + 20) / 3. The centre at (80, 80) is about
        // 85 m from (20, 20), so it stays out.
        Assert.Equal(70.0 / 3.0, res[4].dMeanX, 9);

        // A significance of 0.05 shortens the threshold by 1.645 standard errors.
        var strict = new CCalcClusterNNH();
        strict.initialize(Hierarchy(), 5, COV_UNIT_TYPE.COVUNIT_METERS, 0.05, 1.0);
        // GetZ can be read straight after initialize, before any run.
        Assert.Equal(1.6449, strict.GetZ(), 4);
    }

    [Fact]
    public void NearestNeighbourMinimumPointsAndTooFewPoints()
    {
        // Blocks of nine make no cluster when ten points are needed.
        var calc = new CCalcClusterNNH();
        // Every block holds nine points, one short of the ten-point minimum, and the scatter
        // points are 50 m apart.
        calc.initialize(Hierarchy(), 10, COV_UNIT_TYPE.COVUNIT_METERS, 0.5, 1.0);
        calc.PerformCalculations();
        Assert.Empty(Clusters(calc));

        // A fixed search distance of 1.2 m gives the block's centre its four nearest neighbours
        // and each corner two: one cluster of five, where the scatter's 11.8 m took all nine.
        var fixedDist = new CCalcClusterNNH();
        fixedDist.initialize(MakeSet(Block(20, 20).Concat(Scatter)), 5, COV_UNIT_TYPE.COVUNIT_METERS, 0.5, 1.0);
        fixedDist.setFixedDistance(1.2, COV_UNIT_TYPE.COVUNIT_METERS);
        fixedDist.PerformCalculations();
        // Diagonal neighbours are 1.414 m away, beyond 1.2 m, so only the four edge points are
        // within reach of the centre.
        Assert.Equal(new uint[] { 5 }, Clusters(fixedDist).Select(c => c.nPoints));

        // A minimum below 3 is raised to 3: a pair 1 m apart is no cluster. One above 10000 falls
        // back to 10: a 4 by 4 grid 1 m apart gives an inner point 10 neighbours within 2.1 m.
        var pair = new CCalcClusterNNH();
        pair.initialize(MakeSet(new double[] { 20, 20, 21, 20 }.Concat(Scatter)), 2, COV_UNIT_TYPE.COVUNIT_METERS, 0.5, 1.0);
        pair.setFixedDistance(1.2, COV_UNIT_TYPE.COVUNIT_METERS);
        pair.PerformCalculations();
        // The raised minimum of 3 is more than the pair's 2 points; the scatter is 50 m away.
        Assert.Empty(Clusters(pair));
        var huge = new CCalcClusterNNH();
        // 16 points on x and y from 20 to 23. The inner point (21, 21) has four points at 1 m,
        // four at 1.414 m and two at 2 m within 2.1 m; the next ones are 2.236 m away.
        huge.initialize(MakeSet(Enumerable.Range(0, 16).SelectMany(k => new double[] { 20 + k % 4, 20 + k / 4 }).Concat(Scatter)), 20000, COV_UNIT_TYPE.COVUNIT_METERS, 0.5, 1.0);
        huge.setFixedDistance(2.1, COV_UNIT_TYPE.COVUNIT_METERS);
        huge.PerformCalculations();
        // One cluster of 11 points is found; with the raised minimum of 20000 there would be none.
        Assert.Equal(new uint[] { 11 }, Clusters(huge).Select(c => c.nPoints));

        // Four points are too few to search.
        var few = new CCalcClusterNNH();
        few.initialize(MakeSet(new double[] { 0, 0, 1, 0, 0, 1, 1, 1 }), 3, COV_UNIT_TYPE.COVUNIT_METERS, 0.5, 1.0);
        few.PerformCalculations();
        Assert.Empty(Clusters(few));
    }

    private class NnhProbe : CCalcClusterNNH
    {
        /// <summary>
        /// Gives access to the protected set pointer, so the test can check which set the
        /// calculation holds after the simulations.
        /// </summary>
        public CPointSet Points { get { return m_pPointSet; } }
    }

    [Fact]
    public void NearestNeighbourSimulationPercentilesLeaveTheRealPoints()
    {
        CPointSet points = Hierarchy();
        var calc = new NnhProbe();
        calc.initialize(points, 5, COV_UNIT_TYPE.COVUNIT_METERS, 0.5, 1.0);
        // 20 m around each of 45 random points in the 100 square holds about 6 of them.
        calc.setFixedDistance(20.0, COV_UNIT_TYPE.COVUNIT_METERS);
        // Four simulation runs, each with random points in place of the real ones; the check below
        // makes sure the caller's own set is still the one held afterwards.
        calc.setSimulationRuns(4);
        calc.PerformCalculations();
        Assert.NotEmpty(Clusters(calc));
        Assert.Same(points, calc.Points);
        Assert.True(calc.IsClusterFoundInSimulations());
        int[] clusters = calc.GetSimulationClusters();
        // Eleven percentile entries, checked as rising from entry 0 to entry 10.
        Assert.Equal(11, clusters.Length);
        Assert.True(clusters[0] >= 1);
        Assert.True(clusters[0] <= clusters[10]);
        Assert.True(calc.GetSimulationArea()[0] <= calc.GetSimulationArea()[10]);
        Assert.True(calc.GetSimulationPoints()[0] >= 5);
        Assert.True(calc.GetSimulationDensity()[10] > 0);
    }

    [Fact]
    public void NearestNeighbourWritesItsTableEllipsesAndHulls()
    {
        string dir = TempDir();
        string dbf = Path.Combine(dir, "nnh.dbf");
        var calc = new CCalcClusterNNH();
        calc.initialize(Hierarchy(), 5, COV_UNIT_TYPE.COVUNIT_METERS, 0.5, 1.0);
        var table = new CFileXBaseWrap(dbf);
        calc.SaveToDbf(table);
        // File type 10 writes KML; ellipses go to NNHout.kml and hulls to CNNHout.kml.
        calc.SaveEllipses(Path.Combine(dir, "out.kml"), 10, "", 0, 0);
        calc.SaveHull(Path.Combine(dir, "out.kml"), 10, "", 0, 0);
        calc.PerformCalculations();
        table.Close();

        var read = new CFileXBaseWrap(dbf);
        // Nine fields. The fifth record (index 4) is the second-order cluster: field 0 reads its
        // order, 2, and field 8 its 3 points.
        Assert.Equal(9, read.GetFieldCount());
        Assert.Equal(2, read.ReadIntegerAttribute(4, 0));
        Assert.Equal(3, read.ReadIntegerAttribute(4, 8));
        read.Close();
        // Five placemarks, one ellipse for each of the four first-order clusters and the one
        // second-order cluster.
        Assert.Equal(5, File.ReadAllText(Path.Combine(dir, "NNHout.kml")).Split(new[] { "<Placemark>" }, StringSplitOptions.None).Length - 1);
        Assert.Contains("</kml>", File.ReadAllText(Path.Combine(dir, "CNNHout.kml")));
    }

    // Blocks at (15, 15), (85, 15), (15, 85) and (85, 85) and the scatter.
    private static CPointSet RiskPoints()
    {
        // 36 block points and 9 scatter points. The block at (15, 85) sits in the dense-risk cell
        // set up in the risk test below.
        return MakeSet(Block(15, 15).Concat(Block(85, 15)).Concat(Block(15, 85)).Concat(Block(85, 85)).Concat(Scatter));
    }

    private class RnnhProbe : CCalcClusterRNNH
    {
        // The first-order threshold looked up for (x, y), and the one stored for cell k.
        public unsafe double[] Thresholds(double x, double y, int k)
        {
            // Order 1 is set first so that getThreshold looks up the first-order threshold, the
            // one held in aRisk.
            m_nOrder = 1;
            return new[] { getThreshold(new CSpatialPoint(pGrid.getDistanceFunction(), x, y)), aRisk[k] };
        }
    }

    [Fact]
    public void RiskAdjustedClustersSkipTheBlockWhereTheRiskIsDense()
    {
        // One person at each 10 m cell's centre, the corners to span the square, and 199 more at
        // (15, 85): that cell's expected count gives a threshold under the block's 1 m spacing.
        var people = new List<double> { 0, 0, 100, 100 };
        // 100 people, one at the centre of each 10 m cell; with the two corners and the 199 below
        // there are 301 in all.
        for (int i = 0; i < 10; i++)
            for (int j = 0; j < 10; j++)
                people.AddRange(new double[] { 5 + 10 * i, 5 + 10 * j });
        for (int k = 0; k < 199; k++)
            people.AddRange(new double[] { 15, 85 });
        var kernel = new CCalcKernelDensityParams();
        // The kernel runs over the secondary set, the people, with a normal kernel of fixed 2 m
        // bandwidth.
        kernel.setKernelSingleSource(KERNEL_SOURCE.KERNEL_SOURCE_SECONDARY);
        kernel.setKernelSingleMethod(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_NORMAL);
        kernel.setKernelSingleBandwidth(KERNEL_BANDWIDTH.KERNEL_BANDWIDTH_FIXED_INTERVAL);
        kernel.setKernelSingleInterval(2.0);
        kernel.setKernelSingleUnit(COV_UNIT_TYPE.COVUNIT_METERS);
        kernel.setKernelSingleOutUnit(COV_UNIT_TYPE.COVUNIT_METERS);
        var risk = new CRnnhParams();
        risk.m_nKernelSensitivity = 10;

        var calc = new RnnhProbe();
        calc.initialize(RiskPoints(), 5, COV_UNIT_TYPE.COVUNIT_METERS, 0.5, 1.0, MakeSet(people), risk, kernel);
        // A fixed search distance is plain NNH's: the risk-adjusted thresholds stand.
        calc.setFixedDistance(0.5, COV_UNIT_TYPE.COVUNIT_METERS);
        calc.PerformCalculations();
        ResultCluster[] res = Clusters(calc);
        // Means are rounded and sorted as strings, so the check does not depend on the order the
        // clusters come out in; (15, 85) is missing.
        Assert.Equal(new[] { "15,15", "85,15", "85,85" }, res.Select(c => Math.Round(c.dMeanX, 6) + "," + Math.Round(c.dMeanY, 6)).OrderBy(s => s));
        Assert.All(res, c => Assert.Equal(9u, c.nPoints));
        // The 10 m cells start at the people's corner (0, 0): (10.5, 80.5) is in the dense cell,
        // column 1 of row 8, and (2, 3), below and left of the first cell's centre, in cell 0.
        foreach (double[] t in new[] { calc.Thresholds(10.5, 80.5, 81), calc.Thresholds(2, 3, 0) })
            Assert.Equal(t[1], t[0]);

        // Without the risk every block is a cluster.
        var plain = new CCalcClusterNNH();
        plain.initialize(RiskPoints(), 5, COV_UNIT_TYPE.COVUNIT_METERS, 0.5, 1.0);
        plain.PerformCalculations();
        // The same points without the people, so the missing block is due to the risk thresholds.
        Assert.Equal(4, Clusters(plain).Length);
    }

    // Cells of 2 m centred on (1, 1), (3, 1) and (5, 1), and a second row above when asked for; two
    // points on the first centre and one on the second, so the first row's distances are 0 0 2,
    // 2 2 0 and 4 4 2.
    private static double[] Kde(KERNEL_DENSITY_CALC method, KERNEL_BANDWIDTH bandwidth, double interval, KERNEL_SINGLE_CALC output, uint rows = 1, int savetype = 0, string file = null)
    {
        // Three 2 m columns across 6 m, and 2 m per row asked for.
        var grid = new CGridPointSet(0, 0, 6, 2 * rows, 3u, DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_METERS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS);
        var param = new CCalcKernelDensityParams();
        param.setKernelSingleSource(KERNEL_SOURCE.KERNEL_SOURCE_PRIMARY);
        param.setKernelSingleMethod(method);
        param.setKernelSingleBandwidth(bandwidth);
        param.setKernelSingleInterval(interval);
        // The minimum sample is set to the interval too, so in the adaptive case 2 means two
        // points.
        param.setKernelSingleMinSample(interval);
        param.setKernelSingleUnit(COV_UNIT_TYPE.COVUNIT_METERS);
        param.setKernelSingleOutUnit(COV_UNIT_TYPE.COVUNIT_METERS);
        param.setCalculationMethod(output);
        var calc = new CCalcKernelDensity();
        calc.Initialize(MakeSet(new double[] { 1, 1, 1, 1, 3, 1 }), null, grid, param);
        calc.PerformCalculations(savetype, file);
        // One density value per cell, 3 per row.
        Assert.Equal(3 * rows, calc.getNumberOfDensityPoints());
        return calc.getDensityValues();
    }

    private static void AssertShares(double[] raw, double[] actual)
    {
        Assert.Equal(raw.Length, actual.Length);
        for (int i = 0; i < raw.Length; i++)
            Assert.Equal(raw[i] / raw.Sum(), actual[i], 9);
    }

    [Fact]
    public void KernelDensityOfEachKernelAtHandWorkedCells()
    {
        var fixedBw = KERNEL_BANDWIDTH.KERNEL_BANDWIDTH_FIXED_INTERVAL;
        var prob = KERNEL_SINGLE_CALC.KERNEL_SINGLE_CALC_PROBABILITY;
        // Uniform: 0.1 for each point within 2.5 m.
        AssertShares(new[] { 3.0, 3, 1 }, Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_UNIFORM, fixedBw, 2.5, prob));
        // Triangular: 1 - d/h within h = 4.
        AssertShares(new[] { 2.5, 2, 0.5 }, Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_TRIANGULAR, fixedBw, 4, prob));
        // Quartic: (1 - d^2/h^2)^2 within h = 4.
        AssertShares(new[] { 2.5625, 2.125, 0.5625 }, Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_QUARTIC, fixedBw, 4, prob));
        // Normal: exp(-d^2 / 2h^2) with h = 2.
        double e1 = Math.Exp(-0.5), e4 = Math.Exp(-2);
        // For d = 2, exp(-4/8) = e^-0.5; for d = 4, exp(-16/8) = e^-2.
        AssertShares(new[] { 2 + e1, 2 * e1 + 1, 2 * e4 + e1 }, Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_NORMAL, fixedBw, 2, prob));
        // Negative exponential: exp(-5 d / h) within h = 4.
        double n2 = Math.Exp(-2.5), n4 = Math.Exp(-5);
        // exp(-5 * 2 / 4) = e^-2.5 and exp(-5 * 4 / 4) = e^-5.
        AssertShares(new[] { 2 + n2, 2 * n2 + 1, 2 * n4 + n2 }, Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_NEGATIVE_EXP, fixedBw, 4, prob));
        // Adaptive: each cell widens its bandwidth until it holds 2 points: 0, 2 and 4 m.
        AssertShares(new[] { 2.0, 3, 3 }, Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_UNIFORM, KERNEL_BANDWIDTH.KERNEL_BANDWIDTH_ADAPTIVE, 2, prob));

        // Absolute densities share out the 3 points; relative ones divide them by the 4 m2 cells.
        double[] abs = Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_UNIFORM, fixedBw, 2.5, KERNEL_SINGLE_CALC.KERNEL_SINGLE_CALC_ABS_DENSITY);
        // Three times the uniform shares 3/7, 3/7, 1/7, so the values add up to the 3 points.
        Assert.Equal(new[] { 9.0 / 7, 9.0 / 7, 3.0 / 7 }.Select(v => Math.Round(v, 9)), abs.Select(v => Math.Round(v, 9)));
        abs = Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_UNIFORM, fixedBw, 2.5, KERNEL_SINGLE_CALC.KERNEL_SINGLE_CALC_ABS_DENSITY, 2);
        double[] rel = Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_UNIFORM, fixedBw, 2.5, KERNEL_SINGLE_CALC.KERNEL_SINGLE_CALC_REL_DENSITY, 2);
        // The relative values are the absolute ones divided by the 2 by 2 m cell area of 4 m2,
        // cell by cell.
        Assert.Equal(abs.Select(v => Math.Round(v / 4, 9)), rel.Select(v => Math.Round(v, 9)));
    }

    [Fact]
    public void KernelDensityWritesGridsAndCells()
    {
        string dir = TempDir();
        var fixedBw = KERNEL_BANDWIDTH.KERNEL_BANDWIDTH_FIXED_INTERVAL;
        var abs = KERNEL_SINGLE_CALC.KERNEL_SINGLE_CALC_ABS_DENSITY;
        Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_UNIFORM, fixedBw, 2.5, abs, 2, 32, Path.Combine(dir, "surfer.grd"));
        string[] grd = File.ReadAllLines(Path.Combine(dir, "surfer.grd"));
        Assert.Equal("DSAA", grd[0]);
        // Surfer's header line gives 3 columns and 2 rows.
        Assert.Equal("3 2", grd[1]);
        Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_UNIFORM, fixedBw, 2.5, abs, 2, 128, Path.Combine(dir, "arc.asc"));
        Assert.Equal("ncols 3", File.ReadAllLines(Path.Combine(dir, "arc.asc"))[0]);
        Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_UNIFORM, fixedBw, 2.5, abs, 2, 2, Path.Combine(dir, "cells.mif"));
        // One region per cell of the 3 by 2 grid.
        Assert.Equal(6, File.ReadAllText(Path.Combine(dir, "cells.mif")).Split(new[] { "Region 1" }, StringSplitOptions.None).Length - 1);
        string[] mid = File.ReadAllLines(Path.Combine(dir, "cells.mid"));
        Assert.Equal("\"R1C1\"", mid[0].Split(',')[0]);
        // Labels go row by row: the sixth line is row 2, column 3.
        Assert.Equal("\"R2C3\"", mid[5].Split(',')[0]);
        Kde(KERNEL_DENSITY_CALC.KERNEL_DENSITY_CALC_UNIFORM, fixedBw, 2.5, abs, 2, 0, Path.Combine(dir, "none.mif"));
        // The four files are surfer.grd, arc.asc, cells.mif and cells.mid; save type 0 wrote none.
        Assert.Equal(4, Directory.GetFiles(dir).Length);
    }

    private static CCalcStac Stac(CPointSet points, STAC_SCAN_TYPE scan, uint minPoints, double radius, STAC_BOUNDARY_SOURCE boundary = STAC_BOUNDARY_SOURCE.STAC_BOUNDARY_SOURCE_DATA_SET)
    {
        var param = new CStacParams();
        param.m_dScanRadius = radius;
        param.m_nSearchRadiusUnit = COV_UNIT_TYPE.COVUNIT_METERS;
        param.m_nScanType = scan;
        param.m_nBoundarySource = boundary;
        param.m_nMinPointPerCluster = minPoints;
        param.m_dEllipseStdDev = 1.0;
        param.m_nStacOutputUnit = COV_UNIT_TYPE.COVUNIT_METERS;
        // The reference grid's upper right corner, used only when the boundary comes from the
        // reference grid.
        param.m_dGridURX = param.m_dGridURY = 50;
        var calc = new CCalcStac();
        calc.initialize(points, param);
        return calc;
    }

    // Nine points within 0.71 m of (20, 20), six around (59.75, 40), and the scatter.
    private static CPointSet StacPoints()
    {
        // Block(60, 40, 0.5).Take(12) keeps the x = 59.5 and x = 60 columns, so that group's mean
        // x is 59.75. 9 + 6 + 9 points make 24.
        return MakeSet(Block(20, 20, 0.5).Concat(Block(60, 40, 0.5).Take(12)).Concat(Scatter));
    }

    [Fact]
    public void StacFindsTheTwoDenseGroupsOnBothScans()
    {
        foreach (STAC_SCAN_TYPE scan in new[] { STAC_SCAN_TYPE.STAC_SCAN_TYPE_TRIANGULAR, STAC_SCAN_TYPE.STAC_SCAN_TYPE_RECTANGULAR })
        {
            CCalcStac calc = Stac(StacPoints(), scan, 5, 3.0);
            Assert.True(calc.PerformCalculations());
            ResultCluster[] res = calc.GetResultClusters();
            Assert.Equal(2, res.Length);
            // The nine-point group comes first, then the six-point group.
            Assert.Equal(new uint[] { 9, 6 }, res.Select(c => c.nPoints));
            Assert.Equal(20.0, res[0].dMeanX, 9);
            Assert.Equal(20.0, res[0].dMeanY, 9);
            Assert.Equal(59.75, res[1].dMeanX, 9);
            Assert.Equal(40.0, res[1].dMeanY, 9);
            Assert.Equal(res[1].nPoints / res[1].dArea, res[1].dDensity, 9);
            Assert.Equal(24, calc.GetPointsInsideBoundary());
            // The boundary comes from the data, so it reaches the scatter's 100 m edge.
            Assert.Equal(100.0, calc.GetBoundaryMaxX());
        }
        // The reference grid's boundary (0, 0) to (50, 50) leaves the second group out.
        CCalcStac bounded = Stac(StacPoints(), STAC_SCAN_TYPE.STAC_SCAN_TYPE_TRIANGULAR, 5, 3.0, STAC_BOUNDARY_SOURCE.STAC_BOUNDARY_SOURCE_REFERENCE);
        Assert.True(bounded.PerformCalculations());
        Assert.Equal(new uint[] { 9 }, bounded.GetResultClusters().Select(c => c.nPoints));
        // Inside (0, 0) to (50, 50) lie the nine block points and four scatter points: (0, 0),
        // (50, 0), (0, 50) and (50, 50).
        Assert.Equal(13, bounded.GetPointsInsideBoundary());
    }

    [Fact]
    public void StacMinimumPointsAndLatticeLimit()
    {
        CCalcStac calc = Stac(StacPoints(), STAC_SCAN_TYPE.STAC_SCAN_TYPE_TRIANGULAR, 7, 3.0);
        Assert.True(calc.PerformCalculations());
        // A minimum of 7 drops the six-point group.
        Assert.Equal(new uint[] { 9 }, calc.GetResultClusters().Select(c => c.nPoints));

        // A 5 cm radius would need over 250000 nodes to cover the 100 m square.
        Assert.False(Stac(StacPoints(), STAC_SCAN_TYPE.STAC_SCAN_TYPE_TRIANGULAR, 5, 0.05).PerformCalculations());
        // Both scan types refuse the lattice, and PerformCalculations returns false.
        Assert.False(Stac(StacPoints(), STAC_SCAN_TYPE.STAC_SCAN_TYPE_RECTANGULAR, 5, 0.05).PerformCalculations());
    }

    [Fact]
    public void StacSimulationPercentiles()
    {
        // 49 points 3 m apart: random sets of that many in the 18 m square fill 3 m circles too.
        var grid = new List<double>();
        for (int i = 0; i < 7; i++)
            for (int j = 0; j < 7; j++)
                grid.AddRange(new double[] { 3 * i, 3 * j });
        // Rectangular scan, a minimum of 3 points and a 3 m radius on a grid from 0 to 18 m.
        CCalcStac calc = Stac(MakeSet(grid), STAC_SCAN_TYPE.STAC_SCAN_TYPE_RECTANGULAR, 3, 3.0);
        calc.setSimulationRuns(3);
        Assert.True(calc.PerformCalculations());
        Assert.NotEmpty(calc.GetResultClusters());
        CResultSimulationClusters[] sim = calc.GetSimulationPercentiles();
        // Twelve percentile entries, checked as rising from entry 0 to entry 11.
        Assert.Equal(12, sim.Length);
        Assert.True(sim[0].nClusters >= 1);
        Assert.True(sim[0].nClusters <= sim[11].nClusters);
        Assert.True(sim[0].nPoints >= 3);
        Assert.True(sim[0].dArea <= sim[11].dArea);
        Assert.True(sim[11].dDensity > 0);
        // The boundary stays the data's, not the last random set's.
        Assert.Equal(new[] { 0.0, 0.0, 18.0, 18.0 }, new[] { calc.GetBoundaryMinX(), calc.GetBoundaryMinY(), calc.GetBoundaryMaxX(), calc.GetBoundaryMaxY() });
        // All 49 grid points lie inside the data's own boundary.
        Assert.Equal(49, calc.GetPointsInsideBoundary());
    }

    [Fact]
    public void StacWritesItsTableEllipsesAndHulls()
    {
        string dir = TempDir();
        string dbf = Path.Combine(dir, "stac.dbf");
        CCalcStac calc = Stac(StacPoints(), STAC_SCAN_TYPE.STAC_SCAN_TYPE_TRIANGULAR, 5, 3.0);
        var table = new CFileXBaseWrap(dbf);
        calc.SaveToDbf(table);
        // File type 8 writes shapefiles; ellipses get the ST prefix and hulls the CST prefix.
        calc.SaveEllipses(Path.Combine(dir, "out.shp"), 8, "", 0, 0);
        calc.SaveHull(Path.Combine(dir, "out.shp"), 8, "", 0, 0);
        Assert.True(calc.PerformCalculations());
        table.Close();

        var read = new CFileXBaseWrap(dbf);
        Assert.Equal(9, read.GetFieldCount());
        Assert.Equal(2, read.ReadIntegerAttribute(1, 0));
        // The second record is the six-point group: field 0 reads 2, field 7 reads its 6 points,
        // and field 1 its mean x of 59.75.
        Assert.Equal(6, read.ReadIntegerAttribute(1, 7));
        Assert.Equal(59.75, read.ReadDoubleAttribute(1, 1), 6);
        read.Close();
        Assert.True(File.Exists(Path.Combine(dir, "STout.shp")));
        Assert.True(File.Exists(Path.Combine(dir, "CSTout.dbf")));
    }
}
