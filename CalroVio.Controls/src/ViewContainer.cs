/*
 * Swaps views inside a template Grid named PART_grid. ShowView builds a view by name through
 * ViewController, removes the current view unless told to keep it, then adds the new one and
 * records it as CurrentView. The shorter overloads pass a null data context and a removal flag of
 * true.
 */
namespace CalroVio.Controls
{
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using CalroVio.Shared;
	using CalroVio.Shared.Controller;

	public class ViewContainer : Control
	{
		#region Fields (2)

		public static readonly DependencyProperty CurrentViewProperty = DependencyProperty.Register("CurrentView", typeof(FrameworkElement), typeof(ViewContainer), new PropertyMetadata(null));
		protected Grid grid;

		#endregion Fields

		#region Constructors (1)

		public ViewContainer()
		{
			DefaultStyleKey = typeof(ViewContainer);
		}

		#endregion Constructors

		#region Properties (1)

		public FrameworkElement CurrentView
		{
			get { return (FrameworkElement)GetValue(CurrentViewProperty); }
			set { SetValue(CurrentViewProperty, value); }
		}

		#endregion Properties

		#region Methods (4)

		// Public Methods (4) 

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Set only here, so ShowView needs the template to be applied and the part to be a
			// Grid.
			grid = GetTemplateChild("PART_grid") as Grid;
		}

		public void ShowView(string viewName)
		{
			ShowView(viewName, null);
		}

		public void ShowView(string viewName, object dataContext)
		{
			ShowView(viewName, dataContext, true);
		}

		public void ShowView(string viewName, object dataContext, bool removeCurrent)
		{
			FrameworkElement view = ViewController.CreateView(viewName, dataContext);
			if (removeCurrent && CurrentView != null)
			{
				// Clearing DataContext detaches the outgoing view from its data before it leaves
				// the grid. With removeCurrent false, the old view stays in the grid but
				// CurrentView no longer refers to it.
				CurrentView.DataContext = null;
				grid.Children.Remove(CurrentView);
				CurrentView = null;
			}

			grid.Children.Add(view);
			CurrentView = view;
		}

		#endregion Methods
	}
}
