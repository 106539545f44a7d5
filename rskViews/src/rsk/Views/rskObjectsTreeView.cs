/*
 * Object tree view that controls which object classes appear, how nodes are dragged and reordered,
 * and how the visual tree is built. The initialize method registers the allowed classes and builds
 * a separate list for the Industrial methodic. The getClassNamesList method then picks a list
 * based on the first calculation's methodic. A drop first runs the base handling, then works out a
 * target sibling and moves the dragged object (or a group's ordered members) among its siblings by
 * rewriting their Order values, and finally calls update(). The createTreeViewItems method sorts
 * child items with rskTreeNodeObjectComparer and restores each node's expanded state recursively.
 */
using telrara.Buses;
using telrara.Objects;
using telrara.Utils.Tree;
using telrara.Views;
using telrara.Views.TreeView;
using telrara.Views.ViewModel;
using rsk.Info;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace rsk.Views
{
	public class rskObjectsTreeView : CTreeViewMultiSelect
	{
		/// <summary>
		/// Class list for the Industrial methodic. It is built once in initialize and returned by
		/// getClassNamesList as the same instance on every call.
		/// </summary>
		private List<String> _industrialMethodicClassNamesList;

		//--------------------------------------------------------------------------
		//Инициализация-------------------------------------------------------------
		//--------------------------------------------------------------------------
		public override void initialize()
		{
			base.initialize();
			//Имя компонента
			addComponentName("trvObjects");
			// Registers the query code that this tree passes to setCreateContextMenuQueryCode.
			setCreateContextMenuQueryCode(4135);

			//Допустимые классы объектов
			addClassName("rskCalculation");
			addClassName("rskCalculationPoint");
			addClassName("rskChartManager");
			addClassName("rskEvacuationChart");
			addClassName("rskEvacuationChartMoveSpeedTime");
			addClassName("rskEvacuationChartDensityTime");
			addClassName("rskEvacuationChartManager");
			addClassName("rskVELBELIAChart");
			addClassName("rskVELBELIAChartManager");
			addClassName("rskPointManager");
			addClassName("rskEvacuationStartTimeDetect");
			addClassName("rskFireLoading");
			addClassName("rskScenarioManager");
			addClassName("rskScenario");
			addClassName("rskFDSObjectManager");
			addClassName("rskFDSDeviceManager");
			addClassName("rskFDS3DSurfaceManager");
			addClassName("rskFDSSurfaceManager");
			addClassName("rskFDSDevice");
			addClassName("rskPFObjectsManager");
			addClassName("rskPFDoor");
			addClassName("rskFireProtectionDevice");
			addClassName("rskImportObjectsManager");
			addClassName("rskImportFDSObjectManager");
			addClassName("rskReportChartManager");
			addClassName("rskReportChartImage");
			addClassName("rskReportChart");
			addClassName("rskReportChartMoveSpeedTime");
			addClassName("rskPFDoorManager");
			addClassName("rskPFRegion");
			addClassName("rskPFRegionManager");
			addClassName("rskPFFloorScreenshotManager");
			addClassName("rskPFFloorScreenshot");
			addClassName("rskImageManager");
			addClassName("rskImageFolder");
			addClassName("rskReportImageManager");
			addClassName("rskReportExternImageManager");
			addClassName("rskReportExternImagesEvac");
			addClassName("rskReportExternImagesVELBELIA");
			addClassName("rskReportChartManagerVELBELIA");
			addClassName("rskReportChartManagerEvac");
			addClassName("CDrawingBitmap");
			addClassName("rskReportImage");
			addClassName("rskReportSurfaceImage");
			addClassName("rskReportSurfaceImageGroup");
			addClassName("rskReportPathfinderScreenshot");
			addClassName("rskReportPathfinderScreenshotManager");
			addClassName("rskScenarioReport");

			addClassName("rskRiskField");
			addClassName("rskPossibilityFieldManager");
			addClassName("rskPossibilityField");
			addClassName("rskPeopleDestinationField");

			addClassName("rskFDSSurfaceGroup");
			addClassName("rskFDSSurface");
			addClassName("rskFDS3DSurface");
			addClassName("rskReportImage3DSurfaceManager");

			// This block must follow every addClassName call, because it copies _classNames as it
			// stands at this point and then appends the five people and room classes that only the
			// Industrial methodic shows.
			_industrialMethodicClassNamesList = new System.Collections.Generic.List<string>();
			_industrialMethodicClassNamesList.AddRange(_classNames);
			_industrialMethodicClassNamesList.Add("rskPeopleGroupManager");
			_industrialMethodicClassNamesList.Add("rskPeopleGroup");
			_industrialMethodicClassNamesList.Add("rskRoom");
			_industrialMethodicClassNamesList.Add("rskRoomManager");
			_industrialMethodicClassNamesList.Add("rskPeopleDistribution");
		}

		protected override List<string> getClassNamesList()
		{
			// The methodic is taken from the first ICalculation in the model. Without a
			// calculation, the base class list is returned unchanged.
			ICalculation calc = _model.getFirstObject<ICalculation>() as ICalculation;
			//Если расчета нет, то вывести все возможные классы
			if (calc == null) return base.getClassNamesList();
			CalculationMethodic cmethodic = calc.getCalculationMethodic();
			switch (cmethodic)
			{
			case CalculationMethodic.VELBELIA:
				// A new list is built on each call, so the VELBELIA-only kinds never change the list
				// the base returns.
				List<string> lst = new List<string>(base.getClassNamesList());
				// The people classes are added only when the IsPeopleVisibleInTree configuration
				// parameter is true; it defaults to false when unset. The composite-scenario
				// classes are added in either case.
				if (ConfigBus.getParameter<bool>("IsPeopleVisibleInTree", false))
				{
					lst.Add("rskPFPeople");
					lst.Add("rskPFPeopleManager");
				}
                lst.Add("rskCompositeScenarioManager");
                lst.Add("rskFireDoorsCompositeScenario");

				return lst;
			case CalculationMethodic.Industrial:
				return _industrialMethodicClassNamesList;

			default:
				return base.getClassNamesList();
			}
		}

		//----------------------------------------------------------------------
		public override bool isCreatable()
		{
			return true;
		}

		//----------------------------------------------------------------------
		protected override bool CanDragObject(Object drag_object)
		{
			// Objects of these interface types can be dragged. Any other object can be dragged
			// only if it is a group.
			if (drag_object is IReportChart) return true;
			if (drag_object is ICalculationPoint) return true;
			if (drag_object is IScenario) return true;
			if (drag_object is IPeopleGroup) return true;
			if (drag_object is IRoom) return true;
			if (drag_object is IDrawingBitmap) return true;
			if (drag_object is IReportSurfaceImageGroup) return true;
			if (drag_object is IReportPathfinderScreenshotManager) return true;
            if (drag_object is IFireDoorsCompositeScenario) return true;

			telrara.Objects.CGroupObject group = drag_object as telrara.Objects.CGroupObject;
			// A group can be dragged only if every member can, and members that are groups are
			// checked recursively. An empty group passes because the loop never rejects anything.
			if (group != null)
			{
				foreach (IObject o in group.getObjects())
				{
					if (!CanDragObject(o))
						return false;
				}
				return true;
			}
			return false;
		}

		protected override void onTrvDrop(Object sender, System.Windows.DragEventArgs e)
		{
			base.onTrvDrop(sender, e);

			// Nothing is moved unless the drag data carries an IObject under telraraObjectFormat
			// and the drop lands on an element whose DataContext is a TreeItemViewModel with a
			// non-null Tag.
			IObject dragTmp = e.Data.GetData("telraraObjectFormat") as IObject;
			if (dragTmp == null) return;

			//Возвращает IObject в конечную точку броска
			System.Windows.FrameworkElement sourceElement = e.OriginalSource as System.Windows.FrameworkElement;
			if (sourceElement == null) return;

			TreeItemViewModel model = sourceElement.DataContext as TreeItemViewModel;
			if (model == null) return;

			IObject dropTmp = model.Tag;
			if (dropTmp == null) return;

			//На что опирается объект при выборе позиции
			int bottom_index_append = 0;

			//Если есть перемещаемый и конечный объект, то начать перемещение
			if (dragTmp == dropTmp) return;
			// For a bottom marker, the drop is first treated as insertion after the target. If the
			// target is ordered and has a sibling whose Order is exactly one higher, that sibling
			// becomes the target with no offset, so the object goes just before it. For example,
			// dropping below Order 3 retargets to the sibling with Order 4. If no such sibling
			// exists, the offset stays 1.
			if (model.InsertSelectionMarkerPosition == VerticalAlignment.Bottom && dropTmp.getParent() != null)
			{
				bottom_index_append = 1;
				IOrderedObject oo = dropTmp as IOrderedObject;
				if (oo != null)
				{
					System.Collections.Generic.List<IObject> childs = dropTmp.getParent().getChildsCast<IObject>();
					foreach (IObject o in childs)
					{
						IOrderedObject ioo = o as IOrderedObject;
						if (ioo != null && oo.Order + 1 == ioo.Order)
						{
							dropTmp = o;
							bottom_index_append = 0;
							break;
						}
					}
				}
			}
			List<IObject> lstObjects = null;
			//Если перемещается объект группы — необходимо переместить сначала объекты группы в порядке их перемещения
			CGroupObject group = dragTmp as CGroupObject;
			// A group's members are filtered to IOrderedObject, sorted by ascending Order with
			// ties broken by name, and then reversed, so the loop below handles the highest Order
			// first.
			if (group != null)
			{
				//Получить всех наследников IOrderedObject
				lstObjects = new List<IObject>(group.getObjects());
				lstObjects.RemoveAll(x => !(x is IOrderedObject));
				//Отсротировать их по порядку — сначала поставить те, чей порядок в группе и по исходному порядку меньше. (более высокий порядок на уровень выше)
				lstObjects.Sort((a, b) =>
					{
						int ao = ((IOrderedObject)a).Order;
						int bo = ((IOrderedObject)b).Order;
						if (ao == bo) return a.getName().CompareTo(b.getName());
						if (ao > bo) return 1;
						return -1;
					});
				//Реверснуть список, что бы начался нормальный порядок включения
				lstObjects.Reverse();
			}
			else
			{
				lstObjects = new List<IObject>() { dragTmp };
			}

			// Only the first move uses the computed target and offset. Each later object is placed
			// just before the one moved previously, with offset 0. For example, members with
			// Orders 1, 2, 3 are processed as 3, 2, 1 and end up adjacent in the order 1, 2, 3.
			for (int i = 0; i < lstObjects.Count; i++)
			{
				MoveOrderedObject(dropTmp, lstObjects[i], bottom_index_append);
				dropTmp = lstObjects[i];
				bottom_index_append = 0;
			}

			//Обновить представление
			update();
		}

		/// <summary>
		/// Reorders obj among its siblings, but only when the destination shares its parent and
		/// both objects are IOrderedObject; otherwise nothing changes. The siblings are sorted by
		/// Order and then by name, obj is moved, and every sibling is renumbered 1..n.
		/// </summary>
		private void MoveOrderedObject(IObject destinationObject, IObject obj, int bottom_index_append)
		{
			if (destinationObject != null && destinationObject.getParent() == obj.getParent())
			{
				IOrderedObject _obj = obj as IOrderedObject;
				IOrderedObject _target = destinationObject as IOrderedObject;
				if (_obj != null && _target != null)
				{
					List<IOrderedObject> orderedList = obj.getParent().getChildsCast<IOrderedObject>();
					orderedList.Sort((x, y) =>
					{
						if (x.Order == y.Order)
							return x.getName().CompareTo(y.getName());
						else
							return x.Order.CompareTo(y.Order);
					});

					int to_index = orderedList.IndexOf(_target);
					int from_index = orderedList.IndexOf(_obj);
					orderedList.Remove(_obj);

					// Removing obj shifts later items left by one, which is why this index is
					// adjusted. Example: with A1, B2, C3, D4, dropping A onto D gives to_index 3,
					// which becomes 2, so the result is B, C, A, D. With an offset of 1, it gives
					// B, C, D, A.
					if (from_index < to_index) to_index--;
					to_index += bottom_index_append;
					// This clamp keeps Insert from going past the end when the offset targets the
					// position after the last item.
					to_index = Math.Min(to_index, orderedList.Count);		//Если последняя позиция заполненная то выставить конец

					orderedList.Insert(to_index, _obj);
					for (int i = 0; i < orderedList.Count; i++)
					{
						orderedList[i].Order = i + 1;
					}
				}
			}
		}

		// --------------------------------------------------------------------------
		protected override IComparer<CTreeItem> GetTreeNodeObjectComparer()
		{
			return new rskTreeNodeObjectComparer();
		}

		//--------------------------------------------------------------------------
		protected override void createTreeViewItems(CTreeItem parentItem, TreeItemViewModel parentViewItem, Dictionary<object, bool> isExpandedTable)
		{
			List<CTreeItem> treeNodeObjects = parentItem.getItems();

			try
			{
				// A comparer failure is shown in a message box instead of being thrown, and the
				// children are then built in whatever order the list is left in.
				treeNodeObjects.Sort(GetTreeNodeObjectComparer());
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message);
			}

			for (int i = 0; i < treeNodeObjects.Count; i++)
			{
				CTreeItem node = treeNodeObjects[i];
				TreeItemViewModel vNode = new TreeItemViewModel(parentViewItem, false);
				parentViewItem.Children.Add(vNode);

				vNode.DisplayName = node.Header;
				vNode.Tag = node.LinkedObject as IObject;
				// A saved expanded state takes precedence. When the table is completely empty, the
				// object's own IsTreeNodeExpandByDefault is used. When the table is non-empty but
				// has no entry for this object, the view model keeps its default state.
				if (isExpandedTable != null && node.LinkedObject != null)
				{
					if (isExpandedTable.ContainsKey(node.LinkedObject))
					{
						vNode.IsExpanded = isExpandedTable[node.LinkedObject];
					}
					else if (isExpandedTable.Count == 0)
					{
						IObject objectNode = node.LinkedObject as IObject;
						if (objectNode != null)
						{
							vNode.IsExpanded = objectNode.IsTreeNodeExpandByDefault;
						}
					}
				}

				// Children are built depth-first, each under the view node just created for its
				// parent.
				createTreeViewItems(node, vNode, isExpandedTable);
			}
		}
	}
}
