using System;
using System.Collections;

namespace Utilities
{
	public partial class CPointSet
	{
		/// <summary>
		/// Earth radius in metres for which one degree of arc is 111120 m, the same sphere as
		/// ConvertToLongLat and calcArea.
		/// </summary>
		public const double EARTH_RADIUS = 6366707.019494;

		/// <summary>
		/// Great-circle distance in metres between two longitude/latitude points in degrees.
		/// </summary>
		public static double DistanceSpherical(double x1, double y1, double x2, double y2)
		{
			double dRad = Math.PI / 180.0;
			double dSinLat = Math.Sin((y2 - y1) * dRad * 0.5);
			double dSinLong = Math.Sin((x2 - x1) * dRad * 0.5);
			double a = dSinLat * dSinLat + Math.Cos(y1 * dRad) * Math.Cos(y2 * dRad) * dSinLong * dSinLong;
			return 2.0 * EARTH_RADIUS * Math.Asin(Math.Min(1.0, Math.Sqrt(a)));
		}

		/// <summary>
		/// Metres in one unit of each type. A set in degrees measures its distances in metres.
		/// </summary>
		private static double MetersPerUnit(UNIT_TYPE ut)
		{
			switch (ut)
			{
				case UNIT_TYPE.UNIT_TYPE_FEET: return 0.3048;
				case UNIT_TYPE.UNIT_TYPE_MILES: return 1609.344;
				case UNIT_TYPE.UNIT_TYPE_KILOMETERS: return 1000.0;
				case UNIT_TYPE.UNIT_TYPE_NAUTICAL_MILES: return 1852.0;
			}
			return 1.0;
		}
		private static double MetersPerUnit(COV_UNIT_TYPE ut)
		{
			switch (ut)
			{
				case COV_UNIT_TYPE.COVUNIT_FEET: return 0.3048;
				case COV_UNIT_TYPE.COVUNIT_MILES: return 1609.344;
				case COV_UNIT_TYPE.COVUNIT_KILOMETERS: return 1000.0;
				case COV_UNIT_TYPE.COVUNIT_NAUTICAL_MILES: return 1852.0;
			}
			return 1.0;
		}
		/// <summary>
		/// Factor that turns a length given in unit 'to' into the set's unit 'from': a mile is 5280
		/// feet, so (FEET, MILES) gives 5280.
		/// </summary>
		public static double getDistConversion(UNIT_TYPE from, COV_UNIT_TYPE to)
		{
			return MetersPerUnit(to) / MetersPerUnit(from);
		}
		private static double HoursPerUnit(TIME_UNIT_TYPE tt)
		{
			switch (tt)
			{
				case TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS: return 24.0;
				case TIME_UNIT_TYPE.TIME_UNIT_TYPE_WEEKS: return 168.0;
				case TIME_UNIT_TYPE.TIME_UNIT_TYPE_MONTHS: return 730.5;
				case TIME_UNIT_TYPE.TIME_UNIT_TYPE_YEARS: return 8766.0;
			}
			return 1.0;
		}
		/// <summary>
		/// Factor that turns a time span given in unit 'to' into unit 'from', like getDistConversion.
		/// </summary>
		public static double getTimeConversion(TIME_UNIT_TYPE from, TIME_UNIT_TYPE to)
		{
			return HoursPerUnit(to) / HoursPerUnit(from);
		}

		/// <summary>
		/// Fills the four mean slots: 0 plain, 1 weighted, 2 by intensity, 3 by weight times
		/// intensity. Each slot's m_adWeight is the sum of the factors it used.
		/// </summary>
		protected void ComputeMean()
		{
			uint i;
			int nSlot;
			double[] adFactor = new double[4];
			double dSumW = 0;
			double dSumI = 0;
			CSpatialPoint p;

			for (nSlot = 0; nSlot < 4; nSlot++)
			{
				m_adMeanX[nSlot] = 0;
				m_adMeanY[nSlot] = 0;
				m_adWeight[nSlot] = 0;
			}
			for (i = 0; i < m_nPointCount; i++)
			{
				p = GetPoint(i);
				adFactor[0] = 1.0;
				adFactor[1] = p.m_dWeight;
				adFactor[2] = p.m_dIntensity;
				adFactor[3] = p.m_dWeight * p.m_dIntensity;
				for (nSlot = 0; nSlot < 4; nSlot++)
				{
					m_adMeanX[nSlot] += adFactor[nSlot] * p.m_dXValue;
					m_adMeanY[nSlot] += adFactor[nSlot] * p.m_dYValue;
					m_adWeight[nSlot] += adFactor[nSlot];
				}
				dSumW += p.m_dWeight;
				dSumI += p.m_dIntensity;
			}
			for (nSlot = 0; nSlot < 4; nSlot++)
			{
				m_adMeanX[nSlot] /= m_adWeight[nSlot];
				m_adMeanY[nSlot] /= m_adWeight[nSlot];
			}
			m_dMeanW = dSumW / m_nPointCount;
			m_dMeanI = dSumI / m_nPointCount;
			m_bMeanComputed = true;
		}
		/// <summary>
		/// Population variance of the intensities around m_dMeanI.
		/// </summary>
		protected void computeVariance()
		{
			uint i;
			double dDiff;
			double dSum = 0;

			if (!m_bMeanComputed)
			{
				ComputeMean();
			}
			for (i = 0; i < m_nPointCount; i++)
			{
				dDiff = GetPoint(i).m_dIntensity - m_dMeanI;
				dSum += dDiff * dDiff;
			}
			m_dVarianceI = dSum / m_nPointCount;
			m_bVarianceComputed = true;
		}

		/// <summary>
		/// Reads points until ReadPoint gives null. m_nPointCount counts the points read so far, so
		/// ReadPoint knows the index of the next one.
		/// </summary>
		public Queue ReadPointsToList(CGenData pData)
		{
			Queue pList = new Queue();
			CSpatialPoint p;

			m_nPointCount = 0;
			while ((p = ReadPoint(pData)) != null)
			{
				pList.Enqueue(p);
				m_nPointCount++;
			}
			return pList;
		}
		/// <summary>
		/// The point of row m_nPointCount of the data, or null past its last row.
		/// </summary>
		public virtual CSpatialPoint ReadPoint(CGenData pData)
		{
			double x = 0;
			double y = 0;
			double i = 1;
			double w = 1;
			double t = 0;

			if (m_nPointCount >= (uint)pData.GetRowCount())
			{
				return null;
			}
			pData.get(ref x, ref y, ref i, ref w, ref t);
			return new CSpatialPoint(pDistanceFunction, x, y, w, i, t);
		}
	}
}
