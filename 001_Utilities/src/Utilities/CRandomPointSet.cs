/*
 * Generates random points in a box and a time window. The constructor stores the bounds and the
 * count, flags only XY data, and builds the point array from ReadPoint, which returns a new point
 * on each call until m_nPointCount reaches the count, and null after that.
 */
namespace Utilities
{
	/// <summary>
	/// nPoints points drawn uniformly in the box [minX, maxX] x [minY, maxY], their times uniformly in
	/// [minTime, maxTime].
	/// </summary>
	public class CRandomPointSet : CPointSet
	{
		protected uint m_nRandomCount;
		protected double m_dLeft;
		protected double m_dBottom;
		protected double m_dRight;
		protected double m_dTop;
		protected double m_dStartTime;
		protected double m_dEndTime;

		public CRandomPointSet(uint nPoints, double minX, double minY, double maxX, double maxY, double minTime, double maxTime, DISTANCE_TYPE dt, MEASURE_TYPE mt, UNIT_TYPE ut, TIME_UNIT_TYPE tt)
		{
			m_nRandomCount = nPoints;
			m_dLeft = minX;
			m_dBottom = minY;
			m_dRight = maxX;
			m_dTop = maxY;
			m_dStartTime = minTime;
			m_dEndTime = maxTime;
			initialize(dt, mt, ut, tt, true, false, false, false, false);
			BuildPointArray(ReadPointsToList(null));
		}
		public override CSpatialPoint ReadPoint(CGenData pData)
		{
			if (m_nPointCount >= m_nRandomCount)
			{
				return null;
			}
			// Each coordinate is the low bound plus the span times rand() / 32767: a draw of 16383
			// in a box from 0 to 100 gives x ≈ 49.998.
			double dX = m_dLeft + (m_dRight - m_dLeft) * (Module1.rand() / 32767.0);
			double dY = m_dBottom + (m_dTop - m_dBottom) * (Module1.rand() / 32767.0);
			double dT = m_dStartTime + (m_dEndTime - m_dStartTime) * (Module1.rand() / 32767.0);
			return new CSpatialPoint(getDistanceFunction(), dX, dY, 1.0, 1.0, dT);
		}
	}
}
