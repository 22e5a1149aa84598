/*
 * Finds a median center by taking the median of the X coordinates and, separately, the median of
 * the Y coordinates, so the result need not be one of the input points. PerformCalculations copies
 * the coordinates into two arrays, sorts each in place with the class's own quicksort, and takes
 * the middle value or the average of the two middle values. It writes both figures into the
 * CResult report and, for a nonzero file type, saves the center as a point through setOutput. The
 * medians stay in mx and my for the getters.
 */
using System;

using Utilities;

public class CCalcMedianCenter
{
     /// <summary>
     /// Medians from the last PerformCalculations call; both are zero until then.
     /// </summary>
     private double mx;
    private double my;
    private CResult cresult;
    private bool bSetMifHeader;
    private String sMifHeader;

    /// <summary>
    /// Sorts arr in place unless sorted is true, then reads the middle. With average set and an
    /// even size, the two middle values are averaged: size 4 gives half 2 and (arr[1] + arr[2]) *
    /// 0.5. Otherwise index size &gt;&gt; 1 is returned, which for an even size is the upper middle
    /// value, arr[2] when size is 4.
    /// </summary>
    double computeMedian(double[] arr, uint size, bool average, bool sorted)
    {
        if (!sorted)
        {
            myqsort(arr, 0, size - 1);
        }
        if (average && (size & 1) != 1)
        {
            uint half = size >> 1;
            return (arr[half - 1] + arr[half]) * 0.5;
        }
        else
        {
            return arr[(size >> 1)];
        }
    }

    /// <summary>
    /// Sorts a[l..r] in ascending order in place, with both ends inclusive. A range of one or two
    /// elements is settled by a single compare and swap.
    /// </summary>
    void myqsort(double[] a, uint l, uint r)
    {
        uint j, k;
        double pivot, tmp;

        if ((r - l) < 2)
        {
            if (a[r] < a[l])
            {
                tmp = a[l];
                a[l] = a[r];
                a[r] = tmp;
            }

            return;
        }

        // Each pass partitions around the middle element. j moves right past values below the
        // pivot, k moves left past values above it, and out-of-place pairs are swapped until the
        // indexes cross.
        do
        {
            j = l;
            k = r;
            pivot = a[(l + r) >> 1];
            do
            {
                if (a[j] < pivot)
                    while (a[++j] < pivot) ;

                if (pivot < a[k])
                    while (pivot < a[--k]) ;

                if (j > k)
                    break;
                tmp = a[j];
                a[j] = a[k];
                a[k] = tmp;
                ++j;
                --k;
            } while (j <= k);

            // The left part [l, k] is sorted by recursion. The right part is handled by the next
            // pass of the outer loop with l moved to j, so no second recursive call is made.
            if (l < k)
                myqsort(a, l, k);

            if (j >= r)
                return;
            l = j;
        } while ((r - j) >= 2);

        // The loop ends once fewer than three elements remain on the right, and this last compare
        // and swap orders them.
        if (a[r] < a[l])
        {
            tmp = a[l];
            a[l] = a[r];
            a[r] = tmp;
        }
    }

    /// <summary>
    /// num must be at least one, because num - 1 is computed in unsigned arithmetic.
    /// </summary>
    private void quickNumericSort(double[] l, uint num)
    {
        myqsort(l, 0, num - 1);
    }

    protected virtual void displayHeaders( CPointSet m_pPointSet)
    {
        cresult.AddReport("Median Center:");
        cresult.AddReport("--------------");
        cresult.AddReport("");

        Object[] args1 = { m_pPointSet.GetPointCount() };
        cresult.AddReport("    Sample size ...........:  {0:d}", args1);

        Object[] args2 = { m_pPointSet.getMeasureTypeName() };
        cresult.AddReport("    Measurement type ......:  {0}", args2);

        Object[] args3 = { m_pPointSet.getUnitName(false) };
        cresult.AddReport("    Input units .... ......:  {0}", args3);

        cresult.AddReportTime("    Start time ............:  ");
    }

    public CCalcMedianCenter()
    {
        mx = 0;
        my = 0;
        bSetMifHeader = false;

        cresult = new CResult();
    }

    /// <summary>
    /// Always returns true. The report is cleared first, so it describes only this run.
    /// </summary>
    public Boolean PerformCalculations(CPointSet m_pPointSet, int m_iFileType, string path)
    {
        uint nPoints;
        uint m;
        uint j;
        double[] adX;
        double[] adY;

        CUtilsPoint pMedianCtr = null;

        nPoints = m_pPointSet.GetPointCount();
        cresult.ClearReport();

        displayHeaders(m_pPointSet);

        adY = new double[nPoints];
        adX = new double[nPoints];

        for (j = 0; j < nPoints; j++)
        {
            CSpatialPoint pPoint;

            pPoint = m_pPointSet.GetPoint(j);
            adX[j] = pPoint.m_dXValue;
            adY[j] = pPoint.m_dYValue;
        }
        
        // The even/odd test gives the same rule as computeMedian with averaging: 5 sorted values
        // yield adX[2], and 4 yield (adX[1] + adX[2]) / 2.
        quickNumericSort(adX, nPoints );
        if (nPoints % 2 != 1)
        { // num is even
            m = nPoints / 2;
            mx = (adX[m - 1] + adX[m]) / 2.0;
        } else
        { // num is odd
            m = nPoints / 2;
            mx = adX[m];
        }


        quickNumericSort(adY, nPoints);
        if (nPoints % 2 != 1)
        { // num is even
            m = nPoints / 2;
            my = (adY[m - 1] + adY[m]) / 2.0;
        }
        else
        { // num is odd
            m = nPoints / 2;
            my = adY[m];
        }

        cresult.AddReport("");
        Object[] args1 = { mx};
        cresult.AddReport("    Median of X ...........:  {0:F6}", args1);
        Object[] args2 = { my };
        cresult.AddReport("    Median of Y ...........:  {0:F6}", args2);

        // File type 0 means no output. The point is saved with an empty ID, and the file is
        // disposed inside the using block right after the save.
        if (m_iFileType != 0)
        {
            CFileOutput pFile;
            CUtilsPoint pUtilPoint;
            string sID = "";

            pFile = setOutput("MdnCntr", path, m_iFileType, "Earth Projection", 1, 33);
            pUtilPoint = new CUtilsPoint(sID, mx, my);
            using (pMedianCtr = pUtilPoint)
            {
                pMedianCtr.saveToFile ( pFile);
                if (pFile != null)
                    pFile.Dispose();
            }
        }

        return true;
    }

    public double GetMedianX()
    {
        return mx;
    }

    public double GetMedianY()
    {
        return my;
    }

    public String GetResult()
    {
        return cresult.GetResultAsFormattedText();
    }

    public String GetError()
    {
        return cresult.GetErrorAsFormattedText();
    }

    /// <summary>
    /// Returns null for any file type other than 2, 4, 8 or 10. The name is split into directory
    /// and base name, and InsertPrefix combines the base with prefix. fName goes by reference, so
    /// CFileOutput receives whatever InsertPrefix leaves in it.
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
    /// The flag stays set for the life of the object, so every later setOutput file uses this
    /// header instead of the projection settings.
    /// </summary>
    public void setMIFHeader(String header)
    {
        sMifHeader = header;
        bSetMifHeader = true;
    }
}
