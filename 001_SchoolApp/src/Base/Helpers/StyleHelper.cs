/*
 * Pushes a style model into the application-wide resource dictionary and rewrites setters of named
 * button styles in place, so that later lookups of those resources and styles pick up the new
 * colors, fonts, text casing and corner radius. ApplyStyle writes the color resources first. It
 * then reads Primary400Color and ElementColorOnPrimary back out of the resources to recolor the
 * button styles and their "True" triggers, so both keys must exist by then, whether from the model
 * or already defined. The remaining helpers check for a small screen and pick readable text or
 * border colors from a background's luminance.
 */
using SchoolApp.Base.Controls.Buttons;
using SchoolApp.Shared.Models.App;

namespace SchoolApp.Base.Helpers;

public static class StyleHelper
{
    /// <summary>
    /// Pixel limits that are compared against the main display's reported width and height.
    /// </summary>
    private const int smallWightResolution = 768;
    private const int smallHeightResolution = 1280;

    public static bool IsSmallDevice()
    {
        var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
        var width = mainDisplayInfo.Width;
        var height = mainDisplayInfo.Height;

        // A display is small if either dimension is at or below its limit; for example, 1080 by
        // 1280 counts as small because its height equals 1280.
        return width <= smallWightResolution || height <= smallHeightResolution;
    }
    
    public static void ApplyStyle(AppStyleModel model)
    {
        if (model != null)
        {
            if (model?.AppColorModel != null)
            {
                if (model.AppColorModel.PageBackgroundColor != null)
                {
                    // Each color key is overwritten only when the model supplies a value, so a
                    // null entry keeps whatever resource is already defined.
                    Application.Current.Resources["PageBackgroundColor"] = Color.FromArgb(model.AppColorModel.PageBackgroundColor);
                }

                if (model.AppColorModel.MainPageBackgroundColor != null)
                {
                    Application.Current.Resources["MainPageBackgroundColor"] = Color.FromHex(model.AppColorModel.MainPageBackgroundColor);
                }

                if (model.AppColorModel.ElementColorOnPrimary != null)
                {
                    Application.Current.Resources["ElementColorOnPrimary"] = Color.FromArgb(model.AppColorModel.ElementColorOnPrimary);
                }

                if (model.AppColorModel.ElementColorOnTopBar != null)
                {
                    Application.Current.Resources["ElementColorOnTopBar"] = Color.FromArgb(model.AppColorModel.ElementColorOnTopBar);
                }

                if (model.AppColorModel.WidgetButtonTextColor != null)
                {
                    Application.Current.Resources["WidgetButtonTextColor"] = Color.FromArgb(model.AppColorModel.WidgetButtonTextColor);
                }

                if (model.AppColorModel.WidgetButtonIconColor != null)
                {
                    Application.Current.Resources["WidgetButtonIconColor"] = Color.FromArgb(model.AppColorModel.WidgetButtonIconColor);
                }


                if (model.AppColorModel.PrimaryColor != null)
                {
                    Application.Current.Resources["PrimaryColor"] = Color.FromArgb(model.AppColorModel.PrimaryColor);
                }

                if (model.AppColorModel.PrimaryColorShades != null)
                {
                    foreach (var item in model.AppColorModel.PrimaryColorShades)
                    {
                        // Builds keys from the shade key, so a shade keyed 400 becomes
                        // Primary400Color, which the button recoloring below reads back.
                        Application.Current.Resources[$"Primary{item.Key}Color"] = Color.FromArgb(item.Value.ToString());
                    }
                }
            }

            // The box border is shown only for the flat app style.
            Application.Current.Resources["IsBoxBorderVisible"] = model.AppStyleType == AppStyleType.Flat;
            // Only Uppercase survives the mapping; every other header transform type becomes None.
            TextTransform appStyleTextTransform = ToTextTransform(model.HeaderFontTextTransformType);
            ApplyTextTransformStyle("TextButtonStyle", appStyleTextTransform);
            ApplyTextTransformStyle("IconTextButtonStyle", appStyleTextTransform);

            ApplyButtonStyle("TextButtonStyle", model.ButtonTextFontType);
            ApplyButtonStyle("IconTextButtonStyle", model.ButtonTextFontType);

            // These direct casts run after the color writes so they see the new values; they throw
            // if either key is missing or does not hold a Color.
            ApplyColorStyle("TextButtonStyle", "BackgroundColor", (Color)Application.Current.Resources["Primary400Color"]);
            ApplyColorStyle("TextButtonStyle", "TextColor", (Color)Application.Current.Resources["ElementColorOnPrimary"]);
            ApplyColorStyle("GeneralButton", "BackgroundColor", (Color)Application.Current.Resources["Primary400Color"]);
            ApplyColorStyle("GeneralButton", "TextColor", (Color)Application.Current.Resources["ElementColorOnPrimary"]);
            // Only TextButtonStyle gets its triggers recolored; the other two button styles keep
            // their trigger setters unchanged.
            ApplyButtonTriggers("TextButtonStyle");

            // When this is false, the existing corner radii are left as they are and are not
            // reset.
            if (model?.HasRoundButtons == true)
            {
                ApplyStyleValue("TextButtonStyle", "CornerRadius", 100);
                ApplyStyleValue("IconTextButtonStyle", "CornerRadius", 100);
                ApplyStyleValue("GeneralButton", "CornerRadius", 100);
            }
        }
    }

    /// <summary>
    /// Only the FontFamily setter is touched; HeaderFont selects the bold family and every other font
    /// type falls back to medium.
    /// </summary>
    private static void ApplyButtonStyle(string buttonStyleName, ButtonTextFontType fontType)
    {
        // The `as` cast yields null for a missing key or a non-Style value, so those cases are
        // skipped without error.
        Style buttonStyle = Application.Current.Resources[buttonStyleName] as Style;
        if (buttonStyle != null)
        {
            foreach (Setter setter in buttonStyle.Setters)
            {
                if (setter.Property.PropertyName == "FontFamily")
                {
                    setter.Value = fontType == ButtonTextFontType.HeaderFont ? "BoldFontFamily" : "MediumFontFamily";
                }
            }
        }
    }

    private static void ApplyButtonTriggers(string buttonStyleName)
    {
        if (Application.Current.Resources[buttonStyleName] is Style buttonStyle)
        {
            foreach (var triggerBase in buttonStyle.Triggers)
            {
                // Only plain Trigger instances whose value reads as "True" are changed, such as a
                // trigger on a boolean property being true; other trigger kinds are left
                // untouched.
                if (triggerBase is Trigger trigger && trigger.Value.ToString() == "True")
                {
                    foreach (var setter in trigger.Setters)
                    {
                        if (setter.Property.PropertyName == BaseButton.TextColorProperty.PropertyName)
                        {
                            setter.Value = (Color)Application.Current.Resources["ElementColorOnPrimary"];
                        }

                        if (setter.Property.PropertyName == BaseButton.BackgroundColorProperty.PropertyName)
                        {
                            setter.Value = (Color)Application.Current.Resources["Primary400Color"];
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Like the other setter helpers, this matches by property name and only replaces an existing
    /// setter's value; a style without such a setter is left unchanged and gains none.
    /// </summary>
    private static void ApplyTextTransformStyle(string styleName, TextTransform textTransformType)
    {
        if (Application.Current.Resources[styleName] is Style labelStyle)
        {
            foreach (Setter setter in labelStyle.Setters)
            {
                if (setter.Property.PropertyName == "TextTransform")
                {
                    setter.Value = textTransformType;
                }
            }
        }
    }

    private static void ApplyColorStyle(string styleName, string propertyName, Color color)
    {
        if (Application.Current.Resources[styleName] is Style style)
        {
            foreach (Setter setter in style.Setters)
            {
                if (setter.Property.PropertyName == propertyName)
                {
                    setter.Value = color;
                }
            }
        }
    }


    /// <summary>
    /// The value is stored as given, so it must already be of the type the target property expects.
    /// </summary>
    private static void ApplyStyleValue(string styleName, string propertyName, object value)
    {
        if (Application.Current.Resources[styleName] is Style style)
        {
            foreach (Setter setter in style.Setters)
            {
                if (setter.Property.PropertyName == propertyName)
                {
                    setter.Value = value;
                }
            }
        }
    }

    /// <summary>
    /// For example, pure yellow (255,255,0) gives 76.245 + 149.685, which is 225 after truncation;
    /// that is above 150, so the text uses Neutral900Color. Pure blue gives 29, so the text is
    /// White.
    /// </summary>
    public static Color IdealTextColorOnBackground(Color backgroundColor)
    {
        var colorDelta = GetColorDelta(backgroundColor);
        var colorDeltaThreshold = 150;

        if (colorDelta <= colorDeltaThreshold)
        {
            return Colors.White;
        }
        else
        {
            return (Color)Application.Current.Resources["Neutral900Color"];
        }
    }

    private static Color IdealTextColor(int colorDelta)
    {
        var colorDeltaThreshold = 150;

        if (colorDelta <= colorDeltaThreshold)
        {
            return Colors.White;
        }
        else
        {
            return Colors.Black;
        }
    }

    /// <summary>
    /// Only very light backgrounds get a visible border; white scores 255 and gets the dark border,
    /// while a grey of 200 scores 200 and gets Transparent.
    /// </summary>
    private static Color IdealBorderColor(int colorDelta)
    {
        var colorDeltaThreshold = 240;

        if (colorDelta <= colorDeltaThreshold)
        {
            return Colors.Transparent;
        }
        else
        {
            return Color.FromArgb("#272935");
        }
    }

    public static int GetColorDelta(Color color)
    {
        // MAUI color channels range from 0 to 1, so each is scaled to 0–255 and weighted with the
        // Rec. 601 luma coefficients. Because the weights sum to 1, the result stays between 0 and
        // 255, and the int cast truncates the fraction.
        return (int)(color.Red * 255 * 0.299 + color.Green * 255 * 0.587 + color.Blue * 255 * 0.114);
    }
    
    private static TextTransform ToTextTransform(TextTransformType transformType)
    {
        return transformType switch
        {
            TextTransformType.Uppercase => TextTransform.Uppercase,
            _ => TextTransform.None
        };
    }
}
