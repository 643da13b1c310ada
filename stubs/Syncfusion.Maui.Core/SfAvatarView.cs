// Stand-in for Syncfusion.Maui.Core's SfAvatarView: a bordered view showing the first GroupSource item's
// photo, or its initials when it has none.
using System.Collections;
using System.Reflection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.Core
{
    public enum ContentType
    {
        Default,
        Initials,
        CustomImage,
        Group,
    }

    public enum InitialsType
    {
        SingleCharacter,
        DoubleCharacter,
    }

    /// <summary>
    /// This stub never reads ContentType and always shows only the first GroupSource item, so with
    /// no GroupSource it stays empty; in Syncfusion's SfAvatarView ContentType chooses between
    /// default, initials, custom image and group content, and Group combines several items into one
    /// avatar.
    /// </summary>
    public class SfAvatarView : Border
    {
        public static readonly BindableProperty GroupSourceProperty =
            BindableProperty.Create(nameof(GroupSource), typeof(IEnumerable), typeof(SfAvatarView), null, propertyChanged: Refresh);

        public static readonly BindableProperty InitialsMemberPathProperty =
            BindableProperty.Create(nameof(InitialsMemberPath), typeof(string), typeof(SfAvatarView), null, propertyChanged: Refresh);

        public static readonly BindableProperty ImageSourceMemberPathProperty =
            BindableProperty.Create(nameof(ImageSourceMemberPath), typeof(string), typeof(SfAvatarView), null, propertyChanged: Refresh);

        public static readonly BindableProperty BackgroundColorMemberPathProperty =
            BindableProperty.Create(nameof(BackgroundColorMemberPath), typeof(string), typeof(SfAvatarView), null, propertyChanged: Refresh);

        public static readonly BindableProperty ContentTypeProperty =
            BindableProperty.Create(nameof(ContentType), typeof(ContentType), typeof(SfAvatarView), ContentType.Default, propertyChanged: Refresh);

        public static readonly BindableProperty InitialsTypeProperty =
            BindableProperty.Create(nameof(InitialsType), typeof(InitialsType), typeof(SfAvatarView), InitialsType.SingleCharacter, propertyChanged: Refresh);

        public static readonly BindableProperty InitialsColorProperty =
            BindableProperty.Create(nameof(InitialsColor), typeof(Color), typeof(SfAvatarView), null, propertyChanged: Refresh);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(SfAvatarView), 14d, propertyChanged: Refresh);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(SfAvatarView), default(CornerRadius),
                propertyChanged: (b, o, n) => ((SfAvatarView)b).StrokeShape = new RoundRectangle { CornerRadius = (CornerRadius)n });

        public IEnumerable GroupSource { get => (IEnumerable)GetValue(GroupSourceProperty); set => SetValue(GroupSourceProperty, value); }

        public string InitialsMemberPath { get => (string)GetValue(InitialsMemberPathProperty); set => SetValue(InitialsMemberPathProperty, value); }

        public string ImageSourceMemberPath { get => (string)GetValue(ImageSourceMemberPathProperty); set => SetValue(ImageSourceMemberPathProperty, value); }

        public string BackgroundColorMemberPath { get => (string)GetValue(BackgroundColorMemberPathProperty); set => SetValue(BackgroundColorMemberPathProperty, value); }

        public ContentType ContentType { get => (ContentType)GetValue(ContentTypeProperty); set => SetValue(ContentTypeProperty, value); }

        public InitialsType InitialsType { get => (InitialsType)GetValue(InitialsTypeProperty); set => SetValue(InitialsTypeProperty, value); }

        public Color InitialsColor { get => (Color)GetValue(InitialsColorProperty); set => SetValue(InitialsColorProperty, value); }

        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

        static void Refresh(BindableObject bindable, object oldValue, object newValue) => ((SfAvatarView)bindable).Refresh();

        static object Member(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
                return null;
            return item.GetType().GetProperty(path, BindingFlags.Public | BindingFlags.Instance)?.GetValue(item);
        }

        void Refresh()
        {
            var item = GroupSource?.Cast<object>().FirstOrDefault();
            if (item == null)
            {
                Content = null;
                return;
            }

            if (Member(item, BackgroundColorMemberPath) is Color color)
                BackgroundColor = color;
            else if (Member(item, BackgroundColorMemberPath) is string colorText && Color.TryParse(colorText, out var parsed))
                BackgroundColor = parsed;

            var image = Member(item, ImageSourceMemberPath);
            if (image is ImageSource source)
            {
                Content = new Image { Source = source, Aspect = Aspect.AspectFill };
                return;
            }
            if (image is string path && !string.IsNullOrWhiteSpace(path))
            {
                Content = new Image { Source = Uri.TryCreate(path, UriKind.Absolute, out var uri) ? ImageSource.FromUri(uri) : ImageSource.FromFile(path), Aspect = Aspect.AspectFill };
                return;
            }

            var words = (Member(item, InitialsMemberPath)?.ToString() ?? string.Empty)
                .Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var initials = string.Concat(words.Take(InitialsType == InitialsType.DoubleCharacter ? 2 : 1).Select(w => char.ToUpperInvariant(w[0])));
            Content = new Label
            {
                Text = initials,
                TextColor = InitialsColor,
                FontSize = FontSize,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
        }
    }
}
