/*
 * A Slider that keeps three display strings in step with Value, Minimum and Maximum. A
 * PropertyWatcher for each property reformats the matching string on every change. Loaded formats
 * all three, which covers values set before any handler was attached. Each string is the number
 * with at most one decimal, followed directly by Units.
 */
namespace CalroVio.Controls
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;

	public class SettingsSlider : Slider
	{
		#region Fields (7)

		public static readonly DependencyProperty MaximumFormattedProperty = DependencyProperty.Register("MaximumFormatted", typeof(String), typeof(SettingsSlider), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty MinimumFormattedProperty = DependencyProperty.Register("MinimumFormatted", typeof(String), typeof(SettingsSlider), new PropertyMetadata(string.Empty));
		/// <summary>
		/// Units is read only when a watched value changes or on Loaded. Setting it alone leaves
		/// the formatted strings as they are.
		/// </summary>
		public static readonly DependencyProperty UnitsProperty = DependencyProperty.Register("Units", typeof(String), typeof(SettingsSlider), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty ValueFormattedProperty = DependencyProperty.Register("ValueFormatted", typeof(String), typeof(SettingsSlider), new PropertyMetadata(string.Empty));
		private PropertyWatcher maximumWatcher;

		private PropertyWatcher minimumWatcher;

		private PropertyWatcher valueWatcher;

		#endregion Fields

		#region Constructors (1)

		public SettingsSlider()
		{
			// Uses the plain Slider style rather than one keyed to SettingsSlider.
			this.DefaultStyleKey = typeof(Slider);
			valueWatcher = new PropertyWatcher(this, "Value");
			minimumWatcher = new PropertyWatcher(this, "Minimum");
			maximumWatcher = new PropertyWatcher(this, "Maximum");

			// Subscribed after the watchers are built, so their initial bindings raise nothing
			// here.
			valueWatcher.PropertyChanged += new PropertyChangedEventHandler(valueWatcher_PropertyChanged);
			minimumWatcher.PropertyChanged += new PropertyChangedEventHandler(minimumWatcher_PropertyChanged);
			maximumWatcher.PropertyChanged += new PropertyChangedEventHandler(maximumWatcher_PropertyChanged);

			Loaded += new RoutedEventHandler(SettingsSlider_Loaded);
		}

		#endregion Constructors

		#region Properties (4)

		public String MaximumFormatted
		{
			get { return (String)GetValue(MaximumFormattedProperty); }
			set { SetValue(MaximumFormattedProperty, value); }
		}

		public String MinimumFormatted
		{
			get { return (String)GetValue(MinimumFormattedProperty); }
			set { SetValue(MinimumFormattedProperty, value); }
		}

		public String Units
		{
			get { return (String)GetValue(UnitsProperty); }
			set { SetValue(UnitsProperty, value); }
		}

		public String ValueFormatted
		{
			get { return (String)GetValue(ValueFormattedProperty); }
			set { SetValue(ValueFormattedProperty, value); }
		}

		#endregion Properties

		#region Methods (4)

		// Private Methods (4) 

		private void maximumWatcher_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// "0.#" keeps at most one decimal and drops a trailing zero. With Units "%", a Maximum
			// of 12.34 gives "12.3%" and a Maximum of 5 gives "5%". The current culture sets the
			// decimal separator.
			MaximumFormatted = String.Format("{0:0.#}{1}", Maximum, Units);
		}

		private void minimumWatcher_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			MinimumFormatted = String.Format("{0:0.#}{1}", Minimum, Units);
		}

		private void SettingsSlider_Loaded(object sender, RoutedEventArgs e)
		{
			// Formats all three at once because the watchers only report later changes.
			MaximumFormatted = String.Format("{0:0.#}{1}", Maximum, Units);
			MinimumFormatted = String.Format("{0:0.#}{1}", Minimum, Units);
			ValueFormatted = String.Format("{0:0.#}{1}", Value, Units);
		}

		private void valueWatcher_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ValueFormatted = String.Format("{0:0.#}{1}", Value, Units);
		}

		#endregion Methods
	}
}
