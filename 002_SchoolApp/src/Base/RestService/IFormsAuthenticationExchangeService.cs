/*
 * Extends IExchangeService with a SignOut method that takes no arguments.
 */
namespace SchoolApp.Base.RestService
{
    public interface IFormsAuthenticationExchangeService : IExchangeService
    {
        void SignOut();
    }
}
