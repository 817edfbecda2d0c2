/*
 * A CheckBox with three extra content slots: a second checked content and a pair of unchecked
 * contents. The class only stores them, each defaulting to null, and nothing here reads them or
 * IsChecked to choose between them.
 */
namespace CalroVio.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	public class CheckIndicator : CheckBox
	{
		#region Fields (3)

		public static readonly DependencyProperty Content2Property = DependencyProperty.Register("Content2", typeof(object), typeof(CheckIndicator), new UIPropertyMetadata(null));
		public static readonly DependencyProperty UncheckedContent2Property = DependencyProperty.Register("UncheckedContent2", typeof(object), typeof(CheckIndicator), new UIPropertyMetadata(null));
		public static readonly DependencyProperty UncheckedContentProperty = DependencyProperty.Register("UncheckedContent", typeof(object), typeof(CheckIndicator), new PropertyMetadata(null));

		#endregion Fields

		#region Constructors (1)

        public CheckIndicator()
		{
            // Makes the style lookup use a style keyed to CheckIndicator instead of the CheckBox
            // style.
            DefaultStyleKey = typeof(CheckIndicator);
		}

		#endregion Constructors

		#region Properties (3)

        public object Content2
		{
            get { return GetValue(Content2Property); }
            set { SetValue(Content2Property, value); }
		}

        public object UncheckedContent
        {
            get { return GetValue(UncheckedContentProperty); }
            set { SetValue(UncheckedContentProperty, value); }
        }

		public object UncheckedContent2
		{
            get { return GetValue(UncheckedContent2Property); }
            set { SetValue(UncheckedContent2Property, value); }
		}

		#endregion Properties
	}
}
