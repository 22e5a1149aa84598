/*
 * Groups points into clusters shown as standard-deviation ellipses, with a random-point simulation
 * mode for comparison. CCalcStac sets the study bounds and a triangular lattice; SortEllipses then
 * merges queued hit sets that share points, drops small ones and builds one ellipse for each set
 * that remains. CStacResult wraps those ellipses and derives the minimum and maximum point counts,
 * areas and densities. For simulation, startSimulationRun swaps in a random point set over a
 * scaled rectangle and endSimulationRun restores the real one; simulationEnd then ranks
 * pSimResults by each statistic and keeps twelve percentile rows. setOutput, SaveEllipses,
 * SaveHull and SaveToDbf prepare the output files and table fields.
 */
using System;
using Utilities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Chooses where ComputeBounds takes the study rectangle from: the point set's own bound, or the
/// grid corners in CStacParams.
/// </summary>
public enum STAC_BOUNDARY_SOURCE
{
    STAC_BOUNDARY_SOURCE_DATA_SET,
    STAC_BOUNDARY_SOURCE_REFERENCE
}

public enum STAC_SCAN_TYPE
{
    STAC_SCAN_TYPE_RECTANGULAR,
    STAC_SCAN_TYPE_TRIANGULAR
}

/// <summary>
/// Owns an array of ellipses and, when constructed, reduces them to the extreme point counts, areas
/// and densities that getKey exposes for ranking.
/// </summary>
public class CStacResult : IDisposable
{
    #region STACResult
    public CStdDevEllipse[] aEllipseArray;
    public int nCount;

    public double dMaxArea;
    public double dMinArea;
    public double dMaxDensity;
    public double dMinDensity;

    public int nMaxPointCount;
    public int nMinPointCount;


    /// <summary>
    /// Each maximum starts at zero and each minimum at its type's largest value, so the first
    /// ellipse always replaces them. With a count of zero these starting values remain, and the
    /// minimums read Int32.MaxValue or Double.MaxValue. Only the first count entries of the array
    /// are read.
    /// </summary>
    public CStacResult(CStdDevEllipse[] ellipses, int count)
    {
        aEllipseArray = ellipses;
        nCount = count;
        nMaxPointCount = 0;
        nMinPointCount = Int32.MaxValue;
        dMaxArea = 0;
        dMinArea = Double.MaxValue;
        dMaxDensity = 0;
        dMinDensity = Double.MaxValue;
        computeDensity();
    }


    /// <summary>
    /// Disposes each non-null ellipse among the first nCount entries, then releases the array
    /// reference.
    /// </summary>
    private void DisposeEllipses()
    {
        int i;

        for (i = 0; i < nCount; i++)
        {
            CStdDevEllipse cStdDevEllipse = aEllipseArray[i];
            if (cStdDevEllipse != null)
            {
                cStdDevEllipse.Dispose();
            }
        }
        aEllipseArray = null;
    }

    /// <summary>
    /// Maps a numeric key to one statistic so getPercentile can rank results generically: 0 is the
    /// count, 1 and 2 the maximum and minimum points, 3 and 4 the maximum and minimum area, 5 and 6
    /// the maximum and minimum density. Any other key falls back to the count. Integer statistics
    /// are widened to double.
    /// </summary>
    public virtual double getKey(int key)
    {
        switch (key)
        {
            case 0:
                {
                    return nCount;
                }
            case 1:
                {
                    return nMaxPointCount;
                }
            case 2:
                {
                    return nMinPointCount;
                }
            case 3:
                {
                    return dMaxArea;
                }
            case 4:
                {
                    return dMinArea;
                }
            case 5:
                {
                    return dMaxDensity;
                }
            case 6:
                {
                    return dMinDensity;
                }
            default:
                {
                    return nCount;
                }
        }
    }

    /// <summary>
    /// Walks the first nCount ellipses once, reading each one's area after SetFakeAxes, and folds
    /// its point count, area and density into the running extremes. Density is points divided by
    /// area and is forced to zero when the area is exactly zero, so a zero-area ellipse pulls
    /// dMinDensity to zero. Example: 12 points in an area of 4 give a density of 3.
    /// </summary>
    protected void computeDensity()
    {
        double dArea = 0, dDensity, b, c, d, e;
        double f, dYAxis = 0, dXAxis = 0, dRotation = 0;
        int nPoints;
        int index;
        CStdDevEllipse pEllipse;
        double o, p, q, r;

        if (0 < nCount)
        {
            index = 0;
            while (true)
            {
                pEllipse = aEllipseArray[index];
                pEllipse.SetFakeAxes(0.00001, 0.1);
                pEllipse.GetStdEllipse(ref dRotation, ref dXAxis, ref dYAxis, ref dArea);
                nPoints = (int)(pEllipse.GetPointSet ()).GetPointCount();
                if (0 == dArea)
                {
                    dDensity = 0;
                }
                else
                {
                    dDensity = nPoints / dArea;
                }
                // The comparisons below are plain maximum and minimum steps written through
                // temporaries; point counts are compared as doubles and cast back to int.
                d = nMaxPointCount;
                b = nPoints;
                if (d > b)
                {
                    c = d;
                }
                else
                {
                    c = b;
                }
                nMaxPointCount = (int)c;

                e = nMinPointCount;
                if (e < b)
                {
                    f = e;
                }
                else
                {
                    f = b;
                }
                nMinPointCount = (int)f;

                if (dMaxArea > dArea)
                {
                    o = dMaxArea;
                }
                else
                {
                    o = dArea;
                }
                dMaxArea = o;
                if (dMinArea < dArea)
                {
                    p = dMinArea;
                }
                else
                {
                    p = dArea;
                }
                dMinArea = p;
                if (dMaxDensity > dDensity)
                {
                    q = dMaxDensity;
                }
                else
                {
                    q = dDensity;
                }
                dMaxDensity = q;
                if (dMinDensity < dDensity)
                {
                    r = dMinDensity;
                }
                else
                {
                    r = dDensity;
                }
                dMinDensity = r;

                // The loop body runs at least once, so it depends on the outer check that nCount
                // is positive.
                index++;
                if (index >= nCount)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Ellipses are disposed only when disposing is true, as it is when called from Dispose(); with
    /// false nothing is released.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeEllipses();
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion STACResult
}

/// <summary>
/// Input settings for a run; ComputeBounds reads the four grid corner fields when the boundary
/// source is the reference option.
/// </summary>
public class CStacParams
{
    public double m_dScanRadius;
    public Utilities.COV_UNIT_TYPE m_nSearchRadiusUnit;
    public STAC_SCAN_TYPE m_nScanType;
    public STAC_BOUNDARY_SOURCE m_nBoundarySource;
    public uint m_nMinPointPerCluster;
    public double m_dEllipseStdDev;
    public COV_UNIT_TYPE m_nStacOutputUnit;
    public double m_dGridLLX;
    public double m_dGridLLY;
    public double m_dGridURX;
    public double m_dGridURY;
}


public partial class CCalcStac
{
    #region CCalcStac
    protected CFileXBaseWrap m_pDbfFile;
    protected CFileOutput pSdeOutput;
    protected CFileOutput hulloutput;

    /// <summary>
    /// True between startSimulationRun and endSimulationRun; isSimulation reports it.
    /// </summary>
    protected bool bSimulating;
    protected int m_nNoOfSimRuns;

    protected ResultCluster[] m_pClusters;
    protected CResultSimulationClusters[] m_pSimPercentileClusters;

    protected int m_nColumns;
    protected int m_nRows;

    protected STAC_SCAN_TYPE m_nScanType;
    protected STAC_BOUNDARY_SOURCE m_nBoundarySource;

    protected int m_nMinPointPerCluster;
    protected double m_dMinX;
    protected double m_dMinY;
    protected double m_dMaxX;
    protected double m_dMaxY;
    protected double m_dStepX;
    protected double m_dStepY;
    protected double dEllipseStdDev;
    /// <summary>
    /// Set by ComputeBounds and read by ComputeLattice to decide which axis gets the wider lattice
    /// step.
    /// </summary>
    protected bool m_bXIsMajor;
    protected double m_dActiveRadius;
    protected double m_dActiveStep;

    protected int m_nGoodHits;
    protected int m_nGoodPoints;

    protected bool bOwnPointSet;
    /// <summary>
    /// Squared in simulationEnd to rescale the simulated areas and densities.
    /// </summary>
    protected double dConversion;

    protected Utilities.CPointSet m_pPointSet;
    protected Utilities.CPointSet m_pSecPointSet;
    /// <summary>
    /// Holds the real data set. startSimulationRun builds a random set from its bound and
    /// endSimulationRun restores m_pPointSet from it, so it must be assigned before a simulation
    /// starts.
    /// </summary>
    protected Utilities.CPointSet pOldPointSet;

    protected unsafe CUIntArray** m_aPointArray;

    protected unsafe CPtrList* m_pHits;
    /// <summary>
    /// Queue of CSet hit groups; SortEllipses empties it completely on each call.
    /// </summary>
    protected Queue m_pSetHits;
    /// <summary>
    /// Allocated by setSimulationRuns with one slot per run. Every slot must hold a result before
    /// simulationEnd, since getPercentile calls getKey on each entry.
    /// </summary>
    protected CStacResult[] pSimResults;

    /// <summary>
    /// Set by setMIFHeader; setOutput then writes the stored header instead of the projection
    /// values.
    /// </summary>
    protected bool bSetMifHeader;
    protected string sMifHeader;


    /// <summary>
    /// Replaces any earlier results array with a new empty one of the given length; the uint is
    /// cast to int, so the count must fit in an int.
    /// </summary>
    public void setSimulationRuns(uint noOfSimulationRuns)
    {
        m_nNoOfSimRuns = (int)noOfSimulationRuns;
        this.pSimResults = new CStacResult[(int)noOfSimulationRuns];
    }

    public ResultCluster[] GetResultClusters()
    {
        return m_pClusters;
    }

    public CResultSimulationClusters[] GetSimulationPercentiles()
    {
        return m_pSimPercentileClusters;
    }

    public double GetBoundaryMinX()
    {
        return m_dMinX;
    }
    public double GetBoundaryMinY()
    {
        return m_dMinY;
    }
    public double GetBoundaryMaxX()
    {
        return m_dMaxX;
    }
    public double GetBoundaryMaxY()
    {
        return m_dMaxY;
    }
    public int GetPointsInsideBoundary()
    {
        return m_nGoodPoints;
    }

    /// <summary>
    /// Keeps the file in m_pDbfFile and declares nine columns: integer fields seven wide, and
    /// floating fields fifteen wide with six decimals. Always returns true.
    /// </summary>
    public virtual bool SaveToDbf(CFileXBaseWrap pFile)
    {
        m_pDbfFile = pFile;
        m_pDbfFile.AddField("Cluster", XB_FT.XB_FT_INT, 7, 0);
        m_pDbfFile.AddField("Mean X", XB_FT.XB_FT_FLOATING, 15, 6);
        m_pDbfFile.AddField("Mean Y", XB_FT.XB_FT_FLOATING, 15, 6);
        m_pDbfFile.AddField("Rotation", XB_FT.XB_FT_FLOATING, 15, 6);
        m_pDbfFile.AddField("X-Axis", XB_FT.XB_FT_FLOATING, 15, 6);
        m_pDbfFile.AddField("Y-Axis", XB_FT.XB_FT_FLOATING, 15, 6);
        m_pDbfFile.AddField("Area", XB_FT.XB_FT_FLOATING, 15, 6);
        m_pDbfFile.AddField("Points", XB_FT.XB_FT_INT, 7, 0);
        m_pDbfFile.AddField("Density", XB_FT.XB_FT_FLOATING, 15, 6);
        return true;
    }


    /// <summary>
    /// Accepts only file types 8, 2 and 10 and returns null for any other, so SaveEllipses and
    /// SaveHull then leave their output field null. The name is split, InsertPrefix merges the
    /// prefix into the file name, and the resulting strings build the CFileOutput.
    /// </summary>
    public CFileOutput setOutput(string prefix, string name, int m_iFileType, string projname, int projnum, int datum)
    {
        CFileOutput output;
        CFileUtilsPub fileUtil;
        string drive;
        string dir;
        string fname;
        string prefixname;

        drive = dir = fname = null;
        prefixname = null;

        if (8 != m_iFileType && 2 != m_iFileType && 10 != m_iFileType)
            return null;

        fileUtil = new CFileUtilsPub();
        fileUtil.SplitPath(ref name, ref dir, ref drive);
        dir = fileUtil.sDir;
        fname = fileUtil.sName;

        prefixname = prefix;
        // The CFileOutput constructor below receives both InsertPrefix's return value and the
        // prefixname that InsertPrefix updates through ref.
        drive = fileUtil.InsertPrefix(ref fname, ref prefixname);

        output = new CFileOutput(prefixname, drive, m_iFileType);

        // A header stored by setMIFHeader takes precedence; otherwise the projection name, number
        // and datum are passed on.
        if (bSetMifHeader == true)
            output.setMifHeader(sMifHeader);
        else
            output.setMifData(projname, projnum, datum);

        return output;
    }


    public void setMIFHeader(string header)
    {
        sMifHeader = header;
        bSetMifHeader = true;
    }


    /// <summary>
    /// Builds the ellipse output with the prefix "ST"; SaveHull does the same with "CST".
    /// </summary>
    public void SaveEllipses(string m_sfilename, int m_iFileType, string projname, int projnum, int datum)
    {
        pSdeOutput = setOutput("ST", m_sfilename, m_iFileType, projname, projnum, datum);
    }

    public void SaveHull(string m_sfilename, int m_iFileType, string projname, int projnum, int datum)
    {
        hulloutput = setOutput("CST", m_sfilename, m_iFileType, projname, projnum, datum);
    }

    /// <summary>
    /// Swaps in a random point set with as many points as the real one. The points are spread over
    /// the real set's bound scaled by a linear factor, and the set keeps the real set's time span
    /// and its unit, distance and measure types.
    /// </summary>
    protected virtual void startSimulationRun(int runno)
    {
        double d;
        double d1;
        double bot = 0;
        double top = 0;
        double lft = 0;
        double rgt = 0;

        double dtime = 0;
        double dend = 0;

        TIME_UNIT_TYPE timeunit;
        UNIT_TYPE unit;
        MEASURE_TYPE measure;
        DISTANCE_TYPE distance = this.pOldPointSet.GetDistanceType();
        measure = pOldPointSet.GetMeasureType();
        unit = this.pOldPointSet.GetUnitType();
        timeunit = this.pOldPointSet.getTimeUnitType();

        this.pOldPointSet.GetBound(ref lft, ref bot, ref rgt, ref top);
        this.pOldPointSet.getTime(ref dtime, ref dend);

        double midlat = 0;
        double midlon = 0;
        double boundingArea = 0;

        // Projected data use width times height directly. Otherwise the longitude-latitude
        // rectangle is scaled by the cosine of the mean latitude, converted from degrees to
        // radians, and by a fixed constant.
        if (this.pOldPointSet.GetDistanceType() == DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED)
            boundingArea = (rgt - lft) * (top - bot);
        else
        {
            // Only the latitude from GetMean is used; its third output is overwritten on the next
            // line.
            this.pOldPointSet.GetMean(ref midlon, ref midlat, ref boundingArea);
            boundingArea = Math.Cos(midlat * 0.01745329251994) * (rgt - lft) * (top - bot) * 12347654400;
        }
        // d is the linear factor whose square equals getBoundingArea divided by the rectangle
        // area, so scaling both sides by d scales the area by that ratio.
        d = Math.Sqrt(this.pOldPointSet.getBoundingArea() / boundingArea);

        // Each side moves out by half the extra width, keeping the centre fixed. Example: a width
        // of 10 with d of 1.2 gives d1 of 0.2, a pad of 1 on each side and a new width of 12. A d
        // below 1 shrinks the rectangle.
        d1 = d - 1;
        d = (rgt - lft) * d1 * 0.5;
        lft = lft - d;
        rgt = d + rgt;

        d = (top - bot) * d1 * 0.5;
        bot = bot - d;
        top = d + top;

        this.m_pPointSet = new CRandomPointSet(this.pOldPointSet.GetPointCount(), lft, bot, rgt, top,
            dtime, dend, distance, measure, unit, timeunit);


        this.bSimulating = true;
    }
    /// <summary>
    /// Restores the real data set; this class no longer holds a reference to the random set made by
    /// startSimulationRun.
    /// </summary>
    protected virtual void endSimulationRun()
    {
        this.m_pPointSet = this.pOldPointSet;
        this.bSimulating = false;
    }

    /// <summary>
    /// Ranks pSimResults once per statistic and builds twelve rows from the picks. Rows 0 to 5 come
    /// from the low end of each ranking and report the minimum area, points and density; rows 6 to
    /// 11 come from the high end and report the maximums. The cluster count always comes from the
    /// count ranking.
    /// </summary>
    protected void simulationEnd()
    {
        double d1;
        CStacResult[] arClusters;
        CStacResult[] arMaxPoints;
        CStacResult[] arMinPoints;
        CStacResult[] arMaxArea;
        CStacResult[] arMinArea;
        CStacResult[] arMaxDensity;
        CStacResult[] arMinDensity;
        bool flag;
        double d2;
        double d3;
        int i;
        int j;
        CResultSimulationClusters cResultSimulationCluster;

        // Each getPercentile call reorders pSimResults in place, but the returned arrays hold
        // references, so earlier picks stay valid after later sorts.
        arClusters = this.getPercentile(this.pSimResults, this.pSimResults.Length, 0);
        arMaxPoints = this.getPercentile(this.pSimResults, this.pSimResults.Length, 1);
        arMinPoints = this.getPercentile(this.pSimResults, this.pSimResults.Length, 2);
        arMaxArea = this.getPercentile(this.pSimResults, this.pSimResults.Length, 3);
        arMinArea = this.getPercentile(this.pSimResults, this.pSimResults.Length, 4);
        arMaxDensity = this.getPercentile(this.pSimResults, this.pSimResults.Length, 5);
        arMinDensity = this.getPercentile(this.pSimResults, this.pSimResults.Length, 6);
        // Areas are divided by dConversion squared and densities multiplied by it. Example: a
        // dConversion of 2 turns an area of 8 into 2 and a density of 3 into 12.
        d1 = this.dConversion * this.dConversion;
        this.m_pSimPercentileClusters = new CResultSimulationClusters[12];

        for (i = 0; i < 12; i++)
        {
            if (i < 6)
                flag = true;
            else
                flag = false;
            cResultSimulationCluster = new CResultSimulationClusters();
            cResultSimulationCluster.nClusters = (uint)arClusters[i].nCount;
            if (flag == true)
                d3 = arMinArea[i].dMinArea;
            else
                d3 = arMaxArea[i].dMaxArea;
            cResultSimulationCluster.dArea = d3 / d1;
            if (flag == true)
                j = arMinPoints[i].nMinPointCount;
            else
                j = arMaxPoints[i].nMaxPointCount;
            cResultSimulationCluster.nPoints = (uint)j;
            if (flag == true)
                d2 = arMinDensity[i].dMinDensity;
            else
                d2 = arMaxDensity[i].dMaxDensity;
            cResultSimulationCluster.dDensity = d2 * d1;
            this.m_pSimPercentileClusters[i] = cResultSimulationCluster;
        }
    }
    /// <summary>
    /// Sorts results in place in ascending order of the key, then picks twelve entries: the lowest,
    /// the low-tail indices size/200, /100, /40, /20 and /10, their mirror positions from the top,
    /// and the highest. Integer division merges picks for small sizes; for example, with fewer than
    /// 200 results the first two picks are both index 0. It expects at least one result.
    /// </summary>
    protected CStacResult[] getPercentile(CStacResult[] results, int size, int key)
    {
        CStacResult[] stacResultArray;
        int i;
        int j;
        int p90;
        int p95;
        int p975;
        int p99;
        int p995;
        CStacResult cStacResult;
        double d;

        // Exchange sort: d tracks the key now at position i, and any later entry with a smaller
        // key is swapped in. After each outer step, position i holds the minimum of the rest;
        // equal keys are never swapped.
        int sizeMinusOne = size - 1;
        for (i = 0; i < sizeMinusOne; i++)
        {
            d = results[i].getKey(key);
            for (j = i + 1; j < size; j++)
            {
                if (results[j].getKey(key) < d)
                {
                    cStacResult = results[j];
                    results[j] = results[i];
                    results[i] = cStacResult;
                    d = cStacResult.getKey(key);
                }
            }
        }
        // Example with a size of 1000: the low picks are 0, 5, 10, 25, 50 and 100, and the high
        // picks are 899, 949, 974, 989, 994 and 999.
        p995 = size / 200;
        p99 = size / 100;
        p975 = size / 40;
        p95 = size / 20;
        p90 = size / 10;
        stacResultArray = new CStacResult[12];
        stacResultArray[0] = results[0];
        stacResultArray[1] = results[p995];
        stacResultArray[2] = results[p99];
        stacResultArray[3] = results[p975];
        stacResultArray[4] = results[p95];
        stacResultArray[5] = results[p90];
        stacResultArray[6] = results[size - p90 - 1];
        stacResultArray[7] = results[size - p95 - 1];
        stacResultArray[8] = results[size - p975 - 1];
        stacResultArray[9] = results[size - p99 - 1];
        stacResultArray[10] = results[size - p995 - 1];
        stacResultArray[11] = results[size - 1];
        return stacResultArray;
    }

    /// <summary>
    /// Fills the bound fields from the point set or from the grid corners in the parameters. X
    /// counts as major only when the width strictly exceeds the height, so a square counts as Y
    /// major. The data set option reads m_pPointSet, which must already be set.
    /// </summary>
    protected void ComputeBounds(CStacParams pStacParams)
    {
        bool flag;

        STAC_BOUNDARY_SOURCE boundarySource = this.m_nBoundarySource;
        switch (boundarySource)
        {
            case STAC_BOUNDARY_SOURCE.STAC_BOUNDARY_SOURCE_DATA_SET:
                {
                    this.m_pPointSet.GetBound(ref this.m_dMinX, ref this.m_dMinY, ref this.m_dMaxX, ref this.m_dMaxY);
                    break;
                }
            case STAC_BOUNDARY_SOURCE.STAC_BOUNDARY_SOURCE_REFERENCE:
                {
                    this.m_dMinX = pStacParams.m_dGridLLX;
                    this.m_dMinY = pStacParams.m_dGridLLY;
                    this.m_dMaxX = pStacParams.m_dGridURX;
                    this.m_dMaxY = pStacParams.m_dGridURY;
                    break;
                }
        }
        if (this.m_dMaxX - this.m_dMinX > this.m_dMaxY - this.m_dMinY)
            flag = true;
        else
            flag = false;
        this.m_bXIsMajor = flag;
    }

    /// <summary>
    /// Lays out a triangular lattice: the step is 2*seed along the major axis and sqrt(3)*seed
    /// along the other, the height of an equilateral triangle with side 2*seed. Each count is the
    /// truncated extent divided by the step, plus one, so a zero extent still yields one node.
    /// Returns false once the node total passes 250000, but it still writes all four outputs.
    /// </summary>
    unsafe protected bool ComputeLattice(double* dIncX, double* dIncY, int* nLatticeX, int* nLatticeY, double seed)
    {
        double d;
        bool flag;

        if (this.m_bXIsMajor == true)
        {
            d = seed * 2;
            *dIncX = d;
            *dIncY = Math.Sqrt(3) * d * 0.5;
        }
        else
        {
            d = seed * 2;
            *dIncY = d;
            *dIncX = Math.Sqrt(3) * d * 0.5;
        }
        *nLatticeX = (int)((this.m_dMaxX - this.m_dMinX) / *dIncX) + 1;
        // Example: seed 1 with X major over a 100 by 50 extent gives steps of 2 and about 1.732,
        // counts of 51 and 29, and 1479 nodes.
        int i = (int)((this.m_dMaxY - this.m_dMinY) / *dIncY) + 1;
        *nLatticeY = i;
        if (*nLatticeX * i > 250000)
            flag = false;
        else
            flag = true;
        return flag;
    }

    /// <summary>
    /// Turns queued hit sets into ellipses: it drains m_pSetHits, merges overlapping sets, drops
    /// sets smaller than m_nMinPointPerCluster, moves the remaining sets to the front and builds
    /// one ellipse for each. i ends as the number of sets that remain.
    /// </summary>
    protected CStacResult SortEllipses()
    {
        int i = this.m_pSetHits.Count;
        CSet[] cSetArray = new CSet[i];
        int i_1;
        uint nSet;
        uint nPass;
        uint nPoint;
        uint nSlot;
        int i_2;
        uint nEllipse;
        CStdDevEllipse[] cStdDevEllipse;
        CSet cSet;
        CSet cSet_1;
        CSet cSet_2;
        int nHit;

        nHit = 0;
        while (nHit < i)
        {
            cSetArray[nHit] = (CSet)this.m_pSetHits.Dequeue();
            nHit = nHit + 1;
        }


        // Runs three full passes over all pairs. Within a pass, the growing union keeps scanning
        // later slots, and a later pass lets a union merge with sets it only came to overlap after
        // growing.
        nPass = 3;
        do
        {
            i_1 = 0;
            if (0 < i)
            {
                do
                {
                    cSet_1 = cSetArray[i_1];
                    if (null != cSet_1)
                    {
                        i_2 = i_1 + 1;
                        if (i_1 + 1 < i)
                        {
                            do
                            {
                                cSet_2 = cSetArray[i_2];
                                if (null != cSet_2 && cSet_1.HasCommonElement(cSet_2) == true)
                                {
                                    cSetArray[i_1] = cSet_1.Union(cSet_2);
                                    cSetArray[i_2] = null;
                                    cSet_1 = cSetArray[i_1];
                                }
                                i_2 = i_2 + 1;
                            }
                            while (i_2 < i);
                        }
                    }
                    i_1 = i_1 + 1;
                }
                while (i_1 < i);
            }
            nPass = nPass - 1;
        }
        while (nPass > 0);
        nSet = 0;
        if (0 < i)
        {
            do
            {
                cSet = cSetArray[(int)nSet];
                // This filter runs after merging, so small sets that joined a larger one count
                // toward that larger set.
                if (null != cSet && cSet.CountElements() < this.m_nMinPointPerCluster)
                    cSetArray[(int)nSet] = null;
                nSet = nSet + 1;
            }
            while (nSet < i);
        }
        // Compaction fills each empty slot with the last non-null entry and trims trailing nulls
        // from i, so order is not kept. Example: [A, null, B, null] becomes [A, B] with i of 2.
        nSlot = 0;
        if (0 < i)
        {
            do
            {
                cSet = cSetArray[(int)nSlot];
                if (null == cSet)
                {
                    if (i > 0)
                    {
                        while (null == cSetArray[i - 1])
                        {
                            i = i - 1;
                            if (i <= 0)
                                break;
                        }
                    }
                    if (nSlot < i)
                    {
                        cSetArray[(int)nSlot] = cSetArray[i - 1];
                        cSetArray[i - 1] = null;
                        if (i > 0)
                        {
                            while (null == cSetArray[i - 1])
                            {
                                i = i - 1;
                                if (i <= 0)
                                    break;
                            }
                        }
                    }
                }
                nSlot = nSlot + 1;
            }
            while (nSlot < i);
        }
        // Each ellipse is built over m_pPointSet, which is the random set during a simulation run.
        cStdDevEllipse = new CStdDevEllipse[i];
        nEllipse = 0;
        if (0 < i)
        {
            do
            {
                cStdDevEllipse[(int)nEllipse] = new CStdDevEllipse(this.m_pPointSet, true);
                nEllipse = nEllipse + 1;
            }
            while (nEllipse < i);
        }
        // Sets hold point indices: every point is tested against every set and added to each
        // ellipse whose set contains its index.
        nPoint = 0;
        if (0 < this.m_pPointSet.GetPointCount())
        {
            do
            {
                nSet = 0;
                if (0 < i)
                {
                    do
                    {
                        if (cSetArray[(int)nSet].Contain(nPoint) == true)
                            cStdDevEllipse[(int)nSet].AddPoint(this.m_pPointSet.GetPoint(nPoint));
                        nSet = nSet + 1;
                    }
                    while (nSet < i);
                }
                nPoint = nPoint + 1;
            }
            while (nPoint < this.m_pPointSet.GetPointCount());
        }
        // After SortEllipseRange is called over the whole range, the CStacResult constructor
        // computes the extremes for this result.
        SortEllipseRange(cStdDevEllipse, 0, (uint)(i - 1));
        return new CStacResult(cStdDevEllipse, i);
    }

    protected bool isSimulation()
    {
        return this.bSimulating;
    }
    #endregion CCalcStac
}
