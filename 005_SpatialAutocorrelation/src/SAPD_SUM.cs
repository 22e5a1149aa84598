/// <summary>
/// Running weight sums for one half-row; as a class, additions made through a passed reference
/// persist.
/// </summary>
public class SAPD_SUM
{
    public double dSumWj;
    public double dSumWjSq;
    public double dSumWjDZj;
    public double dSumWjDZijSq;
}
