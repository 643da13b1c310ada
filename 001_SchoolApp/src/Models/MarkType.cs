/*
 * Defines a kind of mark: its name, color string, default flag and type, the values it allows, and
 * the last date its marks can be edited. It also lists the class and discipline IDs it applies to
 * and a row count for display. Each property raises change notification through SetField.
 */
using System;
using System.Collections.Generic;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class MarkType : Base.ViewModels.BaseEntityModel
    {
        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { SetField(ref _ID, value); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { SetField(ref _Name, value); }
        }

        /// <summary>
        /// A string, like the library colors, not a MAUI Color.
        /// </summary>
        private string _Color;
        public string Color
        {
            get { return _Color; }
            set { SetField(ref _Color, value); }
        }

        private bool _IsDefault;
        public bool IsDefault
        {
            get { return _IsDefault; }
            set { SetField(ref _IsDefault, value); }
        }

        /// <summary>
        /// The property is named Type, so inside this class Type refers to it rather than
        /// System.Type.
        /// </summary>
        private MarkTypeType _Type;
        public MarkTypeType Type
        {
            get { return _Type; }
            set { SetField(ref _Type, value); }
        }

        /// <summary>
        /// The allowed values, each with its own Order; this class does not sort them.
        /// </summary>
        private List<MarkTypeValue> _Values;
        public List<MarkTypeValue> Values
        {
            get { return _Values; }
            set { SetField(ref _Values, value); }
        }

        /// <summary>
        /// Nullable, so a mark type may carry no editing cutoff date.
        /// </summary>
        private DateTime? _LastEditableDate;
        public DateTime? LastEditableDate
        {
            get { return _LastEditableDate; }
            set { SetField(ref _LastEditableDate, value); }
        }

        /// <summary>
        /// ClassIDs and DisciplineIDs may be null or empty, and this class treats neither case
        /// specially.
        /// </summary>
        private List<int> _ClassIDs;
        public List<int> ClassIDs
        {
            get { return _ClassIDs; }
            set { SetField(ref _ClassIDs, value); }
        }

        private List<int> _DisciplineIDs;
        public List<int> DisciplineIDs
        {
            get { return _DisciplineIDs; }
            set { SetField(ref _DisciplineIDs, value); }
        }

        /// <summary>
        /// Reads 0 until set.
        /// </summary>
        private int _ViewRowsNumber;
        public int ViewRowsNumber
        {
            get { return _ViewRowsNumber; }
            set { SetField(ref _ViewRowsNumber, value); }
        }
    }
}
