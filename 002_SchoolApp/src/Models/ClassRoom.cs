/*
 * Names a classroom by Id and Name; only Name is validated, with the NotEmpty type, and both go
 * through the inherited SetField.
 */
using SchoolApp.Base.ViewModels;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class ClassRoom : BaseEntityModel
    {
        private int _Id;
        public int Id { get { return _Id; } set { SetField(ref _Id, value); } }


        private string _Name;
        [Validation(Base.ViewModels.ValidationType.NotEmpty, "Ім'я")]
        public string Name { get { return _Name; } set { SetField(ref _Name, value); } }
    }
}
