/*
 * Shows a person's name and avatar taken from the first entry of a bound Avatar list. When that
 * list changes, a property callback fills FullName and IsAvatarVisible and, if the avatar has a
 * full-size photo URL, attaches a tap recognizer that runs AvatarTapCommand. That command opens an
 * image viewer popup for the photo.
 */
using SchoolApp.Base.Popups;
using SchoolApp.Models;
using SchoolApp.Shared.Helpers;
using System.Windows.Input;

namespace SchoolApp.Base.Controls.PersonView;

public partial class PersonView
{
    public static BindableProperty AvatarProperty = BindableProperty.Create("Avatar", typeof(List<Avatar>), typeof(PersonView), null, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
    {
        var view = (PersonView)bindable;
        // A null or empty list clears the name and hides the avatar; otherwise only the first
        // entry is used.
        if ((((List<Avatar>)newValue)?.Any() ?? false))
        {
            var avatar = ((List<Avatar>)newValue).First();
            view.FullName = avatar.PersonName;
            view.IsAvatarVisible = !avatar.HideAvatar;

            // The check keeps at most one tap recognizer on avatarView across repeated Avatar
            // changes.
            if (avatar.FullsizePhotoURL != null && !view.avatarView.GestureRecognizers.Any())
            {
                view.avatarView.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = view.AvatarTapCommand,
                });
            }
        }
        else
        {
            view.FullName = "";
            view.IsAvatarVisible = false;
        }
    });

    public static BindableProperty FullNameProperty = BindableProperty.Create("FullName", typeof(string), typeof(PersonView), null, BindingMode.OneWay, null);
    public static BindableProperty IsAvatarVisibleProperty = BindableProperty.Create("IsAvatarVisible", typeof(bool), typeof(PersonView), null, BindingMode.OneWay, null);
    public static BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(int), typeof(PersonView), 16, BindingMode.TwoWay, null);
    
    public PersonView()
    {
        InitializeComponent();
        // Pointing the child views' binding context at this control lets their bindings resolve
        // against its properties.
        avatarView.BindingContext = this;
        label.BindingContext = this;
    }

    public List<Avatar> Avatar
    {
        get => (List<Avatar>)GetValue(AvatarProperty);
        set => SetValue(AvatarProperty, value);
    }

    public string FullName
    {
        get => (string)GetValue(FullNameProperty);
        set => SetValue(FullNameProperty, value);
    }

    public bool IsAvatarVisible
    {
        get => (bool)GetValue(IsAvatarVisibleProperty);
        set => SetValue(IsAvatarVisibleProperty, value);
    }

    public int FontSize
    {
        get => (int)GetValue(FontSizeProperty);
        set => SetValue(FontSizeProperty, value);
    }

    public ICommand AvatarTapCommand
    {
        get => new Command(async () =>
        {
            // The URL is read when the avatar is tapped, so it reflects the current list. The
            // viewer gets a one-item list and starts at index 0.
            if (Avatar?.FirstOrDefault()?.FullsizePhotoURL is string path)
            {
                await PopupPageNavigation.NavigateAsync<ImageViewerPopupPage>(
                    new ImageViewerPopupPage(new ImageViewerViewModel([new FileStorageModel { StorageURL = path }], 0)));
            }
        });
    }
}
