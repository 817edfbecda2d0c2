namespace CalroVio.Shared.Controller
{
	using System;
	using System.Collections.Generic;
	using System.Windows;

	/// <summary>
	/// Views by name: registered once with their type, then created, or shown in a window of
	/// their own.
	/// </summary>
	public static class ViewController
	{
		#region Fields (1)

		private static readonly Dictionary<string, Type> views = new Dictionary<string, Type>();

		#endregion Fields

		#region Methods (3)

		public static void RegisterView(string name, Type type)
		{
			views[name] = type;
		}

		/// <summary>
		/// A new view of the type registered under name; its DataContext is set when one is given.
		/// </summary>
		public static FrameworkElement CreateView(string name, object dataContext)
		{
			FrameworkElement view = (FrameworkElement)Activator.CreateInstance(views[name]);
			if (dataContext != null)
			{
				view.DataContext = dataContext;
			}
			return view;
		}

		public static void ShowWindow(string name, object dataContext)
		{
			Window window = new Window();
			window.Title = name;
			window.SizeToContent = SizeToContent.WidthAndHeight;
			window.Content = CreateView(name, dataContext);
			window.Show();
		}

		#endregion Methods
	}
}
