// Stand-in for Telerik UI for WPF (RadNumericUpDown, RadToggleButton, Label): only what DrateVan uses.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// 数值输入框：Value 与文本同步，默认双向绑定。
    /// </summary>
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(RadNumericUpDown),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public RadNumericUpDown()
        {
            Text = "0";
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RadNumericUpDown box = (RadNumericUpDown)d;
            double typed;
            if (!double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out typed) || typed != (double)e.NewValue)
            {
                box.Text = ((double)e.NewValue).ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Any text that parses sets Value with no limits in this stub, unlike Telerik's
        /// RadNumericUpDown, which keeps Value between its Minimum and Maximum.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            double typed;
            if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out typed))
            {
                Value = typed;
            }
        }
    }

    /// <summary>
    /// 切换按钮。
    /// </summary>
    public class RadToggleButton : ToggleButton
    {
    }

    /// <summary>
    /// 标签。
    /// </summary>
    public class Label : System.Windows.Controls.Label
    {
    }
}
