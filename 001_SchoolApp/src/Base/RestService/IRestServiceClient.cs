namespace SchoolApp.Base.RestService
{
    /// <summary>
    /// The app's client of the school server: the exchange calls of IExchangeService (Get, Post,
    /// PostAsParams, SetSchoolID) and the sign-out of the forms authentication.
    /// </summary>
    public interface IRestServiceClient : IFormsAuthenticationExchangeService
    {
    }
}
