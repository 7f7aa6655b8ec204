/*
 * Four progress states coded 0 to 3, with Unavailable as the default.
 */
namespace MelmeVio.User {
    public enum EntityStatus
    {
        Unavailable = 0,
        Available = 1,
        InProgress = 2,
        Finished = 3
    }
}
