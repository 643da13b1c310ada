/*
 * Sets up the news page with a NewsVm binding context, header image and title, and a rotator
 * Loaded handler.
 */
using SchoolApp.Base.Effects;
using SchoolApp.Repositories;
using SchoolApp.Resx;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Rotator;

namespace SchoolApp.Pages.News;

public partial class NewsPage
{
	public NewsPage()
	{
        BindingContext = new NewsVm();

        InitializeComponent();

        PageHeaderImageSource = AppIcons.ToolBarImg;
        PageHeader = ResourceStrings.Page_News;

        // Must follow InitializeComponent, which creates the rotator field from the XAML.
        rotator.Loaded += OnRotatorLoaded;

    }
}
