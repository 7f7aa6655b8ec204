/*
 * Four levels in rising order; None is zero, so an unset field means None.
 */
namespace Analytics
{
    public enum LogLevel
    {
        None,
        CriticalOnly,
        Debug,
        All
    }
}
