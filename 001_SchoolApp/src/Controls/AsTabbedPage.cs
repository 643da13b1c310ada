
/*
 * Tab page that exposes a bindable IsHidden flag, which the navigation pages set as pages are
 * pushed and popped.
 */
namespace SchoolApp.controls
{
    public class AsTabbedPage : TabbedPage
    {
        /// <summary>
        /// Reads and writes go through IsHiddenProperty, so bindings and change notifications see
        /// every change.
        /// </summary>
        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        public AsTabbedPage()
        {

        }


        /// <summary>
        /// Defaults to false, so tabs count as visible until a push sets the flag.
        /// </summary>
        public static readonly BindableProperty IsHiddenProperty = BindableProperty.Create(propertyName: "IsHidden",
                                                                returnType: typeof(bool),
                                                                declaringType: typeof(AsTabbedPage),
                                                                defaultValue: false,
                                                                defaultBindingMode: BindingMode.OneWay);
    }

}
