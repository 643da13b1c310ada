/*
 * Builds the avatar entries a view shows for a person or a group. An avatar is made either from
 * explicit name and photo values or from a message group's users, keeping at most three and
 * tinting each from the app's resource colors. Each property raises change notification through
 * the base model's SetField. The constructor keeps either the photo URL or the full name, never
 * both.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.Shared.Models;

namespace SchoolApp.Models
{
    public class Avatar : Base.ViewModels.BaseEntityModel
    {
        private string _FullName;
        public string FullName
        {
            get { return _FullName; }
            set { SetField(ref _FullName, value); }
        }

        private string _PhotoURL;
        public string PhotoURL
        {
            get { return _PhotoURL; }
            set { SetField(ref _PhotoURL, value); }
        }

        private Color _Color;
        public Color Color
        {
            get { return _Color; }
            set { SetField(ref _Color, value); }
        }

        private string _FullsizePhotoURL;
        public string FullsizePhotoURL
        {
            get { return _FullsizePhotoURL; }
            set { SetField(ref _FullsizePhotoURL, value); }
        }

        private bool _HideAvatar;
        public bool HideAvatar
        {
            get { return _HideAvatar; }
            set { SetField(ref _HideAvatar, value); }
        }

        public string PersonName { get; set; }

        /// <summary>
        /// With a photo URL, FullName stays null. For example, ("Ann Lee", "a.png", "b.png") gives
        /// PhotoURL "a.png" and FullName null, yet PersonName is still "Ann Lee" because it falls
        /// back to fullName.
        /// </summary>
        protected Avatar(string fullName, string photoURL, string fullsizePhotoUrl, string personName = null)
        {
            if (photoURL != null) {
                PhotoURL = photoURL;
            }
            else {
                FullName = fullName;
            }
            // Every avatar starts white; the group overload then overwrites the first three
            // positions.
            Color = Colors.White;
            FullsizePhotoURL = fullsizePhotoUrl;
            PersonName = personName ?? fullName;
        }

        /// <summary>
        /// Wraps one avatar in a list so single and group callers receive the same shape.
        /// </summary>
        public static List<Avatar> GetAvatar(string fullName, string photoURL, string fullsizePhotoUrl, string personName = null)
        {
            return new List<Avatar> { new Avatar(fullName, photoURL, fullsizePhotoUrl, personName) };
        }

        public static List<Avatar> GetAvatar(List<MessageGroupUserModel> users)
        {
            // The default string comparer ranks null below any string, so descending order puts
            // users with a photo first and those without last. Ties are ordered by name, only the
            // first three are kept, and the photo URL doubles as the full-size URL.
            List<Avatar>? avatar = users.OrderByDescending(x => x.PhotoURL).
                ThenBy(x => x.FullName).
                Select(x => new Avatar(x.FullName, x.PhotoURL, x.PhotoURL)).
                Take(3).
                ToList();

            // Each color comes from Application.Current.Resources by key and is cast to Color, so
            // the key must exist there and hold a Color.
            if (avatar.Count > 0)
                avatar[0].Color = (Color)Application.Current.Resources["Primary25Color"];

            if (avatar.Count > 1)
                avatar[1].Color = (Color)Application.Current.Resources["Primary400Color"];

            if (avatar.Count > 2)
                avatar[2].Color = (Color)Application.Current.Resources["Neutral25Color"];

            return avatar;
        }

        /// <summary>
        /// PersonName is not passed, so the copy's PersonName becomes its FullName, which is null
        /// when a photo is set. HideAvatar is not carried over; Color is.
        /// </summary>
        public Avatar Copy()
        {
            return new Avatar(FullName, PhotoURL, FullsizePhotoURL)
            {
                Color = Color
            };
        }
    }

    public static class AvatarExtensions
    {
        /// <summary>
        /// Sets HideAvatar on every item of the given list in place and returns that same list for
        /// chaining.
        /// </summary>
        public static List<Avatar> HidePhoto(this List<Avatar> avatar)
        {
            avatar.ForEach(x => x.HideAvatar = true);
            return avatar;
        }
    }
}
