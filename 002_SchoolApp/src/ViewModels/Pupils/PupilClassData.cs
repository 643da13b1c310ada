/*
 * Pairs one pupil with a list of classes in a single object.
 */
using SchoolApp.Models;
using System.Collections.Generic;

namespace SchoolApp.ViewModels.Pupils
{
    public class PupilClassData
    {
        public Pupil Pupil { get; set; }
        public List<Class> Classes { get; set; }
    }
}
