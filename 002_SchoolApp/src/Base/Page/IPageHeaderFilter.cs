using System.Linq;

namespace SchoolApp.Base.Page
{
    /// <summary>
    /// Interface for generic dropdown content holder 
    /// </summary>
    public interface IPageHeaderFilter
    {
        /// <summary>
        /// Id of item from dropdown.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Name of item from dropdown.
        /// </summary>
        string Name { get; }
    }
}
