/*
 * Pairs a name with an optional count; Count is nullable, so a missing count stays null instead of
 * zero.
 */
namespace SchoolApp.Models
{
    public class MenuGroupValue : Base.ViewModels.BaseEntityModel
    {
        private string _Name;
        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }

        private int? _Count;
        public int? Count { get { return _Count; } set { SetField(ref _Count, value); } }

    }
}
