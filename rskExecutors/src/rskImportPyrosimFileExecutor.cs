/*
 * Registers a single import operation code. Any non-null query that reaches execute is passed to
 * importFile, which reads its FileName parameter.
 */
using telrara.Executors;

namespace rsk.Executors
{
    /// <summary>
    /// Import file
    /// </summary>
    public class rskImportPyrosimFileExecutor : CExecutor
    {
        /// <summary>
        /// Initialize
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            addOperationCode(rsk.Executors.Info.ExecutorCodeInfo.importPyrosimFile);
        }

        /// <summary>
        /// Is creatable check
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            // This executor is creatable in every context.
            return true;
        }

        /// <summary>
        /// Execute operation
        /// </summary>
        /// <param name="query"></param>
        public override void execute(IQuery query)
        {
            if (query == null)
                return;

            switch (query.OperationCode)
            {
                case rsk.Executors.Info.ExecutorCodeInfo.importPyrosimFile:
                // The default case shares the import case, so any operation code, registered or
                // not, runs the import path.
                default:
                    importFile(query);
                    break;
            }
        }

        #region Private

        private void importFile(IQuery query)
        {
            string fileName = query.getParameter<string>("FileName");
        }

        #endregion
    }
}
