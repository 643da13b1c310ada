// Stand-in for Syncfusion.Maui.NavigationDrawer's SfNavigationDrawer and DrawerSettings: the main ContentView
// with a drawer (header view) over it that ToggleDrawer opens and closes, raising DrawerOpened/DrawerClosed.
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.NavigationDrawer
{
    public enum Position
    {
        Left,
        Right,
        Top,
        Bottom,
    }

    public class DrawerSettings : BindableObject
    {
        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(Position), typeof(DrawerSettings), Position.Left, propertyChanged: Changed);

        public static readonly BindableProperty ContentBackgroundProperty =
            BindableProperty.Create(nameof(ContentBackground), typeof(Brush), typeof(DrawerSettings), null, propertyChanged: Changed);

        public static readonly BindableProperty DrawerHeightProperty =
            BindableProperty.Create(nameof(DrawerHeight), typeof(double), typeof(DrawerSettings), 500d, propertyChanged: Changed);

        public static readonly BindableProperty DrawerHeaderHeightProperty =
            BindableProperty.Create(nameof(DrawerHeaderHeight), typeof(double), typeof(DrawerSettings), 100d, propertyChanged: Changed);

        public static readonly BindableProperty DrawerFooterHeightProperty =
            BindableProperty.Create(nameof(DrawerFooterHeight), typeof(double), typeof(DrawerSettings), 0d, propertyChanged: Changed);

        public static readonly BindableProperty DrawerHeaderViewProperty =
            BindableProperty.Create(nameof(DrawerHeaderView), typeof(View), typeof(DrawerSettings), null, propertyChanged: Changed);

        internal event EventHandler SettingsChanged;

        public Position Position { get => (Position)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }

        public Brush ContentBackground { get => (Brush)GetValue(ContentBackgroundProperty); set => SetValue(ContentBackgroundProperty, value); }

        public double DrawerHeight { get => (double)GetValue(DrawerHeightProperty); set => SetValue(DrawerHeightProperty, value); }

        public double DrawerHeaderHeight { get => (double)GetValue(DrawerHeaderHeightProperty); set => SetValue(DrawerHeaderHeightProperty, value); }

        public double DrawerFooterHeight { get => (double)GetValue(DrawerFooterHeightProperty); set => SetValue(DrawerFooterHeightProperty, value); }

        public View DrawerHeaderView { get => (View)GetValue(DrawerHeaderViewProperty); set => SetValue(DrawerHeaderViewProperty, value); }

        static void Changed(BindableObject bindable, object oldValue, object newValue) => ((DrawerSettings)bindable).SettingsChanged?.Invoke(bindable, EventArgs.Empty);
    }

    public class SfNavigationDrawer : ContentView
    {
        public static readonly BindableProperty ContentViewProperty =
            BindableProperty.Create(nameof(ContentView), typeof(View), typeof(SfNavigationDrawer), null, propertyChanged: Arrange);

        public static readonly BindableProperty DrawerSettingsProperty =
            BindableProperty.Create(nameof(DrawerSettings), typeof(DrawerSettings), typeof(SfNavigationDrawer), null,
                propertyChanged: (b, o, n) =>
                {
                    var drawer = (SfNavigationDrawer)b;
                    if (o is DrawerSettings oldSettings)
                        oldSettings.SettingsChanged -= drawer.OnSettingsChanged;
                    if (n is DrawerSettings newSettings)
                        newSettings.SettingsChanged += drawer.OnSettingsChanged;
                    drawer.Arrange();
                });

        readonly Grid root = new Grid();
        readonly Microsoft.Maui.Controls.ContentView drawerPane = new Microsoft.Maui.Controls.ContentView { IsVisible = false };

        public event EventHandler DrawerOpened;

        public event EventHandler DrawerClosed;

        public SfNavigationDrawer()
        {
            DrawerSettings = new DrawerSettings();
            Content = root;
        }

        public View ContentView { get => (View)GetValue(ContentViewProperty); set => SetValue(ContentViewProperty, value); }

        public DrawerSettings DrawerSettings { get => (DrawerSettings)GetValue(DrawerSettingsProperty); set => SetValue(DrawerSettingsProperty, value); }

        public bool IsOpen => drawerPane.IsVisible;

        public void ToggleDrawer()
        {
            // The stub flips visibility at once and raises only DrawerOpened or DrawerClosed,
            // whereas the library slides the drawer in and out with an animation.
            drawerPane.IsVisible = !drawerPane.IsVisible;
            if (drawerPane.IsVisible)
                DrawerOpened?.Invoke(this, EventArgs.Empty);
            else
                DrawerClosed?.Invoke(this, EventArgs.Empty);
        }

        void OnSettingsChanged(object sender, EventArgs e) => Arrange();

        static void Arrange(BindableObject bindable, object oldValue, object newValue) => ((SfNavigationDrawer)bindable).Arrange();

        void Arrange()
        {
            var settings = DrawerSettings;
            root.Children.Clear();
            if (ContentView != null)
                root.Children.Add(ContentView);
            if (settings == null)
                return;
            root.Background = settings.ContentBackground;
            // Here the header view fills the whole drawer, and DrawerHeaderHeight and
            // DrawerFooterHeight are never read; the library places the header in a band of
            // DrawerHeaderHeight above the drawer's content.
            drawerPane.Content = settings.DrawerHeaderView;
            bool vertical = settings.Position == Position.Top || settings.Position == Position.Bottom;
            // A left or right drawer gets no width from the settings and sizes to its content; the
            // library gives side drawers a width of their own.
            drawerPane.HeightRequest = vertical ? settings.DrawerHeight : -1;
            drawerPane.VerticalOptions = settings.Position == Position.Bottom ? LayoutOptions.End
                : settings.Position == Position.Top ? LayoutOptions.Start : LayoutOptions.Fill;
            drawerPane.HorizontalOptions = settings.Position == Position.Left ? LayoutOptions.Start
                : settings.Position == Position.Right ? LayoutOptions.End : LayoutOptions.Fill;
            root.Children.Add(drawerPane);
        }
    }
}
