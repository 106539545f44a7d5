using System;
using telrara.Buses;
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;
using System.IO;

namespace rsk.Instruments
{
    // <summary>Инструмент открытия отчета.</summary>
    public class rskOpenReportInstrument : CPushButtonInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addComponentName("mnuOpenReport");
            setToolTip("OpenReport");

            /// Подписка на событие создания отчета. Необходимо для сохранения доступности кнопки открытия при перегене.
            MessageBus.subscribeToMessage(4100, new Action<object>(onReportCreationFinished));
        }

        /// <see cref="IInstrument.isCreatable"/>
        public override bool isCreatable()
        {
            return true;
        }

        /// <summary> Обработчик окончания генерации отчета.
        /// </summary>
        private void onReportCreationFinished(object arg)
        {
            /// Вызов переопределенного обновления доступности.
            onCursorChanged();
        }

        /// <see cref="IInstrument.onCursorChanged"/>
        public override void onCursorChanged()
        {
            bool isReport = false;
            /// Проверка существования отчета.
            IReport report = _model.getFirstObject<IReport>() as IReport;
            if (report != null)
            {
                /// Проверка существования файла.
                string tempStr = report.ReportPath;
                // Open is enabled only when the report file exists on disk.
                if (!string.IsNullOrWhiteSpace(tempStr) && File.Exists(tempStr))
                    isReport = true;
            }
            setEnabled(isReport);
        }

        /// <see cref="IInstrument.select"/>
        public override void select()
        {
            base.select();

            /// Получить параметры отчета.
            IReport report = _model.getFirstObject<IReport>() as IReport;
            if (report == null)
                return;

            /// Получить путь к файлу отчета.
            string reportPath = report.ReportPath;
            if (string.IsNullOrWhiteSpace(reportPath))
                return;

            /// Проверка наличия файла отчета.
            if (!File.Exists(reportPath))
            {
                // The file may have been deleted after the button became enabled.
                System.Windows.MessageBox.Show(string.Format(LocalizerBus.getL("FileNotFoundError"), reportPath));
                return;
            }

            /// Открытие файла отчета.
            try
            {
                // The report opens in the program the system links to its file type.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(reportPath) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <see cref="CCreateObjectInstrument.castToParent"/>
        protected override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            return obj.getObject<ICalculation>();
        }
    }
}
