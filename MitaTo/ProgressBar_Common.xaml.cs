/*
 * A WPF user control that exposes a single double, ProgressBarValue, as a dependency property so
 * bindings and styles can drive it.
 */
using System.Windows;
using System.Windows.Controls;

namespace MitaTo
{
    /// <summary>
    /// ProgressBar_Common.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressBar_Common : UserControl
    {
        /// <summary>
        /// Defaults to 0.0 and has no validation or coercion, so any double, including negative or
        /// NaN, is stored unchanged.
        /// </summary>
        public static readonly DependencyProperty ProgressBarValueProperty = DependencyProperty.Register("ProgressBarValue", typeof(double), typeof(ProgressBar_Common), new PropertyMetadata(default(double)));

        public ProgressBar_Common()
        {
            InitializeComponent();
        }
        /// <summary>
        /// WPF bindings call SetValue directly and skip this wrapper, so put no extra logic here.
        /// </summary>
        public double ProgressBarValue
        {
            get
            {
                return (double)GetValue(ProgressBarValueProperty);
            }

            set
            {
                SetValue(ProgressBarValueProperty, value);
            }
        }
    }
}
