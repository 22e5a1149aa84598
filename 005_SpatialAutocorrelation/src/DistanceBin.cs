/// <summary>
/// One distance interval of the Moran correlogram: the pairs it holds, their summed weights and
/// their summed weighted products of intensity deviations.
/// </summary>
public struct DistanceBin
{
    public uint nPairs;
    public double dSumW;
    public double dSum;
}
