using System;
using System.Collections.Generic;
using System.IO;

using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using Utilities;

namespace Crimestat.DistanceAnalysis
{
	public partial class CCalcAssignPrim
	{
		/// <summary>
		/// Counts the primary points inside each polygon of the zone shapefile, a point on a
		/// boundary included. The counts follow the zones' record order. Returns false when the
		/// zone file is missing.
		/// </summary>
		protected bool PerformPnPCalculations(CFileXBaseWrap presultfile, string secfilename)
		{
			if (m_sZoneFile == null || !File.Exists(m_sZoneFile)) return false;

			Geometry[] aZones = Shapefile.ReadAllGeometries(m_sZoneFile);
			GeometryFactory factory = new GeometryFactory();
			uint nSize1 = m_pPointSet.GetPointCount();
			uint nSize2 = (uint)aZones.Length;

			m_anCounts = new int[nSize2];

			for (uint i = 0; i < nSize1; i ++)
			{
				CSpatialPoint pPoint1 = m_pPointSet.GetPoint(i);
				Point pPoint = factory.CreatePoint(new Coordinate(pPoint1.m_dXValue, pPoint1.m_dYValue));

				for (uint j = 0; j < nSize2; j ++)
				{
					if (aZones[j] != null && aZones[j].Covers(pPoint)) m_anCounts[j] ++;
				}
			}

			if (presultfile != null && SaveToDbf(presultfile, secfilename))
			{
				for (uint i = 0; i < nSize2; i ++)
					resultfile.WriteIntegerAttribute((int)i, m_nCountField, m_anCounts[i]);
			}

			if (m_bUseWeights)
			{
				m_adWeightedCount = new double[nSize2];

				for (uint i = 0; i < nSize2; ++i)
				{
					m_adWeightedCount[i] = m_anCounts[i] * m_adWeights[i];
					if (resultfile != null) resultfile.WriteDoubleAttribute((int)i, m_nCountField + 1, m_adWeightedCount[i]);
				}
			}
			return true;
		}

		/// <summary>
		/// Makes presultfile the result table: the numeric fields and records of the secondary
		/// file's table (its .dbf beside it), then the count field, named by the table's
		/// m_sfieldname or FREQ, and the weighted count after it.
		/// </summary>
		protected bool SaveToDbf(CFileXBaseWrap presultfile, string secfilename)
		{
			resultfile = presultfile;

			string sDbf = secfilename == null ? null : Path.ChangeExtension(secfilename, ".dbf");
			if (sDbf != null && File.Exists(sDbf))
			{
				using (DbfReader reader = new DbfReader(sDbf, null))
				{
					List<DbfField> aFields = new List<DbfField>();
					foreach (DbfField field in reader.Fields)
					{
						if (field.FieldType != DbfType.Numeric && field.FieldType != DbfType.Float) continue;
						aFields.Add(field);
						presultfile.AddField(field.Name, field.NumericScale > 0 ? XB_FT.XB_FT_FLOATING : XB_FT.XB_FT_INT, field.Length, field.NumericScale);
					}
					for (int nRecord = 0; reader.Read(); nRecord ++)
					{
						for (int k = 0; k < aFields.Count; k ++)
						{
							if (aFields[k].IsNull) continue;
							if (aFields[k].NumericScale > 0) presultfile.WriteDoubleAttribute(nRecord, k, Convert.ToDouble(aFields[k].Value));
							else presultfile.WriteIntegerAttribute(nRecord, k, Convert.ToInt32(aFields[k].Value));
						}
					}
				}
			}

			string sName = String.IsNullOrEmpty(presultfile.m_sfieldname) ? "FREQ" : presultfile.m_sfieldname;
			string sWeighted = "W" + sName;
			m_nCountField = presultfile.GetFieldCount();
			presultfile.AddField(sName, XB_FT.XB_FT_INT, 10, 0);
			presultfile.AddField(sWeighted.Length > 10 ? sWeighted.Substring(0, 10) : sWeighted, XB_FT.XB_FT_FLOATING, 15, 6);
			return true;
		}
	}
}
