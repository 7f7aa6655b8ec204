/*
 * Three values; None is zero and so the default of an unset field.
 */
namespace Analytics
{
    public enum UserGender
    {
        None,
        Male,
        Female
    }
}
