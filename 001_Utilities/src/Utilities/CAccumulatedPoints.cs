/*
 * Collects points in a queue and turns them into the inherited point array when FinishAdd runs.
 * The constructor copies the source set's distance, measure, unit and data flags, but none of its
 * points. Points must be added before FinishAdd, which drops the queue.
 */
using System;
using System.Collections;

namespace Utilities
{
	public partial class CAccumulatedPoints : CPointSet
	{
		private Queue m_pPointList;

		public CAccumulatedPoints(CPointSet pSource)
		{
			bool bValid = false;
			try
			{
				initialize(pSource.m_nDistanceType, pSource.m_nMeasureType,
					pSource.m_nUnitType, pSource.nTimeUnitType,
					pSource.m_bHasXYData, pSource.m_bHasWeightData,
					pSource.m_bHasIntensityData, pSource.m_bHasDirectionData,
					pSource.m_bHasRadiusData);

				m_pPointList = new Queue();
				bValid = true;

			}
			finally
			{
				// If initialize or the queue allocation throws, the base part is disposed before
				// the exception leaves the constructor.
				if (!bValid)
					base.Dispose(true);
			}
		}
		private void Cleanup()
		{
			IDisposable disposable;
			Queue pList = m_pPointList;
			if (pList != null)
			{
				pList.Clear();
				disposable = m_pPointList as IDisposable;
				if (disposable != null)
					disposable.Dispose();
				m_pPointList = null;
			}
		}
		public void AddPoint(double x, double y)
		{
			AddPoint(x, y, 1.0, 1.0);
		}
		public void AddPoint(double x, double y, double w)
		{
			AddPoint(x, y, w, 1.0);
		}
		public void FinishAdd()
		{
			Queue pList = m_pPointList;
			if (pList != null)
			{
				BuildPointArray(pList);
			}
			m_pPointList = null;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					Cleanup();
				}
				finally
				{
					// Runs in finally so the inherited point array is released even when Cleanup
					// throws.
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
