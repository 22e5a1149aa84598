/*
 * Models the border as the point set's bounding rectangle, grown about its centre so its area
 * matches the set's specified area when one is given. Initialize runs lazily on the first distance
 * request. FindClosestRails yields signed horizontal and vertical distances, FindClosestRail takes
 * the smaller of the two, and IsWithinRails tests it against zero. Dispose only drops the point
 * set reference.
 */
using System;

using Utilities;


internal partial class CRectGuardRail : CGuardRail, IDisposable
{
    protected CPointSet m_pPointSet;
    protected double m_dRailMinX;
    protected double m_dRailMinY;
    protected double m_dRailMaxX;
    protected double m_dRailMaxY;
    protected bool m_bInitialized;

    /// <summary>
    /// The rectangle is built on first use, from the set as it then stands.
    /// </summary>
    public CRectGuardRail(CPointSet pPointSet)
    {
        this.m_pPointSet = pPointSet;
        this.m_bInitialized = false;
    }
    /// <summary>
    /// True when the point lies on or inside both pairs of rails.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public override bool IsWithinRails(CSpatialPoint pPoint)
    {
        return this.FindClosestRail(pPoint) >= 0.0;
    }
    /// <summary>
    /// Each edge distance is measured along one axis and made negative when the point lies beyond
    /// that edge; then the nearer of left and right and the nearer of bottom and top are kept. With
    /// rails at x 0..20, x = 5 gives 5 and 15, so 5; x = -3 gives -3 and 23, so -3.
    /// </summary>
    public override unsafe void FindClosestRails(CSpatialPoint pPoint, double* horz, double* vert)
    {
        if (!this.m_bInitialized)
        {
            this.Initialize();
        }

        double dTop, dBottom, dRight;

        double dLeft = pPoint.Distance(this.m_dRailMinX, pPoint.m_dYValue);
        dRight = pPoint.Distance(this.m_dRailMaxX, pPoint.m_dYValue);
        dBottom = pPoint.Distance(pPoint.m_dXValue, this.m_dRailMinY);
        dTop = pPoint.Distance(pPoint.m_dXValue, this.m_dRailMaxY);

        if (pPoint.m_dXValue < this.m_dRailMinX)
        {
            dLeft = -dLeft;
        }

        if (pPoint.m_dXValue > this.m_dRailMaxX)
        {
            dRight = -dRight;
        }

        if (pPoint.m_dYValue < this.m_dRailMinY)
        {
            dBottom = -dBottom;
        }

        if (pPoint.m_dYValue > this.m_dRailMaxY)
        {
            dTop = -dTop;
        }

        double dVert, dHorz;
        if (dLeft < dRight)
        {
            dHorz = dLeft;
        }
        else
        {
            dHorz = dRight;
        }

        *horz = dHorz;
        if (dBottom < dTop)
        {
            dVert = dBottom;
        }
        else
        {
            dVert = dTop;
        }

        *vert = dVert;

    }
    /// <summary>
    /// The nearer of the two rails FindClosestRails gives, negative when the point is beyond
    /// either.
    /// </summary>
    public override unsafe double FindClosestRail(CSpatialPoint pPoint)
    {
        double dHorz, dVert;
        this.FindClosestRails(pPoint, &dHorz, &dVert);
        if (dHorz < dVert)
        {
            return dHorz;
        }
        return dVert;
    }

    protected void Initialize()
    {
        double dHeight, dWidth, dBoundArea, dArea, dGrowY, dGrowX, dScale, dMeanY = default(double), dMeanZ = default(double), dMeanX = default(double);
        if (!this.m_bInitialized)
        {
            // The rails start at the bounds and are then moved outward, or inward when the target
            // area is smaller.
            this.m_pPointSet.GetBound(ref this.m_dRailMinX, ref this.m_dRailMinY, ref this.m_dRailMaxX, ref this.m_dRailMaxY);

            dArea = this.m_pPointSet.GetSpecifiedArea();

            // For geographic data, the bounding area uses the cosine of the mean Y and the same
            // constant as CCalcNna, while the growth is still applied in coordinate units.
            if (this.m_pPointSet.GetDistanceType() == DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED)
            {
                dWidth = this.m_dRailMaxX - this.m_dRailMinX;
                dHeight = this.m_dRailMaxY - this.m_dRailMinY;

                dBoundArea = dHeight * dWidth;
            }
            else
            {
                this.m_pPointSet.GetMean(ref dMeanX, ref dMeanY, ref dMeanZ);

                dWidth = this.m_dRailMaxX - this.m_dRailMinX;
                dHeight = this.m_dRailMaxY - this.m_dRailMinY;

                dBoundArea = Math.Cos(dMeanY * 0.01745329251994) * dWidth * dHeight * 1.23476544e10;
            }

            // With no specified area the scale is zero, which leaves the rails on the bounds.
            if (dArea <= 0.0)
            {
                dArea = dBoundArea;
            }

            // Each edge is moved out by half the width times (sqrt(area ratio) - 1); e.g. box
            // 10x10 with area 400 gives scale 1, so each edge moves out by 5, to 20x20.
            dScale = Math.Sqrt(dArea / dBoundArea) - 1.0;

            dGrowX = dWidth * dScale * 0.5;
            dGrowY = dHeight * dScale * 0.5;

            this.m_dRailMaxX = this.m_dRailMaxX + dGrowX;
            this.m_dRailMinX = this.m_dRailMinX - dGrowX;
            this.m_dRailMaxY = this.m_dRailMaxY + dGrowY;
            this.m_dRailMinY = this.m_dRailMinY - dGrowY;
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
