namespace SchoolApp.ViewModels.Library
{
    /// <summary>
    /// Стратегии фильтрации по тэгам
    /// </summary>
    public enum FilterTagStrategy
    {
        /// <summary>
        /// Содержит хотя бы один тэг из фильтра
        /// </summary>
        ContainsAtLeastOne = 0,

        /// <summary>
        /// Содержит все теги из фильтра
        /// </summary>
        ContainsAll = 1,

        // The name the library list uses for ContainsAtLeastOne.
        Or = ContainsAtLeastOne
    }
}
