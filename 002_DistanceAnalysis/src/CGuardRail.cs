/*
 * Abstract border for edge correction: whether a point is inside, and its signed distance to the
 * edge, overall or per axis.
 */
using Utilities;


public abstract class CGuardRail
{
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public abstract bool IsWithinRails(CSpatialPoint pPoint);

    unsafe public abstract void FindClosestRails(CSpatialPoint pPoint, double* horz, double* vert);

    public abstract double FindClosestRail(CSpatialPoint pPoint);
}
