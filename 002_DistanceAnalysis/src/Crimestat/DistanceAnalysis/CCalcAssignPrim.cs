using Utilities;

namespace Crimestat.DistanceAnalysis
{
	/// <summary>
	/// Tells where the per-secondary weight values come from. The numeric values are fixed
	/// explicitly.
	/// </summary>
	public enum ASSIGN_PRIMARY_SECONDARY_WEIGHT_TYPE
	{
		ASSIGN_PRIMARY_SECONDARY_WEIGHT_TYPE_MISCELLANEOUS_FILE = 2,
		ASSIGN_PRIMARY_SECONDARY_WEIGHT_TYPE_SECONDARY_FILE = 1,
		ASSIGN_PRIMARY_SECONDARY_WEIGHT_TYPE_NONE = 0
	}

	public partial class CCalcAssignPrim
	{
	    // Public properties

		public CFileXBaseWrap resultfile;
		/// <summary>
		/// Column index of the count field in resultfile. The weighted count is written to the next
		/// column.
		/// </summary>
		public int m_nCountField;

		// Protected properties
		
		/// <summary>
		/// The primary point set
		/// </summary>
		protected CPointSet m_pPointSet;
		/// <summary>
		/// The secondary point set
		/// </summary>
		protected CPointSet m_pSecPointSet;
		/// <summary>
		/// Column holding the weight values.
		/// </summary>
		protected uint m_nWeightColumn;

		// Results fields
		// Count stored by count of nearest neighbors.
		protected int[] m_anCounts;
		protected double[] m_adWeights;
		protected double[] m_adWeightedCount;

		// Optional values filled in by user
		protected bool m_bUseWeights;	// If true, use weights, else don't.
		/// <summary>
		/// When true, PerformCalculations takes the zone-file path instead of nearest neighbour.
		/// </summary>
		protected bool m_bPointInPolygon; // If true, calculate on a polyline rather then secondary point file.

        unsafe protected int * freq;

		protected string m_sZoneFile;

		public void Initialize(CPointSet pPriPointSet, CPointSet pSecPointSet)
		{
			m_pPointSet = pPriPointSet;
			m_pSecPointSet = pSecPointSet;
			m_bUseWeights = false;
			m_bPointInPolygon = false;
		}

		/// <summary>
		/// Turns weighting on. The array is indexed by secondary point and must hold at least as
		/// many entries as there are secondary points.
		/// </summary>
		public void SetWeight(double[] adWeights)
		{
			m_bUseWeights = true;
            m_adWeights = adWeights;
		}

		public void SetZoneFile(string zoneFileName)
		{
			m_sZoneFile = zoneFileName;
			m_bPointInPolygon = true;
		}

        /// <summary>
        /// The zone-file path is chosen only when SetZoneFile was called after Initialize, because
        /// Initialize clears the flag.
        /// </summary>
        public bool PerformCalculations(CFileXBaseWrap presultfile, string secfilename)
		{
            if (!m_bPointInPolygon) return PerformNNCalculations(presultfile, secfilename);
            return PerformPnPCalculations(presultfile, secfilename);
		}

		public int[] GetPointCount()
		{
			return m_anCounts;
		}

		public double[] GetWeightedPointCount()
		{
			// Returns null unless weights were set, even though an earlier weighted run may have
			// filled the array.
			return m_bUseWeights ? m_adWeightedCount : null;
		}

        public bool IsUseWeight()
		{
			return m_bUseWeights;
		}

		public int GetNumberOfSecondaryPoints()
		{
			return (int)m_pSecPointSet.GetPointCount();
		}
	}
}
