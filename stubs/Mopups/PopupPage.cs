// Stand-in for Mopups (package Mopups): the PopupPage base class of the app's popups.
// A popup is a ContentPage shown over the current page; MopupService pushes it as a modal page.

namespace Mopups.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(Mopups.Animations.IPopupAnimation), typeof(PopupPage));

        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        /// <summary>The animation the popup asks for when it is shown and closed.</summary>
        public Mopups.Animations.IPopupAnimation Animation
        {
            get => (Mopups.Animations.IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        /// <summary>A tap on the background outside the content closes the popup when true.</summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        /// <summary>Whether the popup asks for its animation when shown and closed.</summary>
        public bool IsAnimationEnabled { get; set; } = true;

        /// <summary>Raised when the background outside the content is tapped.</summary>
        public event EventHandler BackgroundClicked;

        /// <summary>
        /// The back key leaves the popup to its service unless the popup takes it: a popup is drawn over
        /// the page, not pushed, so the back key does not pop it as it would a modal page.
        /// </summary>
        protected override bool OnBackButtonPressed() => false;

        /// <summary>Called by the host when the background outside the content is tapped.</summary>
        public async Task SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            if (OnBackgroundClicked() && CloseWhenBackgroundIsClicked)
                await Services.MopupService.Instance.RemovePageAsync(this);
        }

        /// <summary>Returns whether a background tap may close the popup.</summary>
        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;
    }
}
