/*
 * Hooks the event named by EventName on the view it is attached to, using reflection, and passes
 * each firing on to Command. OnAttachedTo stores the view, adopts its binding context and follows
 * later changes, then subscribes; OnDetachingFrom undoes those steps. Setting EventName while
 * attached moves the handler from the old event to the new one. The eventHandler field holds the
 * one delegate currently subscribed, so each RegisterEvent must be paired with a DeregisterEvent.
 */
using System.Reflection;
using System.Windows.Input;

namespace SchoolApp.Base.Behaviours;

/// <summary>
/// Runs Command when the event named by EventName fires on the view the behaviour is attached to.
/// The command gets CommandParameter when one is set (or bound), else the event's args.
/// </summary>
public class EventToCommandBehavior : Behavior<View>
{
    public static readonly BindableProperty EventNameProperty =
        BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: OnEventNameChanged);

    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

    public static readonly BindableProperty CommandParameterProperty =
        BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior), null);

    /// <summary>
    /// Null while detached. RegisterEvent and OnEventNameChanged do nothing then, so an EventName
    /// set in XAML before attaching is registered later, by OnAttachedTo.
    /// </summary>
    private View associatedObject;
    /// <summary>
    /// The delegate is kept because RemoveEventHandler can only unsubscribe the same delegate
    /// instance that was added.
    /// </summary>
    private Delegate eventHandler;

    public string EventName
    {
        get => (string)GetValue(EventNameProperty);
        set => SetValue(EventNameProperty, value);
    }

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public object CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    protected override void OnAttachedTo(View bindable)
    {
        base.OnAttachedTo(bindable);
        associatedObject = bindable;

        // A behaviour does not inherit the view's binding context, so it follows the view's own:
        // Command and CommandParameter bindings then resolve against the row or page item.
        BindingContext = bindable.BindingContext;
        bindable.BindingContextChanged += OnBindingContextChanged;

        RegisterEvent(EventName);
    }

    protected override void OnDetachingFrom(View bindable)
    {
        DeregisterEvent(EventName);
        // DeregisterEvent runs before associatedObject is cleared because it returns early when
        // that field is null.
        bindable.BindingContextChanged -= OnBindingContextChanged;
        BindingContext = null;
        associatedObject = null;

        base.OnDetachingFrom(bindable);
    }

    private void OnBindingContextChanged(object sender, EventArgs e)
    {
        BindingContext = associatedObject?.BindingContext;
    }

    private static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var behavior = (EventToCommandBehavior)bindable;
        // Before attaching, the new name is only stored; OnAttachedTo registers it.
        if (behavior.associatedObject == null)
            return;

        behavior.DeregisterEvent((string)oldValue);
        behavior.RegisterEvent((string)newValue);
    }

    private void RegisterEvent(string name)
    {
        if (associatedObject == null || string.IsNullOrWhiteSpace(name))
            return;

        // GetRuntimeEvent also finds inherited public events. An unknown name throws when the
        // behaviour attaches, so a misspelt EventName fails at that point.
        var eventInfo = associatedObject.GetType().GetRuntimeEvent(name)
            ?? throw new ArgumentException($"EventToCommandBehavior: can't register the '{name}' event of {associatedObject.GetType().Name}.");
        // OnEvent takes (object, object), so one method can be bound to any handler type whose
        // parameters are reference types, for example EventHandler<TappedEventArgs>.
        var method = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
        eventHandler = method.CreateDelegate(eventInfo.EventHandlerType, this);
        eventInfo.AddEventHandler(associatedObject, eventHandler);
    }

    private void DeregisterEvent(string name)
    {
        if (associatedObject == null || eventHandler == null || string.IsNullOrWhiteSpace(name))
            return;

        var eventInfo = associatedObject.GetType().GetRuntimeEvent(name);
        eventInfo?.RemoveEventHandler(associatedObject, eventHandler);
        // Clearing the field makes a second DeregisterEvent call do nothing.
        eventHandler = null;
    }

    private void OnEvent(object sender, object eventArgs)
    {
        var command = Command;
        if (command == null)
            return;

        // IsSet is true once any value has been set, null included. An explicitly set null
        // parameter is therefore passed as null and is not replaced by the event args.
        var parameter = IsSet(CommandParameterProperty) ? CommandParameter : eventArgs;
        // When CanExecute returns false, the event is dropped without any notice.
        if (command.CanExecute(parameter))
            command.Execute(parameter);
    }
}
