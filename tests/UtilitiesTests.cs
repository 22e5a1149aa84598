using Utilities;
using Xunit;

public class UtilitiesTests
{
    private static CPointSet MakeSet(DISTANCE_TYPE dt, MEASURE_TYPE mt)
    {
        var set = new CPointSet();
        set.initialize(dt, mt, UNIT_TYPE.UNIT_TYPE_METERS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS, true, false, false, false, false);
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
    }
}
