/*
 * Entry point; Main ignores its arguments and returns at once.
 */
namespace parser_fds
{
    class Program
    {
        static void Main(string[] args)
        {

        }
    }
}
