/*
 * Chooses each list item's cell layout from its library status. The constructor gives all three
 * template properties a default, and XAML or code can replace any of them through the public
 * setters.
 */
using SchoolApp.Models;
using SchoolApp.Shared.Models;

namespace SchoolApp.Pages.Library.Templates;

public class ItemTemplateSelector : DataTemplateSelector
{
    public DataTemplate AvailableTemplate { get; set; }
    public DataTemplate BorrowedTemplate { get; set; }
    public DataTemplate AwaitingConfirmationTemplate { get; set; }

    public ItemTemplateSelector()
    {
        AvailableTemplate = new DataTemplate(typeof(AvailableTemplate));
        BorrowedTemplate = new DataTemplate(typeof(BorrowedTemplate));
        AwaitingConfirmationTemplate = new DataTemplate(typeof(AwaitingConfirmationTemplate));
    }

    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container)
    {
        if (item is LibraryResourceInfoBase resource)
        {
            // Available and borrowed each get their own layout; any other status, including values
            // added later, gets the awaiting-confirmation layout.
            return resource.Status switch
            {
               LibraryResourceStatus.Available => AvailableTemplate,
               LibraryResourceStatus.Borrowed => BorrowedTemplate,
               _ => AwaitingConfirmationTemplate
            };
        }

        // Items that are not library resources, including null, fall back to the available layout.
        return AvailableTemplate;
    }
}
