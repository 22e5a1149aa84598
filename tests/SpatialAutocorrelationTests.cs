using System;
using System.Collections;
using Utilities;
using Xunit;

public class SpatialAutocorrelationTests
{
    // Points as x, y, intensity triples; weight 1.
    private static CPointSet MakeSet(double[] xyi, bool bIntensity = true, UNIT_TYPE ut = UNIT_TYPE.UNIT_TYPE_METERS, DISTANCE_TYPE dt = DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED)
    {
        var set = new CPointSet();
        set.initialize(dt, MEASURE_TYPE.MEASURE_TYPE_DIRECT, ut, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS, true, false, bIntensity, false, false);
        var q = new Queue();
        for (int k = 0; k < xyi.Length; k += 3)
            q.Enqueue(new CSpatialPoint(set.getDistanceFunction(), xyi[k], xyi[k + 1], 1.0, xyi[k + 2], 0.0));
        set.BuildPointArray(q);
        return set;
    }

    private static readonly double[] Square = { 0, 0, 1, 4, 0, 1, 4, 4, 1, 0, 4, 1 };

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
        Assert.Contains("Mean ..................:  2.000000 2.000000", calc.GetResult());
    }
}
