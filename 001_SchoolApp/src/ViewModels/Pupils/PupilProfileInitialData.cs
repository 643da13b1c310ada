/*
 * Carries the selected pupil and the photo-edit permission into PupilProfileViewModel.Init.
 */
using SchoolApp.Models;

namespace SchoolApp.ViewModels.Pupils;

public class PupilProfileInitialData
{
    public Pupil Pupil { get; set; }
    public bool IsPhotoEditable { get; set; }
}
