/// <summary>
/// Directional mean of one set of angles: the mean angle (degrees clockwise from north), circular
/// variance, mean distance, and the point that the mean angle and distance reach from the origin.
/// </summary>
public class _DMEAN_DATA
{
    public double dMean;
    public double dVariance;
    public double dMeanRadius;
    public double dMeanX;
    public double dMeanY;
}
