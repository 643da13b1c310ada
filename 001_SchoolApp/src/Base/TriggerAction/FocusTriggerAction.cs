namespace SchoolApp.Base.TriggerAction
{
    /// <summary>
    /// Trigger action that focuses the element (Focused true) or takes the focus away (false).
    /// </summary>
    public class FocusTriggerAction : Microsoft.Maui.Controls.TriggerAction<VisualElement>
    {
        public bool Focused { get; set; }

        protected override void Invoke(VisualElement sender)
        {
            if (Focused)
                sender.Focus();
            else
                sender.Unfocus();
        }
    }
}
