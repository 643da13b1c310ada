/*
 * Draws a rounded, bordered rectangle as a tappable button and runs a bound command when a touch
 * ends. Color, border color, corner radius and border thickness are bindable, and changing any of
 * these four invalidates the view so Draw repaints with the new values. Assigning a command moves
 * the CanExecuteChanged subscription from the old command to the new one. That event, like any
 * change to Command or CommandParameter, feeds UpdateCommand, which sets IsEnabled from
 * CanExecute. The touch handlers then read IsEnabled to decide whether to mark the button pressed
 * and whether to execute.
 */
namespace SchoolApp.Base.Controls
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using NControl.Abstractions;
    using NGraphics;
    using Color = Microsoft.Maui.Graphics.Color;
    using Point = NGraphics.Point;
    using Size = NGraphics.Size;

    /// <summary>
    /// Button with NGraphics native implementation
    /// </summary>
    public class GeneralButton : NControlView
    {
        #region Properties

        /// <summary>
        /// Color of button
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create("Color", typeof(Color), typeof(GeneralButton), Colors.Transparent, BindingMode.OneWay, null, (bindable, value, newValue) =>
            {
                ((GeneralButton)bindable).Invalidate();
            }, null);

        /// <summary>
        /// Fill color of the rounded rectangle; the default is transparent, so a button with no
        /// color set paints no visible fill.
        /// </summary>
        public Color Color
        {
            get
            {
                return (Color)this.GetValue(ColorProperty);
            }

            set
            {
                this.SetValue(ColorProperty, value);
            }
        }

        /// <summary>
        /// Color of the border
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create("BorderColor", typeof(Color), typeof(GeneralButton), Colors.Transparent, BindingMode.OneWay, null, (bindable, value, newValue) =>
            {
                ((GeneralButton)bindable).Invalidate();
            }, null);

        public Color BorderColor
        {
            get
            {
                return (Color)this.GetValue(BorderColorProperty);
            }

            set
            {
                this.SetValue(BorderColorProperty, value);
            }
        }

        /// <summary>
        /// Radius of the border in the corners
        /// </summary>
        public static readonly BindableProperty BorderRadiusProperty =
            BindableProperty.Create("BorderRadius", typeof(int), typeof(GeneralButton), 0, BindingMode.OneWay, null, (bindable, value, newValue) =>
            {
                ((GeneralButton)bindable).Invalidate();
            }, null);

        /// <summary>
        /// Corner size used by Draw for both axes when IsEqualRadius is false; the default of 0
        /// gives square corners.
        /// </summary>
        public int BorderRadius
        {
            get
            {
                return (int)this.GetValue(BorderRadiusProperty);
            }

            set
            {
                this.SetValue(BorderRadiusProperty, value);
            }
        }

        /// <summary>
        /// Thickness of the border
        /// </summary>
        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create("BorderThickness", typeof(int), typeof(GeneralButton), 5, BindingMode.OneWay, null, (bindable, value, newValue) =>
            {
                ((GeneralButton)bindable).Invalidate();
            }, null);

        /// <summary>
        /// Pen width of the outline, defaulting to 5; with the default transparent BorderColor the
        /// outline still takes this width but shows nothing.
        /// </summary>
        public int BorderThickness
        {
            get
            {
                return (int)this.GetValue(BorderThicknessProperty);
            }

            set
            {
                this.SetValue(BorderThicknessProperty, value);
            }
        }

        /// <summary>
        /// Is pressed
        /// </summary>
        public static readonly BindableProperty IsPressedProperty =
            BindableProperty.Create("IsPressed", typeof(bool), typeof(GeneralButton), false, BindingMode.OneWay, null, null, null);

        /// <summary>
        /// Set true by TouchesBegan and false by TouchesEnded or TouchesCancelled; it has no change
        /// callback, so setting it does not repaint the button.
        /// </summary>
        public bool IsPressed
        {
            get
            {
                return (bool)this.GetValue(IsPressedProperty);
            }

            set
            {
                this.SetValue(IsPressedProperty, value);
            }
        }

        /// <summary>
        /// Is equal radius
        /// </summary>
        public static readonly BindableProperty IsEqualRadiusProperty =
            BindableProperty.Create("IsEqualRadius", typeof(bool), typeof(GeneralButton), false, BindingMode.OneWay, null, null, null);

        /// <summary>
        /// When true, Draw ignores BorderRadius and uses half the height as the corner size; with
        /// no change callback, a new value only shows at the next redraw triggered by something
        /// else.
        /// </summary>
        public bool IsEqualRadius
        {
            get
            {
                return (bool)this.GetValue(IsEqualRadiusProperty);
            }

            set
            {
                this.SetValue(IsEqualRadiusProperty, value);
            }
        }

        /// <summary>
        /// Detaches the handler from the previous command before attaching it to the new one, so
        /// only the current command's CanExecuteChanged reaches this button; a null on either side
        /// is skipped, which covers the first assignment and clearing the command.
        /// </summary>
        private void UpdateCommandEventSubscription(ICommand oldValue, ICommand newValue)
        {
            if (oldValue != null)
            {
                oldValue.CanExecuteChanged -= this.OnCommandCanExecuteChanged;
            }

            if (newValue != null)
            {
                newValue.CanExecuteChanged += this.OnCommandCanExecuteChanged;
            }
        }

        /// <summary>
        /// Re-reads CanExecute whenever the command reports that its executable state may have
        /// changed.
        /// </summary>
        private void OnCommandCanExecuteChanged(object sender, System.EventArgs e)
        {
            this.UpdateCommand();
        }

        #endregion

        /// <summary>
        /// Identifies the <see cref="CommandParameter"/> bindable property.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
BindableProperty.Create(
    "CommandParameter",
    typeof(object),
    typeof(GeneralButton),
    null,
    BindingMode.OneWay);

        /// <summary>
        /// Identifies the <see cref="Command"/> bindable property.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            "Command",
            typeof(ICommand),
            typeof(GeneralButton),
            null,
            BindingMode.OneWay,
            propertyChanged: (bindable, value, newValue) =>
            {
                ((GeneralButton)bindable).UpdateCommandEventSubscription(value as ICommand, newValue as ICommand);
            });

        public ICommand Command
        {
            get { return (ICommand)this.GetValue(CommandProperty); }
            set { this.SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the optional object to pass as a parameter to the command. This is a bindable property.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public GeneralButton()
        {
            this.Padding = new Thickness(0);
        }

        /// <inheritdoc />
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A new command or a new parameter can change the CanExecute answer, so both trigger a
            // re-check; every other property only goes to the base handler.
            if (propertyName == CommandProperty.PropertyName || propertyName == CommandParameterProperty.PropertyName)
            {
                UpdateCommand();
            }
        }

        /// <summary>
        /// Draw the specified canvas and rectangle.
        /// </summary>
        /// <param name="canvas">Canvas.</param>
        /// <param name="rect">Rect.</param>
        public override void Draw(ICanvas canvas, Rect rect)
        {
            // For a rect 40 high, the corners become 20 by 20, so the short sides turn into full
            // semicircles and the button looks like a pill at any width.
            if (this.IsEqualRadius)
            {
                canvas.DrawRectangle(
                    rect,
                    new Size(rect.Height / 2, rect.Height / 2),
                    new Pen(this.BorderColor.ToNGraphicsColor(), this.BorderThickness),
                    new SolidBrush(this.Color.ToNGraphicsColor()));
            }
            else
            {
                canvas.DrawRectangle(
                    rect,
                    new Size(this.BorderRadius, this.BorderRadius),
                    new Pen(this.BorderColor.ToNGraphicsColor(), this.BorderThickness),
                    new SolidBrush(this.Color.ToNGraphicsColor()));
            }

            // The base drawing is called after the background and border have been painted.
            base.Draw(canvas, rect);
        }

        private void UpdateCommand()
        {
            // With no command the button is disabled; otherwise IsEnabled mirrors CanExecute for
            // the current CommandParameter.
            this.IsEnabled = Command?.CanExecute(CommandParameter) ?? false;
        }

        /// <summary>
        /// Only an enabled button is marked pressed, but the touch is reported as handled whether
        /// or not the button is enabled.
        /// </summary>
        public override bool TouchesBegan(IEnumerable<Point> points)
        {
            if (this.IsEnabled)
            {
                this.IsPressed = true;
            }

            return true;
        }

        /// <summary>
        /// Clears the pressed state first, then executes the command with the current parameter
        /// only if the button is enabled at release; a null command is skipped.
        /// </summary>
        public override bool TouchesEnded(IEnumerable<Point> points)
        {
            this.IsPressed = false;

            if (this.IsEnabled)
            {
                Command?.Execute(CommandParameter);
            }

            return true;
        }

        /// <summary>
        /// A cancelled touch only clears the pressed state; the command is not executed.
        /// </summary>
        public override bool TouchesCancelled(IEnumerable<Point> points)
        {
            this.IsPressed = false;

            return true;
        }
    }
}
