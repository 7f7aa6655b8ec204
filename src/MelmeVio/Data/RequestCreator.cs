/*
 * Declares a parameterless factory delegate that returns a NetRequestBase.
 */
namespace MelmeVio.Data {
    public delegate NetRequestBase RequestCreator();
}
