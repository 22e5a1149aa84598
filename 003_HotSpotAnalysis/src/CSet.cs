using System;
using System.Collections.Generic;

/// <summary>
/// A set of point indices, kept in ascending order without repeats; STAC holds each hit and each
/// merged cluster as one.
/// </summary>
public class CSet
{
    protected uint[] m_anElements;

    public CSet(IEnumerable<uint> elements)
    {
        SortedSet<uint> sorted = new SortedSet<uint>(elements);
        m_anElements = new uint[sorted.Count];
        sorted.CopyTo(m_anElements);
    }

    public uint CountElements()
    {
        return (uint)m_anElements.Length;
    }

    public bool Contain(uint element)
    {
        return Array.BinarySearch(m_anElements, element) >= 0;
    }

    /// <summary>
    /// Walks both ordered lists side by side.
    /// </summary>
    public bool HasCommonElement(CSet other)
    {
        int i = 0, j = 0;
        while (i < m_anElements.Length && j < other.m_anElements.Length)
        {
            if (m_anElements[i] == other.m_anElements[j])
                return true;
            if (m_anElements[i] < other.m_anElements[j])
                i++;
            else
                j++;
        }
        return false;
    }

    /// <summary>
    /// A new set of the elements of both; neither set changes.
    /// </summary>
    public CSet Union(CSet other)
    {
        List<uint> elements = new List<uint>(m_anElements);
        elements.AddRange(other.m_anElements);
        return new CSet(elements);
    }
}
