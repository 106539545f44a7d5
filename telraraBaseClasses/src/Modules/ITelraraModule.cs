/*
 * Declares the base module contract of an initialize step and a creatable check, extended by
 * IExecutor and IView.
 */
namespace telrara.Modules
{
    public interface ITelraraModule
    {
        void initialize();
        bool isCreatable();
    }
}
