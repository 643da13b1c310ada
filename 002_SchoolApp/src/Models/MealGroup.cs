/*
 * Meal group with an Id and a Name; BaseEntityModel.Validate fails with a message naming the field
 * when Name is null or empty.
 */
using SchoolApp.Base.ViewModels;


namespace SchoolApp.Models
{
	public class MealGroup : BaseEntityModel
	{
		
		#region Properties
		
		private int _Id;
		public int Id
		{
			get { return _Id; }
			set { SetField(ref _Id, value); }
		}
		
		private string _Name;
		[Validation(ValidationType.NotEmpty, "Назва")]
		public string Name
		{
			get { return _Name; }
			set { SetField(ref _Name, value); }
		}


		#endregion Properties
		
	}
}
