/// <summary>
/// One distance interval of the Moran correlogram: the pairs it holds, their summed weights, their
/// summed weighted products of intensity deviations, and the I computed from them.
/// </summary>
public struct DistanceBin
{
    public uint nPairs;
    public double dSumW;
    public double dSum;
    public double dValue;
}
