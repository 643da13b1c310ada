/*
 * Describes a book shown as a tile: title, author, description, edition, year, page count, cover,
 * files and the discipline and grade IDs it belongs to. The tile size is computed once, when the
 * object is built.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using SchoolApp.Base.ViewModels;

namespace SchoolApp.Models
{
    public class SchoolBook : BaseEntityModel
    {
        /// <summary>
        /// A public field rather than a property, so it is not routed through SetField.
        /// </summary>
        public int ID;

        public SchoolBook()
        {
            // Only enough space for 3 images per row
            ItemHeight = App.ScreenWidth / 3;
            // Width is two thirds of the height, which gives a portrait tile; for example, a
            // ScreenWidth of 360 gives ItemHeight 120 and ItemWidth 80. App.ScreenWidth is read
            // only here, so a later change of screen width does not resize books that already
            // exist.
            ItemWidth = ItemHeight / 1.5;
        }

        #region Properties

        public double ItemHeight { get { return _ItemHeight; } set { SetField(ref _ItemHeight, value); } }
        double _ItemHeight;

        public double ItemWidth { get { return _ItemWidth; } set { SetField(ref _ItemWidth, value); } }
        double _ItemWidth;


        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }
        string _Name;

        public string Author { get { return _Author; } set { SetField(ref _Author, value); } }
        string _Author;

        public string Description { get { return _Description; } set { SetField(ref _Description, value); } }
        string _Description;

        public string Edition { get { return _Edition; } set { SetField(ref _Edition, value); } }
        string _Edition;

        public string Year { get { return _Year; } set { SetField(ref _Year, value); } }
        string _Year;

        public int? PagesNumber{ get { return _PagesNumber; } set { SetField(ref _PagesNumber, value); } }
        int? _PagesNumber;

        public ExtendedFileStorageModel Cover { get { return _Cover; } set { SetField(ref _Cover, value); } }
        ExtendedFileStorageModel _Cover;

        public ObservableCollection<ExtendedFileStorageModel> Files { get { return _Files; } set { SetField(ref _Files, value); } }
        ObservableCollection<ExtendedFileStorageModel> _Files;

        public List<int> DisciplineIDs { get; set; }
        public List<int> GradeIDs { get; set; }
        #endregion
    }
}
