using System;

using Utilities;

namespace Crimestat.DistanceAnalysis
{
	public partial class CCalcAssignPrim : IDisposable
	{
		/// <summary>
		/// Performs the calculation.
		/// </summary>
		/// <param name="presultfile"></param>
		/// <param name="secfilename"></param>
		/// <returns></returns>
        protected bool PerformNNCalculations(CFileXBaseWrap presultfile, string secfilename)
		{
			// Each primary point is counted once, against its nearest secondary point. Ties go to
			// the lowest index, because the comparison is strict.
			uint nSize1 = m_pPointSet.GetPointCount();
			uint nSize2 = m_pSecPointSet.GetPointCount();

			// Initialize count array
			m_anCounts = new int[nSize2];

			for (uint i = 0; i < nSize2; ++i) m_anCounts[i] = 0;

			// With either set empty, every count stays zero but the results are still written.
			if (nSize1 > 0 && nSize2 > 0) 
			{
			    for (uint i = 0; i < nSize1; i ++)
				{
					CSpatialPoint pPoint1 = m_pPointSet.GetPoint(i);

					int index = -1;
					double dDist = 1e10;

					for (uint j = 0; j < nSize2; j ++)
					{
						CSpatialPoint pPoint2 = m_pSecPointSet.GetPoint(j);
						double dRefDist = pPoint1.Distance(pPoint2.m_dXValue, pPoint2.m_dYValue);
						
						// Testing index < 0 makes the first candidate win even if its distance is
						// 1e10 or more.
						if (index < 0 || dDist > dRefDist)
						{
							index = (int)j;
							dDist = dRefDist;
						}
					}

					if (index >= 0) m_anCounts[index] ++; // Index is an array index so a simple increment would do in any case, but in case there are errors in the algorithm we should probably make this a safe operation (and we may not bother to check if index is < 0 in the first place.
				}
			}

			if (presultfile != null)
			{
				// Counts are written only when SaveToDbf succeeds and resultfile is set. The
				// weighted count is written whenever resultfile is set.
				if (SaveToDbf(presultfile, secfilename)) 
				{
					if (resultfile != null) // Saving to an xBase format.
					{
						for (uint i = 0; i < nSize2; i ++)
							resultfile.WriteIntegerAttribute((int)i, m_nCountField, m_anCounts[i]);
					}
				}
			}

			if (m_bUseWeights)
			{
				m_adWeightedCount = new double[nSize2];

				for (uint i = 0; i < nSize2; ++i)
				{
					// The weighted count is the assignment count times the secondary point's
					// weight. For example, 3 points times a weight of 2.5 gives 7.5.
					m_adWeightedCount[i] = m_anCounts[i] * m_adWeights[i];
				    if (resultfile != null) resultfile.WriteDoubleAttribute((int)i, m_nCountField + 1, m_adWeightedCount[i]);
				}
			}
            return true;
		}

        protected virtual void Dispose(bool bDisposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
	}
}
