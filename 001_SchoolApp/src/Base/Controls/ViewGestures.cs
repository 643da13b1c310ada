namespace SchoolApp.Base.Controls;

/// <summary>
/// Content view that raises Tap when its content is tapped, optionally with a short press
/// animation. Pages use it as an image or icon button (Tap bound through VGEventToCommandBehavior).
/// </summary>
public class ViewGestures : ContentView
{
    public enum AnimationType
    {
        atNone,
        atScaling
    }

    public event EventHandler Tap;

    public ViewGestures()
    {
        var tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += OnTapped;
        GestureRecognizers.Add(tapGestureRecognizer);
    }

    public AnimationType AnimationEffect { get; set; } = AnimationType.atNone;

    /// <summary>
    /// Length of the whole press animation in milliseconds.
    /// </summary>
    public int AnimationSpeed { get; set; } = 100;

    /// <summary>
    /// Change of scale during the press in percent: -5 shrinks the view to 95% and back.
    /// </summary>
    public int AnimationScale { get; set; }

    private void OnTapped(object sender, TappedEventArgs e)
    {
        // Tap is raised first, so the action does not wait for the animation.
        Tap?.Invoke(this, EventArgs.Empty);

        if (AnimationEffect == AnimationType.atScaling)
            Animate();
    }

    private async void Animate()
    {
        var scale = Scale;
        var half = (uint)Math.Max(AnimationSpeed / 2, 1);
        await this.ScaleTo(scale * (100 + AnimationScale) / 100.0, half);
        await this.ScaleTo(scale, half);
    }
}
