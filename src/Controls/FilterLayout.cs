/*
 * Builds the two-column grid of the search filters: CreateGrid makes an auto-width label column
 * and a column that takes the remaining width, and AddRow appends one auto-height row per editor.
 */
using System.Windows;
using System.Windows.Controls;

namespace MileLio.Commons.UI.Controls
{
    /// <summary>
    /// The layout of the search filters: a label column and an editor column, one row per editor.
    /// </summary>
    internal static class FilterLayout
    {
        public static Grid CreateGrid()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            return grid;
        }

        public static void AddRow(Grid grid, string label, FrameworkElement editor)
        {
            // The row count before the add is the new row's index, so on a fresh grid the first
            // call fills row 0 and the second row 1.
            int row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            // With a null label, column 0 of the row stays empty and only the editor is placed.
            if (label != null)
            {
                TextBlock text = new TextBlock() { Text = label, Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
                Grid.SetRow(text, row);
                grid.Children.Add(text);
            }
            Grid.SetRow(editor, row);
            Grid.SetColumn(editor, 1);
            grid.Children.Add(editor);
        }
    }
}
