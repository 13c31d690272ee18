// Stand-in for the host program's ReflectionStudio.Components library, which is not to be had:
// only the members that the ABINFON screen calls.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace ReflectionStudio.Components.UserControls
{
    /// <summary>The base of a screen that the host program docks as a document.</summary>
    public class DocumentBase : UserControl
    {
        public DatePicker dateChooser;

        public string Title { get; set; }

        public virtual void SetUp(Dictionary<string, object> dicParamater)
        {
        }
    }

    /// <summary>Shows the wait cursor until it is disposed.</summary>
    public class LongOperation : IDisposable
    {
        public LongOperation(DocumentBase document, string message)
        {
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = null;
        }
    }
}

namespace Labs.Filtering
{
    /// <summary>The result grid; the screen uses DataGrid's own members only.</summary>
    public class FilteringDataGrid : DataGrid
    {
    }
}
