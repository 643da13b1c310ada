/*
 * Represents one course in a list and opens that course's page when its command runs. The
 * constructor builds a per-instance lock and OpenCommand, and OnOpen runs the navigation to
 * ParentCoursePage inside that lock, passing the current ID and Name.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using SchoolApp.Base.Locks;
using SchoolApp.Base.ViewModels;
using SchoolApp.Pages.Course;
using SchoolApp.Base.Page;

namespace SchoolApp.Models
{
    public class ParentCourse : BaseEntityModel
    {
        readonly PreventMultipleOpenLock _PreventMultipleOpenLock;
        public ParentCourse()
        {
            _PreventMultipleOpenLock = new PreventMultipleOpenLock();
            // Command takes an Action, so this async lambda is async void: Execute returns at the
            // first await and the caller cannot await the navigation.
            OpenCommand = new Command(async () => await OnOpen());
        }

        /// <summary>
        /// A plain auto-property, unlike Name and Description, so it does not go through SetField.
        /// </summary>
        public int ID { get; set; }

        private string _Name;
        public string Name
        {
            get => _Name;
            set => SetField(ref _Name, value);
        }

        private string _Description;
        public string Description
        {
            get => _Description;
            set => SetField(ref _Description, value);
        }

        private ICommand _OpenCommand;
        public ICommand OpenCommand
        {
            get => _OpenCommand;
            set => SetField(ref _OpenCommand, value);
        }

        public async Task OnOpen()
        {
            await _PreventMultipleOpenLock.Execute(async () =>
            {
                await PageNavigation.NavigateAsync(new ParentCoursePage(ID, Name));
            });
        }
    }
}
