/*
 * A name and value pair for a teacher's custom data. The two-argument constructor turns boolean
 * text into a localized Yes or No.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Base.Helpers;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.Popups;
using Mopups.Services;
using SchoolApp.Shared.Helpers;
using System.Net.Http;
using Newtonsoft.Json;
using SchoolApp.Shared.Models;
using Microsoft.Maui.Storage;
using Syncfusion.Maui.Buttons;


namespace SchoolApp.Models
{
	public class TeacherCustomData : BaseEntityModel
	{
        #region Properties

        /// <summary>
        /// Leaves Name and Value null.
        /// </summary>
        public TeacherCustomData() 
        {
        }

        public TeacherCustomData(string name, string value)
        {
            Name = name;

            // The comparison is exact and case-sensitive: "True" becomes ResourceStrings.Yes and
            // "False" becomes ResourceStrings.No, while "true", "1" or null are stored unchanged.
            if (value == "True")
            {
                Value = Resx.ResourceStrings.Yes;
            }
            else if (value == "False")
            {
                Value = Resx.ResourceStrings.No;
            }
            else
            {
				Value = value;
            }

        }

        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }
        string _Name;

        public string Value { get { return _Value; } set { SetField(ref _Value, value); } }
        string _Value;
        #endregion
    }
}
