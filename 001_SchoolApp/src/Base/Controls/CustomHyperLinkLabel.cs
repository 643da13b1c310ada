/*
 * A Label with an extra two-way bindable IsHtml flag, false by default; this class only stores the
 * flag.
 */
using Microsoft.Maui.Controls;

namespace SchoolApp.Base.Controls;

public class CustomHyperLinkLabel : Label
{
    public static BindableProperty IsHtmlProperty = BindableProperty.Create(
        "IsHtml",
        typeof(bool),
        typeof(CustomHyperLinkLabel),
        false,
        defaultBindingMode: BindingMode.TwoWay);

    public bool IsHtml
    {
        get => (bool)GetValue(IsHtmlProperty);
        set => SetValue(IsHtmlProperty, value);
    }
}
