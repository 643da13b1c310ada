using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SchoolApp.ViewModels.Student;

namespace SchoolApp.Views.Student
{
    public partial class StudentDashboardPage : ContentPage
    {
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        private void InitializeComponent()
        {
            object Resource(string key) =>
                Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

            Title = "Home";
            BackgroundColor = (Color)Resource("AppBackground");

            var content = new VerticalStackLayout
            {
                Padding = new Thickness(16),
                Spacing = 0
            };

            // Hero card with greeting, name, class and initials
            var heroFrame = new Frame
            {
                Style = (Style)Resource("HeroFrame")
            };

            var heroGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                }
            };

            var nameStack = new VerticalStackLayout { Spacing = 4 };
            Grid.SetColumn(nameStack, 0);

            var greetingLabel = new Label
            {
                FontSize = 14,
                TextColor = (Color)Resource("PrimaryLightTint")
            };
            greetingLabel.SetBinding(Label.TextProperty, nameof(StudentDashboardViewModel.Greeting));
            nameStack.Children.Add(greetingLabel);

            var studentNameLabel = new Label
            {
                FontSize = 22,
                FontAttributes = FontAttributes.Bold,
                TextColor = Colors.White
            };
            studentNameLabel.SetBinding(Label.TextProperty, nameof(StudentDashboardViewModel.StudentName));
            nameStack.Children.Add(studentNameLabel);

            var classSectionLabel = new Label
            {
                FontSize = 13,
                TextColor = (Color)Resource("PrimaryLightTint")
            };
            classSectionLabel.SetBinding(Label.TextProperty, nameof(StudentDashboardViewModel.ClassSection));
            nameStack.Children.Add(classSectionLabel);

            heroGrid.Children.Add(nameStack);

            var avatarFrame = new Frame
            {
                BackgroundColor = (Color)Resource("PrimaryMid"),
                BorderColor = (Color)Resource("PrimaryLight"),
                CornerRadius = 28,
                WidthRequest = 56,
                HeightRequest = 56,
                HasShadow = false,
                Padding = new Thickness(0)
            };
            Grid.SetColumn(avatarFrame, 1);

            var initialsLabel = new Label
            {
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                TextColor = Colors.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            initialsLabel.SetBinding(Label.TextProperty, nameof(StudentDashboardViewModel.Initials));
            avatarFrame.Content = initialsLabel;

            heroGrid.Children.Add(avatarFrame);
            heroFrame.Content = heroGrid;
            content.Children.Add(heroFrame);

            // Quick overview cards
            content.Children.Add(new Label
            {
                Text = "Quick Overview",
                Style = (Style)Resource("SectionHeader")
            });

            var overviewGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
                },
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                },
                ColumnSpacing = 12,
                RowSpacing = 12,
                Margin = new Thickness(0, 0, 0, 16)
            };

            // Attendance
            var attendanceFrame = new Frame
            {
                Style = (Style)Resource("CardFrame"),
                Margin = new Thickness(0)
            };
            Grid.SetRow(attendanceFrame, 0);
            Grid.SetColumn(attendanceFrame, 0);

            var attendanceStack = new VerticalStackLayout { Spacing = 4 };
            attendanceStack.Children.Add(new Label
            {
                Text = "Attendance",
                Style = (Style)Resource("MutedLabel")
            });

            var attendanceStatusLabel = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold
            };
            attendanceStatusLabel.SetBinding(Label.TextProperty, nameof(StudentDashboardViewModel.AttendanceStatus));
            attendanceStatusLabel.SetBinding(Label.TextColorProperty, nameof(StudentDashboardViewModel.AttendanceColor));
            attendanceStack.Children.Add(attendanceStatusLabel);

            attendanceStack.Children.Add(new Label
            {
                Text = "Today",
                Style = (Style)Resource("HintLabel")
            });
            attendanceFrame.Content = attendanceStack;
            overviewGrid.Children.Add(attendanceFrame);

            // Fees due
            var feesFrame = new Frame
            {
                Style = (Style)Resource("CardFrame"),
                Margin = new Thickness(0)
            };
            Grid.SetRow(feesFrame, 0);
            Grid.SetColumn(feesFrame, 1);

            var feesStack = new VerticalStackLayout { Spacing = 4 };
            feesStack.Children.Add(new Label
            {
                Text = "Fees Due",
                Style = (Style)Resource("MutedLabel")
            });

            var pendingFeesLabel = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Resource("AccentRed")
            };
            pendingFeesLabel.SetBinding(Label.TextProperty, new Binding(nameof(StudentDashboardViewModel.PendingFees), stringFormat: "₹{0:N0}"));
            feesStack.Children.Add(pendingFeesLabel);

            feesStack.Children.Add(new Label
            {
                Text = "Balance",
                Style = (Style)Resource("HintLabel")
            });
            feesFrame.Content = feesStack;
            overviewGrid.Children.Add(feesFrame);

            // Circulars
            var circularsFrame = new Frame
            {
                Style = (Style)Resource("CardFrame"),
                Margin = new Thickness(0)
            };
            Grid.SetRow(circularsFrame, 1);
            Grid.SetColumn(circularsFrame, 0);

            var circularsStack = new VerticalStackLayout { Spacing = 4 };
            circularsStack.Children.Add(new Label
            {
                Text = "Circulars",
                Style = (Style)Resource("MutedLabel")
            });

            var circularCountLabel = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Resource("PrimaryDark")
            };
            circularCountLabel.SetBinding(Label.TextProperty, nameof(StudentDashboardViewModel.CircularCount));
            circularsStack.Children.Add(circularCountLabel);

            circularsStack.Children.Add(new Label
            {
                Text = "Recent",
                Style = (Style)Resource("HintLabel")
            });
            circularsFrame.Content = circularsStack;
            overviewGrid.Children.Add(circularsFrame);

            // Homework
            var homeworkFrame = new Frame
            {
                Style = (Style)Resource("CardFrame"),
                Margin = new Thickness(0)
            };
            Grid.SetRow(homeworkFrame, 1);
            Grid.SetColumn(homeworkFrame, 1);

            var homeworkStack = new VerticalStackLayout { Spacing = 4 };
            homeworkStack.Children.Add(new Label
            {
                Text = "Homework",
                Style = (Style)Resource("MutedLabel")
            });

            var homeworkCountLabel = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Resource("AccentAmber")
            };
            homeworkCountLabel.SetBinding(Label.TextProperty, nameof(StudentDashboardViewModel.HomeworkCount));
            homeworkStack.Children.Add(homeworkCountLabel);

            homeworkStack.Children.Add(new Label
            {
                Text = "Pending",
                Style = (Style)Resource("HintLabel")
            });
            homeworkFrame.Content = homeworkStack;
            overviewGrid.Children.Add(homeworkFrame);

            content.Children.Add(overviewGrid);

            var scrollView = new ScrollView();

            // Recent circulars
            content.Children.Add(new Label
            {
                Text = "Recent Circulars",
                Style = (Style)Resource("SectionHeader")
            });

            var recentCircularsView = new CollectionView
            {
                HeightRequest = 180,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
            };
            recentCircularsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(StudentDashboardViewModel.RecentCirculars));

            var recentCircularsTemplate = new DataTemplate();
            recentCircularsTemplate.LoadTemplate = new RecentCircularsTemplate
            {
                parentValues = new object[] { recentCircularsTemplate, recentCircularsView, content, scrollView, this },
                root = this
            }.LoadDataTemplate;
            recentCircularsView.ItemTemplate = recentCircularsTemplate;
            content.Children.Add(recentCircularsView);

            // Recent homework
            content.Children.Add(new Label
            {
                Text = "Recent Homework",
                Style = (Style)Resource("SectionHeader")
            });

            var recentHomeworkView = new CollectionView();
            recentHomeworkView.SetBinding(ItemsView.ItemsSourceProperty, nameof(StudentDashboardViewModel.RecentHomework));

            var recentHomeworkTemplate = new DataTemplate();
            recentHomeworkTemplate.LoadTemplate = new RecentHomeworkTemplate
            {
                parentValues = new object[] { recentHomeworkTemplate, recentHomeworkView, content, scrollView, this },
                root = this
            }.LoadDataTemplate;
            recentHomeworkView.ItemTemplate = recentHomeworkTemplate;
            content.Children.Add(recentHomeworkView);

            // Loading indicator
            var busyIndicator = new ActivityIndicator
            {
                Color = (Color)Resource("PrimaryDark"),
                HorizontalOptions = LayoutOptions.Center
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(StudentDashboardViewModel.IsBusy));
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(StudentDashboardViewModel.IsBusy));
            content.Children.Add(busyIndicator);

            scrollView.Content = content;
            Content = scrollView;
        }
    }
}
