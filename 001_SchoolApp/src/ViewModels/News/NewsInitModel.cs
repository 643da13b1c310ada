/*
 * Carries the news filter a caller wants the news list to open with.
 */
using SchoolApp.Base.Page;
using SchoolApp.Models;
using Syncfusion.Maui.Popup;

namespace SchoolApp.ViewModels.News;

public class NewsInitModel
{
    public SchoolNewsFilterType SchoolNewsFilterType { get; set; }
}
