/*
 * Base for the border corrections used by the Ripley's K calculation. Each subclass turns a point
 * and search radius into an edge weight, and LookupRatio picks a value from a 20-entry table by
 * ratio.
 */
using System;

using Utilities;

namespace Crimestat.DistanceAnalysis
{
	public abstract class CRipleyGuardRail : IDisposable
	{
		public abstract double ComputeEdgeWeight(CSpatialPoint pPoint, double dSearchRadius);

        public CRipleyGuardRail()
        {

        }

        /// <summary>
        /// Buckets the ratio in steps of 0.05. A ratio of 0.47 returns values[9], anything from
        /// 0.95 up returns values[19], and values below 0.05, negatives or NaN return values[0].
        /// The table needs at least 20 entries.
        /// </summary>
        unsafe protected double LookupRatio(double *values, double ratio)
        {
          if (ratio >= 0.95) return values[19];
          else if (ratio >= 0.90) return values[18];
          else if (ratio >= 0.85) return values[17];
          else if (ratio >= 0.80) return values[16];
          else if (ratio >= 0.75) return values[15];
          else if (ratio >= 0.70) return values[14];
          else if (ratio >= 0.65) return values[13];
          else if (ratio >= 0.60) return values[12];
          else if (ratio >= 0.55) return values[11];
          else if (ratio >= 0.50) return values[10];
          else if (ratio >= 0.45) return values[9];
          else if (ratio >= 0.40) return values[8];
          else if (ratio >= 0.35) return values[7];
          else if (ratio >= 0.30) return values[6];
          else if (ratio >= 0.25) return values[5];
          else if (ratio >= 0.20) return values[4];
          else if (ratio >= 0.15) return values[3];
          else if (ratio >= 0.10) return values[2];
          else if (ratio >= 0.05) return values[1];
          else return values[0];
        }

        protected virtual void Dispose(bool bDisposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
	}
}
