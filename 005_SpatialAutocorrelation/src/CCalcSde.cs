/*
 * Computes the standard deviational ellipse of a point set, plus a 2X ellipse, and writes both to
 * a CResult report. Compute finds the weighted mean center, gets the ellipse parameters from
 * CStdDevEllipse, and stores and reports them. For a nonzero file type it also writes two outline
 * files through setOutput. PerformCalculations clears the report, calls Compute, then fills two
 * public arrays with outline points built from the stored fields. The getters and arrays therefore
 * hold the last run's values, and a header set with setMIFHeader applies to every later output
 * file.
 */
using System;

using Utilities;

public class CCalcSde : System.IDisposable
{

    private double dMeanX;
    private double dMeanY;
    private double dTotalWeight;
    private double dAxesRatio;
    private double dRotateAngle;
    private double dStdXaxis;
    private double dStdYaxis;
    private double dEllipseArea;
    private double dStd2Xaxis;
    private double dStd2Yaxis;
    private double dEllipse2Area;
    private DISTANCE_TYPE nDisType;
    private UNIT_TYPE nUnitType;
    private bool bSetMifHeader;
    private String sMifHeader;
    private CResult cresult;

    // save the distance contour ellipse points
    public double[] m_dEllipsePointArray;
    /// <summary>
    /// PerformCalculations fills both arrays with two values per outline point, taken from the SDE
    /// and 2X outlines.
    /// </summary>
    public double[] m_dEllipse2PointArray;

    public CCalcSde()
    {
        bSetMifHeader = false;

        cresult = new CResult();
    }

    /// <summary>
    /// Holds no resources. Dispose() calls it with true and then suppresses finalization.
    /// </summary>
    protected virtual void Dispose(Boolean disposing)
    {
    }

    /// <summary>
    /// Compute the sde.
    /// </summary>
    public bool PerformCalculations(CPointSet m_pPointSet, int m_iFileType, string path)
    {
        // Always returns true. If Compute stops early on an empty point set, the outlines are
        // still built from whatever the fields hold: zeros on a fresh object, otherwise the
        // previous run's values.
        cresult.ClearReport();  // We need to restart for this

        Compute(m_pPointSet, m_iFileType, path);

        // save the distance contour ellipse points
        uint i;
        // The outlines are the saved SDE and 2SDE shapes: full axes of twice the deviations, the
        // angle in degrees.
        CUtilsEllipse ell1 = new CUtilsEllipse(dStdXaxis * 2, dStdYaxis * 2, dMeanX, dMeanY, dRotateAngle / 0.01745329251994);
        ell1.ComputePoints(100, "");
        // Each outline point takes two entries of m_adPoints, so the copy length is twice
        // m_nPoints.
        m_dEllipsePointArray = new double[ell1.m_nPoints * 2];
        for (i = 0; i < ell1.m_nPoints * 2; i++)
            m_dEllipsePointArray[i] = ell1.m_adPoints[i];

        // The 2X outline uses the 2X deviations but the first ellipse's angle, stored in
        // dRotateAngle.
        CUtilsEllipse ell2 = new CUtilsEllipse(dStd2Xaxis * 2, dStd2Yaxis * 2, dMeanX, dMeanY, dRotateAngle / 0.01745329251994);
        ell2.ComputePoints(100);
        m_dEllipse2PointArray = new double[ell2.m_nPoints * 2];
        for (i = 0; i < ell2.m_nPoints * 2; i++)
            m_dEllipse2PointArray[i] = ell2.m_adPoints[i];

        return true;
    }

    /// <summary>
    /// Writes the report and sets the fields. With fewer than one point it reports insufficient
    /// data and returns before any field changes.
    /// </summary>
    public void Compute(CPointSet m_pPointSet, int m_iFileType, string path)
    {
        double angle = 0, std_x = 0, std_y = 0;

        double mean_x = 0, mean_y = 0, total_weight = 0, area = 0;

        cresult.AddReport("Standard Deviational Ellipse:");
        cresult.AddReport("-----------------------------");
        cresult.AddReport("");

        Object[] arg1 = { m_pPointSet.GetPointCount() };
        cresult.AddReport("    Sample size.........................: {0:d}", arg1);
        Object[] arg2 = { m_pPointSet.getMeasureTypeName() };
        cresult.AddReport("    Measurement type....................: {0}", arg2);
        cresult.AddReportTime("    Start time..........................: ");
        cresult.AddReport("");

        if (m_pPointSet.m_nPointCount < 1)
        {
            cresult.AddReport("    Error: insufficient data.");
            cresult.AddReport("");
            cresult.AddReportTime("    End time............................:");

            return;
        }

        // The mean center becomes the center of every ellipse built here and in
        // PerformCalculations.
        m_pPointSet.GetMean(ref mean_x, ref mean_y, ref total_weight, true, true);
        dMeanX = mean_x;
        dMeanY = mean_y;
        dTotalWeight = total_weight;

        nDisType = m_pPointSet.GetDistanceType();
        nUnitType = m_pPointSet.GetUnitType();

        CStdDevEllipse pEllipse = new CStdDevEllipse(m_pPointSet);
        pEllipse.Compute();

        // The code treats the angle as radians. Dividing by 0.01745329251994, which is pi / 180,
        // turns it into degrees for the report, while dRotateAngle keeps the radian value.
        pEllipse.GetStdEllipse(ref angle, ref std_x, ref std_y, ref area);

        dRotateAngle = angle;
        dStdXaxis = std_x;
        dStdYaxis = std_y;
        dEllipseArea = area;
        // Long axis over short axis, so the ratio is at least 1: std_x 3 and std_y 6 give 2. A
        // zero smaller deviation gives infinity, or NaN when both are zero.
        dAxesRatio = std_x > std_y ? std_x / std_y : std_y / std_x;

        angle = angle / 0.01745329251994;

        Object[] args1 = { angle };
        cresult.AddReport("    Clockwise angle of Y-axis rotation..:  {0:F6} degrees", args1);

        Object[] args2 = { dAxesRatio };
        cresult.AddReport("    Ratio of long to short axis.........:  {0:F6}", args2);
        cresult.AddReport("");

        cresult.AddReportMeterFeetMile("    SD along new Y axis", std_y, nUnitType);
        cresult.AddReportMeterFeetMile("    SD along new X axis", std_x, nUnitType);
        cresult.AddReport("");

        cresult.AddReportMeterFeetMile("    Y axis length", std_y * 2, nUnitType);
        cresult.AddReportMeterFeetMile("    X axis length", std_x * 2, nUnitType);
        cresult.AddReport("");

        cresult.AddReportMeterFeetMileSq("    Area of ellipse", area, nUnitType);
        cresult.AddReport("");

        cresult.AddReportTime("    End time............................: ");
        cresult.AddReport("");

        // now compute the std dev ellipse of 2X
        pEllipse.Get2XStdEllipse(ref angle, ref dStd2Xaxis, ref dStd2Yaxis, ref dEllipse2Area);

        dAxesRatio = std_x > std_y ? std_x / std_y : std_y / std_x;

        angle = angle / 0.01745329251994;

        cresult.AddReport("Standard Deviational Ellipse (2X):");
        cresult.AddReport("----------------------------------");
        cresult.AddReport("");

        cresult.AddReportMeterFeetMile("    SD along new Y axis", dStd2Yaxis, nUnitType);
        cresult.AddReportMeterFeetMile("    SD along new X axis", dStd2Xaxis, nUnitType);
        cresult.AddReport("");

        cresult.AddReportMeterFeetMile("    Y axis length", dStd2Yaxis * 2, nUnitType);
        cresult.AddReportMeterFeetMile("    X axis length", dStd2Xaxis * 2, nUnitType);
        cresult.AddReport("");

        cresult.AddReportMeterFeetMileSq("    Area of ellipse", dEllipse2Area, nUnitType);

        // The files are written only if both outlines compute. The SDE file gets axes twice the
        // deviations and the 2SDE file four times, both centered on the mean with the 2X angle in
        // degrees.
        if (m_iFileType != 0)
        {
            using (CUtilsEllipse pOutputEllipse = new CUtilsEllipse(std_x * 2, std_y * 2, mean_x, mean_y, angle))
            {
                using (CUtilsEllipse pOutputEllipse4 = new CUtilsEllipse(std_x * 4, std_y * 4, mean_x, mean_y, angle))
                {
                    // For spherical distances, SetConvertFlag receives the mean center before any
                    // points are computed.
                    if (nDisType == DISTANCE_TYPE.DISTANCE_TYPE_SPHERICAL)
                    {		// set the projection type for the output
                        pOutputEllipse.SetConvertFlag(mean_x, mean_y);
                        pOutputEllipse4.SetConvertFlag(mean_x, mean_y);
                    }

                    // only write the file output if the computation is successful!
                    if (pOutputEllipse.ComputePoints(100, "Ell") && pOutputEllipse4.ComputePoints(100, "Ell"))
                    {
                        CFileOutput pFile = setOutput("SDE", path, m_iFileType, "Earth Projection", 1, 33);
                        if (pFile != null)
                        {
                            // A failed save only prints to the console. The file is still
                            // disposed, and nothing reaches the report.
                            if (!pOutputEllipse.saveToFile(pFile))
                            {
                                Console.WriteLine("Unable to save to file!");
                            }

                            pFile.Dispose();
                        }

                        CFileOutput pFile2 = setOutput("2SDE", path, m_iFileType, "Earth Projection", 1, 33);
                        if (pFile2 != null)
                        {
                            if (!pOutputEllipse4.saveToFile(pFile2))
                            {
                                Console.WriteLine("Unable to save to file!");
                            }
                            pFile2.Dispose();
                        }
                    }
                    else
                    {
                        Console.WriteLine("Unable to compute ellipses!");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null for any file type other than 2, 4, 8 or 10, and Compute then skips that file.
    /// The name comes from splitting name and letting InsertPrefix join its base with prefix. A
    /// header from setMIFHeader replaces the projection settings.
    /// </summary>
    public CFileOutput setOutput(string prefix, string name, int m_iFileType, string projname, int projnum, int datum)
    {
        CFileUtilsPub pFcHandler = new CFileUtilsPub();
        if (m_iFileType != 4 &&
             m_iFileType != 8 &&
             m_iFileType != 2 &&
             m_iFileType != 10)
            return null;

        CFileOutput pFile;
        string nameBody, nameExt;
        string outName = null;
        string path, fName;

        nameBody = null;
        nameExt = null;
        path = null;

        //  Split path to obtain name and path
        pFcHandler.SplitPath(ref name, ref path, ref nameExt);
        path = pFcHandler.sDir;
        nameBody = pFcHandler.sName;

        //  Create a new output file
        fName = prefix;
        outName = pFcHandler.InsertPrefix(ref nameBody, ref fName);

        pFile = new CFileOutput(fName, outName, m_iFileType);

        if (bSetMifHeader == true)
            pFile.setMifHeader(sMifHeader);
        else
            pFile.setMifData(projname, projnum, datum);

        return pFile;
    }

    /// <summary>
    /// The flag stays set for the life of the object.
    /// </summary>
    public void setMIFHeader(String header)
    {
        sMifHeader = header;
        bSetMifHeader = true;
    }

    public double GetMeanX()
    {
        return dMeanX;
    }

    public double GetMeanY()
    {
        return dMeanY;
    }

    public double GetTotalWeight()
    {
        return dTotalWeight;
    }

    public double GetAxesRatio()
    {
        return dAxesRatio;
    }

    public double GetRotateAngle()
    {
        return dRotateAngle;
    }

    public double GetStdXAxis()
    {
        return dStdXaxis;
    }

    public double GetStdYAxis()
    {
        return dStdYaxis;
    }

    /// <summary>
    /// Returns the full axis length, twice the deviation stored by Compute.
    /// </summary>
    public double GetLengthXAxis()
    {
        return dStdXaxis * 2;
    }

    public double GetLengthYAxis()
    {
        return dStdYaxis * 2;
    }

    public double GetEllipseArea()
    {
        return dEllipseArea;
    }

    public double GetStd2XAxis()
    {
        return dStd2Xaxis;
    }

    public double GetStd2YAxis()
    {
        return dStd2Yaxis;
    }

    public double GetLength2XAxis()
    {
        return dStd2Xaxis * 2;
    }

    public double GetLength2YAxis()
    {
        return dStd2Yaxis * 2;
    }

    public double GetEllipse2Area()
    {
        return dEllipse2Area;
    }

    public String GetResult()
    {
        return cresult.GetResultAsFormattedText();
    }

    public String GetError()
    {
        return cresult.GetErrorAsFormattedText();
    }


    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

}
