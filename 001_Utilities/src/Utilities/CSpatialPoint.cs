using System;

namespace Utilities
{
	/// <summary>
	/// One point of a point set: its coordinates, weight, intensity and time, measured to other
	/// coordinates with the distance function of the set that made it.
	/// </summary>
	public class CSpatialPoint : IDisposable
	{
		public double m_dXValue;
		public double m_dYValue;
		public double m_dWeight;
		public double m_dIntensity;
		public double dTime;
		protected delDistanceFunction m_pDistanceFunction;

		public CSpatialPoint(delDistanceFunction pDistanceFunction, double x, double y)
			: this(pDistanceFunction, x, y, 1.0, 1.0, 0.0)
		{
		}
		public CSpatialPoint(delDistanceFunction pDistanceFunction, double x, double y, double w, double i, double t)
		{
			m_pDistanceFunction = pDistanceFunction;
			m_dXValue = x;
			m_dYValue = y;
			m_dWeight = w;
			m_dIntensity = i;
			dTime = t;
		}
		public double Distance(double x, double y)
		{
			return m_pDistanceFunction(m_dXValue, m_dYValue, x, y);
		}
		/// <summary>
		/// A point is valid when its coordinates are finite numbers.
		/// </summary>
		public bool IsValid()
		{
			return Module1._finite(m_dXValue) != 0 && Module1._finite(m_dYValue) != 0;
		}
		protected virtual void Dispose(bool disposing)
		{
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
