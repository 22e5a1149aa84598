/*
 * Declares the callbacks a row-iterator consumer implements: distance start, one call per row with
 * its parameters, distance end, and error text. Subclasses release resources by overriding
 * Dispose(bool).
 */
using System;

public abstract class CRowIteratorTarget : IDisposable
{
	public abstract void ProcessDistanceStart(CRowIterator pIterator);

	public abstract void ProcessDistanceRow(CRowIteratorParam pParameters);

	public abstract void ProcessDistanceEnd(CRowIterator pIterator);

	public abstract void ProcessError(string lpszError);

	public CRowIteratorTarget()
	{
	}

	protected virtual void Dispose(bool disposing)
	{
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
