namespace SchoolApp.Shared.Models.App.Page
{
}
