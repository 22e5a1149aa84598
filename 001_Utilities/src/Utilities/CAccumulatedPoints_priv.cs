namespace Utilities
{
	public partial class CAccumulatedPoints
	{
		/// <summary>
		/// Queues one point until FinishAdd.
		/// </summary>
		public void AddPoint(double x, double y, double w, double i)
		{
			m_pPointList.Enqueue(new CSpatialPoint(getDistanceFunction(), x, y, w, i, 0));
		}
	}
}
