using System;
using System.IO;
using ShapeFileLibrary;
using Utilities;

// Reads a file of x,y points (projected, in metres), prints the mean centre and standard distance,
// the nearest-neighbour analysis and the nearest-neighbour hierarchical clusters, then writes the
// points as a shapefile and reads it back.
public static class Program
{
    public static int Main(string[] args)
    {
        using (var data = new CMultiData(new[] { args[0] }, new[] { "," }, 0, 1, -1, -1, -1,
            DISTANCE_TYPE.DISTANCE_TYPE_PROJECTED, MEASURE_TYPE.MEASURE_TYPE_DIRECT, UNIT_TYPE.UNIT_TYPE_METERS, TIME_UNIT_TYPE.TIME_UNIT_TYPE_DAYS))
        using (var points = new CPointSet(data))
        {
            Console.WriteLine("{0} points read from {1}", points.GetPointCount(), args[0]);

            // 005: mean centre and standard distance; file type 0 writes no map file.
            var mcsd = new CCalcMcsd();
            mcsd.PerformCalculations(points, 0, null);
            Console.WriteLine(mcsd.GetResult());

            // 002: nearest-neighbour analysis on the bounding rectangle.
            var nna = new CCalcNna();
            nna.Initialize(points);
            nna.PerformCalculations();
            Console.WriteLine("Nearest neighbour analysis:");
            Console.WriteLine("Mean nearest-neighbour distance ..: {0:F4} m (sd {1:F4})", nna.GetMeanNNDistance(), nna.GetStandardDeviationNNDistance());
            Console.WriteLine("Bounding rectangle area ..........: {0:F1} sq m", nna.GetBoundingRectangleArea());
            Console.WriteLine("Mean random distance .............: {0:F4} m", nna.GetMeanRandomDistanceOnBoundingRectangle());
            Console.WriteLine("Nearest neighbour index ..........: {0:F4}", nna.GetNNIndexOnBoundingRectangle());
            Console.WriteLine("Z (p two-tail) ...................: {0:F4} ({1})", nna.GetZTestStatisticOnBoundingRectangle(), nna.GetPValueTwoTailOnBoundingRectangle());
            Console.WriteLine();

            // 003: clusters of at least 4 points, significance 0.5 (the random expected distance).
            var nnh = new CCalcClusterNNH();
            nnh.initialize(points, 4, COV_UNIT_TYPE.COVUNIT_METERS, 0.5, 1.0);
            nnh.PerformCalculations();
            Console.WriteLine("Nearest neighbour hierarchical clusters (order, cluster, points, mean x, mean y):");
            foreach (ResultCluster c in nnh.GetClusters())
                Console.WriteLine("  {0} {1} {2,3} {3,10:F2} {4,10:F2}", c.nOrder, c.nCluster, c.nPoints, c.dMeanX, c.dMeanY);
            Console.WriteLine();

            // 004: the points as a shapefile with an ID attribute, read back. ShapeFileLibrary
            // takes a Windows path (upper-cased), so the folder is relative and upper case.
            Directory.CreateDirectory("OUT");
            var shp = new ShapeFile(ShapeFile.SHAPETYPE.SHAPETYPE_POINT, @".\OUT\POINTS.SHP");
            shp.AddAttribute("ID", "CHAR(10)");
            for (uint i = 0; i < points.GetPointCount(); i++)
            {
                var record = new SHPPointRecord(points.GetPoint(i).m_dXValue, points.GetPoint(i).m_dYValue);
                record.AddAttribute("ID", (i + 1).ToString());
                shp.AddRecord(record);
            }
            shp.Write();
            var back = new ShapeFile(ShapeFile.SHAPETYPE.SHAPETYPE_POINT, @".\OUT\POINTS.SHP");
            if (!back.Read())
                return 1;
            Console.WriteLine("Shapefile {0} read back: {1} points", @".\OUT\POINTS.SHP", back.RecordCount());
        }
        return 0;
    }
}
