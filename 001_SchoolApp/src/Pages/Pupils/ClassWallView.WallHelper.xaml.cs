/*
 * Adds a public parameterless constructor to WallItemState, a nested type inside ClassWallView's
 * private WallHelper.
 */
using FFImageLoading.Maui;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
#pragma warning disable XFO001

using static Microsoft.Maui.Controls.StackLayout;

namespace SchoolApp.Pages.Pupils
{
    public partial class ClassWallView : SchoolApp.Base.Page.BaseHeaderView
    {
        private sealed partial class WallHelper
        {
            internal sealed partial class WallItemState
            {
                /// <summary>
                /// Declaring it explicitly keeps a parameterless constructor available even if the
                /// class gains another constructor.
                /// </summary>
                public WallItemState() { }
            }
        }
    }
}
