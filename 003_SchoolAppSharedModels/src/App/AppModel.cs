/*
 * Rewrites the page configuration of an app in place. One method swaps the whole configuration
 * object of pages whose configuration has a given exact type. The other retargets button cells
 * inside widget pages from one page type to another. Both walk AppPages only and leave
 * ToolbarPages as it is.
 */
using SchoolApp.Shared.Models.App.Page;
using System.Collections.Generic;
using System.Linq;
using System;

namespace SchoolApp.Shared.Models.App
{
    public class AppModel
    {
        public List<AppPageModel> AppPages { get; set; }
        public List<ToolbarPageModel> ToolbarPages { get; set; }

        /// <summary>
        /// Matches on the exact runtime type, so subclasses of typeFrom are not replaced. Every
        /// matched page receives the same 'to' instance, so a later change to it shows on all of
        /// them. AppPages and each PageConfiguration must be non-null, because GetType is called on
        /// every one.
        /// </summary>
        public void ReplacePageConfiguration(Type typeFrom, BasePageConfiguration to)
        {
            var pages = AppPages.Where(x => x.PageConfiguration.GetType() == typeFrom).ToList();
            if (pages.Any())
            {
                foreach (var page in pages)
                {
                    page.PageConfiguration = to;
                }
            }
        }
        /// <summary>
        /// Uses 'is', so subclasses of WidgetPageConfiguration and ButtonsWidget are included and
        /// null configurations are skipped. Every cell whose AppPageType equals from is set to to,
        /// across all rows of all button widgets.
        /// </summary>
        public void ReplaceWidgetConfiguration(AppPageType from, AppPageType to)
        {
            var pages = AppPages.Where(x => x.PageConfiguration is WidgetPageConfiguration).ToList();
            if (pages.Any())
            {
                foreach (var page in pages)
                {
                    var buttonsWidgets = ((WidgetPageConfiguration)page.PageConfiguration).Widgets.Where(x => x is ButtonsWidget).ToList(); ;
                    foreach (var widget in buttonsWidgets)
                    {
                        foreach (ButtonWidgetRow row in ((ButtonsWidget)widget).Rows)
                        {
                            foreach (ButtonWidgetCell cell in row.Cells)
                            {
                                if (cell.AppPageType == from)
                                {
                                    cell.AppPageType = to;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
