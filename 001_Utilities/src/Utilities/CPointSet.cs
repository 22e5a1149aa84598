/*
 * Stores a set of spatial points with their distance, measure and unit settings, and derives
 * statistics from them. initialize resets the settings and picks the delegate that calcDistance
 * uses. BuildPointArray then drains a queue of CSpatialPoint into m_pPointArray, tracking the x/y
 * bounds, the time range and a running sum of x*y. Means, variance and grid sizes are computed on
 * first request and cached in fields, and getCells turns the points into a new CAccumulatedPoints
 * of cell rectangles. Static helpers wrap longitudes and latitudes and compute projected or
 * spherical distances.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Utilities
{
	public partial class CPointSet : IDisposable
	{
		/// <summary>
		/// Set by BuildPointArray to the queue's count; Cleanup and the grid arithmetic rely on it
		/// matching the length of m_pPointArray.
		/// </summary>
		public uint m_nPointCount;
		public DISTANCE_TYPE m_nDistanceType;
		public MEASURE_TYPE m_nMeasureType;
		public UNIT_TYPE m_nUnitType;
		public TIME_UNIT_TYPE nTimeUnitType;
		/// <summary>
		/// Four slots indexed by GetMean's flags: bit 0 for weighting and bit 1 for intensity. A
		/// weighted intensity mean reads slot 3 and the plain mean reads slot 0.
		/// </summary>
		public double[] m_adMeanX;
		public double[] m_adMeanY;
		public double[] m_adWeight;
		public double m_dMeanW;
		public double m_dMeanI;
		public double m_dVarianceI;
		public double m_dMinX;
		public double m_dMaxX;
		public double m_dMinY;
		public double m_dMaxY;
		public double dMinTime;
		public double dMaxTime;
		public bool m_bMeanComputed;
		public bool m_bVarianceComputed;
		public bool m_bHasXYData;
		public bool m_bHasWeightData;
		public bool m_bHasIntensityData;
		public bool m_bHasDirectionData;
		public bool m_bHasRadiusData;
		public bool bProgressBarEnabled;
		public CSpatialPoint[] m_pPointArray;
		public bool m_bIsGrid;
		public uint m_nGridRows;
		public uint m_nGridColumns;
		public double m_dSpecifiedArea;
		/// <summary>
		/// Sum of x*y over every point added by BuildPointArray; initialize does not reset it, so
		/// repeated builds keep adding to it.
		/// </summary>
		public double dSignature;
		/// <summary>
		/// Null until initialize runs, so calcDistance needs initialize first.
		/// </summary>
		private delDistanceFunction pDistanceFunction;

		/// <summary>
		/// Leaves the point array, the counts and the distance delegate unset; CAccumulatedPoints,
		/// for example, calls initialize afterwards.
		/// </summary>
		public CPointSet()
		{
			m_bIsGrid = false;
			m_dSpecifiedArea = 0;
			bProgressBarEnabled = true;
			dSignature = 0;
			m_adMeanX = new double[4];
			m_adMeanY = new double[4];
			m_adWeight = new double[4];
		}
		public CPointSet(CGenData pData)
		{
			m_bIsGrid = false;
			m_dSpecifiedArea = 0;
			bProgressBarEnabled = true;
			dSignature = 0;
			m_adMeanX = new double[4];
			m_adMeanY = new double[4];
			m_adWeight = new double[4];
			// initialize must come first, because it resets the counts and bounds that
			// BuildPointArray then fills.
			initialize(pData.m_nDistanceType, pData.m_nMeasureType,
				pData.m_nUnitType, pData.nTimeUnitType,
				pData.m_bHasXYData, pData.m_bHasWeightData,
				pData.m_bHasIntensityData, pData.m_bHasDirectionData,
				pData.m_bHasRadiusData);
			BuildPointArray(ReadPointsToList(pData));
			m_bIsGrid = false;
		}
		/// <summary>
		/// Disposes and clears each point up to m_nPointCount, then releases the array.
		/// </summary>
		private void Cleanup()
		{
			if (m_pPointArray != null)
			{
				for (uint i = 0; i < m_nPointCount; i++)
				{
					IDisposable point = m_pPointArray[i];
					if (point != null)
						point.Dispose();
					m_pPointArray[i] = null;
				}
				m_pPointArray = null;
			}

		}

		public DISTANCE_TYPE GetDistanceType()
		{
			return m_nDistanceType;
		}
		public MEASURE_TYPE GetMeasureType()
		{
			return m_nMeasureType;
		}
		public UNIT_TYPE GetUnitType()
		{
			return m_nUnitType;
		}
		public TIME_UNIT_TYPE getTimeUnitType()
		{
			return nTimeUnitType;
		}
		public bool HasXYData()
		{
			return m_bHasXYData;
		}
		public bool HasWeightData()
		{
			return m_bHasWeightData;
		}
		public bool HasIntensityData()
		{
			return m_bHasIntensityData;
		}
		public bool HasDirectionData()
		{
			return m_bHasDirectionData;
		}
		public bool HasRadiusData()
		{
			return m_bHasRadiusData;
		}
		public uint GetPointCount()
		{
			return m_nPointCount;
		}

		public double getDistConversion(COV_UNIT_TYPE to)
		{
			return getDistConversion(m_nUnitType, to);
		}
		public double getTimeConversion(TIME_UNIT_TYPE to)
		{
			return getTimeConversion(nTimeUnitType, to);
		}

		public string getMeasureTypeName()
		{
			return CGenData.getMeasureTypeName(m_nMeasureType);
		}
		public string getUnitName()
		{
			// Spherical sets report meters instead of their stored unit. The overloads below do so
			// only when convertdegrees is true, and the last one passes prefix on as 1 or 0.
			UNIT_TYPE ut = m_nUnitType;
			if (m_nDistanceType == DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL)
				ut = UNIT_TYPE.UNIT_TYPE_METERS;
			return CGenData.getUnitName(ut, 0);
		}
		public string getUnitName(bool convertdegrees)
		{
			UNIT_TYPE ut = m_nUnitType;
			if (convertdegrees && (m_nDistanceType == DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL))
				ut = UNIT_TYPE.UNIT_TYPE_METERS;
			return CGenData.getUnitName(ut, 0);
		}
		public string getUnitName(bool convertdegrees, bool prefix)
		{
			UNIT_TYPE ut = m_nUnitType;
			if (convertdegrees && (m_nDistanceType == DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL))
				ut = UNIT_TYPE.UNIT_TYPE_METERS;
			return CGenData.getUnitName(ut, prefix ? 1 : 0);
		}
		public string getTimeUnitName()
		{
			return CGenData.getTimeUnitName(nTimeUnitType, 0);
		}
		public string getTimeUnitName(bool prefix)
		{
			return CGenData.getTimeUnitName(nTimeUnitType, prefix ? 1 : 0);
		}
		public virtual CSpatialPoint GetPoint(uint nIndex)
		{
			return m_pPointArray[nIndex];
		}
		public virtual uint GetRowCount()
		{
			// Without a set row count, this takes the floor of the square root of the point count
			// and caches it: 10 points give 3 rows. With no points it stays 0 and is recomputed on
			// each call.
			if (m_nGridRows == 0)
			{
				m_nGridRows = (uint)Math.Sqrt(m_nPointCount);
			}
			return m_nGridRows;
		}
		public virtual uint GetColumnCount()
		{
			if (m_nGridColumns == 0)
			{
				uint rows = GetRowCount();
				// Ceiling division so that every point fits: 10 points over 3 rows give (3 + 9) /
				// 3 = 4 columns. Zero rows would divide by zero, so at least one point is
				// required.
				m_nGridColumns = (rows + m_nPointCount - 1) / rows;
			}
			return m_nGridColumns;
		}
		public virtual uint EstimateColumnCount()
		{
			uint i;
			uint count;
			uint n;
			CSpatialPoint p;

			n = m_nGridColumns;
			if (n != 0)
				return n;
			// Takes the column count to be the number of points sharing the first point's y, then
			// lets MakeGrid derive the rows. Six points at y 0,0,0,1,1,1 give 3 columns and 2
			// rows. At least one point is needed.
			p = GetPoint(0);
			double yvalue = p.m_dYValue;
			count = 1;
			for (i = 1; i < m_nPointCount; i++)
			{
				p = GetPoint(i);
				if (p.m_dYValue == yvalue)
					count++;
			}
			MakeGrid(count);
			return m_nGridColumns;
		}
		public virtual bool IsTrueGrid()
		{
			return m_bIsGrid;
		}
		/// <summary>
		/// Sets the columns, derives the rows by ceiling division and marks the set as a true grid;
		/// 10 points in 4 columns give (4 + 9) / 4 = 3 rows. Zero columns clears the grid.
		/// </summary>
		public virtual void MakeGrid(uint nColumns)
		{
			m_nGridColumns = nColumns;
			if (nColumns == 0)
			{
				m_nGridRows = 0;
				m_bIsGrid = false;
			}
			else
			{
				m_nGridRows = (nColumns + m_nPointCount - 1) / nColumns;
				m_bIsGrid = true;
			}
		}
		public void GetMean(ref double dMeanX, ref double dMeanY, ref double dTotalWeight)
		{
			// The mean is computed once and cached until initialize clears m_bMeanComputed.
			if (!m_bMeanComputed)
			{
				ComputeMean();
			}
			dMeanX = m_adMeanX[0];
			dMeanY = m_adMeanY[0];
			dTotalWeight = m_adWeight[0];
		}
		public void GetMean(ref double dMeanX, ref double dMeanY, ref double dTotalWeight, bool bUseWeight)
		{
			int nIndex;

			if (!m_bMeanComputed)
			{
				ComputeMean();
			}
			nIndex = 0;
			if (bUseWeight)
			{
				nIndex = 1;
			}
			dMeanX = m_adMeanX[nIndex];
			dMeanY = m_adMeanY[nIndex];
			dTotalWeight = m_adWeight[nIndex];
		}
		public void GetMean(ref double dMeanX, ref double dMeanY, ref double dTotalWeight, bool bUseWeight, bool bUseIntensity)
		{
			int nIndex;

			if (!m_bMeanComputed)
			{
				ComputeMean();
			}
			// Same slot layout as m_adMeanX: weight sets bit 0 and intensity sets bit 1.
			nIndex = 0;
			if (bUseWeight)
			{
				nIndex = 1;
			}
			if (bUseIntensity)
			{
				nIndex |= 2;
			}
			dMeanX = m_adMeanX[nIndex];
			dMeanY = m_adMeanY[nIndex];
			dTotalWeight = m_adWeight[nIndex];
		}
		public double GetMeanX()
		{
			if (!m_bMeanComputed)
			{
				ComputeMean();
			}
			return m_adMeanX[0];
		}
		public double GetMeanY()
		{
			if (!m_bMeanComputed)
			{
				ComputeMean();
			}
			return m_adMeanY[0];
		}
		public double GetMeanW()
		{
			if (!m_bMeanComputed)
			{
				ComputeMean();
			}
			return m_dMeanW;
		}
		public double GetMeanI()
		{
			if (!m_bMeanComputed)
			{
				ComputeMean();
			}
			return m_dMeanI;
		}
		public double getVarianceI()
		{
			// Makes sure the mean exists before the variance is computed; each is cached under its
			// own flag.
			if (!m_bMeanComputed)
			{
				ComputeMean();
			}
			if (m_bVarianceComputed == false)
			{
				computeVariance();
			}

			return m_dVarianceI;
		}
		public void GetBound(ref double dMinX, ref double dMinY, ref double dMaxX, ref double dMaxY)
		{
			// These bounds come from BuildPointArray; after initialize and before any build they
			// are all zero.
			dMinX = m_dMinX;
			dMinY = m_dMinY;
			dMaxX = m_dMaxX;
			dMaxY = m_dMaxY;
		}
		public int GetFirstInvalidIndex()
		{
			uint nCount;

			nCount = m_nPointCount;
			for (uint i = 0; i < nCount; i++)
			{
				if (!GetPoint(i).IsValid())
					return (int)i;
			}
			// -1 means every point reports itself valid.
			return -1;
		}
		public double GetSpecifiedArea()
		{
			return m_dSpecifiedArea;
		}
		public void SetSpecifiedArea(double dArea)
		{
			m_dSpecifiedArea = dArea;
		}
		public static void ConvertToXY(double dLong, double dLat, ref double dX, ref double dY)
		{
			// X is the DistanceSpherical result from the point to longitude 0 along its latitude,
			// and Y is the result to latitude 0 along its longitude.
			dX = DistanceSpherical(dLong, dLat, 0, dLat);
			dY = DistanceSpherical(dLong, dLat, dLong, 0);
		}
		public static void ConvertToLongLat(double dCenterLong, double dCenterLat, double dProjCenterX, double dProjCenterY, double dProjPointX, double dProjPointY, ref double dPointLong, ref double dPointLat)
		{
			// The y difference is divided by a fixed 111132.9 per degree of latitude. The x
			// difference is then divided by the length of one degree at the new latitude, cos(lat)
			// * 2 * pi * EARTH_RADIUS / 360, where 0.01745329251994 converts degrees to radians.
			dPointLat = (dProjPointY - dProjCenterY) / 111132.900000 + dCenterLat;
			double dAdjLong = 0;
			// A latitude folded past a pole adds 180 to the longitude through dAdjLong.
			NormalizeLatitude(ref dPointLat, ref dAdjLong);
			double dLong = (dProjPointX - dProjCenterX) / (Math.Cos(dPointLat * 0.01745329251994) * EARTH_RADIUS * 2.0 * 3.1415927 / 360.0) + dCenterLong + dAdjLong;
			dPointLong = dLong;
			// The longitude is first brought within -360..360, then values past 180 are mirrored
			// about it: 200 becomes 180 - 200 = -20.
			if (dLong > 360.0)
			{
				do
				{
					dPointLong -= 360.0;
				} while (dPointLong > 360.0);
			}
			if (dPointLong < -360.0)
			{
				do
				{
					dPointLong += 360.0;
				} while (dPointLong < -360.0);
			}
			if (dPointLong > 180.0)
			{
				dPointLong = 180.0 - dPointLong;

			}
			if (dPointLong < -180.0)
			{
				dPointLong = -180.0 - dPointLong;
			}
		}

		/// <summary>
		/// Brings the latitude within -360..360, then folds it about ±180 and about ±90, adding 180
		/// to dAdjLong for each fold: 100 becomes 80 with dAdjLong 180, and 200 becomes -20 with
		/// dAdjLong 180.
		/// </summary>
		public static void NormalizeLatitude(ref double dPointLat, ref double dAdjLong)
		{

			dAdjLong = 0;

			if (dPointLat > 360.0)
			{
				do
				{
					dPointLat -= 360.0;
				} while (dPointLat > 360.0);
			}
			if (dPointLat < -360.0)
			{
				do
				{
					dPointLat += 360.0;
				} while (dPointLat < -360.0);
			}
			if (dPointLat > 180.0)
			{
				dPointLat = 180.0 - dPointLat;
				dAdjLong += 180.0;
			}
			if (dPointLat < -180.0)
			{
				dPointLat = -180.0 - dPointLat;
				dAdjLong += 180.0;
			}
			if (dPointLat > 90.0)
			{
				dPointLat = 180.0 - dPointLat;
				dAdjLong += 180.0;
			}
			if (dPointLat < -90.0)
			{
				dPointLat = -180.0 - dPointLat;
				dAdjLong += 180.0;
			}
		}
		/// <summary>
		/// Reduces to within ±360, then mirrors past ±180: 200 becomes -20 and -190 becomes 10.
		/// </summary>
		public static void NormalizeLongitude(ref double dPointLong)
		{
			if (dPointLong > 360.0)
			{
				do
				{
					dPointLong -= 360.0;
				} while (dPointLong > 360.0);
			}
			if (dPointLong < -360.0)
			{
				do
				{
					dPointLong += 360.0;
				} while (dPointLong < -360.0);
			}

			if (dPointLong > 180.0)
			{
				dPointLong = 180.0 - dPointLong;
			}
			if (dPointLong < -180.0)
			{
				dPointLong = -180.0 - dPointLong;
			}
		}

		public static void NormalizeLongLat(ref double dPointLong, ref double dPointLat)
		{
			double dAdjLong = 0;

			// The latitude fold runs first so that its 180 degree adjustment is included before
			// the longitude is wrapped.
			NormalizeLatitude(ref dPointLat, ref dAdjLong);
			double dLong = dPointLong + dAdjLong;
			dPointLong = dLong;
			if (dLong > 360.0)
			{
				do
				{
					dPointLong -= 360.0;
				} while (dPointLong > 360.0);
			}
			if (dPointLong < -360.0)
			{
				do
				{
					dPointLong += 360.0;
				} while (dPointLong < -360.0);
			}
			if (dPointLong > 180.0)
			{
				dPointLong = 180.0 - dPointLong;
			}
			if (dPointLong < -180.0)
			{
				dPointLong = -180.0 - dPointLong;
			}
		}
		public static double DistanceProjected(double x1, double y1, double x2, double y2)
		{
			// Euclidean distance on plane coordinates.
			return Math.Sqrt(Math.Pow(Math.Abs(x1 - x2), 2) + Math.Pow(Math.Abs(y1 - y2), 2));
		}
		public static double ManDistanceProjected(double x1, double y1, double x2, double y2)
		{
			// Manhattan distance: the sum of the x and y differences.
			return Math.Abs(x1 - x2) + Math.Abs(y1 - y2);
		}
		public static double ManDistanceSpherical(double x1, double y1, double x2, double y2)
		{
			double d1;
			double d2;
			double d3;
			double d4;

			// Uses the two east-west edges of the box (at y1 and y2) and the two north-south edges
			// (at x1 and x2). (d1 + d2 + d3 + d4) / 2 is the mean east-west edge plus the mean
			// north-south edge.
			d1 = DistanceSpherical(x1, y1, x2, y1);
			d2 = DistanceSpherical(x1, y2, x2, y2);
			d3 = DistanceSpherical(x1, y1, x1, y2);
			d4 = DistanceSpherical(x2, y1, x2, y2);

			return (d2 + d1 + d3 + d4) / 2;
		}
		public double calcArea(double minx, double miny, double maxx, double maxy)
		{
			if (m_nDistanceType == DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED)
			{
				// Projected sets use plain width times height.
				return (maxx - minx) * (maxy - miny);
			}
			if (!m_bMeanComputed)
			{
				ComputeMean();
			}
			// Other sets scale the box by the cosine of the unweighted mean y and a fixed
			// constant, so the mean is computed first if needed.
			return Math.Cos(m_adMeanY[0] * 0.01745329251994) * (maxx - minx) * (maxy - miny) * 1.23476544E+10;

		}
		public double calcDistance(double x1, double y1, double x2, double y2)
		{

			// Calls the delegate that initialize chose from the measure and distance types.
			return pDistanceFunction(x1, y1, x2, y2);
		}
		public void enableProgressBar(bool enable)
		{
			bProgressBarEnabled = enable;
		}
		public double getBoundingArea()
		{
			double dMinX;
			double dMinY;
			double dMaxX;
			double dMaxY;

			dMinX = m_dMinX;
			dMinY = m_dMinY;
			dMaxX = m_dMaxX;
			dMaxY = m_dMaxY;
			return calcArea(dMinX, dMinY, dMaxX, dMaxY);
		}
		public unsafe CPointSet getCells()
		{
			double* xgrid;
			double* ygrid;
			double* yptr;
			double dWidth;
			double dHeight;
			int i;
			uint j;
			double dCellWidth;
			double dCellHeight;
			CAccumulatedPoints pCellPointSet;
			CSpatialPoint pPoint;
			uint cols;
			uint rows;
			bool gridaligned = false;
			int count;
			uint t;

			// Returns a new CAccumulatedPoints with one rectangle per point, passed to AddPoint as
			// minimum x, minimum y, maximum x and maximum y; the caller owns it and must dispose
			// it. Each half-size is half the extent divided by the column or row count: x from 0
			// to 4 over 3 columns gives 0.667.
			count = (int)m_nPointCount;
			pCellPointSet = new CAccumulatedPoints(this);
			rows = GetRowCount();
			cols = GetColumnCount();
			dCellWidth = Math.Abs((m_dMaxX - m_dMinX) / cols) * 0.5;
			dCellHeight = Math.Abs((m_dMaxY - m_dMinY) / rows) * 0.5;
			// Only a true grid whose rows times columns equals the point count gets shared edges;
			// anything else gets a box centred on each point.
			if ((IsTrueGrid()) && ((int)(cols * rows)) == count)
			{
				gridaligned = true;
				// xgrid holds cols + 1 vertical edges and ygrid holds rows + 1 horizontal edges,
				// so adjacent cells share a boundary.
				xgrid = (double*)Marshal.AllocHGlobal((IntPtr)((cols + 1) * sizeof(double)));
				ygrid = (double*)Marshal.AllocHGlobal((IntPtr)((rows + 1) * sizeof(double)));
				pPoint = GetPoint(0);
				*xgrid = pPoint.m_dXValue - dCellWidth;
				*ygrid = pPoint.m_dYValue - dCellHeight;
				// With a second point, the first cell's left and bottom edges are moved so that
				// the first cell mirrors the gap to its neighbours. GetPoint(cols) is the first
				// point of the second row; a single row keeps its bottom edge.
				if (count > 1)
				{
					double cw1, ch1;
					// With points at x 0, 2 and 4 and a half-width of 0.667, cw1 is 2 - 0.667 =
					// 1.333. The first edge therefore lands at -1.333, and the first cell spans 2
					// units like the others.
					cw1 = GetPoint(1).m_dXValue - (pPoint.m_dXValue + dCellWidth);
					ch1 = rows > 1 ? GetPoint(cols).m_dYValue - (pPoint.m_dYValue + dCellHeight) : dCellHeight;
					*xgrid = pPoint.m_dXValue - cw1;
					*ygrid = pPoint.m_dYValue - ch1;

				}
				// Right edges come from the first cols points, which form the first row when
				// points are stored row by row.
				for (j = 0; j < cols; j++)
				{
					*(xgrid + 1 + j) = GetPoint(j).m_dXValue + dCellWidth;
				}
				// Top edges come from the first point of each row, found at multiples of cols.
				for (t = 0, j = 0; j < rows; j++, t += cols)
				{
					*(ygrid + j + 1) = GetPoint(t).m_dYValue + dCellHeight;
				}
				yptr = ygrid;
				// Emits cells row by row, pairing each edge with the next one in both directions,
				// so the cell order follows the point order.
				for (i = (int)rows; i > 0; i--)
				{
					for (j = 0; j < cols; j++)
					{
						pCellPointSet.AddPoint(*(xgrid + j), *yptr, *(xgrid + j + 1), *(yptr + 1));
					}
					yptr++;
				}
				Marshal.FreeHGlobal((IntPtr)ygrid);
				Marshal.FreeHGlobal((IntPtr)xgrid);
			}
			else
			{
				for (t = 0; t < count; t++)
				{
					pPoint = GetPoint(t);
					dWidth = pPoint.m_dXValue + dCellWidth;
					dHeight = pPoint.m_dYValue + dCellHeight;
					pCellPointSet.AddPoint(pPoint.m_dXValue - dCellWidth, pPoint.m_dYValue - dCellHeight, dWidth, dHeight);
				}
			}
			// FinishAdd must run before MakeGrid, because MakeGrid's row count uses the point
			// count that BuildPointArray sets.
			pCellPointSet.FinishAdd();
			if (gridaligned)
			{
				pCellPointSet.MakeGrid(cols);
			}
			return pCellPointSet;
		}
		public delDistanceFunction getDistanceFunction()
		{
			return pDistanceFunction;
		}
		public double getSignature()
		{
			return dSignature;
		}
		public void getTime(ref double mintime, ref double maxtime)
		{
			mintime = dMinTime;
			maxtime = dMaxTime;
		}
		public void initialize(DISTANCE_TYPE dt, MEASURE_TYPE mt, UNIT_TYPE ut, TIME_UNIT_TYPE tt, bool bHasXY, bool bHasWeight, bool bHasIntensity, bool bHasDirection, bool bHasRadius)
		{
			// Resets the counts, bounds, flags and cached grid sizes for a new set. It leaves
			// dSignature, the time range, m_bIsGrid and the specified area untouched.
			m_pPointArray = null;
			m_nPointCount = 0;
			m_nDistanceType = dt;
			m_nMeasureType = mt;
			m_nUnitType = ut;
			nTimeUnitType = tt;
			m_dMeanW = 0;
			m_dMeanI = 0;
			m_dMinX = 0;
			m_dMaxX = 0;
			m_dMinY = 0;
			m_dMaxY = 0;
			m_bMeanComputed = false;
			m_bVarianceComputed = false;
			m_bHasXYData = bHasXY;
			m_bHasWeightData = bHasWeight;
			m_bHasIntensityData = bHasIntensity;
			m_bHasDirectionData = bHasDirection;
			m_bHasRadiusData = bHasRadius;
			m_nGridRows = 0;
			m_nGridColumns = 0;
			bProgressBarEnabled = true;
			// The direct measure picks straight-line distance and any other measure picks
			// Manhattan distance. Projected sets use the plane formulas and every other distance
			// type uses the spherical ones.
			if (MEASURE_TYPE.MEASURE_TYPE_DIRECT == mt)
			{
				if (DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED == dt)
				{
					pDistanceFunction = new delDistanceFunction(DistanceProjected);
				}
				else
				{
					pDistanceFunction = new delDistanceFunction(DistanceSpherical);
				}
			}
			else
			{
				if (DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED == dt)
				{
					pDistanceFunction = new delDistanceFunction(ManDistanceProjected);
				}
				else
				{
					pDistanceFunction = new delDistanceFunction(ManDistanceSpherical);
				}

			}
		}
		public void ReadAllPoints(CGenData pData)
		{
			BuildPointArray(ReadPointsToList(pData));
		}

		public void BuildPointArray(Queue pList)
		{
			uint i;
			CSpatialPoint p;

			// A null queue leaves the set unchanged. An empty queue gives a zero count and an
			// empty array, with the bounds left as they were.
			if (pList != null)
			{
				int size = pList.Count;
				m_nPointCount = (uint)size;
				m_pPointArray = new CSpatialPoint[size];
				if (pList.Count == 0)
				{
					IDisposable disposable = pList as IDisposable;
					if (disposable != null)
						disposable.Dispose();
					return;
				}
				// The first point seeds the bounds and time range, so later points can only widen
				// them.
				p = (CSpatialPoint)pList.Dequeue();
				m_dMinX = p.m_dXValue;
				m_dMaxX = p.m_dXValue;
				m_dMinY = p.m_dYValue;
				m_dMaxY = p.m_dYValue;
				dMinTime = p.dTime;
				dMaxTime = p.dTime;
				dSignature += p.m_dXValue * p.m_dYValue;
				m_pPointArray[0] = p;
				for (i = 1; i < m_nPointCount; i++)
				{
					// Points are dequeued in insertion order, so array indexes follow the order
					// they were added, and the queue ends up empty.
					p = (CSpatialPoint)pList.Dequeue();
					m_dMinX = (m_dMinX < p.m_dXValue ? m_dMinX : p.m_dXValue);
					m_dMaxX = (m_dMaxX > p.m_dXValue ? m_dMaxX : p.m_dXValue);
					m_dMinY = (m_dMinY < p.m_dYValue ? m_dMinY : p.m_dYValue);
					m_dMaxY = (m_dMaxY > p.m_dYValue ? m_dMaxY : p.m_dYValue);
					dMinTime = (dMinTime < p.dTime ? dMinTime : p.dTime);
					dMaxTime = (dMaxTime > p.dTime ? dMaxTime : p.dTime);
					dSignature += p.m_dYValue * p.m_dXValue;
					m_pPointArray[i] = p;
				}
				IDisposable listDisposable = pList as IDisposable;
				if (listDisposable != null)
					listDisposable.Dispose();

			}
		}

		private static int GridSortCompare(CSpatialPoint point1, CSpatialPoint point2)
		{
			// Orders points by y ascending, then by x ascending within equal y, which lays them
			// out row by row from the lowest y.
			if (point1.m_dYValue > point2.m_dYValue)
				return 1;
			if (point1.m_dYValue < point2.m_dYValue)
				return -1;
			if (point1.m_dXValue == point2.m_dXValue)
				return 0;
			if (point1.m_dXValue < point2.m_dXValue)
				return -1;
			return 1;
		}

		protected virtual void Dispose(bool disposing)
		{
			// The points are released only when disposing is true.
			if (disposing)
			{
				Cleanup();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
