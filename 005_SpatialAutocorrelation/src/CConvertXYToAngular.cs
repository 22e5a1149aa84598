using System;
using Utilities;

/// <summary>
/// Reads a point set as directional data: each point becomes its angle from an origin, in degrees
/// clockwise from north (X), and its distance from the origin (Y). The origin is the set's
/// lower-left corner for type 0, its upper-right corner for type 1, and the given point otherwise.
/// </summary>
public class CConvertXYToAngular : CGenData
{
    protected CPointSet m_pPointSet;
    protected double m_dOriginX;
    protected double m_dOriginY;
    protected uint m_nRow;

    public CConvertXYToAngular(CPointSet pPointSet, int nOriginType, double dOriginX, double dOriginY)
    {
        double dMinX = 0.0, dMinY = 0.0, dMaxX = 0.0, dMaxY = 0.0;
        m_pPointSet = pPointSet;
        pPointSet.GetBound(ref dMinX, ref dMinY, ref dMaxX, ref dMaxY);
        m_dOriginX = nOriginType == 0 ? dMinX : nOriginType == 1 ? dMaxX : dOriginX;
        m_dOriginY = nOriginType == 0 ? dMinY : nOriginType == 1 ? dMaxY : dOriginY;
        m_nRow = 0;
        m_nDistanceType = DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED;
        m_nMeasureType = pPointSet.GetMeasureType();
        m_nUnitType = pPointSet.GetUnitType();
        nTimeUnitType = pPointSet.getTimeUnitType();
        m_bHasWeightData = pPointSet.HasWeightData();
        m_bHasIntensityData = pPointSet.HasIntensityData();
        m_bHasDirectionData = true;
        m_bHasRadiusData = true;
    }

    public void GetOrigin(ref double dX, ref double dY)
    {
        dX = m_dOriginX;
        dY = m_dOriginY;
    }

    /// <summary>
    /// The next point as angle and distance. On longitude/latitude the east-west degrees shrink by
    /// the cosine of the mean latitude, and the distance is the set's own (in metres).
    /// </summary>
    public override void get(ref double x, ref double y, ref double i, ref double w, ref double t)
    {
        CSpatialPoint pPoint = m_pPointSet.GetPoint(m_nRow++);
        double dx = pPoint.m_dXValue - m_dOriginX;
        double dy = pPoint.m_dYValue - m_dOriginY;
        if (m_pPointSet.GetDistanceType() == DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL)
        {
            dx *= Math.Cos((pPoint.m_dYValue + m_dOriginY) * 0.5 * Math.PI / 180.0);
        }
        x = Math.Atan2(dx, dy) * 180.0 / Math.PI;
        if (x < 0.0)
        {
            x += 360.0;
        }
        y = pPoint.Distance(m_dOriginX, m_dOriginY);
        i = pPoint.m_dIntensity;
        w = pPoint.m_dWeight;
        t = pPoint.dTime;
    }

    public override int GetRowCount()
    {
        return (int)m_pPointSet.GetPointCount();
    }
}
