/*
 * Reads one row from each of several input files into a single flat array of doubles. Chosen
 * columns of that array are then mapped to x, y, intensity, weight and time, and absent columns
 * get fixed defaults.
 */
using System.Runtime.InteropServices;
using Utilities;

public partial class CMultiData : CGenData
{
    protected uint m_nFileCount;
    protected unsafe CInputFile** m_pDataFile;
    protected unsafe uint* m_pColumns;
    protected unsafe double* m_pDataArray;
    protected unsafe ATL.CStringT* m_pSeparators;
    protected int m_nXIndex;
    protected int m_nYIndex;
    protected int m_nIIndex;
    protected int m_nWIndex;
    protected int nTIndex;
    protected int m_nRowCount;

    public override unsafe void get(ref double x, ref double y, ref double i, ref double w, ref double t)
    {
        uint nFile;
        uint nOffset = 0U;

        nFile = 0U;

        // Files are read in order, each at an offset equal to the total columns of the files
        // before it. With 3 and 2 columns, file 1 writes from slot 3.
        if (0U < this.m_nFileCount)
        {
            do
            {
                this.Read(nFile, nOffset);
                nOffset = this.m_pColumns[nFile] + nOffset;
                nFile = nFile + 1U;
            }
            while (nFile < this.m_nFileCount);
        }

        x = this.m_pDataArray[this.m_nXIndex];

        int nTime;
        int nWeight;
        int nIntensity;
        int nY = this.m_nYIndex;

        // A negative index means the column is absent. Y, intensity and weight then default to 1.0
        // and time to 0.0, while x has no fallback.
        if (nY >= 0)
        {
            y = this.m_pDataArray[nY];
        }
        else
        {
            y = 1.0;
        }


        nIntensity = this.m_nIIndex;

        if (nIntensity >= 0)
        {
            i = this.m_pDataArray[nIntensity];
        }
        else
        {
            i = 1.0;
        }


        nWeight = this.m_nWIndex;

        if (nWeight >= 0)
        {
            w = this.m_pDataArray[nWeight];
        }
        else
        {
            w = 1.0;
        }


        nTime = this.nTIndex;

        if (nTime >= 0)
        {
            t = this.m_pDataArray[nTime];
        }
        else
        {
            t = 0.0;
        }
    }

    public override int GetRowCount()
    {
        return this.m_nRowCount;
    }

    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            // The base class is disposed even if CleanUp throws.
            try
            {
                this.CleanUp();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        }
    }
}
