/*
 * A content control that plays the template's Open and Closed visual states and raises Opened or
 * Closed when their storyboards finish. Open needs the template already applied to use the states;
 * without them, both methods raise their event at once, inside the call.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.Animation;


namespace CalroVio.Controls
{   
    public class PopupContainer:ContentControl
    {
        public event RoutedEventHandler Closed;
        public event RoutedEventHandler Opened;

        /// <summary>
        /// Template parts named Open and Closed, read as VisualState objects; either may be null,
        /// which makes the matching method skip its animation.
        /// </summary>
        private VisualState openingState;
        private VisualState closingState;

        private bool isOpen;

        public PopupContainer()
        {
            DefaultStyleKey = typeof(PopupContainer);
        }

        public void Close()
        {            
            if (closingState != null) {
                
                // Hooked before the state change so completion is not missed; unhooked first and
                // in the handler, so repeated closes do not stack.
                closingState.Storyboard.Completed -= new EventHandler(Storyboard_Completed);
                closingState.Storyboard.Completed += new EventHandler(Storyboard_Completed);
                VisualStateManager.GoToState(this, "Closed", true);
            } else {

                if (Closed != null)
                {
                    // The sender of Closed is this container; Opened's is null.
                    Closed(this, new RoutedEventArgs());
                }
            }            
        }

        void Storyboard_Completed(object sender, EventArgs e)
        {
            closingState.Storyboard.Completed -= new EventHandler(Storyboard_Completed);

            if (Closed != null)            
                Closed(this, new RoutedEventArgs());                        
        }

        void Storyboard_OpenCompleted(object sender, EventArgs e)
        {
            openingState.Storyboard.Completed -= new EventHandler(Storyboard_OpenCompleted);

            if (Opened != null)            
                Opened(null, new RoutedEventArgs());                        
        }

        public void Open()
        {
            if (openingState != null)
            {
                // Snaps to Closed without a transition first, so the opening animation always
                // starts from the closed look, even if the container was already open.
                VisualStateManager.GoToState(this, "Closed", false);
                VisualStateManager.GoToState(this, "Open", true);

                // Hooked after the state change; the handler removes itself when the storyboard
                // completes.
                openingState.Storyboard.Completed += new EventHandler(Storyboard_OpenCompleted);
            }
            else
            {
                if (Opened != null)
                    Opened(null, new RoutedEventArgs());               
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            openingState=GetTemplateChild("Open") as VisualState;
            closingState = GetTemplateChild("Closed") as VisualState; 
        }


       
    }


}
