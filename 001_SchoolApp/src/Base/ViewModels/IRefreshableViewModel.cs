/*
 * Marks a view model whose data can be refreshed asynchronously.
 */
using System.Threading.Tasks;

namespace SchoolApp.Base.ViewModels
{
    public interface IRefreshableViewModel
    {
        Task RefreshAsync();
    }
}
