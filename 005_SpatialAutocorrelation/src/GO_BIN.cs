/// <summary>
/// One distance interval of the Getis-Ord correlogram: the pairs it holds, their summed weights and
/// their summed weighted products of intensities.
/// </summary>
public struct GO_BIN
{
    public uint nPairs;
    public double dSumW;
    public double dSum;
}
