/*
 * Entry point whose Main body is empty, so running does nothing.
 */
namespace JsPrinter
{
    class Program
    {
        static void Main(string[] args)
        {


        }

    }
}
