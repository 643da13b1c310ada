/*
 * Kinds of custom data value, numbered explicitly from String 0 to Files 4.
 */
namespace SchoolApp.ViewModels.Users
{
    /// <summary>
    /// Тип значения 
    /// </summary>
    public enum CustomDataValueType
    {
        String = 0,

        Date = 1,

        Select = 2,

        Check = 3,

        Files = 4
    }
}
