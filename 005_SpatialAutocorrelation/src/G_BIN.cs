/// <summary>
/// One distance interval of the Geary correlogram: the pairs it holds, their summed weights and
/// their summed weighted squared intensity differences.
/// </summary>
public struct G_BIN
{
    public uint nPairs;
    public double dSumW;
    public double dSum;
}
