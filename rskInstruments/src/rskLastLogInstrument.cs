/*
 * Menu instrument bound to mnuLastLog. Its select() sends query 4157 with no parameters.
 */
using telrara.Instruments;
using telrara.Buses;
using telrara.Executors;

namespace rsk.Instruments
{
    /// <summary>
    /// Needs no current object. select() runs base.select() and then always sends the query.
    /// </summary>
    public class rskLastLogInstrument : CPushButtonInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            addComponentName("mnuLastLog");
            setToolTip("ShowLastImportLog");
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

            CQuery inQuery = new CQuery(4157);
            MessageBus.sendQuery(inQuery);
        }
    }
}
