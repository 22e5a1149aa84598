using System;

namespace Utilities
{
	/// <summary>
	/// Collects some points of a source set. When it accumulates, GetPointSet gives a set of the
	/// points added so far, with the source's types; otherwise it gives the source set itself.
	/// </summary>
	public class CPointAccumulator : IDisposable
	{
		protected CPointSet m_pSource;
		protected CAccumulatedPoints m_pPointSet;
		protected System.Collections.Queue m_pAdded;
		protected bool m_bAccumulate;

		public CPointAccumulator(CPointSet pSource, bool bAccumulate)
		{
			m_pSource = pSource;
			m_bAccumulate = bAccumulate;
			m_pAdded = new System.Collections.Queue();
		}
		public virtual void AddPoint(CSpatialPoint pPoint)
		{
			m_pAdded.Enqueue(pPoint);
			if (m_pPointSet != null)
			{
				m_pPointSet.Dispose();
				m_pPointSet = null;
			}
		}
		/// <summary>
		/// The set is built on the first call after points were added.
		/// </summary>
		public CPointSet GetPointSet()
		{
			if (!m_bAccumulate)
				return m_pSource;
			if (m_pPointSet == null)
			{
				m_pPointSet = new CAccumulatedPoints(m_pSource);
				foreach (CSpatialPoint p in m_pAdded)
				{
					m_pPointSet.AddPoint(p.m_dXValue, p.m_dYValue, p.m_dWeight, p.m_dIntensity);
				}
				m_pPointSet.FinishAdd();
			}
			return m_pPointSet;
		}
		protected virtual void Dispose(bool disposing)
		{
			if (disposing && m_pPointSet != null)
			{
				m_pPointSet.Dispose();
				m_pPointSet = null;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
