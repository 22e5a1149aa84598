using System;
using Utilities;

public partial class CCalcSapd
{
	// The row iterator Initialize chose; PerformCalculations disposes it after the rows, so that
	// the next calculation gets an iterator over its own point set.
	protected CSapdIterator m_pIterator;

	// Takes one row's weights and sums from the iterator and adds them in.
	protected void ProcessDistanceRow(uint nRow)
	{
		CRowIteratorParam pParam = m_pIterator.GetParameters(nRow);
		if (pParam != null)
		{
			ProcessDistanceRow(pParam);
			pParam.Dispose();
		}
	}
}
