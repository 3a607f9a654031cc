// Stand-in for Xceed.Wpf.Toolkit, which can't be had here: IntegerUpDown, a text box holding an integer Value.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.Primitives
{
    public abstract class UpDownBase<T> : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((UpDownBase<T>)d).Text = e.NewValue?.ToString()));

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected abstract bool TryParse(string text, out T value);

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (TryParse(Text, out T value) && !Equals(value, Value))
                Value = value;
        }
    }
}

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Unlike the toolkit control, there are no spinner buttons, Minimum, Maximum or Increment, so
    /// Value changes only by typing or by setting it.
    /// </summary>
    public class IntegerUpDown : Primitives.UpDownBase<int?>
    {
        protected override bool TryParse(string text, out int? value)
        {
            bool parsed = int.TryParse(text, out int result);
            value = result;
            return parsed;
        }
    }
}
