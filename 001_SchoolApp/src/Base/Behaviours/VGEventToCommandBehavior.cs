namespace SchoolApp.Base.Behaviours;

/// <summary>
/// The EventToCommandBehavior the pages attach to a ViewGestures (EventName "Tap"): runs the
/// command when the view is tapped.
/// </summary>
public class VGEventToCommandBehavior : EventToCommandBehavior
{
}
