namespace SchoolApp.ViewModels.SchoolServices
{
    /// <summary>
    /// Тип фильтра
    /// </summary>
    public enum SchoolServiceFilterType
    {
        /// <summary>
        /// Текущие
        /// </summary>
        Active = 0,

        /// <summary>
        /// Прошедшие
        /// </summary>
        Past = 1
    }
}
