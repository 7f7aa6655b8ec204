/*
 * Declares a parameterless delegate type that returns nothing.
 */
namespace MelmeVio.Data
{
    public delegate void TableInitFunction();
}
