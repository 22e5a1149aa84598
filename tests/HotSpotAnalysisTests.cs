using System;
using System.Collections;
using System.IO;
using Utilities;
using Xunit;

public class HotSpotAnalysisTests
{
    // Points as x, y pairs; weight and intensity 1.
    private static CPointSet MakeSet(double[] xy)
    {
        var set = new CPointSet();
        set.initialize(DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_METERS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS, true, false, false, false, false);
        var q = new Queue();
        for (int k = 0; k < xy.Length; k += 2)
            q.Enqueue(new CSpatialPoint(set.getDistanceFunction(), xy[k], xy[k + 1]));
        set.BuildPointArray(q);
        return set;
    }

    // Five points around (10, 10) and six around (50, 50).
    private static readonly double[] TwoGroups = { 9, 9, 11, 9, 9, 11, 11, 11, 10, 10, 49, 49, 51, 49, 49, 51, 51, 51, 50, 50, 50, 51 };

    [Fact]
    public void KMeansSplitsTwoSeparatedGroups()
    {
        var calc = new CCalcClusterKMean();
        calc.Initialize(MakeSet(TwoGroups), 2, 1.0, 1.0);
        Assert.True(calc.PerformCalculations());
        ResultKMeansCluster[] res = calc.GetResultClusters();
        Assert.Equal(2, res.Length);
        Array.Sort(res, (a, b) => a.dMeanX.CompareTo(b.dMeanX));
        Assert.Equal(5u, res[0].nPoints);
        Assert.Equal(6u, res[1].nPoints);
        Assert.Equal(10.0, res[0].dMeanX, 1);
        Assert.Equal(10.0, res[0].dMeanY, 1);
        Assert.Equal(50.0, res[1].dMeanX, 0);
    }
}
