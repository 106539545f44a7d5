/*
 * Push-button instrument bound to both a menu item and a toolbar button. select() sends query 4161
 * with the current object as its Object parameter. castToParent passes any object through
 * unchanged, so no type check is made in this class.
 */
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Instruments;
using telrara.Objects;
using Parser.VELBELIA;
using rsk.Objects;
using System;

namespace rsk.Instruments
{
    /// <summary>Инструмент автоматической генерации изображений дыма для блока ОФП.</summary>
    public class rskAutomaticGenerationFieldsForWorstVELBELIAInstrument : CPushButtonInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addComponentName("mnuAutomaticGenerationFieldsForWorstVELBELIA");
            addComponentName("btnAutomaticGenerationFieldsForWorstVELBELIA");
            setToolTip("Автоматическое создание изображений для наихудшего ОФП в сценарии");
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

            IObject current = getCurrentObject();
            // Without a current object, no query is sent.
            if (current == null)
                return;

            MessageBus.sendQuery(new CQuery(4161, "Object", current));
        }

        /// <see cref="CPushButtonInstrument.castToParent(IObject)"/>
        protected override IObject castToParent(IObject obj)
        {
            // Every object, null included, is accepted as its own parent.
            return obj;
        }
    }
}
