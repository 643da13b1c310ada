/*
 * Gives a page a settable Action slot named for its disappearing.
 */
using System;

namespace SchoolApp.Base.Page
{
    public interface INavigatePage
    {
        Action DisappearingAction { get; set; }
    }
}
