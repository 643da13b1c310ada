/*
 * One option within a school service, with its selection type, text, selection and active flags, a
 * colour and a radio group key. Setting IsSelected calls back into the owner through the Action
 * given to the constructor. Setting IsActive recolours the option using the application's
 * resources.
 */
using System;
using System.ComponentModel;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Buttons;
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class SchoolServiceOption : BaseEntityModel
    {
        #region Constructor
        public SchoolServiceOption(Action optionChanged)
        {
            // The callback may be null, in which case it is skipped. Its parameterless shape
            // matches SchoolService.OptionChanged.
            _optionChanged = optionChanged;
        }
        #endregion

        #region Properties
        public int ID { get; set; }

        public SchoolServiceSelectionType SelectionType { get; set; }

        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }
        string _Name;

        public string Description { get { return _Description; } set { SetField(ref _Description, value); } }
        string _Description;

        /// <summary>
        /// The callback runs unconditionally after SetField, on every assignment, including one
        /// that repeats the current value.
        /// </summary>
        public bool IsSelected { get { return _IsSelected; } set { SetField(ref _IsSelected, value); _optionChanged?.Invoke(); } }
        bool _IsSelected;

        public bool IsActive
        {
            get
            {
                return _IsActive;
            }
            set
            {
                SetField(ref _IsActive, value);
                // The resources are looked up under the keys Primary400Color and Neutral400Color
                // and cast to Color, so Application.Current must be set when IsActive is assigned.
                Color = _IsActive ? (Color)Application.Current.Resources["Primary400Color"] : (Color)Application.Current.Resources["Neutral400Color"];
            }
        }
        bool _IsActive;

        public Color Color { get { return _Color; } set { SetField(ref _Color, value); } }
        Color _Color;

        public SfRadioGroupKey GroupKey { get { return _GroupKey; } set { SetField(ref _GroupKey, value); } }
        SfRadioGroupKey _GroupKey;
        #endregion

        #region Fields
        Action? _optionChanged;
        #endregion
    }
}
