/*
 * Finds the center of minimum distance of a weighted point set by Weiszfeld iteration, starting
 * from the weighted mean center. PerformCalculations writes a text report into the result object
 * and stores the mean, tolerance, last step sizes and center in fields that the getters read. For
 * some file types it also writes the center as a single map point through setOutput. Call
 * setMIFHeader before PerformCalculations if its header should replace the default projection
 * header in that file.
 */
using System;
using System.Runtime.InteropServices;
using Utilities;

public class CCalcMcmd
{
    /// <summary>
    /// Filled by the point set's GetMean during PerformCalculations; the total weight is whatever
    /// GetMean returns, not a sum made in this class.
    /// </summary>
    private double dMeanX, dMeanY; // Mean center
    private double dTotalWeight; // Total weight
    // Weizfeld algorithm
    private double dEpsilon, dDeltaX, dDeltaY;
    // Center of minimum distance
    private double dMinDistCenterX, dMinDistCenterY;

    // Map attribute header
    private bool bSetMifHeader;
    /// <summary>
    /// Used by setOutput instead of the default projection header once setMIFHeader has stored it;
    /// bSetMifHeader records that it was set.
    /// </summary>
    private string sMifHeader;
    private Utilities.CResult cresult;

    public CCalcMcmd()
    {
        dMeanX = dMeanY = 0.0;
        dTotalWeight = 0.0;
        // The step sizes start equal to the tolerance, so the first convergence test passes and at
        // least one iteration runs. PerformCalculations resets all three the same way.
        dEpsilon = 1e-06;
        dDeltaX = 1e-06;
        dDeltaY = 1e-06;
        dMinDistCenterX = dMinDistCenterY = 0.0;
        bSetMifHeader = false;

        // Initialize the result string-object
        cresult = new Utilities.CResult();
    } // Mcmd
    public double GetMeanX() { return dMeanX; }
    public double GetMeanY() { return dMeanY; }
    public double GetTotalWeight() { return dTotalWeight; }
    public double GetTolerance() { return dEpsilon; }
    public double GetDeltaX() { return dDeltaX; }
    public double GetDeltaY() { return dDeltaY; }
    public double GetMinDistanceCenterX() { return dMinDistCenterX; }
    public double GetMinDistanceCenterY() { return dMinDistCenterY; }
    public string GetResult() { return cresult.GetResultAsFormattedText(); }
    public string GetError() { return cresult.GetErrorAsFormattedText(); }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool PerformCalculations(CPointSet m_pPointSet, int m_iFileType, string path)
    {
        CFileOutput outfile;
        uint count, i, j, loop;
        double tempWeight, tempDist;
        double tempX, tempY, tempMX, tempMY;
        CSpatialPoint pt;
        uint percent;
        CUtilsPoint minDistCenter = null;

        count = m_pPointSet.GetPointCount();
        cresult.ClearReport();
        cresult.AddReport("Center of minimum distance:"); cresult.AddReport("---------------------------");
        cresult.AddReport("");
        {
            object[] o_a0 = { count };
            cresult.AddReport("    Sample size........: {0:D}", o_a0);
        }
        cresult.AddReportTime("    Start time.........: ");
        cresult.AddReport("");
        // An empty set closes the report, writes no file and returns false. Because the report was
        // cleared above, only this run's lines remain.
        if (count < 1)
        {
            cresult.AddReport("    Error: insufficient data.");
            cresult.AddReport("");
            cresult.AddReportTime("    End time...........: ");
            return false;
        }
        //get the mean center
        m_pPointSet.GetMean(ref dMeanX, ref dMeanY, ref dTotalWeight);

        //initialize
        dEpsilon = 0.000001;
        dDeltaX = 0.000001;
        dDeltaY = 0.000001;
        dMinDistCenterX = dMeanX;
        dMinDistCenterY = dMeanY;

        // Loop through the Weiszfield algorithm until a threshold is reached.
        loop = 0;
        // Points are read in 100 chunks of percent points each, where percent is the count divided
        // by 100 and rounded up, so the chunks always cover every point. For 250 points percent is
        // 3: chunk 84 holds only point 249, because top is clamped to the count, and the remaining
        // chunks do nothing.
        percent = (count + 99) / 100;
        // Each pass moves the center to the average of the points, each weighted by its weight
        // divided by its distance to the current center. Iteration stops when both coordinate
        // moves fall below the tolerance, or after 50 passes.
        while ((dDeltaX >= dEpsilon || dDeltaY >= dEpsilon) && loop < 50)
        {
            i = 0;
            loop++;
            tempWeight = 0.0;
            tempMY = 0.0;
            tempX = 0.0;
            j = 100;
            do
            {
                uint top = i + percent;
                if (top > count)
                    top = count;
                if (i < top)
                {
                    do
                    {
                        pt = m_pPointSet.GetPoint(i);
                        i++;
                        tempDist = pt.Distance(dMinDistCenterX, dMinDistCenterY);
                        // Distances under 0.001 are raised to 0.001, so a center lying on a point
                        // does not divide by zero; such a point then counts with weight/0.001.
                        if (tempDist < 0.001)
                            tempDist = 0.001;
                        tempWeight = pt.m_dWeight / tempDist + tempWeight;
                        tempX = pt.m_dXValue * pt.m_dWeight / tempDist + tempX;
                        tempMY = pt.m_dYValue * pt.m_dWeight / tempDist + tempMY;
                    }
                    while (i < top);
                }
                --j;
            } while (j > 0);
            // Example: points (0,0) and (4,0) with weight 1 and center (1,0) give a weight sum of
            // 1/1 + 1/3 = 4/3 and an X sum of 4/3, so the new X is 1.
            tempMX = tempX / tempWeight;
            tempMY = tempMY / tempWeight;
            dDeltaX = Math.Abs(tempMX - dMinDistCenterX);
            dDeltaY = Math.Abs(tempMY - dMinDistCenterY);
            dMinDistCenterX = tempMX;
            dMinDistCenterY = tempMY;
        } //while end
        {
            object[] o_a0 = { dMeanX };
            cresult.AddReport("    Mean X.............: {0:F6}", o_a0);
        }
        {
            object[] o_a0 = { dMeanY };
            cresult.AddReport("    Mean Y.............: {0:F6}", o_a0);
        }

        // A pass count below 50 means the tolerance was met; otherwise the report states that the
        // solution did not converge.
        if (loop < 50)
        {
            {
                object[] o_a0 = { loop };
                cresult.AddReport("    Iterations.........:    {0:D}", o_a0);
            }
        }
        else
        {
            {
                object[] o_a0 = { loop };
                cresult.AddReport("    Solution did not converge after {0:D} iterations!", o_a0);
            }
        }
        {
            object[] o_a0 = { dEpsilon };
            cresult.AddReport("    Tolerance..........: {0:F6}", o_a0);
        }
        {
            object[] o_a0 = { dDeltaX };
            cresult.AddReport("    DeltaX.............: {0:F6}", o_a0);
        }
        {
            object[] o_a0 = { dDeltaY };
            cresult.AddReport("    DeltaY.............: {0:F6}", o_a0);
        }
        {
            object[] o_a0 = { dMinDistCenterX };
            cresult.AddReport("    Center of minimum distance X....: {0:F6}", o_a0);
        }
        {
            object[] o_a0 = { dMinDistCenterY };
            cresult.AddReport("    Center of minimum distance Y....: {0:F6}", o_a0);
        }
        cresult.AddReport("");
        cresult.AddReportTime("    End time...........: ");

        // setOutput returns null for file types other than 2, 4, 8 and 10; then no file is
        // written, but the method still returns true.
        outfile = setOutput("Mcmd", path, m_iFileType, "Earth Projection", 1, 33);
        if (outfile != null)
        {
            minDistCenter = new CUtilsPoint("", dMinDistCenterX, dMinDistCenterY);
            minDistCenter.saveToFile(outfile);
            outfile.Dispose();
            minDistCenter.Dispose();
        }
        return true;
    } // PerformCalculations
    //   Mcmd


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
        // reference, is then handed to CFileOutput together with the new name.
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
}
