using telrara.Objects;
using telrara.Utils.Tree;
using telrara.Views.TreeView;
using rsk.Objects;
using System;

namespace rsk.Views
{
	/// <summary>
	/// FDS surfaces sort by SurfacePosition, then by name. Exit doors come before non-exit doors.
	/// All other pairs, including mixed kinds, go to the base comparer.
	/// </summary>
	public class rskTreeNodeObjectComparer : DefaultTreeNodeObjectComparer
	{
		// Выполняет сравнение двух объектов и возвращает значение, указывающее, кто из них меньше, равен или больше.
		// Значение      Описание
		// Меньше нуля   Параметр x меньше параметра y.
		// Нуль          Параметр x равен параметру y.
		// Больше нуля   Параметр x больше параметра y.
		public override int Compare(CTreeItem x, CTreeItem y)
		{
			// A null node sorts before any non-null node.
			if (x == y) return 0;
			if (x == null) return -1;
			if (y == null) return 1;

			IFDSSurface surface_x = x.LinkedObject as IFDSSurface;
			IFDSSurface surface_y;
			Int32 compareRes;
			Double new_val;

			if (surface_x != null)
			{
				surface_y = y.LinkedObject as IFDSSurface;
				if (surface_y != null)
				{
					new_val = surface_x.SurfacePosition;
					compareRes = new_val.CompareTo(surface_y.SurfacePosition);
					if (compareRes == 0)//If equal -> sort by name
						compareRes = surface_x.getName().CompareTo(surface_y.getName());
					return compareRes;
				}
			}

			IPFDoor door_x = x.LinkedObject as IPFDoor;
			if (door_x != null)
			{
				IPFDoor door_y = y.LinkedObject as IPFDoor;
				if (door_y != null)
				{
					// Two doors with the same IsExit value are ordered by the base comparer.
					if (door_x.IsExit && !door_y.IsExit) return -1;
					if (!door_x.IsExit && door_y.IsExit) return 1;
				}
			}

			return base.Compare(x, y);
		}
	}
}
