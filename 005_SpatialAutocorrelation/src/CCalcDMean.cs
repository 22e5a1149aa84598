/*
 * Computes the directional mean, circular variance and mean distance of a point set, both plain
 * and weighted by each point's distance, and writes them into a text report. Initialize must run
 * first. It stores the primary point set and, when that set has no direction data, builds a
 * converter and an own point set of angle/distance pairs from it. PerformCalculations passes one
 * of the sets to ComputeMean. When the own set exists, it also places the mean back in X/Y,
 * recomputes the mean from two more converters and intersects their mean directions with
 * Triangulate. Results stay in fields for the getters, and setOutput can write points to files.
 */
using System;
using Utilities;

public class CCalcDMean
{
	/// <summary>
	/// Unweighted and distance-weighted results. The same objects are overwritten by every
	/// ComputeMean call that receives them, so the getters return the last run's values.
	/// </summary>
	private readonly _DMEAN_DATA data = new _DMEAN_DATA();
	private readonly _DMEAN_DATA weighted = new _DMEAN_DATA();
	/// <summary>
	/// Non-null only when Initialize found no direction data. PerformCalculations uses it to decide
	/// whether to compute projected coordinates, triangulate and write files.
	/// </summary>
	public CPointSet m_pOwnPointSet;
	private CConvertXYToAngular m_pConverter;
	private CPointSet m_pPrimary;
	private CPointSet m_pSecondary;
	/// <summary>
	/// Triangulated mean point, unweighted and weighted; reset to zero at the start of each
	/// PerformCalculations.
	/// </summary>
	private double dTriagX;
	private double dTriagY;
	private double dWTriagX;
	private double dWTriagY;
	/// <summary>
	/// Set by setMIFHeader and cleared by Initialize, so a custom header must be supplied after
	/// Initialize.
	/// </summary>
	private bool bSetMifHeader;
	private string sMifHeader;
	private CResult cresult;

	// -----------------------------------------------------------------------------------
	// Public functions
	// -----------------------------------------------------------------------------------

	// This function is used to initialize the point sets and converter
	// for this object.
	public virtual void Initialize(CPointSet pPointSet, CPointSet pSecPointSet)
	{
		m_pPrimary = pPointSet;
		m_pSecondary = pSecPointSet;
		m_pOwnPointSet = null;
		m_pConverter = null;
		bSetMifHeader = false;
		cresult = new CResult();

		// Set up to handle angular data
		// if the pPointSet doesn't already have it
		if (!pPointSet.HasDirectionData())
		{
			// Uses the same arguments as the lower-left projection built in PerformCalculations.
			// ComputeMean reads this converter's origin to place the mean point back in X/Y.
			CConvertXYToAngular converter = new CConvertXYToAngular(pPointSet, 0, 0.0, 0.0);
			m_pConverter = converter;
			m_pOwnPointSet = new CPointSet(converter);
		}
	}

	/// <summary>
	/// The parameter supplies the sample size and unit type, and it is averaged only when
	/// Initialize built no own point set. Returns false on an empty set, otherwise true, even when
	/// a file write fails.
	/// </summary>
	public bool PerformCalculations(CPointSet m_pPointSet,int m_iFileType,string path)
	{
		 var piCount = m_pPointSet.GetPointCount();
		var hasRadiusData = m_pPointSet.HasRadiusData();
		dTriagX = 0.0;
		dTriagY = 0.0;
		dWTriagX = 0.0;
		dWTriagY = 0.0;

		// Start preparing the result string
		cresult.ClearReport();
		cresult.AddReport("Directional mean and variance:");
		cresult.AddReport("------------------------------");
		cresult.AddReport("");
		cresult.AddReport("    Sample size.................: {0:D}", new object[] {piCount});
		cresult.AddReportTime("    Start time..................: ");
		cresult.AddReport("");
		// An empty set stops here, before ComputeMean, whose averages would divide by a zero
		// count.
		if (piCount < 1)
		{
			
				cresult.AddReport("    Error: insufficient data.");
				cresult.AddReport("");
				cresult.AddReportTime("    End time....................: ");
				return false;
		}
		var fTriangulate = false;
		var bHasWeights = false;
		if (null != m_pOwnPointSet)
		{
			// Passing the converter makes ComputeMean also fill dMeanX/dMeanY. With a null
			// converter those fields are left unchanged.
			ComputeMean(m_pOwnPointSet,m_pConverter,data,weighted);
		}
		else
		{
			ComputeMean(m_pPointSet,m_pConverter,data,weighted);
		}
		
		cresult.AddReport("    Mean angle..................: {0:F6}", new object[] {data.dMean});
		cresult.AddReport("      (weighted)................: {0:F6}", new object[] {weighted.dMean});
		cresult.AddReport("    Circular variance...........: {0:F6}", new object[] {data.dVariance});
		cresult.AddReport("      (weighted)................: {0:F6}", new object[] {weighted.dVariance});
		// Mean distance is the plain average of the Y values and is shared by the weighted result.
		cresult.AddReportMeterFeetMile("    Mean distance...............", data.dMeanRadius,m_pPointSet.GetUnitType());

		// if have calculated polar-projections of the points, can triangulate
		// the mean point as well
		if (null != m_pOwnPointSet)
		{
			cresult.AddReport("");
			cresult.AddReport("    Intersection of mean angle           (X)        (Y)");
			cresult.AddReport("      and mean distance.........: {0:F6}, {1:F6}",
				new object[] {data.dMeanX,data.dMeanY});
			cresult.AddReport("      (weighted)................: {0:F6}, {1:F6}", new object[] {weighted.dMeanX,weighted.dMeanY});

			// start mean reporting

			var lldata = new _DMEAN_DATA();
			var llwdata = new _DMEAN_DATA();
			var urdata = new _DMEAN_DATA();
			var urwdata = new _DMEAN_DATA();

			// compute directional mean of lower-left projection

			var pLLC = new CConvertXYToAngular(m_pPrimary,0,0.0,0.0);
			double dLLX = 0.0;
			double dLLY = 0.0;
			pLLC.GetOrigin(ref dLLX,ref dLLY);
			var pLLPoints = new CPointSet(pLLC);
			ComputeMean(pLLPoints,pLLC,lldata,llwdata);

			// compute directional mean of upper-right projection
			var pURC = new CConvertXYToAngular(m_pPrimary,1,0.0,0.0);
			double dURX = 0.0;
			double dURY = 0.0;
			pURC.GetOrigin(ref dURX,ref dURY);
			var pURPoints = new CPointSet(pURC);
			ComputeMean(pURPoints,pURC,urdata,urwdata);

			// triangulate
			var triagresult = Triangulate(lldata,urdata,dLLX,dLLY,dURX,dURY,ref dTriagX,
				ref dTriagY);
			// fTriangulate stays true for the same-point, same-line and parallel cases, where the
			// reported point is the shared mean or the average of both means. Only
			// DMEAN_TRIAG_FALSE clears it, which also skips the weighted triangulation and the TM
			// file.
			fTriangulate = true;

			// report
			if (DMEAN_TRIAG_RESULT.DMEAN_TRIAG_SAME == triagresult)
			{
				cresult.AddReport("    Triangulation is not necessary. Both lower-left and upper-right");
				cresult.AddReport("      directional means are.: {0:F6}, {1:F6}",
					new object[]{lldata.dMeanX,lldata.dMeanY});
			}
			else if (DMEAN_TRIAG_RESULT.DMEAN_TRIAG_FALSE == triagresult)
			{
				cresult.AddReport("    Unable to triangulate directional mean.");
				fTriangulate = false;
			}
			else if (DMEAN_TRIAG_RESULT.DMEAN_TRIAG_TRUE == triagresult)
			{
				cresult.AddReport("    Triangulated mean...........: {0:F6}, {1:F6}",
					new object[]{dTriagX,dTriagY});
			}
			else
			{
				cresult.AddReport("    Unable to triangulate directional mean. Lower-left and upper-right");

				if (DMEAN_TRIAG_RESULT.DMEAN_TRIAG_ERROR1 == triagresult)
				{
					cresult.AddReport(
						"      directional means are on the same line.");
				}
				else
				{
					cresult.AddReport(
						"      directional means are on two parallel lines.");
				}

				cresult.AddReport("      Average of means..........: {0:F6}, {1:F6}",
					new object[]{dTriagX,dTriagY});
			}

			// triangulate the weighted mean as well
			if (true == fTriangulate)
			{
				// The weighted means reuse the same two origins, so only the mean directions
				// differ from the unweighted run.
				var triagresultw = Triangulate(llwdata,urwdata,dLLX,dLLY,dURX,dURY,ref
					dWTriagX,ref dWTriagY);
				if (DMEAN_TRIAG_RESULT.DMEAN_TRIAG_FALSE != triagresultw)
				{
					cresult.AddReport("      (weighted)................: {0:F6},{1:F6}",
						new object[]{dWTriagX,dWTriagY});
					bHasWeights = true;
				}
			}
		}

		cresult.AddReport("");
		cresult.AddReportTime("    End time....................: ");
		// Files are written only when a file type is chosen and the projected means exist.
		// setOutput returns null for other types, which skips that write without counting as a
		// failure.
		if (0 != m_iFileType && null != m_pOwnPointSet)
		{
			// write the intersection of the means to a mif/mid file

			var success = true;
			var pIntersection = setOutput("DM", path, m_iFileType
				,"Earth Projection", 1, 33);
			if (null != pIntersection)
			{
				// The DM file holds the intersection of mean angle and mean distance, not the
				// triangulated point.
				using (var pPoint = new CUtilsPoint("",data.dMeanX,data.dMeanY))
				{
					success = pPoint.saveToFile(pIntersection);
					pIntersection.Dispose();
				}
			}

			// write the triangulation value to a mif/mid file
			if (success && true == fTriangulate)
			{
				CFileOutput pTriagMif = setOutput("TM", path, m_iFileType,
					"Earth Projection", 1, 33);
				if (null != pTriagMif)
				{
					using (var pTriagPoint = new CUtilsPoint("",dTriagX,dTriagY))
					{
						success = pTriagPoint.saveToFile(pTriagMif);
						pTriagMif.Dispose();
					}
				}
			}

			// write the weighted triangulation value to a mif/mid file
			if (success && true == bHasWeights)
			{
				// Written only when the weighted triangulation produced a point, which needs the
				// unweighted triangulation to have produced one first.
				CFileOutput pTriagMif = setOutput("TMWT", path
					 ,m_iFileType,"Earth Projection",1,33);
				if (null != pTriagMif)
				{
					using (var pTriagPoint = new CUtilsPoint("",dWTriagX,dWTriagY))
					{
						success = pTriagPoint.saveToFile(pTriagMif);
						pTriagMif.Dispose();
					}
				}
			}

			// success carries over between writes, so after the first failed save the remaining
			// files are skipped and only this console line reports it.
			if (!success)
			{
				Console.WriteLine("Unable to write to a file");
			}
		}
 
		return true;
	}
	
	/// <summary>
	/// Treats each point's X value as an angle in degrees and its Y value as a distance, summing
	/// sines and cosines for the mean direction and weighting them by distance for the weighted
	/// version. Points are read in 100 chunks of ceil(count/100) points, clamped to the count. For
	/// 250 points each chunk holds 3, so the last chunks are partly or fully empty, and every point
	/// is visited once.
	/// </summary>
	protected void ComputeMean(CPointSet pPointSet,CConvertXYToAngular
		pConverter,_DMEAN_DATA data,_DMEAN_DATA weighted)
	{
		// This is degrees-to-radians (pi/180).
		const double pi180th = 0.01745329251994;
		double dY = 0.0;
		uint i = 0;
		const uint istep = 100;
		double dWgtedSin = 0.0;
		double dWgtedCos = 0.0;
		double dSin = 0.0;
		double dCos = 0.0;
		double dRadSum = 0.0;
		uint iCount = pPointSet.GetPointCount();
		var iSteps = (iCount + istep - 1) / istep;

		// compute data----------
		for (var j = istep; 0 != j--; )
		{
			var iCounter = i + iSteps;
			if (iCounter > iCount)
			{
				iCounter = iCount;
			}

			if (i < iCounter)
			{
				do
				{
					var pPoint = pPointSet.GetPoint(i++);
					var dAngle = pPoint.m_dXValue * pi180th;
					var dSinAngle = Math.Sin(dAngle);
					var dCosAngle = Math.Cos(dAngle);
					var dRadius = pPoint.m_dYValue;
					dSin += dSinAngle;
					dCos += dCosAngle;
					dRadSum += dRadius;
					dWgtedSin = (dRadius * dSinAngle) + dWgtedSin;
					dWgtedCos = (dRadius * dCosAngle) + dWgtedCos;
				} 
				while (i < iCounter);
			}
		}
		// compute mean------------

		var ang = Math.Atan2(dSin,dCos) / pi180th;

		// compute variance------------
		// One minus the mean resultant length. It is 0 when all angles agree and 1 when the unit
		// vectors cancel. A zero count divides by zero here.
		var dVar = 1.0 - Math.Sqrt(Math.Pow(dCos,2.0) + Math.Pow(dSin,2.0)) / iCount;

		// compute mean distance-------------
		var dMeanRadius = dRadSum / iCount;

		// compute weighted mean angle----------
		var wang = Math.Atan2(dWgtedSin,dWgtedCos) / pi180th;

		// compute weighted variance--------
		var wvar = 1.0 - Math.Sqrt(Math.Pow(dWgtedCos,2.0) + Math.Pow(dWgtedSin,2.0)) / dRadSum;

		// Atan2 of the summed sines and cosines gives the mean angle in -180..180 degrees. The
		// weighted variance divides the weighted resultant by the distance sum, so a zero total
		// distance also divides by zero.
		data.dMean = ang;
		data.dVariance = dVar;
		data.dMeanRadius = dMeanRadius;
		weighted.dMean = wang;
		weighted.dVariance = wvar;
		weighted.dMeanRadius = data.dMeanRadius;

		// make sure they're positive between 0 and 360--
		if (data.dMean < 0.0)
		{
			do
			{
				data.dMean = data.dMean + 360.0;
			} 
			while (data.dMean < 0.0);
		}

		if (weighted.dMean < 0.0)
		{
			do
			{
				weighted.dMean = weighted.dMean + 360.0;
			} 
			while (weighted.dMean < 0.0);
		}

		// The mean is first shifted to 0 or above, then rounded up to three decimals, then wrapped
		// below 360. For example, -0.0004 becomes 359.9996, rounds up to 360.000 and wraps to
		// 0.000, which is why the upper wrap comes after the rounding.
		data.dMean = Math.Ceiling(1000.0 * data.dMean) / 1000.0;
		weighted.dMean = Math.Ceiling(1000.0 * weighted.dMean) / 1000.0;

		if (data.dMean >= 360.0)
		{
			do
			{
				data.dMean -= 360.0;
			} 
			while (data.dMean >= 360.0);
		}

		if (weighted.dMean >= 360.0)
		{
			do
			{
				weighted.dMean -= 360.0;
			} 
			while (weighted.dMean >= 360.0);
		}

		// compute polar projection only if we're generating a set of
		// polar projected points
		if (null != pConverter)
		{
			// compute polar projection to the data

			var diff = (90.0 - data.dMean) * pi180th;

			// compute new point for the intersection
			// with the mean distance radius
			double dX = 0.0;
			// The converter's origin is the center from which the mean point's offset is measured.
			pConverter.GetOrigin(ref dX,ref dY);

			// Subtracting the angle from 90 makes 0 degrees point along +Y and 90 along +X. A mean
			// of 90 with mean distance 10 gives the offset (10, 0).
			data.dMeanX = Math.Cos(diff) * data.dMeanRadius;
			data.dMeanY = Math.Sin(diff) * data.dMeanRadius;

			weighted.dMeanX = Math.Cos((90.0 - weighted.dMean) * pi180th) * weighted.dMeanRadius;
			weighted.dMeanY = Math.Sin((90.0 - weighted.dMean) * pi180th) * weighted.dMeanRadius;

			// if running uprojected the compute deviation,
			// and add back to point X,Y values
			if (DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL == m_pPrimary.GetDistanceType())
			{
				// For spherical distances the origin is converted to X/Y, the offset is added
				// there, and the sum is converted back to longitude/latitude into dMeanX/dMeanY.
				// This reads m_pPrimary, so Initialize must have run.
				double dConvertedXcenter = 0.0;
				double dConvertedYcenter = 0.0;

				CPointSet.ConvertToXY(dX,dY,ref dConvertedXcenter,ref
					dConvertedYcenter);

				CPointSet.ConvertToLongLat(dX,dY,dConvertedXcenter,dConvertedYcenter,
					data.dMeanX + dConvertedXcenter,
					data.dMeanY + dConvertedYcenter,
					ref data.dMeanX,ref data.dMeanY);

				CPointSet.ConvertToLongLat(dX,dY,dConvertedXcenter,dConvertedYcenter,
					weighted.dMeanX + dConvertedXcenter,
					weighted.dMeanY + dConvertedYcenter,
					ref weighted.dMeanX,ref weighted.dMeanY);
			}
			else
			{
				// simply add back the center coordinates
				data.dMeanX = data.dMeanX + dX;
				data.dMeanY = data.dMeanY + dY;
				weighted.dMeanX = weighted.dMeanX + dX;
				weighted.dMeanY = weighted.dMeanY + dY;
			}
		}
	}

	// Triangulation function
	protected DMEAN_TRIAG_RESULT Triangulate(_DMEAN_DATA lldata,_DMEAN_DATA
		urdata,double dLLX,double dLLY,double dURX,double dURY,ref double
		dTriagX, ref double dTriagY)
	{
		// check for all points falling on the same point
		if (lldata.dMeanX == urdata.dMeanX && lldata.dMeanY == urdata.dMeanY)
		{
			// Identical mean points are returned as the result without building any lines.
			dTriagX = lldata.dMeanX;
			dTriagY = lldata.dMeanY;
			return DMEAN_TRIAG_RESULT.DMEAN_TRIAG_SAME;
		}

		// Each line runs from a projection origin through its mean point. If either line is
		// vertical (its origin and mean share an X), it has no slope, and DMEAN_TRIAG_FALSE is
		// returned with the outputs untouched.
		if (dLLX != lldata.dMeanX && urdata.dMeanX != dURX)
		{
			// compute slope (m) and y-intercept (b) formulas
			var slope1 = (lldata.dMeanY - dLLY) / (lldata.dMeanX - dLLX);
			var yint1 = (dLLY - (slope1 * dLLX));

			var slope2 = (dURY - urdata.dMeanY) / (dURX - urdata.dMeanX);
			var yint2 = (dURY - (slope2 * dURX));

			// Equal slopes give no single intersection, so the outputs become the midpoint of the
			// two means. The result is ERROR1 when the intercepts also match (one line) and ERROR2
			// for parallel lines.
			if (slope1 == slope2)
			{
				dTriagX = (lldata.dMeanX + urdata.dMeanX) * 0.5;
				dTriagY = (lldata.dMeanY + urdata.dMeanY) * 0.5;

				return yint1 == yint2 ? DMEAN_TRIAG_RESULT.DMEAN_TRIAG_ERROR1 : DMEAN_TRIAG_RESULT.DMEAN_TRIAG_ERROR2;
			}

			// triangulate the point now
			var dnum = (yint2 - yint1) / (slope1 - slope2);
			// Worked example: origin (0,0) with mean (1,1) gives slope 1 and intercept 0, and
			// origin (4,0) with mean (3,1) gives slope -1 and intercept 4. So x = (4-0)/(1+1) = 2
			// and y = 2.
			dTriagX = dnum;
			dTriagY = (dnum * slope1) + yint1;

			return DMEAN_TRIAG_RESULT.DMEAN_TRIAG_TRUE;
		}

		return DMEAN_TRIAG_RESULT.DMEAN_TRIAG_FALSE;
	}
	
	/// <summary>
	/// The getters return the results of the most recent computation.
	/// </summary>
	public double GetMean()
	{
		return data.dMean;
	}
	
	public double GetMeanWeighted()
	{
		return weighted.dMean;
	}
	
	public double GetVariance()
	{
		return data.dVariance;
	}

	public double GetVarianceWeighted()
	{
		return weighted.dVariance;
	}

	public double GetMeanRadius()
	{
		return data.dMeanRadius;
	}

	public double GetMeanX()
	{
		return data.dMeanX;
	}

	public double GetMeanY()
	{
		return data.dMeanY;
	}

	public double GetMeanXWeighted()
	{
		return weighted.dMeanX;
	}

	public double GetMeanYWeighted()
	{
		return weighted.dMeanY;
	}
	
	public double GetMeanXTriangulated()
	{
		return dTriagX;
	}

	public double GetMeanYTriangulated()
	{
		return dTriagY;
	}

	public double GetMeanXWeightedTriangulated()
	{
		return dWTriagX;
	}

	public double GetMeanYWeightedTriangulated()
	{
		return dWTriagY;
	}

	public string GetResult()
	{
		return cresult.GetResultAsFormattedText();
	}

	public string GetError()
	{
		return cresult.GetErrorAsFormattedText();
	}

	/// <summary>
	/// Returns null unless the file type is 2, 4, 8 or 10. Otherwise it splits the name into
	/// directory and file name and combines the prefix (DM, TM or TMWT) with the file name through
	/// InsertPrefix. It then creates the output with either the header from setMIFHeader or the
	/// given projection data.
	/// </summary>
	public CFileOutput setOutput(string prefix,string name,int m_iFileType,string projname,int projnum,int datum)
	{
		string base_name=null;
		string path=null;
		string name1=null;
		name1=null;
		string ps=null;
		if(m_iFileType!=4&&m_iFileType!=8&&m_iFileType!=2&&m_iFileType!=10)
		{
			return null;
		}
		var pathname=new CFileUtilsPub();
		pathname.SplitPath(ref name,ref path,ref base_name);
		path=pathname.sDir;
		name1=pathname.sName;
		ps=prefix; 
		base_name=pathname.InsertPrefix(ref name1,ref ps);
		var pMid=new CFileOutput(ps,base_name,m_iFileType);
		if(bSetMifHeader)
		{
			pMid.setMifHeader(sMifHeader);
		}
		else
		{
			pMid.setMifData(projname,projnum,datum);
		}
		return pMid;
	}

	/// <summary>
	/// Applies to later setOutput calls until the next Initialize clears it.
	/// </summary>
	public void setMIFHeader(string header)
	{
		sMifHeader=header;
		bSetMifHeader=true;
	}
}
