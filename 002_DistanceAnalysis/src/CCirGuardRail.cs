/*
 * Models the border as a circle centred on the point set's mean, with an area equal to the set's
 * specified area, or to the bounding-rectangle area when none is given. Distances to it are
 * signed: positive inside, negative outside. The circle is computed lazily on the first distance
 * or radius request, and Dispose only drops the point set reference.
 */
using System;

using Utilities;


internal partial class CCirGuardRail : CGuardRail, System.IDisposable
{
    protected CPointSet m_pPointSet;
    protected double m_dCenterX;
    protected double m_dCenterY;
    protected double m_dRadius;
    protected bool m_bInitialized;

    /// <summary>
    /// The circle is built on first use, from the set as it then stands.
    /// </summary>
    public CCirGuardRail(CPointSet pPointSet)
    {
        this.m_pPointSet = pPointSet;
        this.m_bInitialized = false;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public override bool IsWithinRails(CSpatialPoint pPoint)
    {
        return this.FindClosestRail(pPoint) >= 0.0;
    }
    /// <summary>
    /// A circle has a single rail, so both outputs get the same signed distance.
    /// </summary>
    public override unsafe void FindClosestRails(CSpatialPoint pPoint, double* horz, double* vert)
    {
        double dRail = this.FindClosestRail(pPoint);
        *vert = dRail;
        *horz = dRail;
    }
    /// <summary>
    /// Radius minus the distance from the centre: with radius 10, a point 4 away gives 6 and a
    /// point 13 away gives -3.
    /// </summary>
    public override double FindClosestRail(CSpatialPoint pPoint)
    {
        if (!this.m_bInitialized)
        {
            this.Initialize();
        }
        double dDistance = pPoint.Distance(this.m_dCenterX, this.m_dCenterY);

        return this.m_dRadius - dDistance;
    }
    public double GetRadius()
    {
        if (!this.m_bInitialized)
        {
            this.Initialize();
        }
        return this.m_dRadius;
    }
    protected void Initialize()
    {
        double dArea, dMaxY = default(double), dMaxX = default(double), dMinY = default(double), dMinX = default(double), dMeanY = default(double), dCenterZ = default(double), dMeanZ = default(double), dMeanX = default(double);
        if (!this.m_bInitialized)
        {
            dArea = this.m_pPointSet.GetSpecifiedArea();
            // Without a specified area, the bounds give the area by the same rule as
            // CCalcNna.PerformFinal.
            if (dArea <= 0.0)
            {
                this.m_pPointSet.GetBound(ref dMinX, ref dMinY, ref dMaxX, ref dMaxY);

                if (this.m_pPointSet.GetDistanceType() == DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED)
                {
                    dArea = (dMaxX - dMinX) * (dMaxY - dMinY);
                }
                else
                {
                    this.m_pPointSet.GetMean(ref dMeanX, ref dMeanY, ref dMeanZ);

                    dArea = Math.Cos(dMeanY * 0.01745329251994) * (dMaxX - dMinX) * (dMaxY - dMinY) * 1.23476544e10;
                }
            }
            this.m_pPointSet.GetMean(ref this.m_dCenterX, ref this.m_dCenterY, ref dCenterZ);

            // The radius makes the circle's area equal dArea; an area of 314.15927 gives a radius
            // of 10.
            this.m_dRadius = Math.Sqrt(dArea / 3.1415927);
            this.m_bInitialized = true;
        }
    }
    
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bDisposing)
    {
        if (bDisposing)
        {
            this.m_pPointSet = null;
            return;
        }
    }
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
