/*
 * Joins several delimited text files side by side into one row of doubles. The constructor reads
 * each file once to count its non-empty lines and the fields of its first one. It then opens a
 * second StreamReader per file and keeps it, with the separator string, behind GCHandles in
 * unmanaged per-file arrays, next to one double buffer sized for all files' columns. Read fills
 * that buffer from one file at a given offset, so one call per file with running offsets builds a
 * joined row; CleanUp frees it all once.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Utilities;

public partial class CMultiData
{
    /// <summary>
    /// Opens each delimited text file (asFiles[f], split by asSeparators[f]). The column indices
    /// count across all files joined, in order; a negative index means the column is absent. The
    /// row count is that of the shortest file.
    /// </summary>
    public unsafe CMultiData(string[] asFiles, string[] asSeparators, int nX, int nY, int nI, int nW, int nT, DISTANCE_TYPE dt, MEASURE_TYPE mt, UNIT_TYPE ut, TIME_UNIT_TYPE tt)
    {
        uint nFile;
        uint nTotalColumns = 0U;

        this.m_nDistanceType = dt;
        this.m_nMeasureType = mt;
        this.m_nUnitType = ut;
        this.nTimeUnitType = tt;
        this.m_bHasXYData = true;
        this.m_bHasIntensityData = nI >= 0;
        this.m_bHasWeightData = nW >= 0;
        this.m_nXIndex = nX;
        this.m_nYIndex = nY;
        this.m_nIIndex = nI;
        this.m_nWIndex = nW;
        this.nTIndex = nT;
        this.m_nFileCount = (uint)asFiles.Length;
        this.m_pDataFile = (CInputFile**)Marshal.AllocHGlobal(asFiles.Length * sizeof(IntPtr));
        this.m_pColumns = (uint*)Marshal.AllocHGlobal(asFiles.Length * sizeof(uint));
        this.m_pSeparators = (ATL.CStringT*)Marshal.AllocHGlobal(asFiles.Length * sizeof(ATL.CStringT));
        // Starts at int.MaxValue so the first file's count wins the Math.Min below: files of 120
        // and 95 lines leave 95.
        this.m_nRowCount = int.MaxValue;

        for (nFile = 0U; nFile < this.m_nFileCount; nFile++)
        {
            int nRows = 0;
            uint nColumns = 0U;
            foreach (string sLine in File.ReadLines(asFiles[nFile]))
            {
                // Blank lines are skipped here just as Read skips them, so the count matches the
                // rows Read can return.
                if (sLine.Trim().Length == 0)
                {
                    continue;
                }
                if (nRows == 0)
                {
                    // Every character of the separator string splits a line: "1,2;3" with
                    // separators ",;" gives 3 columns.
                    nColumns = (uint)sLine.Split(asSeparators[nFile].ToCharArray()).Length;
                }
                nRows++;
            }
            this.m_nRowCount = Math.Min(this.m_nRowCount, nRows);
            this.m_pColumns[nFile] = nColumns;
            nTotalColumns += nColumns;
            this.m_pSeparators[nFile].m_hString = GCHandle.ToIntPtr(GCHandle.Alloc(asSeparators[nFile]));
            this.m_pDataFile[nFile] = (CInputFile*)Marshal.AllocHGlobal(sizeof(CInputFile));
            this.m_pDataFile[nFile]->m_hObject = GCHandle.ToIntPtr(GCHandle.Alloc(new StreamReader(asFiles[nFile])));
        }
        // Without files the loop never runs, and the count would otherwise stay int.MaxValue.
        if (this.m_nFileCount == 0U)
        {
            this.m_nRowCount = 0;
        }
        // At least one double is allocated even when there are no columns at all.
        this.m_pDataArray = (double*)Marshal.AllocHGlobal((int)Math.Max(nTotalColumns, 1U) * sizeof(double));
    }

    /// <summary>
    /// Reads the next non-empty row of file nFile into the data array from index nOffset on. A
    /// field that is no number reads as NaN, a missing one as 0.
    /// </summary>
    protected unsafe void Read(uint nFile, uint nOffset)
    {
        // nOffset is not checked here; it plus this file's column count must stay within the
        // constructor's total, as it does when it is the sum of the earlier files' counts.
        StreamReader pReader = (StreamReader)GCHandle.FromIntPtr(this.m_pDataFile[nFile]->m_hObject).Target;
        string sSeparators = (string)GCHandle.FromIntPtr(this.m_pSeparators[nFile].m_hString).Target;
        string sLine;
        double dValue;

        do
        {
            sLine = pReader.ReadLine();
        }
        while (sLine != null && sLine.Trim().Length == 0);

        // Past the end of the file there are no fields, so all of this file's columns read as 0.
        string[] asFields = sLine == null ? new string[0] : sLine.Split(sSeparators.ToCharArray());
        for (uint i = 0U; i < this.m_pColumns[nFile]; i++)
        {
            dValue = 0.0;
            // With 3 columns, "4.5,,x" gives 4.5, NaN, NaN, because an empty field is no number,
            // while "4.5" gives 4.5, 0, 0; the invariant culture makes "." the decimal mark, and
            // fields past the column count are ignored.
            if (i < asFields.Length && !double.TryParse(asFields[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out dValue))
            {
                dValue = double.NaN;
            }
            this.m_pDataArray[nOffset + i] = dValue;
        }
    }

    protected unsafe void CleanUp()
    {
        uint nFile;

        if (this.m_pDataFile != null)
        {
            for (nFile = 0U; nFile < this.m_nFileCount; nFile++)
            {
                // The handle is read through the per-file struct, so this call must come before
                // that struct is freed on the next line.
                Module1.CloseHandle((void*)this.m_pDataFile[nFile]->m_hObject);
                Marshal.FreeHGlobal((IntPtr)this.m_pDataFile[nFile]);
                Module1.CloseHandle((void*)this.m_pSeparators[nFile].m_hString);
            }
            Marshal.FreeHGlobal((IntPtr)this.m_pDataFile);
            Marshal.FreeHGlobal((IntPtr)this.m_pColumns);
            Marshal.FreeHGlobal((IntPtr)this.m_pSeparators);
            Marshal.FreeHGlobal((IntPtr)this.m_pDataArray);
            this.m_pDataFile = null;
            this.m_pColumns = null;
            this.m_pSeparators = null;
            this.m_pDataArray = null;
        }
    }
}
