using System;
using System.Collections;
using System.IO;
using Utilities;
using Xunit;

public class SpatialAutocorrelationTests
{
    // Points as x, y, intensity triples; weight 1.
    private static CPointSet MakeSet(double[] xyi, bool bIntensity = true, UNIT_TYPE ut = UNIT_TYPE.UNIT_TYPE_METERS)
    {
        var set = new CPointSet();
        set.initialize(DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT, ut, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS, true, false, bIntensity, false, false);
        var q = new Queue();
        for (int k = 0; k < xyi.Length; k += 3)
            q.Enqueue(new CSpatialPoint(set.getDistanceFunction(), xyi[k], xyi[k + 1], 1.0, xyi[k + 2], 0.0));
        set.BuildPointArray(q);
        return set;
    }

    private static readonly double[] Square = { 0, 0, 1, 4, 0, 1, 4, 4, 1, 0, 4, 1 };
    // Two pairs of like values far apart: clustered.
    private static readonly double[] Clustered = { 0, 0, 1, 1, 0, 1, 10, 0, 0, 11, 0, 0 };
    // Unit square with like values on the diagonals: a checkerboard.
    private static readonly double[] Checkerboard = { 0, 0, 1, 1, 1, 1, 1, 0, 0, 0, 1, 0 };
    // Pairs of points one apart at the corners of a 100 square; the pairs' values 1, 0, 0, 1.
    private static readonly double[] Corners = { 0, 0, 1, 1, 0, 1, 100, 0, 0, 101, 0, 0, 0, 100, 0, 1, 100, 0, 100, 100, 1, 101, 100, 1 };

    [Fact]
    public void MeanCentreAndStandardDistanceOfASquare()
    {
        var calc = new CCalcMcsd();
        Assert.False(calc.PerformCalculations(MakeSet(Square), 0, null));
        Assert.Equal(2.0, calc.GetMeanX(), 9);
        Assert.Equal(2.0, calc.GetMeanY(), 9);
        // Squared deviations 4 per point in x: sqrt(16 / (4 - 1)).
        Assert.Equal(Math.Sqrt(16.0 / 3.0), calc.GetStdDevX(), 9);
        // Each corner is sqrt(8) from the centre: sqrt(4 * 8 / (4 - 2)) = 4.
        Assert.Equal(4.0, calc.GetStdDis(), 9);
        // Geometric mean of 0, 4, 4, 0 (in x and y) skips the zeros' logs: exp(2 ln 4 / 4) = 2; harmonic 4 / (2/4) = 8.
        Assert.Equal(2.0, calc.GetGeometricMeanX(), 9);
        Assert.Equal(2.0, calc.GetGeometricMeanY(), 9);
        Assert.Equal(8.0, calc.GetHarmonicMeanX(), 9);
        Assert.Contains("Mean ..................:  2.000000 2.000000", calc.GetResult());
    }

    [Fact]
    public void GeometricAndHarmonicMeansAreWeightedByIntensity()
    {
        // x 1, 2, 4 weighing 2, 1, 1: exp((2 ln 1 + ln 2 + ln 4) / 4) = 2^0.75; 4 / (2 + 1/2 + 1/4) = 16/11.
        var calc = new CCalcMcsd();
        calc.PerformCalculations(MakeSet(new double[] { 1, 2, 2, 2, 2, 1, 4, 2, 1 }), 0, null);
        Assert.Equal(Math.Pow(2.0, 0.75), calc.GetGeometricMeanX(), 9);
        Assert.Equal(16.0 / 11.0, calc.GetHarmonicMeanX(), 9);
        Assert.Equal(2.0, calc.GetGeometricMeanY(), 9);
    }

    [Fact]
    public void EmptySetIsRefusedWithItsReportText()
    {
        var empty = MakeSet(new double[0]);
        var mcsd = new CCalcMcsd();
        var mcmd = new CCalcMcmd();
        var sde = new CCalcSde();
        var dmean = new CCalcDMean();
        dmean.Initialize(empty, null);
        Assert.False(mcsd.PerformCalculations(empty, 2, "MAP.MIF"));
        Assert.False(mcmd.PerformCalculations(empty, 2, "MAP.MIF"));
        sde.PerformCalculations(empty, 0, null);
        Assert.False(dmean.PerformCalculations(empty, 2, "MAP.MIF"));
        foreach (string s in new[] { mcsd.GetResult(), mcmd.GetResult(), sde.GetResult(), dmean.GetResult() })
            Assert.Contains("Error: insufficient data.", s);
        // Geary's C needs intensities.
        var geary = new CCalcGearyC();
        geary.Initialize(MakeSet(Square, false), null, false);
        Assert.False(geary.PerformCalculations());
        Assert.Contains("Skipping Geary's \"C\".", geary.GetResult());
    }

    [Fact]
    public void CentreOfMinimumDistancePullsLessTowardAnOutlierThanTheMean()
    {
        var calc = new CCalcMcmd();
        Assert.True(calc.PerformCalculations(MakeSet(new double[] { 0, 0, 1, 2, 0, 1, 0, 2, 1, 2, 2, 1, 11, 11, 1 }), 0, null));
        Assert.Equal(3.0, calc.GetMeanX(), 9);
        // On the diagonal the pulls balance at 1 + 1/sqrt(3).
        Assert.Equal(1.0 + 1.0 / Math.Sqrt(3.0), calc.GetMinDistanceCenterX(), 4);
        Assert.Equal(1.0 + 1.0 / Math.Sqrt(3.0), calc.GetMinDistanceCenterY(), 4);
        Assert.Contains("Iterations", calc.GetResult());
    }

    [Fact]
    public void MedianCentreOfOddAndEvenCounts()
    {
        var calc = new CCalcMedianCenter();
        calc.PerformCalculations(MakeSet(new double[] { 9, 1, 1, 1, 5, 1, 5, 9, 1 }), 0, null);
        Assert.Equal(5.0, calc.GetMedianX());
        Assert.Equal(5.0, calc.GetMedianY());
        calc.PerformCalculations(MakeSet(new double[] { 10, 0, 1, 2, 1, 1, 8, 2, 1, 4, 3, 1 }), 0, null);
        Assert.Equal(6.0, calc.GetMedianX());
        Assert.Equal(1.5, calc.GetMedianY());
        Assert.Contains("Median of X ...........:  6.000000", calc.GetResult());
    }

    [Fact]
    public void EllipseOfPointsAlongTheDiagonalTurnsFortyFiveDegrees()
    {
        // Sums of squares 22 in x and y, cross sum 18: tan(angle) = 1, and along the new axes the
        // squared sums are 4 and 40 over n - 2 = 4, scaled by sqrt(2).
        var calc = new CCalcSde();
        calc.PerformCalculations(MakeSet(new double[] { 1, 1, 1, -1, -1, 1, 3, 3, 1, -3, -3, 1, 1, -1, 1, -1, 1, 1 }), 0, null);
        Assert.Equal(Math.PI / 4, calc.GetRotateAngle(), 9);
        Assert.Equal(Math.Sqrt(2.0), calc.GetStdXAxis(), 9);
        Assert.Equal(Math.Sqrt(20.0), calc.GetStdYAxis(), 9);
        Assert.Equal(Math.PI * Math.Sqrt(40.0), calc.GetEllipseArea(), 9);
        Assert.Equal(4 * Math.PI * Math.Sqrt(40.0), calc.GetEllipse2Area(), 9);
        Assert.Equal(Math.Sqrt(10.0), calc.GetAxesRatio(), 9);
        Assert.Contains("Clockwise angle of Y-axis rotation..:  45.0000", calc.GetResult());
        // 100 outline points and the first again; the first lies one deviation along the short
        // axis, turned 45 degrees clockwise from east to (1, -1); the 2X outline twice as far.
        Assert.Equal(202, calc.m_dEllipsePointArray.Length);
        Assert.Equal(1.0, calc.m_dEllipsePointArray[0], 5);
        Assert.Equal(-1.0, calc.m_dEllipsePointArray[1], 5);
        Assert.Equal(-2.0, calc.m_dEllipse2PointArray[1], 5);
    }

    [Fact]
    public void EllipseWithIntensitiesCentresAndDividesByTheSameWeights()
    {
        // Weighted by 1, 1, 1, 3 the centre is (0, 0) and the cross sum 0: axes sqrt(2 / (6 - 2))
        // and sqrt((9 + 3) / (6 - 2)), each scaled by sqrt(2).
        var calc = new CCalcSde();
        calc.PerformCalculations(MakeSet(new double[] { -1, 0, 1, 1, 0, 1, 0, 3, 1, 0, -1, 3 }), 0, null);
        Assert.Equal(0.0, calc.GetRotateAngle(), 9);
        Assert.Equal(1.0, calc.GetStdXAxis(), 9);
        Assert.Equal(Math.Sqrt(6.0), calc.GetStdYAxis(), 9);
    }

    [Fact]
    public void DirectionalMeanOfPointsAroundTheCorners()
    {
        // From the lower-left corner (0,0): north 2, east 2, north-east 2*sqrt(2).
        var set = MakeSet(new double[] { 0, 2, 1, 2, 0, 1, 2, 2, 1 });
        var angles = new CPointSet(new CConvertXYToAngular(set, 0, 0.0, 0.0));
        Assert.Equal(new[] { 0.0, 90.0, 45.0 }, new[] { angles.GetPoint(0).m_dXValue, angles.GetPoint(1).m_dXValue, angles.GetPoint(2).m_dXValue });
        Assert.Equal(2 * Math.Sqrt(2.0), angles.GetPoint(2).m_dYValue, 9);

        var calc = new CCalcDMean();
        calc.Initialize(set, null);
        Assert.True(calc.PerformCalculations(set, 0, null));
        Assert.Equal(45.0, calc.GetMean(), 2);
        Assert.Equal(1.0 - (1.0 + Math.Sqrt(0.5)) * Math.Sqrt(2.0) / 3.0, calc.GetVariance(), 6);
        // Weighted by distance: sums 4 and 4 over a total distance 4 + 2*sqrt(2).
        Assert.Equal(1.0 - Math.Sqrt(32.0) / (4.0 + 2 * Math.Sqrt(2.0)), calc.GetVarianceWeighted(), 6);
        double r = (4.0 + 2 * Math.Sqrt(2.0)) / 3.0;
        Assert.Equal(r, calc.GetMeanRadius(), 9);
        Assert.Equal(r * Math.Sqrt(0.5), calc.GetMeanX(), 1e-3);
        Assert.Equal(r * Math.Sqrt(0.5), calc.GetMeanY(), 1e-3);
        // From the upper-right corner (2,2) the mean points west along y = 2, and the ray from
        // (0,0) along y = x meets it at (2,2).
        Assert.Equal(2.0, calc.GetMeanXTriangulated(), 1e-3);
        Assert.Equal(2.0, calc.GetMeanYTriangulated(), 1e-3);
        Assert.Contains("Triangulated mean...........: 2.00", calc.GetResult());
    }

    [Fact]
    public void EllipseOfAccumulatedPointsLeavesTheOthersOut()
    {
        // The six diagonal points of the ellipse test, gathered from a set with a far outlier.
        var set = MakeSet(new double[] { 1, 1, 1, -1, -1, 1, 3, 3, 1, -3, -3, 1, 1, -1, 1, -1, 1, 1, 50, -70, 1 });
        var ellipse = new CStdDevEllipse(set, true);
        for (uint k = 0; k < 6; k++)
            ellipse.AddPoint(set.GetPoint(k));
        double angle = 0, x = 0, y = 0, area = 0;
        ellipse.GetStdEllipse(ref angle, ref x, ref y, ref area);
        Assert.Equal(Math.PI / 4, angle, 9);
        Assert.Equal(Math.Sqrt(2.0), x, 9);
        Assert.Equal(Math.Sqrt(20.0), y, 9);
        ellipse.Get2XStdEllipse(ref angle, ref x, ref y, ref area);
        Assert.Equal(4 * Math.PI * Math.Sqrt(40.0), area, 9);
    }

    [Fact]
    public void MapFilesOfEachCalculation()
    {
        string dir = Path.Combine(Path.GetTempPath(), "SA" + Guid.NewGuid().ToString("N")) + "/";
        Directory.CreateDirectory(dir);
        string path = dir + "MAP.MIF";
        var set = MakeSet(new double[] { 0, 2, 1, 2, 0, 1, 2, 2, 1 });
        Assert.True(new CCalcMcsd().PerformCalculations(set, 2, path));
        Assert.True(new CCalcMcmd().PerformCalculations(set, 2, path));
        new CCalcMedianCenter().PerformCalculations(set, 2, path);
        new CCalcSde().PerformCalculations(set, 2, path);
        var dmean = new CCalcDMean();
        dmean.Initialize(set, null);
        dmean.PerformCalculations(set, 2, path);
        foreach (string prefix in new[] { "MC", "XYD", "SDD", "GM", "HM", "Mcmd", "MdnCntr", "SDE", "2SDE", "DM", "TM", "TMWT" })
            Assert.NotEmpty(Directory.GetFiles(dir, prefix + "MAP.*"));
        Directory.Delete(dir, true);
    }

    private class DMeanProbe : CCalcDMean
    {
        public DMEAN_TRIAG_RESULT Triangulate(double llx, double lly, double urx, double ury, ref double x, ref double y)
        {
            return Triangulate(new _DMEAN_DATA { dMeanX = llx, dMeanY = lly }, new _DMEAN_DATA { dMeanX = urx, dMeanY = ury }, 0, 0, 10, 10, ref x, ref y);
        }
    }

    [Fact]
    public void TriangulationOfTheTwoMeanRays()
    {
        var probe = new DMeanProbe();
        double x = 0, y = 0;
        Assert.Equal(DMEAN_TRIAG_RESULT.DMEAN_TRIAG_TRUE, probe.Triangulate(1, 2, 9, 10, ref x, ref y));
        Assert.Equal(5.0, x, 9);
        Assert.Equal(10.0, y, 9);
        Assert.Equal(DMEAN_TRIAG_RESULT.DMEAN_TRIAG_SAME, probe.Triangulate(3, 4, 3, 4, ref x, ref y));
        Assert.Equal(3.0, x);
        // Both rays on y = x: the same line; both along slope 0.5: parallel. Each gives the average.
        Assert.Equal(DMEAN_TRIAG_RESULT.DMEAN_TRIAG_ERROR1, probe.Triangulate(2, 2, 6, 6, ref x, ref y));
        Assert.Equal(4.0, x);
        Assert.Equal(DMEAN_TRIAG_RESULT.DMEAN_TRIAG_ERROR2, probe.Triangulate(2, 1, 6, 8, ref x, ref y));
        Assert.Equal(4.0, x);
        Assert.Equal(4.5, y);
        // A vertical ray from the lower-left corner cannot be intersected.
        Assert.Equal(DMEAN_TRIAG_RESULT.DMEAN_TRIAG_FALSE, probe.Triangulate(0, 5, 6, 8, ref x, ref y));

        // One point: both corners are the point itself, so both means fall on it.
        var calc = new CCalcDMean();
        var one = MakeSet(new double[] { 3, 4, 1 });
        calc.Initialize(one, null);
        calc.PerformCalculations(one, 0, null);
        Assert.Contains("Triangulation is not necessary", calc.GetResult());
    }

    private static CCalcSapd Moran(CPointSet set, bool bAdjust)
    {
        var calc = new CCalcSapd();
        calc.Initialize(set, null, bAdjust);
        calc.PerformCalculations();
        return calc;
    }

    private static CCalcGearyC Geary(CPointSet set, bool bAdjust)
    {
        var calc = new CCalcGearyC();
        calc.Initialize(set, null, bAdjust);
        Assert.True(calc.PerformCalculations());
        return calc;
    }

    [Fact]
    public void MoranAndGearyOfClusteredAndCheckerboardPatterns()
    {
        // Inverse-distance weights. Clustered: like pairs 1 apart, unlike pairs 9 to 11 apart;
        // I = 4 * (0.5 - 0.25 * W') / (1 * (2 + W')), W' = 1/10 + 1/11 + 1/9 + 1/10.
        var clustered = Moran(MakeSet(Clustered), false);
        Assert.Equal(0.665265, clustered.GetMoran(), 6);
        Assert.Equal(-1.0 / 3.0, clustered.GetExpected(), 9);
        // Over the 24 orderings of the intensities I has mean -1/3 and variance 0.4985997, which
        // the randomization Z must use: (0.665265 + 1/3) / sqrt(0.4985997).
        Assert.Equal(1.414213, clustered.GetRandZScore(), 5);
        Assert.Contains("Moran's \"I\" .......................: 0.665265", clustered.GetResult());
        // Checkerboard: four unlike sides (weight 1), two like diagonals (weight 1/sqrt(2)). This
        // second calculation in the process must run over its own set, not the first one's.
        var checker = Moran(MakeSet(Checkerboard), false);
        Assert.Equal(4 * (-1 + 0.5 * Math.Sqrt(0.5) / 1) / (4 + 2 * Math.Sqrt(0.5)), checker.GetMoran(), 9);

        // C = (n-1) * sum of w (zi - zj)^2 / (2 * W * sum dz^2), over ordered pairs.
        Assert.Equal(0.251051, Geary(MakeSet(Clustered), false).GetGearyC(), 6);
        var gearyChecker = Geary(MakeSet(Checkerboard), false);
        Assert.Equal(3.0 * 8 / (2 * (8 + 4 * Math.Sqrt(0.5))), gearyChecker.GetGearyC(), 9);
        Assert.Contains("Geary's \"C\" .......................:  1.108194", gearyChecker.GetResult());
    }

    [Fact]
    public void SmallDistanceAdjustmentWeighsPairsByLowOverLowPlusDistance()
    {
        // Low is one mile in the set's unit: sides weigh low / (low + 1), diagonals low / (low + sqrt(2)).
        // I = (wd - 2 ws) / (2 ws + wd) and C = 3 ws / (2 ws + wd) over the checkerboard's pairs.
        foreach (var unitLow in new[] { Tuple.Create(UNIT_TYPE.UNIT_TYPE_METERS, 1609.344), Tuple.Create(UNIT_TYPE.UNIT_TYPE_FEET, 5280.0), Tuple.Create(UNIT_TYPE.UNIT_TYPE_MILES, 1.0), Tuple.Create(UNIT_TYPE.UNIT_TYPE_KILOMETERS, 1.609344) })
        {
            var set = MakeSet(Checkerboard, true, unitLow.Item1);
            double low = unitLow.Item2, ws = low / (low + 1), wd = low / (low + Math.Sqrt(2.0));
            Assert.Equal((wd - 2 * ws) / (2 * ws + wd), Moran(set, true).GetMoran(), 9);
            Assert.Equal(3 * ws / (2 * ws + wd), Geary(set, true).GetGearyC(), 9);
        }
    }

    private class MoranProbe : CCalcMoranCorrelogram
    {
        public unsafe uint Pairs(int k) { return m_apBins[k].nPairs; }
    }

    [Fact]
    public void MoranCorrelogramByDistanceInterval()
    {
        // Two intervals of 142.13 / 2 m: the first holds the four like pairs inside the corners,
        // I = 4 * 0.25 / (4 * 0.25) = 1; the second the 24 pairs between them, 16 unlike (sides)
        // and 8 like (diagonals): I = (8 - 16) * 0.25 / (24 * 0.25) = -1/3.
        var probe = new MoranProbe();
        probe.initialize(MakeSet(Corners), 2, 0, COV_UNIT_TYPE.COVUNIT_KILOMETERS, false, false);
        probe.PerformCalculations();
        Assert.Equal(1.0, probe.getMoransIB()[0], 9);
        Assert.Equal(-1.0 / 3.0, probe.getMoransIB()[1], 9);
        Assert.Equal(new[] { 0.142130 / 2, 0.142130 }, probe.getDistances(), new Tolerance(1e-6));
        Assert.Equal(0.142130, probe.getMaximumDistance(), 6);
        Assert.Equal(28u, probe.Pairs(0) + probe.Pairs(1));
        Assert.Null(probe.getMoransIBMax());
        Assert.Contains("      2        0.142130    -0.333333", probe.GetResult());
        probe.CleanUp();

        // Independent intervals: 14 pairs each, the first up to 100 m, adding ten unlike side pairs.
        probe = new MoranProbe();
        probe.initialize(MakeSet(Corners), 2, 0, COV_UNIT_TYPE.COVUNIT_METERS, true, false);
        probe.PerformCalculations();
        Assert.Equal(new[] { 14u, 14u }, new[] { probe.Pairs(0), probe.Pairs(1) });
        Assert.Equal(100.0, probe.getDistances()[0], 9);
        Assert.Equal((1.0 - 2.5) / (14 * 0.25), probe.getMoransIB()[0], 9);

        // Small-distance adjustment: each far pair weighs 1609.344 / (1609.344 + d).
        var adjusted = new CCalcMoranCorrelogram();
        adjusted.initialize(MakeSet(Corners), 2, 0, COV_UNIT_TYPE.COVUNIT_METERS, false, true);
        adjusted.PerformCalculations();
        Assert.Equal(-0.343932, adjusted.getMoransIB()[1], 6);
    }

    private class Tolerance : System.Collections.Generic.IEqualityComparer<double>
    {
        private readonly double m_d;
        public Tolerance(double d) { m_d = d; }
        public bool Equals(double a, double b) { return Math.Abs(a - b) <= m_d; }
        public int GetHashCode(double d) { return 0; }
    }

    [Fact]
    public void GearyAndGetisOrdCorrelogramsByDistanceInterval()
    {
        // Geary: no differences inside the corners; between them 16 unlike pairs of 24:
        // C = 7 * 16 / (2 * 24 * 8 * 0.25) = 7/6.
        var geary = new CCalcGearyCCorr();
        geary.initialize(MakeSet(Corners), 2, 0, COV_UNIT_TYPE.COVUNIT_METERS, false, false);
        geary.PerformCalculations();
        Assert.Equal(new[] { 0.0, 7.0 / 6.0 }, geary.getGearyCB(), new Tolerance(1e-9));
        Assert.Equal(142.130222, geary.getDistances()[1], 6);
        Assert.Contains("Geary Correlogram:", geary.GetResult());
        geary.CleanUp();
        // Adjusted, in metres: the same sums with each pair weighing low / (low + d), low one mile.
        var set = MakeSet(Corners);
        var adjusted = new CCalcGearyCCorr();
        adjusted.initialize(set, 2, 0, COV_UNIT_TYPE.COVUNIT_METERS, false, true);
        adjusted.PerformCalculations();
        double sumW = 0, unlikeW = 0;
        for (uint i = 0; i < 8; i++)
            for (uint j = i + 1; j < 8; j++)
            {
                CSpatialPoint a = set.GetPoint(i), b = set.GetPoint(j);
                double d = a.Distance(b.m_dXValue, b.m_dYValue), w = 1609.344 / (1609.344 + d);
                sumW += d > 50 ? w : 0;
                unlikeW += d > 50 && a.m_dIntensity != b.m_dIntensity ? w : 0;
            }
        Assert.Equal(7 * unlikeW / (4 * sumW), adjusted.getGearyCB()[1], 9);
        adjusted.CleanUp();
        // Getis-Ord: of the six products of ones, two lie inside the corners and four between
        // the two corners of ones; every pair counted once, so the bins' G sum to 1.
        var getis = new CCalcGetisOrdGGCorr();
        getis.initialize(MakeSet(Corners), 2, 0, COV_UNIT_TYPE.COVUNIT_METERS);
        getis.PerformCalculations();
        Assert.Equal(new[] { 1.0 / 3.0, 2.0 / 3.0 }, getis.getGetisOrdGB(), new Tolerance(1e-9));
        Assert.Contains("Getis-Ord Correlogram:", getis.GetResult());
        getis.CleanUp();
    }

    private class GetisProbe : CCalcGetisOrdGGCorr
    {
        public GetisProbe() { isAdjSmall = true; }
    }

    [Fact]
    public void AdjustedCorrelogramsTakeOneMileInTheSetsUnit()
    {
        // The corners in miles and in kilometres: each pair weighs low / (low + d), low one mile.
        foreach (var unitLow in new[] { Tuple.Create(UNIT_TYPE.UNIT_TYPE_MILES, 1.0), Tuple.Create(UNIT_TYPE.UNIT_TYPE_KILOMETERS, 1.609344) })
        {
            var set = MakeSet(Corners, true, unitLow.Item1);
            double low = unitLow.Item2, sumW = 0, likeW = 0, onesW = 0;
            for (uint i = 0; i < 8; i++)
                for (uint j = i + 1; j < 8; j++)
                {
                    CSpatialPoint a = set.GetPoint(i), b = set.GetPoint(j);
                    double d = a.Distance(b.m_dXValue, b.m_dYValue), w = d > 50 ? low / (low + d) : 0;
                    sumW += w;
                    likeW += a.m_dIntensity == b.m_dIntensity ? w : 0;
                    onesW += a.m_dIntensity * b.m_dIntensity * w;
                }
            var moran = new CCalcMoranCorrelogram();
            moran.initialize(set, 2, 0, COV_UNIT_TYPE.COVUNIT_MILES, false, true);
            moran.PerformCalculations();
            Assert.Equal((2 * likeW - sumW) / sumW, moran.getMoransIB()[1], 9);
            moran.CleanUp();
            var geary = new CCalcGearyCCorr();
            geary.initialize(set, 2, 0, COV_UNIT_TYPE.COVUNIT_MILES, false, true);
            geary.PerformCalculations();
            Assert.Equal(7 * (sumW - likeW) / (4 * sumW), geary.getGearyCB()[1], 9);
            geary.CleanUp();
            // G: the far pairs of ones over the six products of ones.
            var getis = new GetisProbe();
            getis.initialize(set, 2, 0, COV_UNIT_TYPE.COVUNIT_MILES);
            getis.PerformCalculations();
            Assert.Equal(onesW / 6, getis.getGetisOrdGB()[1], 9);
            getis.CleanUp();
        }
    }

    private static void AssertEnvelopes(double[] expected, double[] min, double[] low99, double[] low95, double[] high95, double[] high99, double[] max)
    {
        for (int k = 0; k < expected.Length; k++)
        {
            Assert.InRange(expected[k], min[k], max[k]);
            Assert.True(min[k] <= low99[k] && low99[k] <= low95[k] && low95[k] <= high95[k] && high95[k] <= high99[k] && high99[k] <= max[k]);
        }
    }

    [Fact]
    public void SimulationEnvelopesBracketTheRandomExpectation()
    {
        var set = MakeSet(Corners);
        var moran = new CCalcMoranCorrelogram();
        moran.initialize(set, 2, 99, COV_UNIT_TYPE.COVUNIT_METERS, false, false);
        moran.PerformCalculations();
        AssertEnvelopes(new[] { -1.0 / 7, -1.0 / 7 }, moran.getMoransIBMin(), moran.getMoransIB99PctLow(), moran.getMoransIB95PctLow(), moran.getMoransIB95PctHigh(), moran.getMoransIB99PctHigh(), moran.getMoransIBMax());
        Assert.Equal(1.0, moran.getMoransIB()[0], 9);
        moran.CleanUp();
        // The runs leave the set's own intensities in place.
        Assert.Equal(new[] { 1.0, 0.0 }, new[] { set.GetPoint(0).m_dIntensity, set.GetPoint(2).m_dIntensity });

        var geary = new CCalcGearyCCorr();
        geary.initialize(set, 2, 99, COV_UNIT_TYPE.COVUNIT_METERS, false, false);
        geary.PerformCalculations();
        AssertEnvelopes(new[] { 1.0, 1.0 }, geary.getGearyCBMin(), geary.getGearyCB99PctLow(), geary.getGearyCB95PctLow(), geary.getGearyCB95PctHigh(), geary.getGearyCB99PctHigh(), geary.getGearyCBMax());
        Assert.Contains("99.5%", geary.GetResult());
        geary.CleanUp();

        // G's expectation is the bin's share of the pairs: 4 and 24 of 28.
        var getis = new CCalcGetisOrdGGCorr();
        getis.initialize(set, 2, 99, COV_UNIT_TYPE.COVUNIT_METERS);
        getis.PerformCalculations();
        AssertEnvelopes(new[] { 4.0 / 28, 24.0 / 28 }, getis.getGetisOrdGBMin(), getis.getGetisOrdGB99PctLow(), getis.getGetisOrdGB95PctLow(), getis.getGetisOrdGB95PctHigh(), getis.getGetisOrdGB99PctHigh(), getis.getGetisOrdGBMax());
        getis.CleanUp();
    }
}
