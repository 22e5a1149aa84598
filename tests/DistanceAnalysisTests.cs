/*
 * Checks the distance-analysis routines with xUnit on small hand-placed point sets in projected
 * metres, so every expected value can be worked out by hand. It covers nearest-neighbour analysis
 * with and without border correction, the rectangular and circular guard rails, and Ripley's K
 * with weights, rails and simulations. It also covers the distance matrices and assigning primary
 * points to their nearest secondaries or to zone polygons. MakeSet, Lattice and Pt build the
 * inputs; WriteZones writes polygons to a temporary shapefile, and ReadTable reads back the dBASE
 * tables that the routines write through CFileXBaseWrap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Crimestat.DistanceAnalysis;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using Utilities;
using Xunit;

public class DistanceAnalysisTests
{
    /// <summary>
    /// Builds the set in point order from x,y pairs, all with time 0; weight and intensity default
    /// to 1 and are flagged present only when their arrays are given. An odd-length array drops its
    /// last value, because xy.Length / 2 rounds down.
    /// </summary>
    private static CPointSet MakeSet(double[] xy, MEASURE_TYPE mt = MEASURE_TYPE.MEASURE_TYPE_DIRECT, double[] w = null, double[] inten = null)
    {
        var set = new CPointSet();
        set.initialize(DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, mt, UNIT_TYPE.UNIT_TYPE_METERS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS, true, w != null, inten != null, false, false);
        var q = new Queue();
        for (int i = 0; i < xy.Length / 2; i++)
            q.Enqueue(new CSpatialPoint(set.getDistanceFunction(), xy[2 * i], xy[2 * i + 1], w == null ? 1 : w[i], inten == null ? 1 : inten[i], 0));
        set.BuildPointArray(q);
        return set;
    }

    /// <summary>
    /// Lays n*n points out row by row at the given spacing: i % n is the column and i / n the row,
    /// so Lattice(2, 5) gives (0,0), (5,0), (0,5), (5,5).
    /// </summary>
    private static double[] Lattice(int n, double step)
    {
        var xy = new double[2 * n * n];
        for (int i = 0; i < n * n; i++)
        {
            xy[2 * i] = (i % n) * step;
            xy[2 * i + 1] = (i / n) * step;
        }
        return xy;
    }

    /// <summary>
    /// The point uses the set's distance function but is not added to the set.
    /// </summary>
    private static CSpatialPoint Pt(CPointSet set, double x, double y)
    {
        return new CSpatialPoint(set.getDistanceFunction(), x, y);
    }

    // Corners of a 10 by 10 square and its centre: each corner's nearest neighbour is the centre.
    private static readonly double[] SquareAndCentre = { 0, 0, 10, 0, 0, 10, 10, 10, 5, 5 };

    [Fact]
    public void NnaOnARegularLatticeGivesTheDispersedIndex()
    {
        // 5 x 5 lattice of spacing 1: every nearest and second-nearest neighbour is at 1. The
        // bounding rectangle is 4 x 4, so density 25/16 and the random mean 0.5/1.25 = 0.4.
        var nna = new CCalcNna();
        nna.Initialize(MakeSet(Lattice(5, 1)));
        // Both settings come before PerformCalculations, so its results cover two orders and the
        // user area.
        nna.SetNumberOfNearestNeighbors(2);
        nna.SetArea(100, COV_UNIT_TYPE.COVUNIT_METERS);
        nna.PerformCalculations();

        Assert.Equal(1.0, nna.GetMeanNNDistance(), 9);
        Assert.Equal(1.0, nna.GetMinimumNNDistance(), 9);
        Assert.Equal(16.0, nna.GetBoundingRectangleArea(), 9);
        Assert.Equal(0.4, nna.GetMeanRandomDistanceOnBoundingRectangle(), 9);
        Assert.Equal(2.5, nna.GetNNIndexOnBoundingRectangle(), 9);
        // Standard error 0.26136 / sqrt(N² / A) = 0.26136 / sqrt(625 / 16) = 0.26136 / 6.25 ≈
        // 0.0418.
        Assert.Equal(0.26136 / 6.25, nna.GetStandardErrorOnBoundingRectangle(), 9);
        // z = (1 - 0.4) / 0.0418 ≈ 14.35; being this large, it is compared to six places only.
        Assert.Equal(0.6 / (0.26136 / 6.25), nna.GetZTestStatisticOnBoundingRectangle(), 6);
        // For so large a z the test expects exactly 0.0001, compared with no tolerance.
        Assert.Equal(0.0001, nna.GetPValueTwoTailOnBoundingRectangle());
        Assert.Equal(new[] { 1.0, 1.0 }, nna.GetMeanNNDistanceArray());
        // User area 100: density 0.25, random mean 1, so the index is 1; the orders use this
        // area too: second order 2/0.5 * 3/4 * 4/8 = 1.5.
        Assert.Equal(1.0, nna.GetNNIndexArray()[0], 9);
        Assert.Equal(1 / 1.5, nna.GetNNIndexArray()[1], 9);
        Assert.Equal(1.5, nna.GetExpectedNNDistanceArray()[1], 9);
        Assert.Equal(1.0, nna.GetMeanRandomDistanceOnUserInputArea(), 9);
        Assert.Equal(1.0, nna.GetNNIndexOnUserInputArea(), 9);
    }

    [Fact]
    public void NnaBorderCorrectionTakesTheRailAsANeighbour()
    {
        // d ≈ 7.07 is the distance from each corner to the centre, and the centre's own nearest
        // neighbour, a corner, is also d away.
        double d = Math.Sqrt(50);
        var plain = new CCalcNna();
        plain.Initialize(MakeSet(SquareAndCentre));
        plain.PerformCalculations();
        Assert.Equal(d, plain.GetMeanNNDistance(), 9);
        // The largest nearest distance, not the diagonal (14.1) nor the first pair's 10.
        Assert.Equal(d, plain.GetMaximumNNDistance(), 9);

        // Rectangle = bounding box: corners lie on it and add no candidate; the centre is 5 away.
        var rect = new CCalcNna();
        rect.Initialize(MakeSet(SquareAndCentre));
        rect.SetBorderCorrection(BORDER_CORRECTION_TYPE.BORDER_CORRECTION_TYPE_RECTANGULAR);
        rect.PerformCalculations();
        // Only the centre changes, because 5 to the rail is less than d: the mean becomes (28.28 +
        // 5) / 5 ≈ 6.66.
        double m = (4 * d + 5) / 5;
        Assert.Equal(m, rect.GetMeanNNDistance(), 9);
        // This is the sample standard deviation: the squared deviations are divided by N - 1 = 4.
        Assert.Equal(Math.Sqrt((4 * (d - m) * (d - m) + (5 - m) * (5 - m)) / 4), rect.GetStandardDeviationNNDistance(), 9);

        // Circle of area 100 around (5,5): corners lie outside it; the centre is a radius away.
        var cir = new CCalcNna();
        cir.Initialize(MakeSet(SquareAndCentre));
        cir.SetBorderCorrection(BORDER_CORRECTION_TYPE.BORDER_CORRECTION_TYPE_CIRCULAR);
        cir.PerformCalculations();
        // The radius is sqrt(100 / 3.1415927) ≈ 5.64, below d, so the mean becomes (28.28 + 5.64)
        // / 5 ≈ 6.79.
        Assert.Equal((4 * d + Math.Sqrt(100 / 3.1415927)) / 5, cir.GetMeanNNDistance(), 9);
    }

    [Fact]
    public void NnaLinearUsesTheUserLengthAndIsSkippedWithout()
    {
        // Nearest neighbours along the street: 10, 10, 10, 20, 20, 40; random mean 100/5/2 = 10.
        double[] xy = { 0, 0, 10, 0, 20, 0, 40, 0, 60, 0, 100, 0 };
        var nna = new CCalcNna();
        nna.Initialize(MakeSet(xy, MEASURE_TYPE.MEASURE_TYPE_LINEAR));
        // No length has been set yet, so the linear mean stays 0 and no index array is made.
        nna.PerformCalculations();
        Assert.Equal(0.0, nna.GetLinearMeanNNDistance());
        Assert.Null(nna.GetNNIndexArray());

        // 0.1 km becomes 100 in the set's metres, and calling PerformCalculations again on the
        // same object recomputes with it.
        nna.SetLength(0.1, COV_UNIT_TYPE.COVUNIT_KILOMETERS);
        nna.PerformCalculations();
        Assert.Equal(100.0, nna.GetLinearUserInputLength(), 9);
        Assert.Equal(110.0 / 6, nna.GetLinearMeanNNDistance(), 9);
        Assert.Equal(10.0, nna.GetLinearMeanRandomDistanceOnUserInput(), 9);
        // The index is the observed 110 / 6 ≈ 18.33 over the expected 10, that is 110 / 60 ≈ 1.83.
        Assert.Equal(110.0 / 60, nna.GetLinearNNIndexOnUserInput(), 9);
    }

    [Fact]
    public void RailsGiveSignedDistancesInsideAndOutside()
    {
        var set = MakeSet(SquareAndCentre);
        var rect = new CRectGuardRail(set);
        // Inside the box the value is the distance to the nearest edge: (2,5) is 2 from the left
        // edge, and (4,9) is 1 from the top.
        Assert.Equal(2.0, rect.FindClosestRail(Pt(set, 2, 5)), 9);
        Assert.Equal(1.0, rect.FindClosestRail(Pt(set, 4, 9)), 9);
        Assert.Equal(-3.0, rect.FindClosestRail(Pt(set, -3, 5)), 9);
        // Outside it is minus the larger overshoot: (12,14) lies 2 past the right edge and 4 past
        // the top, giving -4 rather than the corner distance of about 4.47.
        Assert.Equal(-4.0, rect.FindClosestRail(Pt(set, 12, 14)), 9);
        // A point on the box's edge counts as within; (5,10.5) lies half a unit above the top.
        Assert.True(rect.IsWithinRails(Pt(set, 10, 10)));
        Assert.False(rect.IsWithinRails(Pt(set, 5, 10.5)));

        // A specified area of 400 grows the 10 x 10 box to 20 x 20 around its centre.
        var grown = MakeSet(SquareAndCentre);
        grown.SetSpecifiedArea(400);
        // The grown box runs from -5 to 15, so (0,5) is 5 from its left edge.
        Assert.Equal(5.0, new CRectGuardRail(grown).FindClosestRail(Pt(grown, 0, 5)), 9);

        // Area 100 * pi: a circle of radius 10 around the mean (5,5).
        var round = MakeSet(SquareAndCentre);
        round.SetSpecifiedArea(100 * 3.1415927);
        var cir = new CCirGuardRail(round);
        // The mean of SquareAndCentre is (5,5). (8,9) is 5 from it, giving 10 - 5 = 5, and (17,21)
        // is 20 away, giving 10 - 20 = -10.
        Assert.Equal(5.0, cir.FindClosestRail(Pt(round, 8, 9)), 6);
        Assert.Equal(-10.0, cir.FindClosestRail(Pt(round, 17, 21)), 6);
        // (11,13) lies exactly 10 from the centre, so a point on the circle counts as within.
        Assert.True(cir.IsWithinRails(Pt(round, 11, 13)));
    }

    [Fact]
    public void RectangularRipleyEdgeWeightsCountTheEdgesTheCircleCrosses()
    {
        var set = MakeSet(SquareAndCentre);
        var rail = new CRectRipleyGuardRail(set);
        Assert.Equal(1.0, rail.ComputeEdgeWeight(Pt(set, 5, 5), 2), 9);
        // On one edge half the circle is kept; at a corner a quarter.
        Assert.Equal(2.0, rail.ComputeEdgeWeight(Pt(set, 0, 5), 2), 6);
        Assert.Equal(4.0, rail.ComputeEdgeWeight(Pt(set, 10, 0), 2), 6);
        // (5,9) reaches only the top edge, 1 away. (1,8.5) reaches the left and top edges and also
        // their corner, which is about 1.80 away and so inside the radius.
        Assert.Equal(rail.CalcKSimple(1, 2), rail.ComputeEdgeWeight(Pt(set, 5, 9), 2), 9);
        Assert.Equal(rail.CalcKBoth(1, 1.5, 2), rail.ComputeEdgeWeight(Pt(set, 1, 8.5), 2), 9);
        // Both edges reached but not the corner (1.6, 1.6 away, radius 2): two separate arcs cut.
        Assert.Equal(Math.PI / (Math.PI - 2 * Math.Acos(0.8)), rail.ComputeEdgeWeight(Pt(set, 1.6, 8.4), 2), 6);
        Assert.Equal(2.3834, rail.ComputeEdgeWeight(Pt(set, -1, 5), 2), 9);
    }

    // A 300 x 300 box (bin width 1, bins 1..100) with one pair 10 apart: from 10 on, the two rows
    // of the pair count one neighbour each.
    private static readonly double[] OnePair = { 0, 0, 0, 10, 300, 300 };

    /// <summary>
    /// Sets the border correction before Initialize and returns an object ready for
    /// PerformCalculations.
    /// </summary>
    private static CCalcRipleyK Ripley(CPointSet set, COV_UNIT_TYPE unit, BORDER_CORRECTION_TYPE rail = BORDER_CORRECTION_TYPE.BORDER_CORRECTION_TYPE_NONE)
    {
        var k = new CCalcRipleyK();
        k.SetBorderCorrection(rail);
        k.Initialize(set, unit);
        return k;
    }

    [Fact]
    public void RipleyKGivesLOfTheBinsInTheChosenUnit()
    {
        var k = Ripley(MakeSet(OnePair), COV_UNIT_TYPE.COVUNIT_KILOMETERS);
        k.PerformCalculations(null);

        Assert.Equal(100u, k.GetNumberOfBins());
        // Bin 10 lies at 10 m, given as 0.010 because the unit is kilometres; bin 9 at 9 m falls
        // short of the pair, so its L is 0.
        Assert.Equal(0.010, k.GetDistances()[9], 12);
        Assert.Equal(0.0, k.GetLT()[8]);
        // K = 90000 × 2 / 3² = 20000, so L = sqrt(20000 / π) ≈ 79.8 m, returned as 0.0798 km.
        Assert.Equal(Math.Sqrt(90000.0 * 2 / 9 / 3.1415927) / 1000, k.GetLT()[9], 12);
        // Under complete spatial randomness K(d) = pi d^2, so L(d) = d: bin 100 is 100 m.
        Assert.Equal(0.100, k.GetLCSR()[99], 12);
        // Without simulation runs no envelope is made.
        Assert.Null(k.GetLTMin());
    }

    [Fact]
    public void RipleyKWeightsRowsByWeightOrIntensityAndRunsNoSimulation()
    {
        double[] w = { 2, 1, 3 }, inten = { 1, 4, 5 };
        var weighted = Ripley(MakeSet(OnePair, w: w, inten: inten), COV_UNIT_TYPE.COVUNIT_METERS);
        weighted.UseWeightVariable(true);
        weighted.SetSimulationRuns(5);
        weighted.PerformCalculations(null);
        // Rows weighted 2 and 1 over a total weight of 6.
        Assert.Equal(Math.Sqrt(90000.0 * 3 / (6 * 3) / 3.1415927), weighted.GetLT()[9], 9);
        // Although five runs were asked for, the weighted calculation makes no envelope.
        Assert.Null(weighted.GetLTMax());

        var intensity = Ripley(MakeSet(OnePair, w: w, inten: inten), COV_UNIT_TYPE.COVUNIT_METERS);
        intensity.UseIntensityVariable(true);
        intensity.PerformCalculations(null);
        // Intensities 1 and 4 over a total of 10 give K = 90000 × 5 / 30 = 15000 again, so L ≈
        // 69.1 m.
        Assert.Equal(Math.Sqrt(90000.0 * 5 / (10 * 3) / 3.1415927), intensity.GetLT()[9], 9);
    }

    [Fact]
    public void RipleyKBorderCorrectionRaisesTheCountsNearTheBorder()
    {
        // At 10, (0,0) sits in a corner (weight 4) and (0,10) on the left edge with the bottom
        // just reached (weight 2); each row count becomes count * weight.
        var rect = Ripley(MakeSet(OnePair), COV_UNIT_TYPE.COVUNIT_METERS, BORDER_CORRECTION_TYPE.BORDER_CORRECTION_TYPE_RECTANGULAR);
        rect.PerformCalculations(null);
        double dCount = 4 + 2;
        // K = 90000 × 6 / 9 = 60000, so L ≈ 138.2 m.
        Assert.Equal(Math.Sqrt(90000.0 * dCount / 9 / 3.1415927), rect.GetLT()[9], 5);

        var plain = Ripley(MakeSet(OnePair), COV_UNIT_TYPE.COVUNIT_METERS);
        plain.PerformCalculations(null);
        var cir = Ripley(MakeSet(OnePair), COV_UNIT_TYPE.COVUNIT_METERS, BORDER_CORRECTION_TYPE.BORDER_CORRECTION_TYPE_CIRCULAR);
        cir.PerformCalculations(null);
        // For the circular rail only the direction is checked: at bin 100 it must lift L above the
        // uncorrected value.
        Assert.True(cir.GetLT()[99] > plain.GetLT()[99]);
    }

    [Fact]
    public void RipleyKSimulationsGiveAnOrderedEnvelope()
    {
        // Uses 36 points on a 100 x 100 box at spacing 20, with a rectangular rail.
        var k = Ripley(MakeSet(Lattice(6, 20)), COV_UNIT_TYPE.COVUNIT_METERS, BORDER_CORRECTION_TYPE.BORDER_CORRECTION_TYPE_RECTANGULAR);
        k.SetSimulationRuns(20);
        k.PerformCalculations(null);

        double[][] env = { k.GetLTMin(), k.GetLT0_5Percentile(), k.GetLT2_5Percentile(), k.GetLT97_5Percentile(), k.GetLT99_5Percentile(), k.GetLTMax() };
        // With 20 runs, 0.5 percent is a tenth of one run, so the 0.5 and 99.5 percentiles are
        // expected to equal the lowest and highest runs.
        Assert.Equal(env[0], env[1]);
        Assert.Equal(env[4], env[5]);
        for (int i = 0; i < 100; i++)
            for (int j = 1; j < env.Length; j++)
                Assert.True(env[j - 1][i] <= env[j][i]);
        Assert.True(env[5][99] > 0);
    }

    // (0,0), (3,4), (6,8), (9,12) in metres: neighbours 5 m apart along one line.
    private static readonly double[] Line = { 0, 0, 3, 4, 6, 8, 9, 12 };

    [Fact]
    public void DistanceMatrixFillsTheBlockAndRefusesOneOutOfRange()
    {
        var m = new CCalcDisMatrix();
        m.Initialize(MakeSet(Line), COV_UNIT_TYPE.COVUNIT_KILOMETERS);
        // Read from the result, the arguments are first row, first column, last row and last
        // column, 1-based and inclusive. So (2,1,3,3) gives points 2–3 against points 1–3, a 2 x 3
        // block; point 2 at (3,4) is 5 m, that is 0.005 km, from both neighbours.
        Assert.True(m.PerformCalculations(2, 1, 3, 3));
        double[,] block = m.GetMatrix();
        Assert.Equal(new double[,] { { 0.005, 0, 0.005 }, { 0.010, 0.005, 0 } }, block);

        // Row 0 and column 5 of four points are out of range; a refused call leaves the previous
        // block in place as the very same array.
        Assert.False(m.PerformCalculations(0, 1, 2, 2));
        Assert.False(m.PerformCalculations(1, 1, 2, 5));
        Assert.Same(block, m.GetMatrix());
    }

    [Fact]
    public void GridAndSecondaryMatricesFillTheirBlocks()
    {
        var pri = MakeSet(Line);
        var refs = MakeSet(new double[] { 0, 0, 30, 40 });
        var grid = new CCalcPrimGridMatrix();
        grid.Initialize(pri, refs, COV_UNIT_TYPE.COVUNIT_METERS);
        // Primary points 2–4 against references 1–2: (3,4) is 5 from (0,0), and 27 by 36, so 45,
        // from (30,40).
        Assert.True(grid.PerformCalculations(2, 1, 4, 2));
        Assert.Equal(new double[,] { { 5, 45 }, { 10, 40 }, { 15, 35 } }, grid.GetMatrix());
        // Column 3 fails because there are only two reference points.
        Assert.False(grid.PerformCalculations(1, 1, 4, 3));

        var second = new CCalcSecondGridMatrix();
        second.Initialize(pri, refs, COV_UNIT_TYPE.COVUNIT_METERS);
        // The one cell is primary 4 at (9,12) against reference 2 at (30,40): 21 by 28, so 35. Row
        // index 4 can only name a primary point, since there are just two references.
        Assert.True(second.PerformCalculations(4, 2, 4, 2));
        Assert.Equal(new double[,] { { 35 } }, second.GetMatrix());
        Assert.False(second.PerformCalculations(0, 1, 1, 1));

        // The inter-point block starts at (1,1) and runs to the ends of both sets, with a spare
        // row and column.
        var inter = new CalcInterMatrix();
        inter.Initialize(pri, refs, COV_UNIT_TYPE.COVUNIT_METERS);
        Assert.True(inter.PerformCalculations(1, 1, 4, 2));
        // The first row is (0,0), which is 0 from the first reference and 50 from the second.
        Assert.Equal(new double[,] { { 0, 50 }, { 5, 45 }, { 10, 40 }, { 15, 35 } }, Block(inter.GetMatrix(), 4, 2));
        Assert.Equal(5, inter.GetMatrix().GetLength(0));
        // The same request fails once the reference set is empty.
        inter.Initialize(pri, MakeSet(new double[0]), COV_UNIT_TYPE.COVUNIT_METERS);
        Assert.False(inter.PerformCalculations(1, 1, 4, 2));
    }

    /// <summary>
    /// Copies the top-left rows by cols, so the spare row and column stay out of the comparison.
    /// </summary>
    private static double[,] Block(double[,] m, int rows, int cols)
    {
        var b = new double[rows, cols];
        for (int i = 0; i < rows; i++)
            for (int j = 0; j < cols; j++)
                b[i, j] = m[i, j];
        return b;
    }

    [Fact]
    public void AssignPrimaryCountsEachPointAtItsNearestSecondaryTiesGoingLowest()
    {
        var sec = MakeSet(new double[] { 0, 0, 10, 0 });
        var pri = MakeSet(new double[] { 5, 0, 9, 0, 1, 1, -100, 0 });
        var assign = new CCalcAssignPrim();
        assign.Initialize(pri, sec);
        assign.SetWeight(new[] { 2.5, 4.0 });
        // (5,0) is 5 from both secondaries, and the tie goes to the first. (1,1) and (-100,0) also
        // go to the first and (9,0) to the second, giving counts of 3 and 1.
        Assert.True(assign.PerformCalculations(null, null));
        Assert.Equal(new[] { 3, 1 }, assign.GetPointCount());
        // SetWeight gives one weight per secondary, multiplied into its count: 3 × 2.5 and 1 ×
        // 4.0.
        Assert.Equal(new[] { 7.5, 4.0 }, assign.GetWeightedPointCount());
    }

    private static string WriteZones(params Polygon[] zones)
    {
        // A fresh folder per call, named by a new GUID, keeps each test's files apart.
        string dir = Path.Combine(Path.GetTempPath(), "dist-zones-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var features = new List<IFeature>();
        for (int i = 0; i < zones.Length; i++)
            features.Add(new Feature(zones[i], new AttributesTable { { "ZONE", i + 1 } }));
        string path = Path.Combine(dir, "zones.shp");
        Shapefile.WriteAllFeatures(features, path);
        return path;
    }

    private static Polygon Box(double x0, double y0, double x1, double y1)
    {
        // Five coordinates, with the first repeated, close the ring; it runs clockwise, the order
        // shapefiles use for outer rings.
        return new GeometryFactory().CreatePolygon(new[] { new Coordinate(x0, y0), new Coordinate(x0, y1), new Coordinate(x1, y1), new Coordinate(x1, y0), new Coordinate(x0, y0) });
    }

    [Fact]
    public void AssignPrimaryToZonesCountsThePointsInsideEachPolygon()
    {
        string zones = WriteZones(Box(0, 0, 10, 10), Box(10, 0, 20, 10), Box(0, 10, 20, 20));
        var pri = MakeSet(new double[] { 1, 1, 2, 3, 15, 5, 5, 15, 30, 30, 12, 9 });
        var assign = new CCalcAssignPrim();
        // When zones are used, no secondary set is given.
        assign.Initialize(pri, null);
        assign.SetZoneFile(zones);
        assign.SetWeight(new[] { 1.0, 0.5, 2.0 });
        Assert.True(assign.PerformCalculations(null, null));
        // (1,1) and (2,3) fall in the first box, (15,5) and (12,9) in the second, and (5,15) in
        // the top strip; (30,30) falls in none and is not counted.
        Assert.Equal(new[] { 2, 2, 1 }, assign.GetPointCount());
        // The counts times the zone weights: 2 × 1.0, 2 × 0.5 and 1 × 2.0.
        Assert.Equal(new[] { 2.0, 1.0, 2.0 }, assign.GetWeightedPointCount());

        assign.SetZoneFile(Path.Combine(Path.GetDirectoryName(zones), "none.shp"));
        // A zone file that does not exist makes the run fail.
        Assert.False(assign.PerformCalculations(null, null));
    }

    private static List<IAttributesTable> ReadTable(string path, out List<string> fields)
    {
        // Reads the field names in order and then every record, closing the reader before
        // returning.
        using (var reader = new DbfReader(path, null))
        {
            fields = new List<string>();
            foreach (var f in reader.Fields)
                fields.Add(f.Name);
            return new List<IAttributesTable>(reader);
        }
    }

    [Fact]
    public void AssignPrimaryResultTableHoldsTheSecondaryRecordsThenTheCounts()
    {
        string zones = WriteZones(Box(0, 0, 10, 10), Box(10, 0, 20, 10));
        string result = Path.Combine(Path.GetDirectoryName(zones), "result.dbf");
        var table = new CFileXBaseWrap(result);
        // The count field takes this name, and the weighted count takes the same name with W in
        // front, after the zone file's own ZONE field.
        table.m_sfieldname = "PTS";
        var assign = new CCalcAssignPrim();
        assign.Initialize(MakeSet(new double[] { 1, 1, 2, 3, 15, 5 }), null);
        assign.SetZoneFile(zones);
        assign.SetWeight(new[] { 1.0, 0.5 });
        Assert.True(assign.PerformCalculations(table, zones));
        // The count field's index is 1, following ZONE at 0.
        Assert.Equal(1, assign.m_nCountField);
        // Closed before ReadTable opens the same file, so the written table is complete.
        table.Close();

        var records = ReadTable(result, out var fields);
        Assert.Equal(new[] { "ZONE", "PTS", "WPTS" }, fields);
        var rows = records.ConvertAll(r => new[] { Convert.ToDouble(r["ZONE"]), Convert.ToDouble(r["PTS"]), Convert.ToDouble(r["WPTS"]) });
        // Zone 1 holds (1,1) and (2,3), weighted 2 × 1.0; zone 2 holds (15,5), weighted 1 × 0.5.
        Assert.Equal(new[] { new[] { 1.0, 2, 2 }, new[] { 2.0, 1, 0.5 } }, rows);
    }

    [Fact]
    public void RipleyKWritesOneRecordPerBin()
    {
        string result = Path.Combine(Path.GetTempPath(), "ripley-" + Guid.NewGuid().ToString("N") + ".dbf");
        var table = new CFileXBaseWrap(result);
        var k = Ripley(MakeSet(OnePair), COV_UNIT_TYPE.COVUNIT_METERS);
        k.PerformCalculations(table);
        table.Close();

        var records = ReadTable(result, out var fields);
        Assert.Equal(new[] { "Bin", "Distance", "L_t", "L_csr" }, fields);
        // There is one record per bin, 100 in all; record 9 is bin 10, at 10 m.
        Assert.Equal(100, records.Count);
        Assert.Equal(10, Convert.ToInt32(records[9]["Bin"]));
        Assert.Equal(10.0, Convert.ToDouble(records[9]["Distance"]), 6);
        // The stored L_t is compared with GetLT to five places only.
        Assert.Equal(k.GetLT()[9], Convert.ToDouble(records[9]["L_t"]), 5);
    }
}
