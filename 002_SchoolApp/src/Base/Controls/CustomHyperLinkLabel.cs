/*
 * Label subtype with no members of its own, inheriting FontSizeSP unchanged.
 */
namespace SchoolApp.Base.Controls
{
	public class CustomHyperLinkLabel : CustomLabel
	{
        public CustomHyperLinkLabel() { }
    }
}
