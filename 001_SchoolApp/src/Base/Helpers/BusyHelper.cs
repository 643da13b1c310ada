/*
 * Marks a page model busy for the life of a using block: the constructor sets IsBusy to true and
 * Dispose sets it back to false.
 */
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.Helpers
{
    public class BusyHelper : System.IDisposable
    {
        private BasePageModel _Model;
        public BusyHelper(BasePageModel model, string message)
        {
            _Model = model;
            _Model.IsBusy = true;
        }
    
        public void Dispose()
        {
            _Model.IsBusy = false;
        }
    }
}
