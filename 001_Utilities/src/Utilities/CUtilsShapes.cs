using System;
using System.Collections.Generic;

namespace Utilities
{
	/// <summary>
	/// A named shape written to a CFileOutput as a point (1), polyline (3) or polygon (5) of x,y
	/// pairs in m_adPoints.
	/// </summary>
	public class CUtilsShape : IDisposable
	{
		protected string m_sName;
		protected int m_nShapeType;
		public uint m_nPoints;
		public double[] m_adPoints;

		public bool saveToFile(CFileOutput pOutput)
		{
			return saveToFile(pOutput, 0);
		}
		/// <summary>
		/// Also writes the point count of the cluster the shape stands for.
		/// </summary>
		public bool saveToFile(CFileOutput pOutput, int nPointCount)
		{
			return pOutput.Write(m_sName, m_nShapeType, m_adPoints, 0.0, nPointCount);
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

	public class CUtilsPoint : CUtilsShape
	{
		public CUtilsPoint(string name, double x, double y)
		{
			m_sName = name;
			m_nShapeType = 1;
			m_nPoints = 1;
			m_adPoints = new double[] { x, y };
		}
	}

	/// <summary>
	/// The closed polygon of the rectangle whose lower-left corner is (x, y).
	/// </summary>
	public class CUtilsRectangle : CUtilsShape
	{
		public CUtilsRectangle(string name, double x, double y, double width, double height)
		{
			m_sName = name;
			m_nShapeType = 5;
			m_nPoints = 5;
			m_adPoints = new double[] { x, y, x, y + height, x + width, y + height, x + width, y, x, y };
		}
	}

	/// <summary>
	/// An ellipse of full axis lengths width and height around (centreX, centreY), turned clockwise
	/// by angle degrees. With SetConvertFlag the axes are metres around a longitude/latitude centre.
	/// </summary>
	public class CUtilsEllipse : CUtilsShape
	{
		protected double m_dWidth;
		protected double m_dHeight;
		protected double m_dCenterX;
		protected double m_dCenterY;
		protected double m_dAngle;
		protected bool m_bConvert;
		protected double m_dConvertX;
		protected double m_dConvertY;

		public CUtilsEllipse(double width, double height, double centreX, double centreY, double angle)
		{
			m_dWidth = width;
			m_dHeight = height;
			m_dCenterX = centreX;
			m_dCenterY = centreY;
			m_dAngle = angle;
			m_nShapeType = 5;
			m_sName = "";
		}
		public void SetConvertFlag(double meanX, double meanY)
		{
			m_bConvert = true;
			m_dConvertX = meanX;
			m_dConvertY = meanY;
		}
		public bool ComputePoints(uint n)
		{
			return ComputePoints(n, m_sName);
		}
		/// <summary>
		/// n points around the ellipse, and the first again to close it.
		/// </summary>
		public bool ComputePoints(uint n, string name)
		{
			uint i;
			double t, dx, dy, dLong = 0, dLat = 0;
			double a = m_dWidth / 2.0;
			double b = m_dHeight / 2.0;
			double dCos = Math.Cos(m_dAngle * Math.PI / 180.0);
			double dSin = Math.Sin(m_dAngle * Math.PI / 180.0);

			m_sName = name;
			if (n < 3 || double.IsNaN(a) || double.IsNaN(b) || double.IsInfinity(a) || double.IsInfinity(b))
				return false;
			m_nPoints = n + 1;
			m_adPoints = new double[m_nPoints * 2];
			for (i = 0; i < n; i++)
			{
				t = 2.0 * Math.PI * i / n;
				dx = a * Math.Cos(t) * dCos + b * Math.Sin(t) * dSin;
				dy = -a * Math.Cos(t) * dSin + b * Math.Sin(t) * dCos;
				if (m_bConvert)
				{
					CPointSet.ConvertToLongLat(m_dConvertX, m_dConvertY, 0, 0, dx, dy, ref dLong, ref dLat);
					m_adPoints[2 * i] = dLong;
					m_adPoints[2 * i + 1] = dLat;
				}
				else
				{
					m_adPoints[2 * i] = m_dCenterX + dx;
					m_adPoints[2 * i + 1] = m_dCenterY + dy;
				}
			}
			m_adPoints[2 * n] = m_adPoints[0];
			m_adPoints[2 * n + 1] = m_adPoints[1];
			return true;
		}
	}

	/// <summary>
	/// The closed convex hull of a set's points, counter-clockwise from the lowest-left point.
	/// </summary>
	public class CUtilsConvexHull : CUtilsShape
	{
		public CUtilsConvexHull(CPointSet pPointSet, string name)
		{
			uint i;
			List<double[]> pts = new List<double[]>();
			List<double[]> hull = new List<double[]>();

			m_sName = name;
			m_nShapeType = 5;
			for (i = 0; i < pPointSet.GetPointCount(); i++)
			{
				CSpatialPoint p = pPointSet.GetPoint(i);
				pts.Add(new double[] { p.m_dXValue, p.m_dYValue });
			}
			pts.Sort((p, q) => p[0] != q[0] ? p[0].CompareTo(q[0]) : p[1].CompareTo(q[1]));
			// Lower then upper chain; a point that does not turn left is dropped.
			for (int nPass = 0; nPass < 2; nPass++)
			{
				int nStart = hull.Count;
				for (int k = 0; k < pts.Count; k++)
				{
					double[] p = pts[nPass == 0 ? k : pts.Count - 1 - k];
					while (hull.Count >= nStart + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
						hull.RemoveAt(hull.Count - 1);
					hull.Add(p);
				}
				hull.RemoveAt(hull.Count - 1);
			}
			if (hull.Count > 0)
				hull.Add(hull[0]);
			m_nPoints = (uint)hull.Count;
			m_adPoints = new double[hull.Count * 2];
			for (int k = 0; k < hull.Count; k++)
			{
				m_adPoints[2 * k] = hull[k][0];
				m_adPoints[2 * k + 1] = hull[k][1];
			}
		}
		private static double Cross(double[] o, double[] a, double[] b)
		{
			return (a[0] - o[0]) * (b[1] - o[1]) - (a[1] - o[1]) * (b[0] - o[0]);
		}
	}
}
