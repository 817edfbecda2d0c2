/*
 * Turns a change in any bindable property into a PropertyChanged event. The constructor binds the
 * named path on the source to Target. Each change of Target's value then raises PropertyChanged
 * named "Target", not the watched property's name. Handlers can only subscribe after construction,
 * so a value delivered while the binding is set up raises nothing.
 */
namespace CalroVio.Controls
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Data;

	public class PropertyWatcher : DependencyObject, INotifyPropertyChanged
	{
		#region Fields (3)

		/// <summary>
		/// The callback runs only when the effective value changes, so setting the same value again
		/// raises no event.
		/// </summary>
		public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(Object), typeof(PropertyWatcher), new PropertyMetadata(null, OnTargetPropertyChanged));
		private Binding binding;
		/// <summary>
		/// A backing delegate behind explicit accessors, so RaisePropertyChanged can test for
		/// subscribers and invoke it directly.
		/// </summary>
		private PropertyChangedEventHandler propertyChanged;

		#endregion Fields

		#region Constructors (1)

		public PropertyWatcher(Object source, String property)
		{
			binding = new Binding(property);
			binding.Source = source;
			BindingOperations.SetBinding(this, PropertyWatcher.TargetProperty, binding);
		}

		#endregion Constructors

		#region Events (1)

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { propertyChanged += value; }
			remove { propertyChanged -= value; }
		}

		#endregion Events

		#region Properties (1)

		public Object Target
		{
			get { return GetValue(TargetProperty); }
			set { SetValue(TargetProperty, value); }
		}

		#endregion Properties

		#region Methods (2)

		// Protected Methods (2) 

		protected static void OnTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			(d as PropertyWatcher).RaisePropertyChanged("Target");
		}

		protected void RaisePropertyChanged(string name)
		{
			// Null when no handler is attached, and then the change is dropped.
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		#endregion Methods
	}
}
