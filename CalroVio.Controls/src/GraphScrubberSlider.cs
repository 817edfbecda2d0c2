/*
 * A draggable window over its parent whose position and width live entirely in its left and right
 * Margin. Pressing the thumb or either handle records the pointer position relative to the parent
 * and hooks a move handler. Each move shifts the margins while keeping the window inside the
 * parent and at least MinWidth wide, and releasing unhooks the handler and turns the margins into
 * Range. The parent must be a FrameworkElement, since every position and width is measured against
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalroVio.Controls
{
    public class GraphScrubberSlider:ContentControl
    {
        public GraphScrubberSlider()
        {
            DefaultStyleKey = typeof(GraphScrubberSlider);
        }

        public static readonly DependencyProperty RangeProperty =
            DependencyProperty.Register("Range", typeof(double[]), typeof(GraphScrubberSlider), new PropertyMetadata(null));

        public double[] Range
        {
            get { return (double[])GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }


        /// <summary>
        /// Pointer position at the last press or move, in the parent's coordinates; each move
        /// handler works from the difference and then replaces it.
        /// </summary>
        private Point lastDragPoint;
        private Button leftHandle = null;
        private Button rightHandle = null;
        private Button thumb = null;

        public override void OnApplyTemplate()
        {
 	        base.OnApplyTemplate();

            // The template must supply all three buttons, since each is used directly below.
            this.leftHandle = GetTemplateChild("PART_leftHandle") as Button;
            this.rightHandle = GetTemplateChild("PART_rightHandle") as Button;
            this.thumb = GetTemplateChild("PART_thumb") as Button;

            this.thumb.PreviewMouseDown += new MouseButtonEventHandler(thumb_PreviewMouseDown);
            this.thumb.PreviewMouseUp += new MouseButtonEventHandler(thumb_PreviewMouseUp);

            this.leftHandle.PreviewMouseDown += new MouseButtonEventHandler(leftHandle_MouseDown);
            this.leftHandle.PreviewMouseUp += new MouseButtonEventHandler(leftHandle_MouseUp);

            this.rightHandle.PreviewMouseDown += new MouseButtonEventHandler(rightHandle_MouseDown);
            this.rightHandle.PreviewMouseUp += new MouseButtonEventHandler(rightHandle_MouseUp);


            SizeChanged += new SizeChangedEventHandler(GraphScrubberSlider_SizeChanged);
        }

        void GraphScrubberSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Range becomes the window's edges as fractions of the parent width: a width of 400 with
        /// Left 100 and Right 50 gives 0.25 and (100 + 250) / 400 = 0.875.
        /// </summary>
        protected void CalculateRange()
        {
            FrameworkElement parent = this.Parent as FrameworkElement;

            double left = this.Margin.Left/parent.ActualWidth;
            double right = parent.ActualWidth-this.Margin.Left-this.Margin.Right;

            right = (this.Margin.Left+right)/parent.ActualWidth; 
            Range = new double[] { left, right };

        }


        #region LayoutDragEvents

        /// <summary>
        /// Releasing recomputes Range and detaches the move handler hooked by the matching press;
        /// each handle has the same pair.
        /// </summary>
        void thumb_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            CalculateRange();
            this.thumb.PreviewMouseMove -= new MouseEventHandler(thumb_PreviewMouseMove);
        }

        void rightHandle_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CalculateRange();
            this.rightHandle.PreviewMouseMove -= new MouseEventHandler(rightHandle_MouseMove);
        }

        void leftHandle_MouseUp(object sender, MouseButtonEventArgs e)
        {
            CalculateRange();
            this.leftHandle.PreviewMouseMove-=new MouseEventHandler (leftHandle_MouseMove);
        }


        void thumb_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.lastDragPoint = e.GetPosition(this.Parent as FrameworkElement);
            this.thumb.PreviewMouseMove += new MouseEventHandler(thumb_PreviewMouseMove);
        }

        void rightHandle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.lastDragPoint = e.GetPosition(this.Parent as FrameworkElement);
            this.rightHandle.PreviewMouseMove += new MouseEventHandler(rightHandle_MouseMove);
        }

        void leftHandle_MouseDown(object sender, MouseButtonEventArgs e)
        {          
            this.lastDragPoint = e.GetPosition(this.Parent as FrameworkElement);
            this.leftHandle.PreviewMouseMove += new MouseEventHandler(leftHandle_MouseMove);
        }

        

        /// <summary>
        /// Moves the whole window: the offset is added to the left margin and taken from the right.
        /// </summary>
        void thumb_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point newPoint = e.GetPosition(this.Parent as FrameworkElement);

            FrameworkElement parent = this.Parent as FrameworkElement;

            double xoff = newPoint.X-this.lastDragPoint.X;

            double left=this.Margin.Left+xoff;
            double right = this.Margin.Right+(xoff*-1);

            // At an edge the window stops: the overshoot is taken back from the other margin too,
            // so the width stays the same.
            if (left < 0) {
                // For example, width 400, Left 10, Right 50 and a drag of -30 give left -20 and
                // right 80, which become 0 and 60.
                right += left;
                left = 0;
            }

            if (right < 0) {
                left += right;
                right= 0;
            }

            
            // If the window is still narrower than MinWidth, it is pinned to the left edge when
            // left is 0 and otherwise to the right edge, exactly MinWidth wide.
            if ((parent.ActualWidth-left-right)<this.MinWidth && left==0)
                right = parent.ActualWidth-this.MinWidth;
            else if ((parent.ActualWidth - left - right) < this.MinWidth) {
                right = 0;
                left = parent.ActualWidth - this.MinWidth;
            }           

            this.Margin = new Thickness(){Bottom = 0, Top= 0, Left= left, Right=right};

            this.lastDragPoint = newPoint;
        }


        /// <summary>
        /// Moves only the right edge; xoff is the old x minus the new x, so dragging left grows the
        /// right margin.
        /// </summary>
        void rightHandle_MouseMove(object sender, MouseEventArgs e)
        {
            Point newPoint = e.GetPosition(this.Parent as FrameworkElement);

            FrameworkElement parent = this.Parent as FrameworkElement;

            double xoff = this.lastDragPoint.X - newPoint.X;

            double right = this.Margin.Right + xoff;			

            // Keeps the width at MinWidth or more: with a parent of 400, Left 100 and MinWidth 50,
            // a right margin of 300 would leave 0, so right becomes 250.
            if ((parent.ActualWidth - right - this.Margin.Left) < this.MinWidth) {
                right = parent.ActualWidth - this.MinWidth-this.Margin.Left;
            }

            // The right margin never drops below 0, so the edge stops at the parent's right side.
            if (right > 0) {
                this.Margin = new Thickness() { Bottom = 0, Top = 0, Left = this.Margin.Left, Right = right };
            } else {
                this.Margin = new Thickness() { Bottom = 0, Top = 0, Left = this.Margin.Left, Right =0 };
            }



            this.lastDragPoint = newPoint;
        }


        /// <summary>
        /// Mirrors the right-handle move for the left edge: the offset adds to the left margin, the
        /// width is held at MinWidth or more, and the left margin stops at 0.
        /// </summary>
        void leftHandle_MouseMove(object sender, MouseEventArgs e)
        {
            Point newPoint = e.GetPosition(this.Parent as FrameworkElement);

            FrameworkElement parent = this.Parent as FrameworkElement;

            double xoff = newPoint.X - this.lastDragPoint.X;

            double left = this.Margin.Left + xoff;

           

            if ((parent.ActualWidth - left - this.Margin.Right) < this.MinWidth)
            {
                left = parent.ActualWidth - this.MinWidth - this.Margin.Right;
            }

            if (left > 0)
            {
                this.Margin = new Thickness() { Bottom = 0, Top = 0, Left = left, Right = this.Margin.Right };
            }
            else
            {
                this.Margin = new Thickness() { Bottom = 0, Top = 0, Left = 0, Right = this.Margin.Right };
            }

            this.lastDragPoint = newPoint;
        }

        #endregion
    }
}
