/*
 * Holds one parent's id, full name, code, access flag and linked pupils, with each property
 * written through the base class's SetField.
 */
using System.Collections.Generic;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace SchoolApp.Models
{
    public class Parent : BaseEntityModel
    {
        private int _Id;
        public int Id
        {
            get => _Id;
            set => SetField(ref _Id, value);
        }

        private string _FullName;
        public string FullName
        {
            get => _FullName;
            set => SetField(ref _FullName, value);
        }

        private List<int> _PupilIds;
        public List<int> PupilIds
        {
            get => _PupilIds;
            set => SetField(ref _PupilIds, value);
        }

        /// <summary>
        /// Pupils and PupilIds are separate lists; nothing here keeps their lengths or order
        /// aligned. Changing a list's contents in place bypasses SetField, which only sees a new
        /// list.
        /// </summary>
        private List<string> _Pupils;
        public List<string> Pupils
        {
            get => _Pupils;
            set => SetField(ref _Pupils, value);
        }

        private string _Code;
        public string Code
        {
            get => _Code;
            set => SetField(ref _Code, value);
        }
        private bool _HasAccess;
        public bool HasAccess
        {
            get => _HasAccess;
            set => SetField(ref _HasAccess, value);
        }
    }
}
