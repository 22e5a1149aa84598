using System;

namespace SPIDER
{
	/// <summary>
	/// One crime incident record.
	/// </summary>
	public class Crime
	{
	
		/// <summary>
		/// Stored as a short, so IDs must stay within -32768 to 32767.
		/// </summary>
		public short ID; 
		public string Label; 
		public double Latitude; 
		public double Longitude; 
		public DateTime CrimeDate; 
		public double Days; 
		public double Weight; 
		public string Address; 
		public bool UsedInCalc; //flag to indicate if this crime was used in ellipse calculation 
		public bool Highlight; //used for drawing circles around screen points 
		
	}
		
}
