/*
 * Reads a chiller's performance grid from the SQLite database and interpolates a value from it at
 * a requested (X, Y). LoadPerformanceTables picks the table by unit code, size, version, mode and
 * load step and returns its rows. CalculatePoint takes those rows, asks GetNearestPoints for the
 * grid corners around the target, and blends their Z values linearly or bilinearly. Callers load
 * the points first and then pass the same list to CalculatePoint.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using zentaVio;
using static zentaVio.Generic;

namespace Aldenex.ChillerSelector
{
	public static class PerformanceTables
	{
		/// <summary>
		/// One table row: X and Y place it on the grid and Z is the value there. Xstep, Ystep and
		/// step are carried as read; the interpolation uses only X, Y and Z.
		/// </summary>
		public struct point3D
		{
			public double X { get; }
			public double Y { get; }
			public double Z { get; }
			public double Xstep { get; }
			public double Ystep { get; }
			public int step { get; }
			public point3D(double x, double y, double z, double xstep, double ystep, int loadStep)
			{
				X = x;
				Y = y;
				Z = z;
				Xstep = xstep;
				Ystep = ystep;
				step = loadStep;
			}
		}

		/// <summary>
		/// FullLoad limits the query to rows with step 0, while AllLoads returns every step in
		/// ascending step order.
		/// </summary>
		public enum LoadingType
		{
			FullLoad = 0,
			AllLoads = 1
		}

		/// <summary>
		/// Returns an empty list, without touching the database, when unitCode is null or empty.
		/// The operation mode is split into the Mode and Type column values.
		/// </summary>
		public static List<point3D> LoadPerformanceTables(string unitCode, string unitSize, string unitVersion, ePolyType operationMode, LoadingType whatLoad)
		{
			string stepNum = string.Empty;
			List<point3D> points = new List<point3D>();
			if (string.IsNullOrEmpty(unitCode))
				return points;

			string temp = string.Empty;
			string TableType = string.Empty;

			// A mode outside these four cases leaves both strings empty, and they are still bound
			// as parameters.
			switch (operationMode)
			{
				case ePolyType.Cooling:
					temp = "cooling";
					TableType = "capacity";
					break;
				case ePolyType.CoolingAbsorbed:
					temp = "cooling";
					TableType = "absorbed";
					break;
				case ePolyType.HeatingCapacity:
					temp = "heating";
					TableType = "capacity";
					break;
				case ePolyType.HeatingAbsorbed:
					temp = "heating";
					TableType = "absorbed";
					break;
			}

			// This constant is the only text spliced into the SQL, and every caller value goes
			// through a parameter.
			if (whatLoad == LoadingType.FullLoad)
				stepNum = " AND `step` = 0";

			using (SQLiteConnection conn = new SQLiteConnection(Generic.DB_CHILLER))
			{
				conn.Open();
				using (SQLiteCommand command = new SQLiteCommand(conn))
				{
					command.CommandText = String.Format("SELECT `x`, `y`, `z`, `xStep`, `yStep`, `step` FROM `PerformanceTables` WHERE `Code` = @UnitCode AND `Size` = @UnitSize AND `Version` = @UnitVersion AND `Mode` = @opMode AND `Type` = @opType{0} ORDER BY `step` ASC;", stepNum);
					command.Parameters.AddWithValue("UnitCode", unitCode);
					command.Parameters.AddWithValue("UnitSize", unitSize);
					command.Parameters.AddWithValue("UnitVersion", unitVersion);
					command.Parameters.AddWithValue("opMode", temp);
					command.Parameters.AddWithValue("opType", TableType);
					using (SQLiteDataReader dataReader = command.ExecuteReader())
					{
						while (dataReader.Read())
						{
							points.Add(new point3D(Convert.ToDouble(dataReader["x"]), Convert.ToDouble(dataReader["y"]), Convert.ToDouble(dataReader["z"]), Convert.ToDouble(dataReader["xStep"]), Convert.ToDouble(dataReader["yStep"]), Convert.ToInt32(dataReader["step"])));
						}
					}
					return points;
				}
			}
		}

		/// <summary>
		/// Returns 0 for a null or empty list, and also when the target lies outside the grid,
		/// because no neighbours come back. The neighbours are sorted by Y and then X, so p0 and p1
		/// form the lower row and p2 and p3 the upper row.
		/// </summary>
		public static double CalculatePoint(double targetX, double targetY, List<point3D> points)
		{
			if (points == null || points.Count == 0)
				return 0;

			List<point3D> p = GetNearestPoints(targetX, targetY, points).OrderBy(pt => pt.Y).ThenBy(pt => pt.X).ToList();

			if (p == null)
				return double.NaN;

			if (p.Count == 1)
				return p[0].Z;
			else if (p.Count == 2)
			{
				// When the two points have different X, they share a Y and are interpolated along
				// X; otherwise they are interpolated along Y. For example, X values 10 and 20 with
				// Z 100 and 200 and a target of 12.5 give a fraction of 0.25, which yields 125.
				if (p[0].X != p[1].X)
				{
					double fraction = (targetX - p[0].X) / (p[1].X - p[0].X);
					return p[0].Z + (p[1].Z - p[0].Z) * fraction;
				}
				else
				{
					double fraction = (targetY - p[0].Y) / (p[1].Y - p[0].Y);
					return p[0].Z + (p[1].Z - p[0].Z) * fraction;
				}
			}
			else if (p.Count == 3)
			{
				// Three neighbours occur when one of the four corners has no row. The pair that
				// shares a Y is interpolated along X, the single point is used as is, and the two
				// results are blended along Y.
				double z1, z2, fractionX, fractionY;

				if (p[1].Y == p[2].Y)
				{
					fractionX = (targetX - p[1].X) / (p[2].X - p[1].X);
					fractionY = (targetY - p[0].Y) / (p[1].Y - p[0].Y);
					z1 = p[0].Z;
					z2 = p[1].Z + (p[2].Z - p[1].Z) * fractionX;
				}
				else
				{
					fractionX = (targetX - p[0].X) / (p[1].X - p[0].X);
					fractionY = (targetY - p[0].Y) / (p[2].Y - p[1].Y);
					z1 = p[0].Z + (p[1].Z - p[0].Z) * fractionX;
					z2 = p[2].Z;
				}

				return z2 + (z1 - z2) * (1 - fractionY);
			}
			else if (p.Count == 4)
			{
				// For corners (10,5), (20,5), (10,15) and (20,15) with a target of (15,10), both
				// fractions are 0.5, so the result is the midpoint between the two row values.
				double fractionX = (targetX - p[0].X) / (p[1].X - p[0].X);
				double fractionY = (targetY - p[0].Y) / (p[2].Y - p[0].Y);
				double z1 = p[0].Z + (p[1].Z - p[0].Z) * fractionX; // prima riga
				double z2 = p[2].Z + (p[3].Z - p[2].Z) * fractionX; // seconda riga
				return z2 + (z1 - z2) * (1 - fractionY);
			}

			return 0;
		}

		public static double CalculatePoint(double NominalX, double NominalY, double targetX, double targetY, List<point3D> points)
		{
			// Se targetX e Y combaciano con i valori nominali imposta il valore a 1 in modo che nel OperatingMultiplier non venga effettuata l'interpolazione
			if (Math.Round(NominalX, 5) == Math.Round(targetX, 5) & Math.Round(NominalY, 5) == Math.Round(targetY, 5))
				return 1;

			return CalculatePoint(targetX, targetY, points);
		}

		/// <summary>
		/// Collects the table rows at the grid values that bracket the target on each axis, or
		/// returns only the exact rows when the target falls on grid values.
		/// </summary>
		static List<point3D> GetNearestPoints(double targetX, double targetY, List<point3D> allPoints)
		{
			if (allPoints != null && allPoints.Count() == 0)
				return null;

			double[] uniqueX = allPoints.Select(p => p.X).OrderBy(p => p).Distinct().ToArray();
			double[] uniqueY = allPoints.Select(p => p.Y).OrderBy(p => p).Distinct().ToArray();
			int minIndex = 0, maxIndex = 0, minIndexy = 0, maxIndexy = 0;
			List<point3D> lastPoints = new List<point3D>();

			// If the target lies outside the grid on either axis, an empty list is returned.
			if (targetX < uniqueX.Min() || targetX > uniqueX.Max())
				return lastPoints;
			if (targetY < uniqueY.Min() || targetY > uniqueY.Max())
				return lastPoints;

			// Scanning downward finds the largest grid value strictly below the target, and the
			// next index is the upper bracket. With X values {10, 20, 30} and a target of 25,
			// minIndex is 1 and maxIndex is 2. If the target equals the smallest value, both
			// indices stay 0.
			for (int i = uniqueX.Count() - 1; i >= 0; i--)
			{
				if (uniqueX[i] < targetX)
				{
					minIndex = i;
					maxIndex = i + 1;

					break;
				}
			}

			for (int i = uniqueY.Count() - 1; i >= 0; i--)
			{
				if (uniqueY[i] < targetY)
				{
					minIndexy = i;
					maxIndexy = i + 1;

					break;
				}
			}

			if (uniqueX.Contains(targetX) && uniqueY.Contains(targetY)) // caso in cui i punti corrispondono con i valori delle table senza doverli interpolare
				return allPoints.Where(p => p.X == targetX && p.Y == targetY).ToList();
			else if (uniqueX.Contains(targetX) && !uniqueY.Contains(targetY)) // caso in cui l'x corrisponde mentre la y dev'essere interpolata
			{
				foreach (point3D ev in allPoints)
				{
					if (ev.X == targetX && ev.Y == uniqueY[minIndexy])
					{
						lastPoints.Add(ev);
					}

					if (ev.X == targetX && ev.Y == uniqueY[maxIndexy])
					{
						lastPoints.Add(ev);
					}
				}

				return lastPoints;
			}
			else if (!uniqueX.Contains(targetX) && uniqueY.Contains(targetY)) // caso in cui l'x dev'essere interpolata mentre la y corrisponde
			{
				foreach (point3D ev in allPoints)
				{
					if (ev.Y == targetY && ev.X == uniqueX[minIndex])
					{
						lastPoints.Add(ev);
					}

					if (ev.Y == targetY && ev.X == uniqueX[maxIndex])
					{
						lastPoints.Add(ev);
					}
				}

				return lastPoints;
			}

			foreach (point3D ev in allPoints) // caso in cui x e y non corrispondono
			{
				// Every row matching a corner is added, so duplicate rows add extra points and a
				// missing corner leaves fewer than four.
				if (ev.X == uniqueX[minIndex] && ev.Y == uniqueY[minIndexy])
				{
					lastPoints.Add(ev);
				}

				if (ev.X == uniqueX[minIndex] && ev.Y == uniqueY[maxIndexy])
				{
					lastPoints.Add(ev);
				}

				if (ev.X == uniqueX[maxIndex] && ev.Y == uniqueY[minIndexy])
				{
					lastPoints.Add(ev);
				}

				if (ev.X == uniqueX[maxIndex] && ev.Y == uniqueY[maxIndexy])
				{
					lastPoints.Add(ev);
				}
			}

			return lastPoints;
		}
	}
}
