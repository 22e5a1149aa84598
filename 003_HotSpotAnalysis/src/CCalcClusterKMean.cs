/*
 * Groups a point set into k clusters by iterated weighted mean centres, then describes each
 * cluster with a standard deviational ellipse. The caller calls Initialize first, since it resets
 * the secondary-seed flag, output targets and MIF header flag. After that it may choose seeds from
 * a secondary point set and attach a DBF file, ellipse output and hull output, then runs
 * PerformCalculations and reads the results through the getters. Seeds live in unmanaged arrays of
 * x,y pairs, and each pass of CalcMean returns a new array while the caller frees the old one.
 * CNnhResult keeps running minimum and maximum statistics over a series of ellipses.
 */
using System;

using System.Runtime.InteropServices;


using Utilities;

/// <summary>
/// Plain record of one cluster's position, ellipse shape, area, density and point count; the
/// constructor zeroes every field.
/// </summary>
public class ResultCluster
{
	public ResultCluster()
	{
		nOrder = 0;
		nCluster = 0;
		dMeanX = dMeanY = 0.0;
		dAngle = 0.0;
		dXAxis = dYAxis = 0.0;
		dArea = 0.0;
		dDensity = 0.0;
		nPoints = 0;
	}
	public uint nOrder;
	public uint nCluster;
	
	public double dMeanX;
	public double dMeanY;
	public double dAngle;
	public double dXAxis;
	public double dYAxis;
	public double dArea;
	public double dDensity;
	public uint nPoints;
}


/// <summary>
/// Holds summary totals for a set of clusters; every field starts at zero.
/// </summary>
public class CResultSimulationClusters
{
	public CResultSimulationClusters()
	{
		nClusters = 0;
		dArea = 0.0;
		dDensity = 0.0;
		nPoints = 0;
	}
	public uint nClusters;
	public double dArea;
	public double dDensity;
	public uint nPoints;

} 

public partial class CCalcClusterKMean
{
	/// <summary>
	/// Scales the ellipse axes in PerformCalculations; area is scaled by its square.
	/// </summary>
	protected double m_dMultiplier;

	protected bool m_bKMeanUseSec ;
	protected CPointSet m_pPointSet;
	protected CPointSet m_pSecPointSet;
	protected uint m_nKMeanClusters;
	protected double m_dKMeanClusterSep;
	protected ResultKMeansCluster[] m_pClusterResults;
	/// <summary>
	/// Sums each cluster's sum of squares and is reset only by Initialize, so a second
	/// PerformCalculations run adds to the earlier total.
	/// </summary>
	protected double m_dTotalSumSqr;
	protected double m_dTotalMeanSqr;
	protected CResult cresult;

	protected CFileXBaseWrap m_pDbfFile;
	protected CFileOutput pSdeOutput;
	protected CFileOutput hulloutput;
	/// <summary>
	/// When true, setOutput uses sMifHeader instead of projection data, so setMIFHeader must come
	/// before SaveEllipses or SaveHull to affect them.
	/// </summary>
	protected bool bSetMifHeader;
	protected String sMifHeader;

public virtual void Initialize(CPointSet pPointSet, uint nClusters, double dClusterSeparation, double dClusterMult)
{
	m_pPointSet = pPointSet;
	m_dMultiplier = dClusterMult;
	m_bKMeanUseSec = false;
	m_nKMeanClusters = nClusters;
	m_dKMeanClusterSep = dClusterSeparation;
	m_dTotalSumSqr = 0;
	m_dTotalMeanSqr = 0;
	m_pDbfFile = null;
	pSdeOutput = null;
	hulloutput = null;
	bSetMifHeader = false;
	cresult = new CResult();
}

[return:MarshalAs(UnmanagedType.U1)]
public unsafe virtual bool PerformCalculations()
{
	double nClusterPts = 0;
	uint nClusters = 0;
	
	double dTheta = 0;
	double dXAxis = 0;
	double dYAxis = 0;
	double dArea = 0;
	double dSumSqrDist = 0;
	double dMeanSqrDist = 0;

	double xMean = 0;
	double yMean = 0;
	int point;
	double esep;
	string s1 =null;

	CUtilsEllipse tmpellipse = null;
	CUtilsConvexHull tmphull = null;
	
	point = (int)m_pPointSet.GetPointCount();
	esep = m_dKMeanClusterSep;
	nClusters = m_nKMeanClusters;

	double* dSeeds = null;
	double* XYSeeds;

	// With a secondary set, the cluster count becomes that set's point count rather than the
	// requested value.
	if(m_bKMeanUseSec)
	{
    		dSeeds = ReadSeedsFromFile(ref nClusters);
    		if(dSeeds == null)
    		{
		   cresult.AddError("Unable to read initial seeds from secondary file !");
    		   return false;
		}
	}

	if(nClusters < 2)
	{
	   	cresult.AddError("Too few clusters {0:D}!", nClusters);
		Marshal.FreeHGlobal((IntPtr)dSeeds);
		return false;
	}

	if(nClusters > 10000)
	    nClusters = 10000;
	// Each cluster needs at least one point beyond the count, so 5 points with 5 clusters is
	// rejected.
	if(point <= nClusters)
	{
	   	cresult.AddError("There are less points {0:D} than clusters {1:D}!",(uint)point,nClusters);
		Marshal.FreeHGlobal((IntPtr)dSeeds);
		return false;
	} // end if
	
	if(!m_bKMeanUseSec)
	{
		// This may lower nClusters when too few well-separated points exist.
		dSeeds = FindInitialSeeds(ref nClusters, esep);
		if (dSeeds == null)
		{
		   	cresult.AddError("Unable to find clusters!", (uint)point, nClusters);
			return false;
		} // end if
	} // end if

	// compute the cluster means
	
	DISTANCE_TYPE euc = m_pPointSet.GetDistanceType();
	
	double diff = 0.01;
	// Repeats reassignment until the summed absolute change of all centre coordinates falls below
	// 0.01; e.g. two centres moving by (0.004, 0.002) and (0.001, 0) give 0.007 and stop the loop.
	while (diff >= 0.01)
	{
		XYSeeds = CalcMean(nClusters, dSeeds);

		diff =0;
		if(nClusters > 0)
		{
    		double* t1 = XYSeeds;
    		double* ydataPtr = dSeeds + 1;
    		// Byte-independent element offset from the old array to the new one, so t2 + ydataPtr
    		// addresses the new y for the same cluster.
    		long t2 = XYSeeds - dSeeds;
    		uint n = nClusters;
    		do
    		{
    	   		diff += Math.Abs(*t1 - *(ydataPtr - 1)) + Math.Abs(*(t2 + ydataPtr) - *ydataPtr);
    	    		ydataPtr += 2;
		   		t1 += 2;
           		n -= 1;
			} while (n > 0);
	        }
   		// Frees the previous centres; after the loop dSeeds holds the converged centres, which
   		// CalcEllipses and the result loop read.
   		Marshal.FreeHGlobal((IntPtr)dSeeds);
		dSeeds = XYSeeds;
	} // end while

	CStdDevEllipse[] pEllipses = CalcEllipses(nClusters, dSeeds);

	// Lengths are divided by this conversion factor, while areas and squared distances are divided
	// by its square.
	double invCV = m_pPointSet.getDistConversion(COV_UNIT_TYPE.COVUNIT_METERS);
	double squaredInvCV = invCV * invCV;

	m_pClusterResults = new ResultKMeansCluster[nClusters];

	uint k = 0;
	if(nClusters > 0)
	{
		double* p1 = dSeeds;
		do  // nClusters always > 0
		{
			pEllipses[k].SetFakeAxes(0.00001,0.1);
			pEllipses[k].GetStdEllipse(ref dTheta,ref dXAxis,ref dYAxis,ref dArea);
			pEllipses[k].GetSquaredStats(ref dSumSqrDist,ref dMeanSqrDist);

			pEllipses[k].GetPointSet().GetMean(ref xMean,ref yMean,ref nClusterPts);

			// Converts the rotation from radians to degrees by dividing by pi/180.
			dTheta /= 0.01745329251994;
			dXAxis = m_dMultiplier * dXAxis;
			dYAxis = m_dMultiplier * dYAxis;
			dArea = m_dMultiplier * m_dMultiplier * dArea;

			m_pClusterResults[k] = new ResultKMeansCluster();
			m_pClusterResults[k].nCluster = k+1;
			// Result means are the converged centres, whereas the DBF columns below take the mean
			// of the cluster's own points.
			m_pClusterResults[k].dMeanX = *p1;
			m_pClusterResults[k].dMeanY = *(p1 + 1);
			m_pClusterResults[k].dAngle = dTheta;
			m_pClusterResults[k].dXAxis = dXAxis / invCV;
			m_pClusterResults[k].dYAxis = dYAxis / invCV;
			m_pClusterResults[k].dArea = dArea / squaredInvCV;
			m_pClusterResults[k].dSumOfSquare = dSumSqrDist / squaredInvCV;
			m_pClusterResults[k].dMeanSquareError = dMeanSqrDist / squaredInvCV;
			m_pClusterResults[k].nPoints = pEllipses[k].GetPointSet().GetPointCount();

			m_dTotalSumSqr += dSumSqrDist / squaredInvCV;
			if(m_pDbfFile != null)
			{
			   // Column indices 0 to 9 follow the field order added in SaveToDbf.
			   m_pDbfFile.WriteIntegerAttribute((int)k, 0, (int)k+1); 
			   m_pDbfFile.WriteDoubleAttribute((int)k, 1, xMean);
			   m_pDbfFile.WriteDoubleAttribute((int)k, 2,yMean); 
			   m_pDbfFile.WriteDoubleAttribute((int)k, 3, dTheta);
			   m_pDbfFile.WriteDoubleAttribute((int)k, 4,dXAxis / invCV);
			   m_pDbfFile.WriteDoubleAttribute((int)k, 5,dYAxis / invCV);
			   m_pDbfFile.WriteDoubleAttribute((int)k, 6,dArea / squaredInvCV);
			   m_pDbfFile.WriteDoubleAttribute((int)k, 7,dSumSqrDist / squaredInvCV);
			   m_pDbfFile.WriteDoubleAttribute((int)k, 8,dMeanSqrDist / squaredInvCV);
			   m_pDbfFile.WriteIntegerAttribute((int)k, 9,(int)pEllipses[k].GetPointSet().GetPointCount());
			} // end if
			if(pSdeOutput != null)
			 {
				 s1 = string.Format("Ell{0:G}", k + 1);
				 // The ellipse gets doubled axes, and the try/finally disposes it even if
				 // computing or saving throws.
				 tmpellipse = new CUtilsEllipse(dXAxis * 2, dYAxis * 2, xMean, yMean, dTheta);
				 try
				 {
					 if(euc == DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL)
					 {
						tmpellipse.SetConvertFlag(xMean,yMean);
					 }
					 if (tmpellipse.ComputePoints(100, s1))
					 	tmpellipse.saveToFile(pSdeOutput, (int)pEllipses[k].GetPointSet().GetPointCount());
				 }
				 finally
				 {
					 tmpellipse.Dispose();
				 } // end try
			 } // end if
			 if(hulloutput != null)
			 {
			   s1 = string.Format("Hull{0:G}", k + 1);
			   tmphull = new CUtilsConvexHull(pEllipses[k].GetPointSet(),s1);
			   try
			   {
			      tmphull.saveToFile(hulloutput,(int)pEllipses[k].GetPointSet().GetPointCount());
			   }
			   finally
			   {
			      tmphull.Dispose();
			   } // end try
			 } // end if
			 if (pEllipses[k] != null)  
				pEllipses[k].Dispose();
			k += 1;
			p1 = p1 + 2;
		} while (k < nClusters);
	} // end for
	Marshal.FreeHGlobal((IntPtr)dSeeds);
	
	// Mean squared error is the total over all clusters divided by the full point count, not by
	// the cluster count.
	m_dTotalMeanSqr = m_dTotalSumSqr/point;

	// Outputs are closed here, so a second run needs SaveEllipses or SaveHull called again.
	if (hulloutput != null)
	    hulloutput.close();
	if (pSdeOutput != null)
	    pSdeOutput.close();
	
	return true;
}

public void UseSecondaryFileForInitialSeeds(CPointSet pSecPointSet )
{
	m_bKMeanUseSec = true;
	m_pSecPointSet = pSecPointSet;
}


/// <summary>
/// Null until PerformCalculations reaches the result loop.
/// </summary>
public ResultKMeansCluster[] GetResultClusters()
{
	return m_pClusterResults;
}

public double GetTotalSumOfSquares()
{
	return m_dTotalSumSqr;
}

public double GetTotalMeanSquaredError()
{
	return m_dTotalMeanSqr;
}

public string GetError()
{
	return cresult.GetErrorAsFormattedText();	
}

public void SaveEllipses(string m_sfilename, int m_iFileType, string projname, int projnum, int datum)
{
         pSdeOutput = setOutput("KM", m_sfilename, m_iFileType, projname, projnum, datum);
}

public void SaveHull(string m_sfilename, int m_iFileType, string projname, int projnum, int datum)
{
         hulloutput = setOutput("CKM", m_sfilename, m_iFileType, projname, projnum, datum);
}

[return:MarshalAs(UnmanagedType.U1)]
public virtual bool SaveToDbf(CFileXBaseWrap pFile)
{
	pFile.AddField("Cluster",XB_FT.XB_FT_INT,7,0);
	pFile.AddField("Mean X",XB_FT.XB_FT_FLOATING,15,6);
	pFile.AddField("Mean Y",XB_FT.XB_FT_FLOATING,15,6);
	pFile.AddField("Rotation",XB_FT.XB_FT_FLOATING,15,6);
	pFile.AddField("X-Axis",XB_FT.XB_FT_FLOATING,15,6);
	pFile.AddField("Y-Axis",XB_FT.XB_FT_FLOATING,15,6);
	pFile.AddField("Area",XB_FT.XB_FT_FLOATING,15,6);
	pFile.AddField("SumOfSqr",XB_FT.XB_FT_FLOATING,15,6);
	pFile.AddField("MeanSqrErr",XB_FT.XB_FT_FLOATING,15,6);
	pFile.AddField("Points",XB_FT.XB_FT_INT,7,0);
	
	m_pDbfFile = pFile;
	
	return true;
}

public void setMIFHeader(string header) {
	sMifHeader = header;
	bSetMifHeader = true;
	
}

/// <summary>
/// Assigns each point to its nearest seed and returns a new array of weighted mean centres, one x,y
/// pair per cluster, which the caller must free.
/// </summary>
protected unsafe virtual double* CalcMean(uint nClusters, double* adSeed)
{
	uint i, j, numIter;
	double* weights, sum, xysum;
	CSpatialPoint pCP;
	double* xy;
	double dist;
	uint nPoints, maxIter = 0;
	double* XYSeeds;	
	double weight, y, x;
	double* xypair;
	uint c;
	double weight2;
	
	XYSeeds = (double*)Marshal.AllocHGlobal((int)((nClusters *2u) * 8u));
	nPoints = m_pPointSet.GetPointCount();
	m_pPointSet.GetUnitType();
	// Per-cluster accumulators for total weight, weighted x and weighted y; AllocHGlobal does not
	// zero memory, so the loop below clears them.
	weights = (double*)Marshal.AllocHGlobal((int)nClusters * 8);
	sum = (double*)Marshal.AllocHGlobal((int)nClusters * 8);
	xysum = (double*)Marshal.AllocHGlobal((int)nClusters * 8);
	xypair = adSeed + 1;
	if(nClusters > 0)
	{
		double* t1 = sum;
		long t2 = xysum - sum;
		long t3 = weights - sum;
		uint t4 = nClusters;
    		do
    		{
    	   		*(t1 + t2) = 0;
    	   		*t1 = 0;
    	   		*(t1 + t3) = 0;
    	   		t1++;
	   		t4 -= 1;
	        } while (t4 > 0);
	}
	for(i=0; i<nPoints; i++)
	{
		pCP = m_pPointSet.GetPoint(i);
		c = 0;
		dist = pCP.Distance(*adSeed, *xypair);
		 // Strict less-than sends ties to the lower cluster index.
		 for(j=1; j<nClusters; j++)
	  	{
			y = pCP.Distance(*(adSeed + 2 * j), *(adSeed + 2 * j + 1));
			if(y < dist) 
			{
			  dist = y;
			  c = j;
			}
		 } // end for
		 // c << 1 is the index of cluster c's x value in the pair array.
		 xy = adSeed + (int)(c << 1);
 		 x = *xy;
		 y = *(xy + 1);
		 weight2 = pCP.Distance(x, y);
		 // Weight falls with distance to the chosen seed: a point weight of 2 at distance 4 gives
		 // 0.5, and a point lying exactly on a seed gets 1.0.
		 weight = (weight2 == 0.0)?(1.0):(pCP.m_dWeight / weight2);
		*(weights + c) += weight;
		*(sum + c) += pCP.m_dXValue * weight;
		*(xysum + c) += pCP.m_dYValue * weight;
		numIter = (uint)((i + 1) * 100 / nPoints);
		if(numIter > maxIter)
			maxIter = numIter;
	} // end for
	
	if(nClusters > 0)
	{
		double* t1 = adSeed;
		double* t2 = weights;
        	double* xypair1 = XYSeeds + 1;
		long t6 = xysum - weights;
		long t7 = sum - weights;
		uint t8 = nClusters;
    		do
    		{
		  // A cluster that received no weight keeps its previous seed, so a centre never becomes
		  // NaN from a zero division.
		  if(*t2 != 0.0) 
		   {
			*(xypair1 - 1) = *(t2 + t7) / *t2; 
			*xypair1 = *(t2 + t6) / *t2;
		   } 
		   else 
		   {
			*(xypair1 - 1) = *t1;
			*xypair1 = *(t1 + 1);
		   } // end if/else
		   t2 += 1;
    	     	   xypair1 +=2;
		      t1 = t1 + 2;
           	      t8 -= 1;
		} while (t8 > 0);
	} // end for
	Marshal.FreeHGlobal((IntPtr)weights);
	Marshal.FreeHGlobal((IntPtr)sum);
	Marshal.FreeHGlobal((IntPtr)xysum);
	return XYSeeds;
}

/// <summary>
/// Reassigns each point to its nearest converged centre, with ties going to the lower index, and
/// builds one computed ellipse per cluster. Compute runs only after every point has been added.
/// </summary>
protected unsafe virtual CStdDevEllipse[] CalcEllipses(uint nClusters, double* adSeed)
{
	uint i,j;
	uint nPoints;
	CStdDevEllipse[] pEllipse = new CStdDevEllipse[nClusters];
	CSpatialPoint pCP;
	uint k;
	uint maxNum = 0;
	uint numTemp;

	double dist;
	nPoints = m_pPointSet.GetPointCount();
	k = 0;
	if(nClusters > 0)
	{
    		do
    		{
		   pEllipse[k] = new CStdDevEllipse(m_pPointSet,true);
		   k += 1;
		} while (k < nClusters);
	}
	for(i=0; i<nPoints; i++)
	{
		pCP = m_pPointSet.GetPoint(i);
		j = 0;
		dist = pCP.Distance(*adSeed, *(adSeed + 1));
    		for(k=1; k < nClusters; k++)
    		{
    			double y = pCP.Distance(*(adSeed + 2 * k),*(adSeed + 2 * k + 1));
			if(y < dist)
			{
			  dist = y;
			  j = k;
			}// end if
		}    // end for
		pEllipse[j].AddPoint(pCP);
		numTemp = (uint)((i + 1)*100/nPoints);
		if(numTemp > maxNum)
		    maxNum = numTemp;
	} // end for
  	if(nClusters > 0)
  	{
		k = 0;
    		do
    		{
	   		pEllipse[k].Compute();
	    		k +=1;
		} while (k < nClusters);
	} // end for
	return pEllipse;
}

/// <summary>
/// Builds an output whose name gets the given prefix, and returns null for any file type other than
/// 8, 2 or 10.
/// </summary>
protected CFileOutput setOutput(string prefix, string name, int m_iFileType, string projname, int projnum, int datum)
{
   CFileUtilsPub cfileUtils = null;
   CFileOutput output = null;
   
   string sDir=null, sExt=null, sPath=null, sName=null;
   
   sName = null;
   sExt = null;

   if (m_iFileType != 8 && m_iFileType != 2 && m_iFileType != 10)
   {
      return null;
   } // end if
   
   cfileUtils = new CFileUtilsPub();
   cfileUtils.SplitPath(ref name, ref sExt, ref sPath); 
   sExt = cfileUtils.sDir;
   sName = cfileUtils.sName;
   
   
   sDir = prefix;
   sPath = cfileUtils.InsertPrefix(ref sName, ref sDir); 
   output = new CFileOutput(sDir, sPath, m_iFileType);
   // A header set through setMIFHeader overrides the projection name, number and datum.
   if (bSetMifHeader)
   	 output.setMifHeader(sMifHeader);
   else {
   		 output.setMifData(projname,projnum,datum);
   } // end if/else
   return output;

}

/// <summary>
/// Uses every point of the secondary set as a seed and sets nClusters to that count. Returns null
/// when there is no set, it lacks XY data or it is empty.
/// </summary>
protected unsafe virtual double* ReadSeedsFromFile(ref uint nClusters)
{
	uint i, nPoints;
	double* seeds;
	CSpatialPoint pCP;
	double* dPtr;
	if (m_pSecPointSet != null)
	{
	    if (m_pSecPointSet.HasXYData() == true && m_pSecPointSet.GetPointCount() >= 1)
	    {
		   nPoints= m_pSecPointSet.GetPointCount();
		   nClusters = nPoints;
		   seeds = (double*)Marshal.AllocHGlobal((int)((nClusters * 2) * 8));
		   i = 0;
		   if(nClusters > 0)
		   {
			  dPtr = seeds;
    				do
    				{
					   pCP = m_pSecPointSet.GetPoint(i);
					   *dPtr = pCP.m_dXValue;
					   dPtr++;
					   *dPtr = pCP.m_dYValue;
					   dPtr++;
			 		   i += 1;
				} while (i < nClusters);
		   } // end for
		   return seeds;
	    } //end if
	} // end if
	return null;
}

/// <summary>
/// Picks the starting centres among the points: first the point farthest from the mean centre,
/// then each time the point farthest from every centre picked so far. A point nearer to a picked
/// centre than the separation value times half the mean spacing sqrt(area / points) is not taken,
/// so with too few points that far apart nClusters is lowered to the centres found. Returns null
/// when fewer than two are found. The caller frees the array with Marshal.FreeHGlobal.
/// </summary>
protected unsafe virtual double* FindInitialSeeds(ref uint nClusters, double separation)
{
	uint i, j, k;
	uint nPoints = m_pPointSet.GetPointCount();
	// Each point's distance to its nearest chosen centre; it starts as the distance to the mean
	// centre, so the first pick is the farthest point from the mean.
	double[] dNearest = new double[nPoints];
	double xMean = 0, yMean = 0, dTotal = 0, dBest, d;
	CSpatialPoint pCP;
	double* seeds = (double*)Marshal.AllocHGlobal((int)((nClusters * 2) * 8));

	m_pPointSet.GetMean(ref xMean, ref yMean, ref dTotal);
	// For example, separation 1, bounding area 100 and 25 points give 1 × 0.5 × sqrt(4) = 1.
	double dMinSep = separation * 0.5 * Math.Sqrt(m_pPointSet.getBoundingArea() / nPoints);
	for(i=0; i<nPoints; i++)
		dNearest[i] = m_pPointSet.GetPoint(i).Distance(xMean, yMean);
	for(k=0; k<nClusters; k++)
	{
		j = 0;
		dBest = -1;
		for(i=0; i<nPoints; i++)
		{
			if(dNearest[i] > dBest)
			{
				dBest = dNearest[i];
				j = i;
			}
		} // end for
		// The first centre is always taken; a later best distance of zero means every remaining
		// point coincides with a chosen centre.
		if(k > 0 && (dBest <= 0 || dBest < dMinSep))
			break;
		pCP = m_pPointSet.GetPoint(j);
		*(seeds + 2 * k) = pCP.m_dXValue;
		*(seeds + 2 * k + 1) = pCP.m_dYValue;
		for(i=0; i<nPoints; i++)
		{
			d = m_pPointSet.GetPoint(i).Distance(pCP.m_dXValue, pCP.m_dYValue);
			// For k == 0 the mean-centre distances are replaced outright, otherwise the nearest
			// distance is kept.
			if(k == 0 || d < dNearest[i])
				dNearest[i] = d;
		} // end for
	} // end for
	if(k < 2)
	{
		Marshal.FreeHGlobal((IntPtr)seeds);
		return null;
	}
	nClusters = k;
	return seeds;
}

}






/// <summary>
/// Tracks the count and the extreme point counts, areas and densities over all ellipses passed to
/// addResult.
/// </summary>
public class CNnhResult : System.IDisposable
{
	public int nEllipseCount;
	public int nMaxPointCount;
	public int nMinPointCount;
	public double dMaxArea;
	public double dMinArea;
	public double dMaxDensity;
	public double dMinDensity;
	
	public CNnhResult()
	{
		nEllipseCount = 0;
		
		nMaxPointCount = 0;
		// Minimums start at the largest value so the first addResult replaces them; with no
		// results added they stay there.
		nMinPointCount = Int32.MaxValue;
		
		dMaxArea = 0.0;
		dMinArea = Double.MaxValue;
		
		dMaxDensity = 0.0;
		dMinDensity = Double.MaxValue;

	}
	void InitializeComponent()
    	{

    	}
	/// <summary>
	/// Keys 0 to 6 select the fields in declaration order, and any other key returns the ellipse
	/// count.
	/// </summary>
	public virtual Double getKey( int key) 
        {
    	   switch (key)
    	   {
               case 0:
                    return nEllipseCount;
                case 1:
                    return nMaxPointCount;
                case 2:
                    return nMinPointCount;
                case 3:
                    return dMaxArea;
                case 4:
                    return dMinArea;
                case 5:
                    return dMaxDensity;
                case 6:
                    return dMinDensity;
                default:
                    return nEllipseCount;
           }  // end switch
        } // end getKey
	
	public void addResult(int points, double area)
	{
		double density;
		
		// A zero or negative area counts as density 0, which also lowers dMinDensity to 0.
		if (area <= 0)
		    density = 0;
		else
		    density = points/area;
		    
		nEllipseCount += 1;
		if (nMaxPointCount < points)
			nMaxPointCount = points;
		if (nMinPointCount > points) 
			nMinPointCount = points;
		if (dMaxArea < area)
		    	dMaxArea = area;
		if (dMinArea > area)
			dMinArea = area;
		if (dMaxDensity < density)
			dMaxDensity = density;
		if (dMinDensity > density) 
			dMinDensity = density;
	}
	
	
	protected double calcDensity(int points, double area)
	{
		double density;
		
		if (area <= 0)
		    density = 0;
		else
		    density = points/area;
		return density;
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
	}
	
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}


/// <summary>
/// Holds the two point indices of a pair and the distance between them, all zero at construction.
/// </summary>
class POINT_PAIR
{
	public POINT_PAIR()
	{
		dDistance = 0.0;
		nFrom = 0;
		nTo = 0;
	}

	public uint nFrom;
	public uint nTo;
	public double dDistance;
}
