/*
 * Starts photo selection or capture and hands the result to an async callback instead of returning
 * it: selection gives a list, capture a single PhotoModel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using SchoolApp.Base.ViewModels;

namespace SchoolApp.Base.MediaHandlers.Photo
{
    public interface IPhotoHandler
    {
        Task SelectPhoto(BasePageModel page, Func<List<PhotoModel>, Task> action, bool multiple = true);
        Task SelectPhoto(Func<List<PhotoModel>, Task> action, bool multiple = true);
        Task TakePhoto(BasePageModel page, Func<PhotoModel, Task> action);
        Task TakePhoto(Func<PhotoModel, Task> action);
    }
}
