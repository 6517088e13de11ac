/*
 * Declares five task states: initial, running, done, cancelled and error.
 */
namespace CielaSpike
{
    public enum TaskState
    {
        Init,
        Running,
        Done,
        Cancelled,
        Error
    }
}
