/*
 * Gathers the last import log by sending an empty StringBuilder over the message bus for a handler
 * to append to. It then displays the collected text in a log dialog with a localized title.
 */
using telrara.Buses;
using telrara.Executors;
using System.Text;
using rsk.Controls;

namespace rsk.Executors
{
    class rskShowLastLogExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();

            this.addOperationCode(OperationCodes.ShowLastLogQuery);

        }

        public override bool isCreatable()
        {
            return true;

        }

        public override void execute(IQuery query)
        {
            var errors = new StringBuilder();
                        
            // The builder is filled by whichever handler answers this message. If none writes to
            // it, the dialog shows empty text.
            MessageBus.sendMessage(rsk.MessageNames.GET_LAST_LOG_STRING, errors);

            ShowLastLog(errors.ToString());
        }

        private void ShowLastLog(string s)
        {
            var dialog = new RskLogDialog();

            dialog.addMessage(s);

            dialog.setClosingVisible(false);
            // The title text comes from the localizer under the LastImportLog key.
            dialog.Title = LocalizerBus.getL("LastImportLog");

            dialog.Show();
        }
    }
}
