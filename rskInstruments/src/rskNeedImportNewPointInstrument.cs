/*
 * Keeps the NeedImportNewPoint configuration flag in step with a toggle button. linkWithControl
 * loads the flag into the button, defaulting to true, and wires the button's Click to select().
 * select() writes the checked state back to the configuration, and UpdateState reloads the button
 * from it. If the control is not a ToggleButton, no wiring happens and select() saves true.
 */
using telrara.Buses;
using telrara.Instruments;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace rsk.Instruments
{
    /// <summary>Инструмент создания новой расчетной точки при изменении помещения.</summary>
    public class rskNeedImportNewPointInstrument : CPushButtonInstrument
    {
        /// <summary>Связанная кнопка-переключатель.</summary>
        private ToggleButton _linkedToggleButton;

        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            addComponentName("btnNeedImportNewPoint");
            setToolTip("NeedImportNewPoint");
        }

        /// <see cref="IInstrument.linkWithControl"/>
        public override void linkWithControl(object control)
        {
            base.linkWithControl(control);

            ToggleButton btn = control as ToggleButton;
            if (btn != null)
            {
                _linkedToggleButton = btn;
                _linkedToggleButton.IsChecked = ConfigBus.getParameter<bool>("NeedImportNewPoint", true);
                // Every click writes the configuration. The handler is an anonymous delegate, so
                // it cannot be detached later.
                _linkedToggleButton.Click += delegate(object sender, RoutedEventArgs e) { select(); };

                // The localized tooltip gets the hot key hint, if any, appended in parentheses,
                // for example "Text (Ctrl+X)".
                string toolTip = LocalizerBus.getL(_toolTipText);
                if (!string.IsNullOrWhiteSpace(_hotKeyToolTip))
                    toolTip += " (" + _hotKeyToolTip + ")";

                _linkedToggleButton.ToolTip = toolTip;
            }
        }

        /// <see cref="IInstrument.isCreatable"/>
        public override bool isCreatable()
        {
            return true;
        }

        /// <see cref="IInstrument.select"/>
        public override void select()
        {
            // Without a linked toggle button the value stays true and is saved as true.
            bool needImport = true;
            if (_linkedToggleButton != null)
            {
                // IsChecked is a nullable bool, so both an unchecked and an indeterminate (null)
                // state save false.
                if (_linkedToggleButton.IsChecked != true)
                    needImport = false;
            }

            /// Сохранение параметра в настройки.
            ConfigBus.setParameter("NeedImportNewPoint", needImport);
        }

        /// <see cref="IInstrument.UpdateState"/>
        public override void UpdateState()
        {
            // Refreshes the button from the stored flag, so changes made elsewhere to the
            // configuration show up.
            if (_linkedToggleButton != null)
                _linkedToggleButton.IsChecked = ConfigBus.getParameter<bool>("NeedImportNewPoint", true);
        }
    }
}
