/*
 * Computes the circular border correction's edge weight for a point and search radius, measuring
 * the point against the circular rail built from the point set.
 */
namespace Crimestat.DistanceAnalysis
{
	using System;

	using Utilities;

    internal partial class CCirRipleyGuardRail : CRipleyGuardRail
    {
        protected CCirGuardRail m_pActualRail;

        public CCirRipleyGuardRail(CPointSet pPointSet)
        {
            m_pActualRail = new CCirGuardRail(pPointSet);
        }

        public override double ComputeEdgeWeight(CSpatialPoint pPoint, double dSearchRadius)
        {
            double dRailDist;

            dRailDist = m_pActualRail.FindClosestRail(pPoint);
            // A negative rail distance gives a fixed weight, and a circle no wider than the rail
            // distance gives 1.
            if (dRailDist < 0)
                return 2.3834;
            if (dSearchRadius <= dRailDist)
                return 1;

            double dRadius = m_pActualRail.GetRadius();
            double dCenterDist = dRadius - dRailDist;

            // By the law of cosines, the weight is 3.14159265 divided by the angle between the
            // centre direction and the circles' crossing point.
            return 3.14159265 / System.Math.Acos((dCenterDist * dCenterDist + dSearchRadius * dSearchRadius - dRadius * dRadius) / (dSearchRadius * 2 * dCenterDist));
        }

        public double CalcK(double dc, double r, double R)
        {
            return 3.14159265 / System.Math.Acos((dc * dc + r * r - R * R) / (r * 2 * dc));
        }

        protected override void Dispose(bool bDisposing)
        {
          base.Dispose(bDisposing);
        }
    }
}
