using System;
using System.Collections;

namespace Utilities
{
	public partial class CAccumulatedPoints : CPointSet
	{
		private Queue m_pPointList;

		/// <summary>
		/// Copies the source's types and flags but none of its points. Points are queued until
		/// FinishAdd is called.
		/// </summary>
		public CAccumulatedPoints(CPointSet pSource)
		{
			bool bValid = false;
			try
			{
				bool bHasRadius = pSource.m_bHasRadiusData;
				bool bHasDirection = pSource.m_bHasDirectionData;
				bool bHasIntensity = pSource.m_bHasIntensityData;
				bool bHasWeight = pSource.m_bHasWeightData;
				bool bHasXY = pSource.m_bHasXYData;
				TIME_UNIT_TYPE ut = pSource.nTimeUnitType;
				UNIT_TYPE nt = pSource.m_nUnitType;
				MEASURE_TYPE mt = pSource.m_nMeasureType;
				DISTANCE_TYPE dt = pSource.m_nDistanceType;
				initialize(dt, mt, nt, ut, bHasXY, bHasWeight, bHasIntensity, bHasDirection, bHasRadius);

				m_pPointList = new Queue();
				bValid = true;

			}
			finally
			{
				// Releases base state if initialization threw before the queue was made.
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
				disposable = (object)m_pPointList as IDisposable;
				if (disposable != null)
					disposable.Dispose();
				m_pPointList = null;
			}
		}
		public void AddPoint(double x, double y)
		{
			AddPoint(x, y, (double)1, (double)1);
		}
		public void AddPoint(double x, double y, double w)
		{
			AddPoint(x, y, w, (double)1);
		}
		/// <summary>
		/// After this call the queue is gone. Further AddPoint calls would find no list.
		/// </summary>
		public void FinishAdd()
		{
			Queue pList = m_pPointList;
			if (pList != null)
			{
				BuildPointArray(pList);
			}
			m_pPointList = null;
		}
		/// <summary>
		/// Clears this class's queue before base cleanup, even if Cleanup throws.
		/// </summary>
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
