/*
 * A panel that places its children left to right, row by row, in equal square cells. Each cell's
 * side is the panel width divided by Columns. Measuring passes the full available size to every
 * child and claims all finite available space.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Metronome
{
    public class SquareGrid : Panel
    {
        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(Int32), typeof(SquareGrid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(Int32), typeof(SquareGrid), new PropertyMetadata(1));

        public Int32 Rows
        {
            get
            {
                return (Int32)this.GetValue(RowsProperty);
            }
            set
            {
                this.SetValue(RowsProperty, value);
            }
        }

        public Int32 Columns
        {
            get
            {
                return (Int32)this.GetValue(ColumnsProperty);
            }
            set
            {
                this.SetValue(ColumnsProperty, value);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in this.Children)
            {
                child.Measure(availableSize);
            }

            // An infinite dimension is reported as 0 instead of infinity.
            return new Size(
                Double.IsPositiveInfinity(availableSize.Width) ? 0.0 : availableSize.Width,
                Double.IsPositiveInfinity(availableSize.Height) ? 0.0 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Both sides use the width, so the cells stay square and Rows takes no part in layout.
            // For example, a width of 400 with 4 columns gives cells of 100 by 100.
            Size size = new Size(finalSize.Width / this.Columns, finalSize.Width / this.Columns);
            Int32 curRow = 0;
            Int32 curCol = 0;

            foreach (UIElement child in this.Children)
            {
                child.Arrange(new Rect(new Point(size.Width * curCol, size.Height * curRow), size));
                curCol++;
                // For example, with 3 columns the fourth child wraps to row 1, column 0.
                if (curCol == this.Columns)
                {
                    curRow++;
                    curCol = 0;
                }
            }

            return finalSize;
        }
    }
}
