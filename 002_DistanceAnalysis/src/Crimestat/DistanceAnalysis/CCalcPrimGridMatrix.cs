/*
 * Builds a block of distances between a primary and a reference point set. Initialize stores both
 * sets and the output unit and clears any earlier matrix. PerformCalculations fills the block for
 * a chosen range of rows and columns, and GetMatrix returns the last block built, or null if none
 * was.
 */
namespace Crimestat.DistanceAnalysis
{
	using System;

	using Utilities;

	public class CCalcPrimGridMatrix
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

		/// <summary>
		/// Ranges are 1-based and inclusive: rows index the primary set and columns the reference
		/// set. Rows 2 to 4 with columns 1 to 3 give a 3 by 3 block. A range outside the sets
		/// returns false and leaves the stored matrix as it was.
		/// </summary>
		public bool PerformCalculations(uint nRowStart, uint nColStart, uint nRowEnd, uint nColEnd)
		{
			uint nSize1 = m_pPointSet.GetPointCount();
			uint nSize2 = m_pRefPointSet.GetPointCount();

			if (nRowStart >= 1 && nColStart >= 1 && nRowEnd <= nSize1 && nColEnd <= nSize2)
			{
				double dConversion = m_pPointSet.getDistConversion(m_nMatrixUnit);

				m_aDisMatrix = new double[nRowEnd - nRowStart + 1, nColEnd - nColStart + 1];

				for (uint j = nRowStart - 1; j < nRowEnd; j ++)
				{
					CSpatialPoint pPoint1 = m_pPointSet.GetPoint(j);
					int trow = (int) (j - nRowStart + 1);

					for (uint i = nColStart - 1; i < nColEnd; i ++)
					{
						CSpatialPoint pPoint2 = m_pRefPointSet.GetPoint(i);

					    int tcol = (int)(i - nColStart + 1);

					    // Dividing by the conversion factor puts each distance in the unit given
					    // to Initialize.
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
