/*
 * Declares a module that reports its operation codes as an int array, executes IQuery objects and
 * holds an IModel.
 */
using telrara.Modules;
using telrara.Model;

namespace telrara.Executors
{
    public interface IExecutor : ITelraraModule
    {
        int[] getOperationCodes();
        void execute(IQuery query);
        IModel Model { get; set; }
    }
}
