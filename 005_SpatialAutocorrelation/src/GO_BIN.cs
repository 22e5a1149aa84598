/// <summary>
/// One distance interval of the Getis-Ord correlogram: the pairs it holds, their summed weights, their
/// summed weighted products of intensities, and the G computed from them.
/// </summary>
public struct GO_BIN
{
    public uint nPairs;
    public double dSumW;
    public double dSum;
    public double dValue;
}
