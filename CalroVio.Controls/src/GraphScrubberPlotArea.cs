/*
 * Draws a line graph of the values read from each ItemsSource item through the ValuePath binding
 * path into the template's PART_path element. UpdateGraph rebuilds the whole geometry when the
 * items, the Range, the template or the size changes, and does nothing until both PART_root and
 * ItemsSource are set. Values are scaled between the minimum and maximum of all items, while Range
 * picks which item indices are drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Collections;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Controls;

namespace CalroVio.Controls
{
    public class GraphScrubberPlotArea:Control
    {
        public GraphScrubberPlotArea()
        {
            DefaultStyleKey = typeof(GraphScrubberPlotArea);
            // The step between points comes from ActualWidth, so a new size redraws the graph.
            SizeChanged += new SizeChangedEventHandler(GraphScrubberPlotArea_SizeChanged);
        }

        void GraphScrubberPlotArea_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateGraph();
        }

        /// <summary>
        /// A list of items that are used to plot a spark lview
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = 
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(GraphScrubberPlotArea),new PropertyMetadata(null,new PropertyChangedCallback(OnItemsSourcePropertyChanged)));

        public static readonly DependencyProperty ValuePathProperty=DependencyProperty.Register("ValuePath",typeof(string),typeof(GraphScrubberPlotArea),new PropertyMetadata(null));
        /// <summary>
        /// Two bounds compared against item indices, both inclusive; the default from
        /// Double.MinValue to Double.MaxValue lets every item through.
        /// </summary>
        public static readonly DependencyProperty RangeProperty = DependencyProperty.Register("Range", typeof(double[]), typeof(GraphScrubberPlotArea), new PropertyMetadata(new double[]{Double.MinValue,Double.MaxValue},new PropertyChangedCallback(OnRangePropertyChanged)));
 
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        protected static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as GraphScrubberPlotArea).UpdateGraph();
        }

        public string ValuePath
        {
            get { return (string)GetValue(ValuePathProperty); }
            set { SetValue(ValuePathProperty, value); }
        }


        private Grid rootElement = null;
        private Path graphics = null;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            this.rootElement = this.GetTemplateChild("PART_root") as Grid;
            this.graphics = this.GetTemplateChild("PART_path") as Path;


            UpdateGraph();


        }


        public double[] Range
        {
            get { return (double[])GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }


        protected static void OnRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            (d as GraphScrubberPlotArea).UpdateGraph();       
        }

        /// <summary>
        /// Class to support value items from a collection binding.
        /// </summary>
        
        private class GraphScrubberItem : DependencyObject
        {

            /// <summary>
            /// Being a DependencyObject lets a Binding target Value, which is how any item's
            /// ValuePath is turned into a double.
            /// </summary>
            public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(GraphScrubberItem), new PropertyMetadata(0.0));
            public double Value
            {
                get { return (double)GetValue(ValueProperty); }
                set { SetValue(ValueProperty, value); }
            }
        }

        protected void UpdateGraph()
        {
            if (this.rootElement!=null && this.ItemsSource!=null)
            {
                // Start inverted so the first value sets both; the scale covers every item,
                // including those outside Range.
                double min = Double.MaxValue;
                double max = Double.MinValue;

                List<double> plot = new List<double>(10);
                int i = 0;

                foreach (object obj in ItemsSource)
                {
                    // A new binding per item, with the item as its source, reads that item's value
                    // into gi.
                    Binding valueBinding = new Binding(ValuePath);
                    valueBinding.Source = obj;

                    GraphScrubberItem gi = new GraphScrubberItem();
                    BindingOperations.SetBinding(gi, GraphScrubberItem.ValueProperty, valueBinding);

                    if (gi.Value < min)
                        min = gi.Value;

                    if (gi.Value > max)
                        max = gi.Value;

                    // Only indices inside Range are plotted, while i counts every item.
                    if (i >= this.Range[0] && i <= this.Range[1])
                        plot.Add(gi.Value);

                    i++;
                }


                // min - max is zero or negative; when all values are equal it is taken as -1, so
                // the flat line is drawn at the bottom, where min is drawn.
                double range = min - max;
                if (range == 0)
                    range = -1;

                GeometryGroup group = new GeometryGroup();
                
                // Horizontal step in whole pixels, truncated: a width of 100 with 3 points gives
                // 33, so segments run 0 to 33 and 33 to 66 and the rest stays empty. With no
                // plotted points the loop adds nothing and the path gets an empty group.
                int x = (int)(ActualWidth / plot.Count);

                int x0 = 0;
             
               for (int k= 0;k < plot.Count;k++)
               {

                    // Each point after the first draws one segment back to the one before, so n
                    // points give n - 1 lines.
                    if (k > 0)
                    {
                        

                        // With min 2 and max 10, range is -8; a value of 6 gives (6 - 2) / -8 =
                        // -0.5, which ClampRange turns into 0.5, so it sits at half height, the
                        // maximum at the top and the minimum at the bottom.
                        double y0 = ClampRange((plot[k - 1]- min)/ range, range);
                        double y1 = ClampRange((plot[k]-min) / range, range);

                        group.Children.Add(new LineGeometry() { StartPoint = new System.Windows.Point { X = x0 - x, Y = y0 * ActualHeight }, EndPoint = new System.Windows.Point { X = x0, Y = y1 * ActualHeight } });                       
                    }


                    x0 += x;
                }

                graphics.Data = group;			

            }
            
        }

        /// <summary>
        /// With a negative range, turns the 0 to -1 ratio into 1 to 0, so larger values are drawn
        /// higher because the y axis grows downward; otherwise returns the value as given.
        /// </summary>
        protected double ClampRange(double value, double range)
        {
            if (range < 0)
                return 1 - Math.Abs(value);

            return value;
        }


    }       
}
