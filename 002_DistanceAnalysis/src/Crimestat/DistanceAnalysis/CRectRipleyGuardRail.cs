using System;

using Utilities;

namespace Crimestat.DistanceAnalysis
{
    internal partial class CRectRipleyGuardRail : CRipleyGuardRail
    {
        protected CRectGuardRail m_pActualRail;

        public CRectRipleyGuardRail(CPointSet pPointSet)
        {
            m_pActualRail = new CRectGuardRail(pPointSet);
        }

        /// <summary>
        /// A point beyond a rail returns the same cap as the circular rail. A search circle that
        /// reaches neither the nearer side nor the nearer top or bottom rail gives 1; one that
        /// reaches one of them is cut by one edge. One that reaches both is cut by a corner when
        /// it holds the corner, else by two edges whose cut-off arcs do not meet.
        /// </summary>
        public override unsafe double ComputeEdgeWeight(CSpatialPoint pPoint, double dSearchRadius)
        {
            double dHorz, dVert;

            m_pActualRail.FindClosestRails(pPoint, &dHorz, &dVert);
            if (dHorz < 0 || dVert < 0)
                return 2.3834;
            if (dSearchRadius > dHorz && dSearchRadius > dVert)
            {
                if (dSearchRadius * dSearchRadius > dHorz * dHorz + dVert * dVert)
                    return CalcKBoth(dHorz, dVert, dSearchRadius);
                return 3.14159265 / (3.14159265 - System.Math.Acos(dHorz / dSearchRadius) - System.Math.Acos(dVert / dSearchRadius));
            }
            if (dSearchRadius > dHorz)
                return CalcKSimple(dHorz, dSearchRadius);
            if (dSearchRadius > dVert)
                return CalcKSimple(dVert, dSearchRadius);
            return 1;
        }

        /// <summary>
        /// For a circle of radius R cut by one edge at distance minR, the result is pi divided by
        /// the share of angle kept. minR=0 gives 2.
        /// </summary>
        public double CalcKSimple(double minR, double R)
        {
          return 3.14159265 / (3.14159265 - System.Math.Acos(minR / R));
        }

        /// <summary>
        /// Variant for two edges at a corner. minRx=minRy=0 gives 2pi/(pi/2) = 4.
        /// </summary>
        public double CalcKBoth(double minRx, double minRy, double R)
        {
            return 2 * 3.14159265 / ((3 * 3.14159265) / 2 - System.Math.Acos(minRx / R) - System.Math.Acos(minRy / R));
        }

        protected override void Dispose(bool bDisposing)
        {
          base.Dispose(bDisposing);
        }
    }
}
