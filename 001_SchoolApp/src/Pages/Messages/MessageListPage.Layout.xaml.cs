/*
 * Builds the message page in code: header and bindings, then a lazily loading multi-select list
 * with a load-more spinner header and a composer footer.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using SchoolApp.Pages.Messages.Templates;
using SchoolApp.Resx;
using Syncfusion.Maui.ListView;

namespace SchoolApp.Pages.Messages
{
    public partial class MessageListPage : Base.Page.BasePage
    {
        /// <summary>
        /// Resources are assigned first because the item template lookup reads the selector from
        /// them.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "MessageDataTemplateSelector", new MessageDataTemplateSelector() }
            };

            SetValue(PageHeaderImageSourceProperty, FindStaticResource("TopBarImage"));
            SetBinding(FilterModelProperty, new Binding("FilterModel"));
            SetBinding(IsBusyProperty, new Binding("IsBusy"));
            SetValue(PageHeaderProperty, ResourceStrings.Messages);

            listView = new SfListView();
            listView.SetValue(SfListView.IsStickyFooterProperty, true);
            listView.SetValue(SfListView.ItemSizeProperty, 100d);
            listView.SetValue(SfListView.ItemTemplateProperty, FindStaticResource("MessageDataTemplateSelector"));
            listView.SetValue(SfListView.IsLazyLoadingProperty, true);
            listView.SetBinding(SfListView.ItemsSourceProperty, new Binding("Messages"));
            listView.SetValue(SfListView.SelectionModeProperty, Syncfusion.Maui.ListView.SelectionMode.Multiple);
            listView.SetValue(SfListView.ItemSpacingProperty, new Thickness(0d));
            listView.SetValue(SfListView.AutoFitModeProperty, AutoFitMode.DynamicHeight);
            listView.SetValue(SfListView.CachingStrategyProperty, CachingStrategy.RecycleTemplate);

            listView.SetValue(SfListView.HeaderTemplateProperty, new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.SetValue(Microsoft.Maui.Controls.Layout.PaddingProperty, new Thickness(0d, 1d, 0d, 0d));

                var loadMoreIndicator = new ListViewLoadMoreIndicator();
                loadMoreIndicator.SetValue(ActivityIndicator.ColorProperty, FindStaticResource("Neutral400Color"));
                loadMoreIndicator.SetValue(ActivityIndicator.IsRunningProperty, true);
                loadMoreIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IndicatorIsVisible"));

                grid.Children.Add(loadMoreIndicator);
                return new ViewCell { View = grid };
            }));

            listView.SetValue(SfListView.FooterTemplateProperty, new DataTemplate(CreateMessageComposerView));

            InnerContent = listView;
        }

        private object FindStaticResource(string key)
        {
            // Page resources win over application resources with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
