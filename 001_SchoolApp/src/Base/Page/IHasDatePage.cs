/*
 * Marks a page that exposes a read-only Date value.
 */
using System;

namespace SchoolApp.Base.Page
{
    public interface IHasDatePage
    {
        DateTime Date { get; }
    }
}
