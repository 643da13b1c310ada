/*
 * Shows one school service and saves which of its options are selected. OnSaveOrder sends the IDs
 * of the selected options. Only when the service reports success does it mark the service
 * selected, store those IDs, call OptionChanged and refresh the session's notification counts.
 */
using System.Windows.Input;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.ViewModels;
using SchoolApp.Models;
using SchoolApp.RestService;
using SchoolApp.Resx;
using SchoolApp.Shared.Models;

namespace SchoolApp.ViewModels.SchoolServices;
public class SchoolServiceViewModel : BasePageModel
{
    private SchoolService _SchoolService;
    public SchoolService SchoolService { get => _SchoolService; set { _SchoolService = value; RaisePropertyChanged(nameof(SchoolService)); } }

    public ICommand SaveOrderCommand => new Command(async () => await OnSaveOrder());

    public override void Init(object initData)
    {
        base.Init(initData);
        // Any initData that is not a SchoolService, including null, gives an empty SchoolService.
        SchoolService = (initData as SchoolService) ?? new SchoolService();
    }

    public async Task OnSaveOrder()
    {
        using (new BusyHelper(this, ResourceStrings.View_Loading))
        {
            var saveModel = new SchoolServiceSaveOrderOptionsModel
            {
                PupilID = SchoolService.PupilID,
                SchoolServiceID = SchoolService.ID,
                SchoolServiceOptionIDs = SchoolService.Options?.Where(x => x.IsSelected)?.Select(x => x.ID)?.ToList() ?? new List<int>()
            };

            var result = await ServiceHelper.GetService<ISchoolServiceService>().SaveOrderOptions(saveModel);
            // A null result or a false Content leaves the local service unchanged and shows no
            // message.
            if (result?.Content == true)
            {
                SchoolService.IsSelected = true;
                SchoolService.SelectedOptionIDs = saveModel.SchoolServiceOptionIDs;
                SchoolService.OptionChanged();
                ServiceHelper.GetService<SchoolApp.Base.Session.ISession>().UpdateNotificationNumbers();
            }
        }
    }
}
