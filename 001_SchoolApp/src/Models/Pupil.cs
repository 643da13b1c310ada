/*
 * Holds a pupil's record: identity, optional birthday and class id, linked parents, custom name
 * and value pairs, documents, photo, avatars and a payment flag. PupilCustomData turns the exact
 * strings "True" and "False" into localized yes and no text when it is built. PupilDocument
 * exposes a command that opens its Url through RestServiceClient.OpenFileAsync. Most properties go
 * through SetField; PersonCode and PupilDocument.Url are plain auto-properties.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SchoolApp.Base.Page;
using SchoolApp.Base.RestService;
using SchoolApp.Base.ViewModels;
using Microsoft.Maui.Graphics;
using SchoolApp.Shared.Helpers;
using Microsoft.Maui.Controls;

namespace SchoolApp.Models
{
    public class Pupil : BaseEntityModel
    {
        public string PersonCode { get; set; }

        /// <summary>
        /// Only Documents starts as an empty list; ParentIds, Parents, CustomData and Avatar stay
        /// null until assigned.
        /// </summary>
        public Pupil()
        {
            Documents = new List<PupilDocument>();
        }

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

        /// <summary>
        /// Birthday and ClassId are nullable, so a pupil with no known birthday or no class holds
        /// null rather than a default value.
        /// </summary>
        private DateTime? _Birthday;
        public DateTime? Birthday
        {
            get => _Birthday;
            set => SetField(ref _Birthday, value);
        }

        private int? _ClassId;
        public int? ClassId
        {
            get => _ClassId;
            set => SetField(ref _ClassId, value);
        }

        private Class _Class;
        public Class Class
        {
            get => _Class;
            set => SetField(ref _Class, value);
        }

        private List<int> _ParentIds;
        public List<int> ParentIds
        {
            get => _ParentIds;
            set => SetField(ref _ParentIds, value);
        }

        private List<Parent> _Parents;
        public List<Parent> Parents
        {
            get => _Parents;
            set => SetField(ref _Parents, value);
        }

        private List<PupilCustomData> _CustomData;
        public List<PupilCustomData> CustomData
        {
            get => _CustomData;
            set => SetField(ref _CustomData, value);
        }

        private List<PupilDocument> _Documents;
        public List<PupilDocument> Documents
        {
            get => _Documents;
            set => SetField(ref _Documents, value);
        }

        private FileStorageModel _Photo;
        public FileStorageModel Photo
        {
            get { return _Photo; }
            set { SetField(ref _Photo, value); }
        }

        private List<Avatar> _Avatar;
        public List<Avatar> Avatar
        {
            get { return _Avatar; }
            set { SetField(ref _Avatar, value); }
        }
        private bool _RequirePayment;
        public bool RequirePayment
        {
            get { return _RequirePayment; }
            set { SetField(ref _RequirePayment, value); }
        }
    }

    public class PupilCustomData : BaseEntityModel
    {
        public PupilCustomData()
        {
        }
        /// <summary>
        /// Maps the raw value when it is built, for example ("Bus pass", "True") gives Value =
        /// ResourceStrings.Yes, ("Bus pass", "False") gives ResourceStrings.No, and ("Grade", "5")
        /// keeps "5".
        /// </summary>
        public PupilCustomData(string name, string value)
        {
            Name = name;
            // The comparison is exact and case-sensitive, so "true" or "TRUE" is stored unchanged,
            // and a null value stays null.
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

        private string _Name;
        public string Name
        {
            get => _Name;
            set => SetField(ref _Name, value);
        }

        private string _Value;
        public string Value
        {
            get => _Value;
            set => SetField(ref _Value, value);
        }
    }

    public class PupilDocument : BaseEntityModel
    {
        private string _Name;
        public string Name
        {
            get => _Name;
            set => SetField(ref _Name, value);
        }
        public string Url { get; set; }
        /// <summary>
        /// A new Command is built on every read, so each binding or caller gets a separate
        /// instance.
        /// </summary>
        public ICommand DownloadCommand
        {
            get
            {
                return new Command(OnShowFile);
            }
        }
        /// <summary>
        /// async void because Command takes an Action; Execute returns at the first await and
        /// cannot see whether opening the file succeeded.
        /// </summary>
        private async void OnShowFile()
        {
            await RestServiceClient.OpenFileAsync(Url);
        }
    }
}
