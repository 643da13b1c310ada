/*
 * Label that turns plain text into formatted text whose web addresses become short, blue, tappable
 * spans. Setting AutoParseText, or calling SetParsedText directly, rebuilds FormattedText from
 * scratch. A tap passes the full address to LinkTappedCommand when that command accepts it.
 * Otherwise the address goes to the platform launcher.
 */
using System;
namespace SchoolApp.Base.Controls
{
    using System;
    using System.Text.RegularExpressions;
    using System.Windows.Input;
    using Microsoft.Maui.ApplicationModel;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;

    public class CustomMessagesHyperLinkLabel : Label
    {
        #region Bindable Properties

        public static readonly BindableProperty LinkTappedCommandProperty =
            BindableProperty.Create(
                nameof(LinkTappedCommand),
                typeof(ICommand),
                typeof(CustomMessagesHyperLinkLabel),
                default(ICommand),
                BindingMode.OneWay);

        public ICommand LinkTappedCommand
        {
            get => (ICommand)GetValue(LinkTappedCommandProperty);
            set => SetValue(LinkTappedCommandProperty, value);
        }

        /// <summary>
        /// Each change re-parses the new value through SetParsedText, with null treated as an empty
        /// string.
        /// </summary>
        public static readonly BindableProperty AutoParseTextProperty =
            BindableProperty.Create(
                nameof(AutoParseText),
                typeof(string),
                typeof(CustomMessagesHyperLinkLabel),
                string.Empty,
                BindingMode.OneWay,
                propertyChanged: (bindable, oldVal, newVal) =>
                    ((CustomMessagesHyperLinkLabel)bindable).SetParsedText(newVal?.ToString() ?? string.Empty));

        public string AutoParseText
        {
            get => (string)GetValue(AutoParseTextProperty);
            set => SetValue(AutoParseTextProperty, value);
        }

        #endregion

        public CustomMessagesHyperLinkLabel()
        {
            FormattedText = new FormattedString();
        }

        public void SetParsedText(string text)
        {
            var formatted = new FormattedString();

            var parts = Regex.Split(text ?? string.Empty, @"(https?://[^\s]+)");

            foreach (var part in parts)
            {
                if (Regex.IsMatch(part, @"https?://[^\s]+"))
                {
                    var fullUrl = part;
                    var shortUrl = fullUrl;

                    // A 25-character address displays as its first 18 characters plus "..", 20
                    // characters in all. The tap still uses the full address.
                    if (fullUrl.Length > 18)
                    {
                        shortUrl = fullUrl.Substring(0, 18) + "..";
                    }

                    var span = new Span
                    {
                        Text = shortUrl + " ",
                        TextColor = Colors.Blue,
                        TextDecorations = TextDecorations.None
                    };

                    // Each command captures its own fullUrl, so every span opens its own address.
                    var tapGesture = new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            // A bound command that refuses the address falls through to the
                            // launcher rather than ignoring the tap.
                            if (LinkTappedCommand != null && LinkTappedCommand.CanExecute(fullUrl))
                            {
                                LinkTappedCommand.Execute(fullUrl);
                            }
                            else
                            {
                                Launcher.Default.OpenAsync(fullUrl);
                            }
                        })
                    };

                    span.GestureRecognizers.Add(tapGesture);
                    formatted.Spans.Add(span);
                }
                else
                {
                    formatted.Spans.Add(new Span { Text = part });
                }
            }

            // Replaces the previous spans and their tap handlers entirely.
            FormattedText = formatted;
        }
    }
}
