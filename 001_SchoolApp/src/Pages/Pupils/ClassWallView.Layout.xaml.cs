using SchoolApp.Base.Page;
using SchoolApp.Models;
using SchoolApp.Resx;
using SchoolApp.ViewModels.Pupils;

namespace SchoolApp.Pages.Pupils;

/// <summary>
/// Layout of the class wall and its wiring to ClassWallViewModel (the view has no XAML; the
/// layout is built here, as PupilPaymentView does). Both hosts, the main page's tab and
/// ClassWallPage, call Initialize right after building the view, and forward appearing and
/// disappearing.
/// </summary>
public partial class ClassWallView
{
    ClassWallViewModel _ViewModel;

    Grid InnerLayout;

    CollectionView MessagesList;

    private void InitializeComponent()
    {
        SetValue(PageHeaderProperty, ResourceStrings.ClassWall);
        SetBinding(IsBusyProperty, new Binding("IsBusy"));
        SetBinding(FilterModelProperty, new Binding("FilterModel"));
        SetBinding(TopMenuCommandsProperty, new Binding("TopMenuCommands"));

        var requirePaymentLabel = new Label
        {
            Margin = new Thickness(16, 8),
            Text = ResourceStrings.UnpaidSubscriptionPupil
        };
        requirePaymentLabel.SetBinding(IsVisibleProperty, "RequirePayment");

        MessagesList = new CollectionView
        {
            RemainingItemsThreshold = 1,
            ItemTemplate = new DataTemplate(LoadMessageTemplate)
        };
        MessagesList.SetBinding(ItemsView.ItemsSourceProperty, "Messages");
        MessagesList.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "LoadMoreCommand");

        InnerLayout = new Grid();
        InnerLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        InnerLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        InnerLayout.Add(requirePaymentLabel, 0, 0);
        InnerLayout.Add(MessagesList, 0, 1);

        // The header area binds to the view itself, so this layout gets the view model in
        // PreparePage.
        InnerContent = InnerLayout;
    }

    /// <summary>
    /// One post: author, date, header and text, its attachments, its reactions and, after a tap,
    /// the author's commands.
    /// </summary>
    private View LoadMessageTemplate()
    {
        var layout = new StackLayout { Padding = new Thickness(16, 8), Spacing = 4 };
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTappedCommand", source: _ViewModel));
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
        layout.GestureRecognizers.Add(tap);

        var userLabel = new Label { FontFamily = "BoldFontFamily" };
        userLabel.SetBinding(Label.TextProperty, nameof(ClassMessage.User));
        var dateLabel = new Label { FontSize = 12 };
        dateLabel.SetBinding(Label.TextProperty, nameof(ClassMessage.CreatedDate));
        layout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 8, Children = { userLabel, dateLabel } });

        var headerLabel = new Label { FontSize = 16, FontFamily = "MediumFontFamily" };
        headerLabel.SetBinding(Label.TextProperty, nameof(ClassMessage.Header));
        headerLabel.SetBinding(IsVisibleProperty, new Binding(nameof(ClassMessage.Header), converter: (IValueConverter)Application.Current?.Resources["AvailabilityToBool"]));
        layout.Children.Add(headerLabel);

        var messageLabel = new Label { FontSize = 14 };
        messageLabel.SetBinding(Label.TextProperty, nameof(ClassMessage.Message));
        layout.Children.Add(messageLabel);

        var unpublishedLabel = new Label { FontSize = 12, Text = ResourceStrings.Unpublished };
        unpublishedLabel.SetBinding(IsVisibleProperty, new Binding(nameof(ClassMessage.IsPublished), converter: (IValueConverter)Application.Current?.Resources["BoolInverse"]));
        layout.Children.Add(unpublishedLabel);

        // Attachments: a tap opens the photo, video or file.
        layout.Children.Add(CreateAttachmentList("Attachments.Photos", "ShowPhotoCommand"));
        layout.Children.Add(CreateAttachmentList("Attachments.Videos", "ShowVideoCommand"));
        layout.Children.Add(CreateAttachmentList("Attachments.Files", "ShowFileCommand"));

        // Reactions with their counts; a tap reacts (or lists who reacted).
        var reactions = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4 };
        reactions.SetBinding(BindableLayout.ItemsSourceProperty, nameof(ClassMessage.Reactions));
        BindableLayout.SetItemTemplate(reactions, new DataTemplate(() =>
        {
            var button = new Button();
            button.SetBinding(Button.TextProperty, new MultiBinding
            {
                StringFormat = "{0} {1}",
                Bindings = { new Binding(nameof(MessageReaction.Name)), new Binding(nameof(MessageReaction.Count)) }
            });
            button.SetBinding(Button.CommandProperty, new Binding("ReactionCommand", source: _ViewModel));
            button.SetBinding(Button.CommandParameterProperty, ".");
            return button;
        }));
        layout.Children.Add(reactions);

        // The author's commands, shown with the post's details after a tap.
        var commands = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 4 };
        commands.SetBinding(IsVisibleProperty, nameof(ClassMessage.IsDetailVisible));
        commands.Children.Add(CreateCommandButton(ResourceStrings.Edit, "EditMessageCommand", nameof(ClassMessage.IsEditable), null));
        commands.Children.Add(CreateCommandButton(ResourceStrings.Photos, "EditMessagePhotoCommand", nameof(ClassMessage.IsEditable), null));
        commands.Children.Add(CreateCommandButton(ResourceStrings.Video, "EditMessageVideoCommand", nameof(ClassMessage.IsEditable), null));
        commands.Children.Add(CreateCommandButton(ResourceStrings.Files, "EditMessageFileCommand", nameof(ClassMessage.IsEditable), null));
        commands.Children.Add(CreateCommandButton(ResourceStrings.Publish, "PublishMessageCommand", nameof(ClassMessage.IsPublished), (IValueConverter)Application.Current?.Resources["BoolInverse"]));
        commands.Children.Add(CreateCommandButton(ResourceStrings.Delete, "DeleteMessageCommand", nameof(ClassMessage.IsDeleteAllowed), null));
        layout.Children.Add(commands);

        return layout;
    }

    /// <summary>
    /// One button per attachment, named by its file; the command gets the attachment.
    /// </summary>
    private View CreateAttachmentList(string itemsPath, string commandName)
    {
        var list = new StackLayout { Spacing = 2 };
        list.SetBinding(BindableLayout.ItemsSourceProperty, itemsPath);
        BindableLayout.SetItemTemplate(list, new DataTemplate(() =>
        {
            var button = new Button();
            button.SetBinding(Button.TextProperty, "FileStorageModel.Name");
            button.SetBinding(Button.CommandProperty, new Binding(commandName, source: _ViewModel));
            button.SetBinding(Button.CommandParameterProperty, ".");
            return button;
        }));
        return list;
    }

    /// <summary>
    /// A post command; the command gets the post.
    /// </summary>
    private Button CreateCommandButton(string text, string commandName, string visiblePath, IValueConverter visibleConverter)
    {
        var button = new Button { Text = text };
        button.SetBinding(Button.CommandProperty, new Binding(commandName, source: _ViewModel));
        button.SetBinding(Button.CommandParameterProperty, ".");
        button.SetBinding(IsVisibleProperty, new Binding(visiblePath, converter: visibleConverter));
        return button;
    }

    public override void PreparePage()
    {
        base.PreparePage();

        // Initialize may run more than once; the view keeps its first view model.
        if (_ViewModel == null)
        {
            _ViewModel = new ClassWallViewModel();
            _ViewModel.Init(null);
            InnerLayout.BindingContext = _ViewModel;
            BindingContext = _ViewModel;
        }
    }

    public override Task OnAppearing()
    {
        _ViewModel?.ViewIsAppearing(this, new EventArgs());
        return base.OnAppearing();
    }

    public override Task OnDisappearing()
    {
        _ViewModel?.ViewIsDisappearing(this, new EventArgs());
        return base.OnDisappearing();
    }
}
