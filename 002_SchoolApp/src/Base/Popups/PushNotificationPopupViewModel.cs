/*
 * Holds the data a push-notification popup shows: title, body text, icon, a sequence of UICommand
 * buttons and an IsWorking flag. Every setter stores the value through SetField inherited from
 * PropertyChangedBase. The generic subclass keeps all of these members and adds a CommandParameter
 * typed as T.
 */
using System.Collections.Generic;
using SchoolApp.Base.ViewModels;
using Xamarin.Forms;

namespace SchoolApp.Base.Popups
{
    /// <summary>
    /// T has no constraint, so CommandParameter starts as default(T): null for reference types,
    /// zero or empty for value types.
    /// </summary>
    public class PushNotificationPopupViewModel<T> : PushNotificationPopupViewModel
    {
        private T _CommandParameter;
        public T CommandParameter
        {
            get
            {
                return _CommandParameter;
            }
            set
            {
                SetField(ref _CommandParameter, value);
            }
        }
    }
    public class PushNotificationPopupViewModel : PropertyChangedBase
    {
        /// <summary>
        /// Nothing in this class reads or sets IsWorking; it stays false until outside code assigns
        /// it.
        /// </summary>
        private bool _IsWorking;
        public bool IsWorking
        {
            get
            {
                return _IsWorking;
            }
            set
            {
                SetField(ref _IsWorking, value);
            }
        }

        /// <summary>
        /// Only assigning a new sequence goes through SetField; adding or removing items inside the
        /// current sequence does not pass through this setter.
        /// </summary>
        private IEnumerable<UICommand> _ActionButtons;
        public IEnumerable<UICommand> ActionButtons
        {
            get
            {
                return _ActionButtons;
            }
            set
            {
                SetField(ref _ActionButtons, value);
            }
        }
        private string _Title;
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                SetField(ref _Title, value);
            }
        }
        private string _Body;
        public string Body
        {
            get
            {
                return _Body;
            }
            set
            {
                SetField(ref _Body, value);
            }
        }

        private ImageSource _Icon;
        public ImageSource Icon
        {
            get
            {
                return _Icon;
            }
            set
            {
                SetField(ref _Icon, value);
            }
        }
    }
}
