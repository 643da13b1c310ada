/*
 * Carries the menu entries to save, with the date as text.
 */
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MenuEditSaveModel
    {
        public List<MenuEditModel> Models { get; set; }
        public string DateString { get; set; }
    }
}
