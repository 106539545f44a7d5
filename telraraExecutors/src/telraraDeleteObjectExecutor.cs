/*
 * Deletes model objects for a DELETE_OBJECT query, taken either as a ready list from "Objects" or
 * as a set built from a single "Object". It can then ask the user to confirm and move the model
 * cursor. On the single-object path, isCanBeDeleted decides what may go, and parentchanged records
 * the object the cursor step starts from.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Model;
using telrara.Objects;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace telrara.Executors
{
    public class telraraDeleteObjectExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            addOperationCode((int)QueryCode.DELETE_OBJECT);
        }

        public override bool isCreatable() { return true; }

        public override void execute(IQuery query)
        {
            if (query == null) return;

            IObject parentchanged = null;

            // A supplied list is deleted as given, with no isCanBeDeleted checks, and leaves
            // parentchanged null, so the cursor is never moved for it.
            List<IObject> objs = query.getParameter<List<IObject>>("Objects", null);
            if(objs == null)
            {
                IObject obj = query.getParameter<IObject>("Object", null);
                if (obj == null) return;
                objs = new List<IObject>();
                // For a group, its deletable members are removed rather than the group itself, and
                // parentchanged ends as the parent of the last such member.
                if (obj is CGroupObject)
                {
                    if (!obj.isCanBeDeleted())
                        return;
                    foreach (IObject o in (obj as CGroupObject).getObjects())
                        if (o.isCanBeDeleted())
                        {
                            objs.Add(o);
                            parentchanged = o.getParent();
                        }
                }
                else if (obj.isCanBeDeleted())
                {
                    objs.Add(obj);
                    parentchanged = obj.getParent();
                }
                else
                {
                    // An object that cannot be deleted can still have its children removed, but
                    // only if every child is deletable; the object then becomes parentchanged.
                    // With no children TrueForAll is true, the list stays empty, and the count
                    // check below returns.
                    List<IObject> childs = obj.getChildsCast<IObject>();
                    if (childs.TrueForAll(x => x.isCanBeDeleted()))
                    {
                        objs.AddRange(childs);
                        parentchanged = obj;
                    }
                    else
                    {
                        return;
                    }
                }                
            }
            
            if (objs.Count == 0) return;

            bool isShowDialog = query.getParameter<bool>("IsShowQueryDialog", false);
            if (isShowDialog)
            {
                string caption = LocalizerBus.getL("DeletingObjectHeader");
                StringBuilder sb = new StringBuilder();
                sb.Append(LocalizerBus.getL("DeletingObjectQuery"));
                // Builds text such as "<question> A, B?": a space before the first name, and a
                // comma and space before each later one.
                for(int i = 0; i < objs.Count; i++)
                {
                    if (i == 0)
                        sb.Append(" " + objs[i].getName());
                    else
                        sb.Append(", " + objs[i].getName());
                }
                sb.Append("?");

                if (MessageBox.Show(sb.ToString(), caption, MessageBoxButton.OKCancel) != MessageBoxResult.OK) return;
            }
            
            _model.removeObjects(objs);

            bool ischcangecursor = query.getParameter<bool>("IsChangeCursorAfterDeleting", false);
            // Moves the cursor to the child that getChild returns on parentchanged, or to
            // parentchanged itself when that is null.
            if(ischcangecursor && parentchanged != null)
            {
                IObject child = parentchanged.getChild<IObject>();
                if(child == null)
                    _model.Cursor.Object = parentchanged;
                else
                    _model.Cursor.Object = parentchanged = child;
            }
        }
    }
}
