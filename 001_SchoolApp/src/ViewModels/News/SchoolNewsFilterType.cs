namespace SchoolApp.ViewModels.News
{
    /// <summary>
    /// Тип фильтра
    /// </summary>
    public enum SchoolNewsFilterType
    {
        /// <summary>
        /// Новость
        /// </summary>
        News,

        /// <summary>
        /// Фиксированная информация
        /// </summary>
        FixedInformation
    }
}
