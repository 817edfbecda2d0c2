namespace CalroVio.Controls
{
	using System;
	using System.Collections.Specialized;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using CustomControls.Events;

	/// <summary>
	/// Shows one child at a time, the one at SelectedIndex (none at -1); every other child is
	/// collapsed.
	/// </summary>
	public class ViewStack : ItemsControl
	{
		#region Fields (3)

		public static readonly DependencyProperty SelectedChildProperty = DependencyProperty.Register("SelectedChild", typeof(FrameworkElement), typeof(ViewStack), new PropertyMetadata(OnSelectedChildChanged));
		public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(Int32), typeof(ViewStack), new PropertyMetadata(OnSelectedIndexChanged));
		private bool loaded = false;

		#endregion Fields

		#region Constructors (1)

		public ViewStack()
		{
			Loaded += new RoutedEventHandler(ViewStack_Loaded);
		}

		#endregion Constructors

		#region Events (1)

		public event ChangedEventHandler Changed;

		#endregion Events

		#region Properties (3)

		public Boolean IsLoaded { get { return loaded; } }

		public FrameworkElement SelectedChild
		{
			get { return (FrameworkElement)GetValue(SelectedChildProperty); }

			set
			{
				// A null value fails the Contains test and reaches the else branch, where it is
				// named by the empty string.
				if (value != null && Items.Contains(value))
				{
					SetValue(SelectedChildProperty, value);
				}
				else
				{
					if (value != null && !value.Name.Equals(""))
					{						
						throw new Exception("Control '" + value.Name + "' is not a child of the ViewStack.");
					}
					else
					{
						throw new Exception("Control '" + value + "' is not a child of the ViewStack.");
					}
				}
			}
		}

		public Int32 SelectedIndex
		{
			get { return (Int32)GetValue(SelectedIndexProperty); }

			set
			{
				// Before Loaded any index is stored unchecked, since children may not be added
				// yet; it is applied once loaded. -1 selects no child.
				if ((value >= -1 && value < Items.Count) || !IsLoaded)
				{
					ViewStackChangedEventArgs args = new ViewStackChangedEventArgs(SelectedIndex, value);
					if (args.OldIndex != args.NewIndex && IsLoaded)
					{
						if (Changed != null)
						{
							Changed(this, args);								
						}
					}

					SetValue(SelectedIndexProperty, value);
				}

				// An out-of-range index after loading is rejected after the check above, so the
				// stored value stays unchanged.
				if (IsLoaded)
				{
					if (value < -1 || value >= Items.Count)
					{
						throw new Exception("Child with index " + value + " does not exist.");
					}
				}
			}
		}

		#endregion Properties

		#region Methods (5)

		// Private Methods (5) 

		private void ApplySelectedIndex()
		{
			for (Int32 i = 0; i < Items.Count; ++i)
			{
				(Items[i] as FrameworkElement).Visibility = (i == SelectedIndex) ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		private static void OnSelectedChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewStack viewStack = d as ViewStack;
			if (viewStack.IsLoaded)
			{
				// Going through SelectedIndex keeps the index and the Changed event consistent
				// with the child.
				viewStack.SelectedIndex = viewStack.Items.IndexOf(e.NewValue);
			}
		}

		private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ViewStack viewStack = d as ViewStack;
			if (viewStack.IsLoaded)
			{
				for (Int32 i = 0; i < viewStack.Items.Count; ++i)
				{
					(viewStack.Items[i] as FrameworkElement).Visibility = (i == (Int32)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
				}
			}
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
			{
				for (Int32 i = 0; i < e.NewItems.Count; ++i)
				{
					// Only panels or nested ViewStacks are accepted as children.
					if (!(e.NewItems[i] is Panel) && !(e.NewItems[i] is ViewStack))
					{
						throw new Exception
						(
							"Item at index " + e.NewStartingIndex + " which is currently a " +
							(e.NewItems[i].GetType().FullName) + " has to be a Canvas, Grid or ViewStack."
						);
					}
				}

				// Inserting at or before the selection of a stack that had children shifts it right
				// so the same child stays shown: selection 2 with 1 item inserted at 0 becomes 3.
				// A replace moves no child.
				if (IsLoaded && e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex <= SelectedIndex && Items.Count > e.NewItems.Count)
				{
					SelectedIndex += e.NewItems.Count;
				}

				base.OnItemsChanged(e);
				ApplySelectedIndex();				
			}
			else if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				// Removing the selected child selects the one before it; removing child 0 gives
				// -1. Removing one before the selection shifts it left, so the same child stays
				// shown.
				if (e.OldStartingIndex == SelectedIndex)
				{
					SelectedIndex = e.OldStartingIndex - 1;
				}
				else if (e.OldStartingIndex < SelectedIndex)
				{
					SelectedIndex -= e.OldItems.Count;
				}

				base.OnItemsChanged(e);
				ApplySelectedIndex();
			}
			else
			{
				base.OnItemsChanged(e);
			}
		}

		/// <summary>
		/// Until loaded, index changes are only stored; visibility is first applied here.
		/// </summary>
		private void ViewStack_Loaded(object sender, RoutedEventArgs e)
		{
			loaded = true;
			ApplySelectedIndex();
		}

		#endregion Methods
	}
}
