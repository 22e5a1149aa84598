/*
 * Computes weighted descriptive statistics of a point set: mean center, standard deviation per
 * axis, geometric and harmonic means, standard distance deviation, bounds and average density.
 * PerformCalculations takes the mean and total weight from the point set. It then makes one pass
 * over the points, summing squared deviations and log and reciprocal terms, each weighted by
 * intensity times weight. From these sums it derives the statistics into fields that the getters
 * read, and writes a text report. For nonzero file types it then writes up to five map files
 * through setOutput, each only if the one before was saved; a header set earlier with setMIFHeader
 * replaces their default header.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Utilities;

public class CCalcMcsd
{
    private double dMinX, dMaxX;
    private double dMinY, dMaxY;
    private double dMeanX, dMeanY;
    private double dTotalWeight;
    private double dSumX, dSumY;
    private double dSumDis;
    private double dSqDevX, dSqDevY;
    private double dStdDis;
    private double dStdDevX, dStdDevY;

    private double dGeometricMeanX, dGeometricMeanY;
    private double dHarmonicMeanX, dHarmonicMeanY;

    /// <summary>
    /// Stays false from the constructor; PerformCalculations returns it when the point set is
    /// empty.
    /// </summary>
    private bool bOK;

    // Map attribute header
    private bool bSetMifHeader;
    /// <summary>
    /// Used by setOutput instead of the default projection header once setMIFHeader has stored it.
    /// </summary>
    private string sMifHeader;

    //   Mcsd variables
    private Utilities.CResult cresult;

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool PerformCalculations(CPointSet m_pPointSet, int m_iFileType, string path)
    {
        bool bRC;
        double cumLnX = 0.0;
        double cumLnY = 0.0;
        double cumInvX = 0.0;
        double cumInvY = 0.0;
        CFileOutput outfile;
        CUtilsEllipse ellipses = null;
        double tempX, tempY, tempIntensWeight;
        double tempWeight, intens, tempDist;
        CSpatialPoint pt;
        uint count, loop, top;
        CUtilsPoint sdd = null, gm = null, hm = null, mean = null;
        CUtilsRectangle smd = null;

        count = m_pPointSet.GetPointCount();
        cresult.ClearReport();

        cresult.AddReport("Mean Center and Standard Distance Deviation:");
        cresult.AddReport("--------------------------------------------");
        cresult.AddReport("");
        {
            object[] o_a0 = { count };
            cresult.AddReport("    Sample size ...........:  {0:D}", o_a0);
        }
        {
            object[] o_a0 = { m_pPointSet.getMeasureTypeName() };
            cresult.AddReport("    Measurement type ......:  {0:G}", o_a0);
        }
        cresult.AddReportTime("    Start time ............:  ");

        {
            object[] o_a0 = { m_pPointSet.getUnitName(false) };
            cresult.AddReport("    Unit ..................:  {0:G}", o_a0);
        }
        cresult.AddReport("");
        // An empty set ends the report early and returns false, with no file written.
        if (count < 1)
        {
            cresult.AddReport("    Error: insufficient data.");
            cresult.AddReport("");
            cresult.AddReportTime("    End time ..............:  ");
            return bOK;
        }

        //   Find mean center, since no weight/intencity maybe it will return
        //   count, just to make sure.
        m_pPointSet.GetMean(ref dMeanX, ref dMeanY, ref dTotalWeight, true, true);

        // Obtain the calculation unit
        Utilities.UNIT_TYPE nUnit = m_pPointSet.GetUnitType();
        uint i;
        uint progPercent;

        // The points are read in 100 chunks of the count divided by 100, rounded up, which covers
        // every point once. For 50 points each chunk holds one point and the last 50 chunks are
        // empty.
        progPercent = (count + 99) / 100;
        i = 0;
        dSumX = 0.0;
        dSumY = 0.0;
        dSqDevX = 0.0;
        dSqDevY = 0.0;
        dSumDis = 0.0;
        cumLnX = 0.0; cumLnY = 0.0;
        cumInvX = 0.0; cumInvY = 0.0;
        // intens collects the sum of intensity times weight and is the divisor of the geometric
        // and harmonic means. The standard deviations instead divide by the total weight returned
        // by GetMean.
        intens = 0.0;

        loop = 100;
        do
        {
            uint fin = i + progPercent;
            if (fin > count)
                fin = count;

            if (i < fin)
            {
                do
                {
                    // m_pPointSet.GetPoint returns CSpatialPoint
                    pt = m_pPointSet.GetPoint(i);
                    i++;

                    tempX = pt.m_dXValue;
                    tempY = pt.m_dYValue;
                    tempWeight = pt.m_dWeight;
                    // Every sum below counts a point with its intensity times its weight, so a
                    // zero intensity or a zero weight leaves the point out of all of them.
                    tempIntensWeight = pt.m_dIntensity * tempWeight;

                    double tempDeltaX = tempX - dMeanX;
                    double tempDeltaY = tempY - dMeanY;
                    dSqDevX = dSqDevX + tempDeltaX * tempIntensWeight * tempDeltaX;
                    dSqDevY = dSqDevY + tempDeltaY * tempIntensWeight * tempDeltaY;
                    // Squared distance from the mean center, weighted and summed, for the standard
                    // distance deviation computed after the loop.
                    dSumDis = Math.Pow(pt.Distance(dMeanX, dMeanY), 2.0) * tempIntensWeight + dSumDis;
                    intens = tempIntensWeight + intens;

                    // Weighted log and reciprocal sums for the geometric and harmonic means:
                    // exp(sum w ln x / sum w) and sum w / sum (w / x), with w intensity times weight.
                    // Logs are taken of the absolute value and subtracted for negative values,
                    // keeping the sign in the sum. A zero value is skipped.
                    if (tempX < 0.0)
                    {
                        cumLnX = cumLnX - tempIntensWeight * Math.Log(Math.Abs(tempX));
                    }
                    else if (tempX > 0.0)
                    {
                        cumLnX = tempIntensWeight * Math.Log(tempX) + cumLnX;
                    }
                    if (tempY < 0.0)
                    {
                        cumLnY = cumLnY - tempIntensWeight * Math.Log(Math.Abs(tempY));
                    }
                    else if (tempY > 0.0)
                    {
                        cumLnY = tempIntensWeight * Math.Log(tempY) + cumLnY;
                    }

                    // Zero values are left out of the reciprocal sums so they cannot add an
                    // infinity.
                    if (tempX != 0.0)
                    {
                        cumInvX = tempIntensWeight / tempX + cumInvX;
                    }
                    if (tempY != 0.0)
                    {
                        cumInvY = tempIntensWeight / tempY + cumInvY;
                    }
                }
                while (i < fin);
            }
            --loop;
        } while (loop != 0);

        // Weighted sum of squared deviations divided by total weight minus one; a total weight of
        // 1 makes the divisor zero, giving an infinite or NaN result.
        dStdDevX = Math.Sqrt(dSqDevX / (dTotalWeight - 1.0));
        dStdDevY = Math.Sqrt(dSqDevY / (dTotalWeight - 1.0));

        // Weighted Geometric Mean
        if (cumLnX < 0.0)
        {
            // A negative log sum gives a negative result of the same size: exp(|sum / intens|)
            // with its sign flipped. Example: X values 10 and 100 with weight 1 give (2.303 +
            // 4.605) / 2 = 3.454, and exp of that is 31.62.
            dGeometricMeanX = -Math.Exp(Math.Abs(cumLnX / intens));
        }
        else
        {
            dGeometricMeanX = Math.Exp(cumLnX / intens);
        }

        if (cumLnY < 0.0)
        {
            dGeometricMeanY = -Math.Exp(Math.Abs(cumLnY / intens));
        }
        else
        {
            dGeometricMeanY = Math.Exp(cumLnY / intens);
        }
        // Weighted Harmonic Mean
        dHarmonicMeanX = intens / cumInvX;
        // Each harmonic mean is the weight sum divided by the sum of weight over value. Example: X
        // values 2 and 4 with weight 1 give 2 / (0.5 + 0.25) = 2.667. Zero values are missing from
        // the reciprocal sum, but their weight is still in intens.
        dHarmonicMeanY = intens / cumInvY;

        // Standard distance deviation
        dStdDis = System.Math.Sqrt(dSumDis / (dTotalWeight - 2.0));
        // The standard distance deviation just above divides by total weight minus two, so a total
        // weight of 2 makes the divisor zero. Bounds come from the point set itself, not from the
        // weighted pass.
        m_pPointSet.GetBound(ref dMinX, ref dMinY, ref dMaxX, ref dMaxY);

        //
        //   Results from the calculations...
        //
        cresult.AddReport("    Variable ..............:             X            Y");
        {
            object[] o_a0 = { dMinX, dMinY };
            cresult.AddReport("    Minimum ...............:  {0:F6} {1:F6}", o_a0);
        }
        {
            object[] o_a0 = { dMaxX, dMaxY };
            cresult.AddReport("    Maximum ...............:  {0:F6} {1:F6}", o_a0);
        }
        {
            object[] o_a0 = { dMeanX, dMeanY };
            cresult.AddReport("    Mean ..................:  {0:F6} {1:F6}", o_a0);
        }
        {
            object[] o_a0 = { dStdDevX, dStdDevY };
            cresult.AddReport("    Standard Deviation ....:  {0:F6} {1:F6}", o_a0);
        }
        {
            object[] o_a0 = { dGeometricMeanX, dGeometricMeanY };
            cresult.AddReport("    Geometric Mean ........:  {0:F6} {1:F6}", o_a0);
        }
        {
            object[] o_a0 = { dHarmonicMeanX, dHarmonicMeanY };
            cresult.AddReport("    Harmonic Mean .........:  {0:F6} {1:F6}", o_a0);
        }
        cresult.AddReport("");
        {
            // Density is the total weight from GetMean divided by the point set's bounding area,
            // reported per squared unit.
            object[] o_a0 = { dTotalWeight / m_pPointSet.getBoundingArea(), m_pPointSet.getUnitName(true, true) };
            cresult.AddReport("    Average Density .......:  {0:F6} points per sq. {1:S}", o_a0);
        }
        cresult.AddReport("");
        cresult.AddReportMeterFeetMile("    Std Dist Dev ..........", dStdDis, nUnit);
        cresult.AddReport("");
        cresult.AddReport("    Circle Area Defined");
        // Area of the circle whose radius is the standard distance deviation: pi times its square.
        cresult.AddReportMeterFeetMileSq("    by Std Dist Dev .......", System.Math.Pow(dStdDis, 2.0) * 3.1415927, nUnit);
        cresult.AddReport("");
        cresult.AddReportTime("    End time ..............:  ");

        // A file type of 0 skips all map output and returns false. Any other type returns true,
        // even when a save failed; then only a console message reports it.
        if (m_iFileType != 0)
        {
            bRC = true;

            //
            // Write the mean to the file
            //
            outfile = setOutput("MC", path, m_iFileType, "Earth Projection", 1, 33);
            // When setOutput returns null for an unsupported type, bRC stays true, and each later
            // block is tried and skipped the same way.
            if (outfile != null)
            {
                mean = new CUtilsPoint("", dMeanX, dMeanY);
                bRC = mean.saveToFile(outfile);
                outfile.Dispose();
                mean.Dispose();
            }

            /////----------------------------------------------------------------
            //   Create map file for standard deviation
            /////----------------------------------------------------------------
            if (bRC)
            {
                outfile = setOutput("XYD", path, m_iFileType, "Earth Projection", 1, 33);
                if (outfile != null)
                {
                    // The rectangle starts one standard deviation below the mean on each axis and
                    // is two deviations wide and high, so it spans one deviation on either side of
                    // the mean.
                    smd = new CUtilsRectangle(" ", dMeanX - dStdDevX, dMeanY - dStdDevY, dStdDevX * 2.0, dStdDevY * 2.0);
                    bRC = smd.saveToFile(outfile);
                    outfile.Dispose();
                    smd.Dispose();
                }
            }

            /////----------------------------------------------------------------
            //   Create the map file for the standard distance deviation
            /////----------------------------------------------------------------
            if (bRC)
            {
                outfile = setOutput("SDD", path, m_iFileType, "Earth Projection", 1, 33);
                if (outfile != null)
                {
                    // Both axis values of the ellipse are twice the standard distance deviation;
                    // it is centered on the mean and has no rotation.
                    double dist = dStdDis * 2.0;
                    ellipses = new CUtilsEllipse(dist, dist, dMeanX, dMeanY, 0.0);

                    // Coordinate transformation needed for meters only
                    if (m_pPointSet.GetDistanceType() == Utilities.DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL)
                        ellipses.SetConvertFlag(dMeanX, dMeanY);

                    // The ellipse outline is computed before saving. If that fails, nothing is
                    // saved for it, and the geometric and harmonic mean files are skipped.
                    bRC = ellipses.ComputePoints(100, "");
                    if (bRC == true)
                    {
                        bRC = ellipses.saveToFile(outfile);
                    }
                    else
                    {
                        bRC = false;
                    }
                    outfile.Dispose();
                    ellipses.Dispose();
                }
            }

            /////----------------------------------------------------------------
            //   Create map file for geometric mean
            /////----------------------------------------------------------------
            if (bRC)
            {
                outfile = setOutput("GM", path, m_iFileType, "Earth Projection", 1, 33);
                if (outfile != null)
                {
                    gm = new CUtilsPoint(" ", dGeometricMeanX, dGeometricMeanY);
                    bRC = gm.saveToFile(outfile);
                    outfile.Dispose();
                    gm.Dispose();
                }
            }

            /////----------------------------------------------------------------
            //   Create map file for harmonic mean
            /////----------------------------------------------------------------
            if (bRC)
            {
                outfile = setOutput("HM", path, m_iFileType, "Earth Projection", 1, 33);
                if (outfile != null)
                {
                    hm = new CUtilsPoint(" ", dHarmonicMeanX, dHarmonicMeanY);
                    bRC = hm.saveToFile(outfile);
                    outfile.Dispose();
                    hm.Dispose();
                }
            }

            // One message covers any failure; every file after the failing one was never
            // attempted.
            if (!bRC)
                Console.WriteLine("Unable to save file");

            return true;
        }
        return false;
    } // PerformCalculations
    //   Mcsd


    public CFileOutput setOutput(string prefix, string name, int m_iFileType, string projname, int projnum, int datum)
    {
        CFileUtilsPub fileUtil;
        CFileOutput output;
        string prefixStr;
        string temp;
        string newname = null;
        string newdir = null;

        temp = null;
        prefixStr = null;

        // Only file types 2, 4, 8 and 10 produce an output object; any other type returns null,
        // and the caller then skips that file.
        if ((m_iFileType != 4) &&
           (m_iFileType != 8) &&
           (m_iFileType != 2) &&
           (m_iFileType != 10))
        {
            return null;
        }

        fileUtil = new CFileUtilsPub();
        fileUtil.SplitPath(ref name, ref newdir, ref newname);
        newdir = fileUtil.sDir;

        temp = fileUtil.sName;

        prefixStr = prefix;
        // InsertPrefix works on the file name without its directory. The prefix string, passed by
        // reference, is then handed to CFileOutput.
        newname = fileUtil.InsertPrefix(ref temp, ref prefixStr);

        output = new CFileOutput(prefixStr, newname, m_iFileType);

        if (bSetMifHeader == true)
        {
            // If the map attribute header is present, override the default.  This is normally done in
            // conjunction with a shortcut within a GUI interface.
            output.setMifHeader(sMifHeader);
        }
        else
        {
            // Create a default header
            output.setMifData(projname, projnum, datum);
        }
        return output;
    }

    /// <summary>
    /// Every later setOutput call uses this header instead of the default built from projection
    /// name, number and datum.
    /// </summary>
    public void setMIFHeader(string header)
    {
        sMifHeader = header;
        bSetMifHeader = true;
    }

    public CCalcMcsd()
    {
        dMeanX = dMeanY = 0.0;
        dTotalWeight = 0.0;
        dSumX = dSumY = 0.0;
        dSumDis = 0.0;
        dSqDevX = dSqDevY = 0.0;
        dStdDis = 0.0;
        dStdDevX = dStdDevY = 0.0;

        bOK = false;
        bSetMifHeader = false;

        // Initialize the result string-object
        cresult = new Utilities.CResult();
    }		// Mcsd

    public double GetMinX() { return dMinX; }
    public double GetMinY() { return dMinY; }
    public double GetMaxX() { return dMaxX; }
    public double GetMaxY() { return dMaxY; }
    public double GetMeanX() { return dMeanX; }
    public double GetMeanY() { return dMeanY; }
    public double GetSumX() { return dSumX; }
    public double GetSumY() { return dSumY; }
    public double GetSqDevX() { return dSqDevX; }
    public double GetSqDevY() { return dSqDevY; }
    public double GetStdDevX() { return dStdDevX; }
    public double GetStdDevY() { return dStdDevY; }
    public double GetHarmonicMeanX() { return dHarmonicMeanX; }
    public double GetHarmonicMeanY() { return dHarmonicMeanY; }
    public double GetGeometricMeanX() { return dGeometricMeanX; }
    public double GetGeometricMeanY() { return dGeometricMeanY; }
    public double GetTotalWeight() { return dTotalWeight; }
    public double GetStdDis() { return dStdDis; }
    public double GetSumDis() { return dSumDis; }
    public string GetResult() { return cresult.GetResultAsFormattedText(); }
    public string GetError() { return cresult.GetErrorAsFormattedText(); }

}
