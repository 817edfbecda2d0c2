/*
 * Shows content beside a label column and can open an annotation popup when the pointer hovers.
 * UpdateLabel runs on Loaded, on every size change and on each Visibility change reported by a
 * PropertyWatcher. It fetches the template parts and sizes the label column from the LabelWidth
 * value set on the parent. A 500 ms DispatcherTimer starts on mouse enter and restarts on every
 * mouse move, but only while AnnotationContent is set. Its tick opens the popup, and moving or
 * leaving closes it, so the annotation appears only after the pointer has rested.
 * isAnnotationVisible records whether this control has the popup open.
 */
namespace CalroVio.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

	/// <summary>
	/// PART_Popup is declared as ContentControl but cast to CalroVioPopup; a part of another type is
	/// treated as missing.
	/// </summary>
	[TemplatePart(Name = "PART_Popup", Type = typeof(ContentControl))]
	[TemplatePart(Name = "PART_LabelColumn", Type = typeof(ColumnDefinition))]
    public class AnnotatedLine : ContentControl
    {
		#region Fields (9)

		public static readonly DependencyProperty AnnotationContentProperty = DependencyProperty.Register("AnnotationContent", typeof(object), typeof(AnnotatedLine), new PropertyMetadata(null));
		public static readonly DependencyProperty AnnotationMarginProperty = DependencyProperty.Register("AnnotationMargin", typeof(Thickness), typeof(AnnotatedLine), new UIPropertyMetadata(default(Thickness)));
		public static readonly DependencyProperty LabelContentProperty = DependencyProperty.Register("LabelContent", typeof(object), typeof(AnnotatedLine), new PropertyMetadata(null));
		/// <summary>
		/// Registered as attached so a container can set one width for all its lines. UpdateLabel
		/// reads it from Parent, and the default of 300 applies when the parent sets nothing.
		/// </summary>
		public static readonly DependencyProperty LabelWidthProperty = DependencyProperty.RegisterAttached("LabelWidth", typeof(double), typeof(AnnotatedLine), new PropertyMetadata((double)300));
		/// <summary>
		/// Guards opening and closing so IsOpen is written only on a real change of state.
		/// </summary>
		private Boolean isAnnotationVisible;
		private ColumnDefinition labelColumn;
		/// <summary>
		/// Stays null until UpdateLabel first runs, so a tick or a close before that leaves the
		/// popup alone.
		/// </summary>
		private CalroVioPopup popupControl;
		private PropertyWatcher visibilityWatcher;

		private DispatcherTimer timer;

		#endregion Fields

		#region Constructors (1)

		public AnnotatedLine()
        {
            DefaultStyleKey = typeof(AnnotatedLine);
            
            timer = new DispatcherTimer();
            // Arguments are days, hours, minutes, seconds and milliseconds, giving a 500 ms delay.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            timer.Tick += new EventHandler(timer_Tick);

            MouseEnter += new MouseEventHandler(AnnotatedLine_MouseEnter);
            MouseLeave += new MouseEventHandler(AnnotatedLine_MouseLeave);
            MouseMove += new MouseEventHandler(AnnotatedLine_MouseMove);
            Loaded += new RoutedEventHandler(AnnotatedLine_Loaded);

            // Lets a change of this control's own Visibility rerun UpdateLabel.
            visibilityWatcher = new PropertyWatcher(this, "Visibility");
            visibilityWatcher.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(visibilityWatcher_PropertyChanged);
            
            this.SizeChanged += new SizeChangedEventHandler(AnnotatedLine_SizeChanged);
		}

		#endregion Constructors

		#region Properties (3)

		public object AnnotationContent
		{
			get { return GetValue(AnnotationContentProperty); }
			set { SetValue(AnnotationContentProperty, value); }
		}

		public Thickness AnnotationMargin
		{
			get { return (Thickness)GetValue(AnnotationMarginProperty); }
			set { SetValue(AnnotationMarginProperty, value); }
		}
		public object LabelContent
		{
			get { return GetValue(LabelContentProperty); }
			set { SetValue(LabelContentProperty, value); }
		}

		#endregion Properties

		#region Methods (11)

		// Public Methods (2) 

		public static double GetLabelWidth(DependencyObject obj)
		{
			return (double)obj.GetValue(LabelWidthProperty);
		}

		public static void SetLabelWidth(DependencyObject obj, double value)
		{
			obj.SetValue(LabelWidthProperty, value);
		}

		// Protected Methods (1) 

		protected void UpdateLabel()
		{
			// Parent is the logical parent. If it is not a FrameworkElement, or the column part is
			// missing, the parts are still fetched but no size is set.
			FrameworkElement parent = Parent as FrameworkElement;			
			labelColumn = GetTemplateChild("PART_LabelColumn") as ColumnDefinition;
			popupControl = GetTemplateChild("PART_Popup") as CalroVioPopup;

            if (parent != null && labelColumn != null)
            {
				// Example: a parent with LabelWidth 150 gives a column 150 wide and an
				// AnnotationMargin of 150 left and 10 top, so the annotation starts just past the
				// label.
				labelColumn.Width = new GridLength((double)parent.GetValue(LabelWidthProperty));
                AnnotationMargin = new Thickness((double)parent.GetValue(LabelWidthProperty), 10, 0, 0);
            }
		}

		// Private Methods (8) 

		private void AnnotatedLine_Loaded(object sender, RoutedEventArgs e)
		{
			UpdateLabel();

			// Resets the state on each load so the popup starts closed.
			isAnnotationVisible = false;
			if (popupControl != null)
			{
				popupControl.IsOpen = false;
			}
		}

		private void AnnotatedLine_MouseEnter(object sender, MouseEventArgs e)
		{
			// Stopping first means a second enter restarts the full 500 ms instead of continuing
			// an earlier countdown.
			timer.Stop();

            if (AnnotationContent != null)
            {
                timer.Start();
            }
		}

		private void AnnotatedLine_MouseLeave(object sender, MouseEventArgs e)
		{
			CloseAnnotation();
		}

		private void AnnotatedLine_MouseMove(object sender, MouseEventArgs e)
		{
			// Every move hides an open annotation and restarts the countdown, so the popup opens
			// only after 500 ms without movement.
			CloseAnnotation();

            if (AnnotationContent != null)
            {
                timer.Start();
            }			
		}

		private void AnnotatedLine_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateLabel();
		}

        private void CloseAnnotation()
        {
            timer.Stop();
            if (isAnnotationVisible)
            {
                isAnnotationVisible = false;
                if (popupControl != null)
                {
                    popupControl.IsOpen = false;
                }
            }
        }

		private void timer_Tick(object sender, EventArgs e)
		{			
			// Stopped here so the popup opens once per rest rather than on every 500 ms interval.
			timer.Stop();
			if (!isAnnotationVisible)
			{
				isAnnotationVisible = true;
				if (popupControl != null)
				{
					popupControl.IsOpen = true;
				}
			}			
		}

		private void visibilityWatcher_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			UpdateLabel();
		}

		#endregion Methods
    }
}
