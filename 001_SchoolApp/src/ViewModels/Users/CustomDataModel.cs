/*
 * View models for a user's custom data fields: each field has a name, and either a text value or a
 * file URL that its command opens. Setters go through SetField inherited from BaseEntityModel.
 */
using SchoolApp.Resx;
using SchoolApp.Shared.Models;
using System;
using System.Windows.Input;

namespace SchoolApp.ViewModels.Users;

public class CustomDataBaseModel : Base.ViewModels.BaseEntityModel
{
	private string _Name;
	public string Name
	{
		get { return _Name; }
		set { SetField(ref _Name, value); }
	}
}

public class CustomDataTextModel : CustomDataBaseModel
{
	private string _Value;
	public string Value
	{
		get { return _Value; }
		set { SetField(ref _Value, value); }
	}
}

public class CustomDataFileModel : CustomDataBaseModel
{
	private string _FileUrl;

	#region Commands

	/// <summary>
	/// Passes FileUrl as it is at the moment the command runs to RestServiceClient.OpenUrlAsync.
	/// </summary>
	public ICommand OpenUrlCommand => new Command(async () =>
	{
		await Base.RestService.RestServiceClient.OpenUrlAsync(FileUrl);
	});

	#endregion Commands

	#region Properties

	public string FileUrl
	{
		get { return _FileUrl; }
		set { SetField(ref _FileUrl, value); }
	}

	#endregion Properties
}
