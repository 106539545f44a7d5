/*
 * Toolbar button bound to btnExpandItems. select() broadcasts the expand-all-tree-items message
 * and needs no current object.
 */
using telrara.Buses;
using telrara.Instruments;
using telrara.Info;

namespace rsk.Instruments
{
    /// <summary>Инструмент разворачивания дерева.</summary>
    public class rskExpandTreeViewInstrument : CPushButtonInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            addComponentName("btnExpandItems");
            setToolTip("ExpandItems");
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
            MessageBus.sendMessage((int)MessageCode.EXPAND_ALL_TREE_VIEW_ITEMS, null);
        }
    }
}
