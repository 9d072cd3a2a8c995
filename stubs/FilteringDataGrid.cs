// Stand-in for Labs.Filtering's FilteringDataGrid, outside code that is not to be had here: the
// screen uses it only as a DataGrid. Compiled into the main assembly, as the XAML names no assembly.
using System.Windows.Controls;

namespace Labs.Filtering
{
    public class FilteringDataGrid : DataGrid
    {
    }
}
