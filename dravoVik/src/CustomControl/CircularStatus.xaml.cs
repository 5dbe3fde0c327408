/*
 * A UserControl that exposes one integer and three brushes as dependency properties, which its
 * XAML markup binds to. The properties are registered with no metadata, so FirstEndValue defaults
 * to 0 and each brush defaults to null until a value is set. InitializeComponent in the
 * constructor loads the markup. The class has no logic beyond holding these values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace dravoVik.CustomControl
{
    public partial class CircularStatus : UserControl
    {
        /// <summary>
        /// Registered without PropertyMetadata, so there is no default other than 0, no change
        /// callback and no validation: any int, negative ones included, is accepted.
        /// </summary>
        public static readonly DependencyProperty FirstEndValueProperty = DependencyProperty.Register("FirstEndValue", typeof(int), typeof(CircularStatus));
        public static readonly DependencyProperty FirstValueStatusProperty = DependencyProperty.Register("FirstValueStatus", typeof(Brush), typeof(CircularStatus));
        public static readonly DependencyProperty SecondValueStatusProperty = DependencyProperty.Register("SecondValueStatus", typeof(Brush), typeof(CircularStatus));
        public static readonly DependencyProperty ThirdValueStatusProperty = DependencyProperty.Register("ThirdValueStatus", typeof(Brush), typeof(CircularStatus));

        public int FirstEndValue
        {
            get => (int)GetValue(FirstEndValueProperty);
            set => SetValue(FirstEndValueProperty, value);
        }

        public Brush FirstValueStatus
        {
            get => (Brush)GetValue(FirstValueStatusProperty);
            set => SetValue(FirstValueStatusProperty, value);
        }

        public Brush SecondValueStatus
        {
            get => (Brush)GetValue(SecondValueStatusProperty);
            set => SetValue(SecondValueStatusProperty, value);
        }

        public Brush ThirdValueStatus
        {
            get => (Brush)GetValue(ThirdValueStatusProperty);
            set => SetValue(ThirdValueStatusProperty, value);
        }

        public CircularStatus()
        {
            InitializeComponent();
        }
    }
}
