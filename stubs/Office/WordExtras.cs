// Stand-in for the add-in runtime's task pane collection, the part the Word add-in reads: its panes, in order.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Tools
{
    public partial class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>
    {
        public IEnumerator<CustomTaskPane> GetEnumerator() => ((IEnumerable<CustomTaskPane>)Panes.ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
