/*
 * Fills a block of distances between a primary and a reference point set, in the unit passed to
 * Initialize, using signed loop counters. A failed range check leaves the stored matrix untouched,
 * so GetMatrix still returns the earlier block, or null after Initialize.
 */
namespace Crimestat.DistanceAnalysis
{
	using System;

	using Utilities;

	public class CCalcSecondGridMatrix
	{
		// Protected members.

		protected COV_UNIT_TYPE m_nMatrixUnit; // Metric, English or nautical

		/// <summary>
		/// The primary point set
		/// </summary>
		protected CPointSet m_pPointSet; // Dataset pointer

		/// <summary>
		/// The reference point set
		/// </summary>
		protected CPointSet m_pRefPointSet;  // Reference dataset pointer

		protected double[,] m_aDisMatrix;  // Generated distance matrix

		public void Initialize(CPointSet pPriPointSet, CPointSet pRefPointSet, COV_UNIT_TYPE covUnitType)
		{
			m_pPointSet = pPriPointSet;
			m_pRefPointSet = pRefPointSet;
			m_nMatrixUnit = covUnitType;
			m_aDisMatrix = null;
		}

		public bool PerformCalculations(uint nRowStart, uint nColStart, uint nRowEnd, uint nColEnd)
		{
			// The conversion factor is read before the range check, so it is fetched even when the
			// call returns false.
			double dConversion = m_pPointSet.getDistConversion(m_nMatrixUnit);

			uint nSize1 = m_pPointSet.GetPointCount();
			uint nSize2 = m_pRefPointSet.GetPointCount();

			if (nRowStart >= 1 && nColStart >= 1 && nRowEnd <= nSize1 && nColEnd <= nSize2)
			{
				m_aDisMatrix = new double[nRowEnd - nRowStart + 1, nColEnd - nColStart + 1];

				for (int j = (int)(nRowStart - 1); j < nRowEnd; j ++)
				{
					CSpatialPoint pPoint1 = m_pPointSet.GetPoint((uint)j);
					// Point index j maps to block row j minus (nRowStart - 1); with nRowStart 3,
					// point 2 lands in row 0, and columns shift the same way.
					int trow = j - (int)nRowStart + 1;

					for (int i = (int) (nColStart - 1); i < nColEnd; i ++)
					{
						CSpatialPoint pPoint2 = m_pRefPointSet.GetPoint((uint)i);

					    int tcol = i - (int)nColStart + 1;

					    m_aDisMatrix[trow, tcol] = pPoint1.Distance(pPoint2.m_dXValue, pPoint2.m_dYValue) / dConversion;
					}
				}
				return true;
			}
			return false; // Range parameters are not within bounds.
		}

		public double[,] GetMatrix()
		{
			return m_aDisMatrix;
		}
	}
}
