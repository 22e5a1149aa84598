/// <summary>
/// One distance interval of the Geary correlogram: the pairs it holds, their summed weights, their
/// summed weighted squared intensity differences, and the C computed from them.
/// </summary>
public struct G_BIN
{
    public uint nPairs;
    public double dSumW;
    public double dSum;
    public double dValue;
}
