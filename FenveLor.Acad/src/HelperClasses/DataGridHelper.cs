using System.Windows.Controls;
using System.Windows.Data;
using FenveLor.Models;

namespace FenveLor.HelperClasses
{
    /// <summary>
    /// Shows a TableData in a DataGrid: one text column per header, bound by index to the row's
    /// cells, and one grid row per table row.
    /// </summary>
    internal static class DataGridHelper
    {
        public static void SetTableData(DataGrid grid, TableData data)
        {
            grid.ItemsSource = null;
            grid.Columns.Clear();
            for (int i = 0; i < data.ColumnHeaders.Count; i++)
            {
                DataGridTextColumn column = new DataGridTextColumn();
                // The header is the topic's shown name; the edit handlers look columns up by it.
                column.Header = data.ColumnHeaders[i].Name;
                column.Binding = new Binding("Cells[" + i + "]");
                grid.Columns.Add(column);
            }
            grid.ItemsSource = data.Rows;
        }
    }
}
