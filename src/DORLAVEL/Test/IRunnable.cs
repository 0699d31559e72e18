/*
 * Declares a contract for anything run with one float argument.
 */
namespace DORLAVEL.Test
{
    public interface IRunnable
    {
        void Run(float x);
    }
}
