/*
 * Renders the first report-enabled floor of a model's scenario as a path-finder image and saves it
 * as a PNG. The scenario's calculation points are copied into the image builder as named 3D
 * points, per-floor edges are fetched once, and floors are sorted by elevation so each floor's
 * vertical band ends where the next one begins. The loop stops after drawing the first floor with
 * IsAddToReport set.
 */
using telrara;
using telrara.Controls;
using telrara.Model;
using telrara.Objects;
using OpenCvSharp;
using rsk;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PathFinderToDXF
{
	public class CTestPathFinderToDXF
	{
		public static void addGeometryFloor(IModel model)
		{
			Dictionary<string,string> dictionary = new Dictionary<string, string>();
			string[] array = new string[0];
			IScenario firstObject = model.getFirstObject<IScenario>() as IScenario;
			List<IPFFloor> childsCast = firstObject.getChildCast<IPFFloorManager>().getChildsCast<IPFFloor>();
			ProgressBarHelper progressBarHelper = new ProgressBarHelper(1, 0.0, 100.0, null);
			ProgressBarHelper pb3 = progressBarHelper;
			PathFinderImages pathFinderImages = firstObject.GetPathFinderImages(pb3);
			pathFinderImages.PIXELS_SIZE = 2000f;
			List<ICalculationPoint> cps = new List<ICalculationPoint>();
			firstObject.getAllChildsCast<ICalculationPoint>(cps);
			pathFinderImages.CalculationPoints = cps.ConvertAll<PathFinderImages.CalculationPoint>((ICalculationPoint x) => new PathFinderImages.CalculationPoint
			{
				Location = new Point3f((float)x.X, (float)x.Y, (float)x.Z),
				Name = x.getName()
			});
			List<KeyValuePair<CPFFloor, CPFSectionEdges>> edgesByFloor = pathFinderImages.GetEdgesByFloor(pb3);
			// Sorting must come before the loop, because each band's top is read from the next
			// index; with floors at Z 0, 3 and 6, index 1 covers 3 to 6.
			childsCast.Sort((IPFFloor a, IPFFloor b) => a.Z.CompareTo(b.Z));
			List<IPFPeople> childsCast2 = firstObject.getChildCast<IPFPeopleManager>().getChildsCast<IPFPeople>();
			// Sizes the sub progress bar at one step per report floor.
			int num = 0;
			foreach (IPFFloor iPFFloor in childsCast)
			{
				if (iPFFloor.IsAddToReport)
				{
					num++;
				}
			}
			using (ProgressBarHelper pb = progressBarHelper.CreateSubProgressBarHelper(num))
			{
				for (int i = 0; i < childsCast.Count; i++)
				{
					if (childsCast[i].IsAddToReport)
					{
						IPFFloor iPFFloor2 = childsCast[i];
						string floorName = iPFFloor2.FloorName;
						double topZ = ((i + 1 < childsCast.Count) ? childsCast[i + 1].Z : double.MaxValue);
						// The lowest floor starts at double.MinValue and the highest ends at
						// double.MaxValue, so nothing below or above the stack is left out.
						pathFinderImages.SetCurrentFloor(edgesByFloor, floorName, dictionary, firstObject.EvacuationPaths, (i == 0) ? double.MinValue : iPFFloor2.Z, topZ, array, pb);
						pathFinderImages.GetBitmap();
						Regex regex = new Regex("[\\\\/:*?\"<>|]");
						pathFinderImages.SaveBitmap("c:\\temp\\1\\test.png");
						break;
					}
				}
				GC.Collect();
			}
		}
	}
}
