/*
 * Toolbar button bound to btnCollapseItems. select() broadcasts the collapse-all-tree-items
 * message and needs no current object.
 */
using telrara.Buses;
using telrara.Instruments;
using telrara.Info;

namespace rsk.Instruments
{
    /// <summary>Инструмент сворачивания дерева.</summary>
    public class rskCollapseTreeViewInstrument : CPushButtonInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            addComponentName("btnCollapseItems");
            setToolTip("CollapseItems");
        }

        /// <see cref="IInstrument.isCreatable"/>
        public override bool isCreatable()
        {
            return true;
        }

        /// <see cref="IInstrument.select"/>
        public override void select()
        {
            base.select();
            // Sent after base.select(), with null as the message argument.
            MessageBus.sendMessage((int)MessageCode.COLLAPSE_ALL_TREE_VIEW_ITEMS, null);
        }

    }
}
