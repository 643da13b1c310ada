
/*
 * Text entry that carries three extra bindable values: a read-only flag, an integer font size and
 * a float letter spacing. Each is stored through GetValue and SetValue, so it can be bound from
 * XAML or code, and this class attaches no behavior to them itself.
 */
namespace SchoolApp.Base.Controls
{
    public class CustomEntry : Entry
	{
		public static readonly BindableProperty IsReadonlyProperty =
			BindableProperty.Create("IsReadonly", typeof(bool), typeof(CustomEntry));

		public bool IsReadonly
		{
			get { return (bool)GetValue(IsReadonlyProperty); }
			set { SetValue(IsReadonlyProperty, value); }
		}

		public static readonly BindableProperty FontSizeSPProperty =
			BindableProperty.Create("FontSizeSP", typeof(int), typeof(CustomEntry));

		public int FontSizeSP
		{
			get { return (int)GetValue(FontSizeSPProperty); }
			set { SetValue(FontSizeSPProperty, value); }
		}

        /// <summary>
        /// No default is passed, so LetterSpacing starts at 0 like IsReadonly starts at false.
        /// </summary>
        public static readonly BindableProperty LetterSpacingProperty =
            BindableProperty.Create("LetterSpacing", typeof(float), typeof(CustomEntry));

        public float LetterSpacing
        {
            get { return (float)GetValue(LetterSpacingProperty); }
            set { SetValue(LetterSpacingProperty, value); }
        }
    }
}
