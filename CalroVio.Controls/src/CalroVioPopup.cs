/*
 * Shows PopupContent in a PopupContainer placed on the main window's root Grid, centred under a
 * target element, when IsOpen becomes true, and closes it when IsOpen becomes false. Each open
 * builds a fresh container, positions it through its margin and opens it at once or after it
 * loads. Each close asks the container to play its close and removes it from the grid once its
 * Closed event fires.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;

namespace CalroVio.Controls
{
    public class CalroVioPopup:Control
    {
        public static readonly DependencyProperty PopupTargetProperty =
            DependencyProperty.Register("PopupTarget", typeof(FrameworkElement), typeof(CalroVioPopup), new UIPropertyMetadata(null));

        public static readonly DependencyProperty PopupContentProperty =
            DependencyProperty.Register("PopupContent", typeof(FrameworkElement), typeof(CalroVioPopup), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty=
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(CalroVioPopup), new PropertyMetadata(false, new PropertyChangedCallback(OnIsOpenPropertyChanged)));
        
        public FrameworkElement PopupTarget
        {
            get { return (FrameworkElement)GetValue(PopupTargetProperty); }
            set { SetValue(PopupTargetProperty, value); }
        }

        public FrameworkElement PopupContent
        {
            get { return (FrameworkElement)GetValue(PopupContentProperty); }
            set { SetValue(PopupContentProperty, value); }
        }

        public bool IsOpen
        {
            get{ return(bool)GetValue(IsOpenProperty);}
            set{ SetValue(IsOpenProperty,value);}
        }

        /// <summary>
        /// Only a real change of value calls this, so HidePopup runs only after a true has already
        /// opened a container.
        /// </summary>
        public static void OnIsOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            if ((bool)args.NewValue) {
                (d as CalroVioPopup).DisplayPopup();
            } else {
                (d as CalroVioPopup).HidePopup();                
            }
        }
        

        public CalroVioPopup()
        {
            DefaultStyleKey = typeof(CalroVioPopup);

            // Collapsed so the control takes no room where it is declared; its content is shown in
            // the main window's grid instead.
            this.Visibility = Visibility.Collapsed;
        }
                

        #region protected


        /// <summary>
        /// The main window's root Grid, looked up on the first open and kept for all later opens
        /// and closes; the window's content must be a Grid.
        /// </summary>
        Grid rootContent = null;
        /// <summary>
        /// The container currently showing or opening; set to null once that container has closed.
        /// </summary>
        PopupContainer popupContainer = null;
       
        protected void HidePopup()
        {
            // Hooked before Close, because a container with no closing state raises Closed inside
            // Close itself.
            popupContainer.Closed += new RoutedEventHandler(popupContainer_Closed);
            popupContainer.Close();                       
        }

        void  popupContainer_Closed(object sender, RoutedEventArgs e)
         {
            // The sender is the container that closed; when the popup was opened again during
            // the closing animation, popupContainer is already the new one and stays.
            PopupContainer closedContainer = (PopupContainer)sender;
            closedContainer.Closed -= new RoutedEventHandler(popupContainer_Closed);            
            // Content is cleared before removal so PopupContent, which can have only one parent,
            // can be hosted by a later container.
            closedContainer.Content = null;

            rootContent.Children.Remove(closedContainer);
            if (popupContainer == closedContainer)
                popupContainer = null;
        }

        protected void DisplayPopup()
        {
            if (rootContent == null)
                rootContent = Application.Current.MainWindow.Content as Grid;
            
            double width = 0;
            FrameworkElement targetElement;

            if (PopupTarget == null) {
                // Uses this control's own Width, NaN (sized to the content) unless set: the
                // control is collapsed, so measuring it would give zero.
                width = this.Width;
                targetElement = this.Parent as FrameworkElement;
            }  else {
                width = PopupTarget.Width; 
                targetElement = PopupTarget;
            }            
            

            // A container still playing its closing animation gives the content up to the new one.
            if (popupContainer != null)
                popupContainer.Content = null;

            popupContainer = new PopupContainer();                       
            // The content becomes the new container's content and is forced visible.
            popupContainer.Content = PopupContent;
            popupContainer.HorizontalAlignment = HorizontalAlignment.Left;
            popupContainer.VerticalAlignment = VerticalAlignment.Top;        
            popupContainer.Width = width;
            PopupContent.Visibility=Visibility.Visible;
            
            rootContent.Children.Add(popupContainer);

            // Measured against the grid's size right away, before layout, so DesiredSize gives the
            // width used for centring.
            popupContainer.Measure(new Size(rootContent.ActualWidth, rootContent.ActualHeight));


            // The target's bottom-centre point, in grid coordinates, is the anchor.
            Point coords = targetElement.TranslatePoint(new Point(targetElement.ActualWidth / 2, targetElement.ActualHeight), rootContent);

            
            // Centres the container under the anchor: an anchor at (300, 80) with a desired width
            // of 200 gives a left margin of 200 and a top margin of 80.
            popupContainer.Margin = new Thickness(coords.X - popupContainer.DesiredSize.Width / 2, coords.Y, 0, 0);

            // When this call builds the template, its visual states are found and Open can run
            // now; otherwise opening waits until the container has loaded.
            if (popupContainer.ApplyTemplate())
            {
                popupContainer.Open();
            }
            else
            {
                popupContainer.Loaded += new RoutedEventHandler(popupContainer_Loaded);
            }
        }

        void popupContainer_Loaded(object sender, RoutedEventArgs e)
        {
            popupContainer.Loaded -= new RoutedEventHandler(popupContainer_Loaded);
            popupContainer.Open();
        }        

        #endregion

    }
}
