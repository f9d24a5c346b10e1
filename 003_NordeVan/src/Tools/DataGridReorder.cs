/*
 * Lets a user reorder the rows of a DataGridView bound to a BindingSource whose List is a List<T>,
 * either by drag and drop or with up and down toolbar buttons. The constructor wires the grid's
 * mouse and drag events and both button clicks. MouseDown records the pressed row and a small box
 * around the pointer, and MouseMove starts the drag once the pointer leaves that box. DragDrop and
 * the button handler move the item inside the list, rebuild the bindings, select the moved item,
 * commit the edit, and then raise OnReorderChange.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NordeVan.Tools
{
    public class DataGridReorder<T>
    {
        public DataGridView DataGrid { get; set; }
        public BindingSource DataSource { get; set; }
        /// <summary>
        /// Rectangle.Empty means no drag is armed, because the last press was not on a row.
        /// </summary>
        private Rectangle dragBoxFromMouseDown;
        public event ReorderChangeEvent OnReorderChange;
        private int rowIndexFromMouseDown;

        private ToolStripButton UpButton { get; set; }
        private ToolStripButton DownButton { get; set; }

        /// <summary>
        /// For the buttons, up is the button pressed, so it stays true even when Up wraps the first
        /// row to the end.
        /// </summary>
        public delegate void ReorderChangeEvent(T moved, bool up);

        public DataGridReorder(DataGridView dataGrid, ToolStripButton upButton, ToolStripButton downButton)
        {
            this.DataGrid = dataGrid;
            // The cast needs the grid to be bound through a BindingSource, and the handlers also
            // require its List to be a List<T>.
            DataSource = (BindingSource)dataGrid.DataSource;
            UpButton = upButton;
            DownButton = downButton;
            this.DataGrid.DragDrop += new DragEventHandler(this.dataGridView_DragDrop);
            this.DataGrid.DragOver += new DragEventHandler(this.dataGridView_DragOver);
            this.DataGrid.MouseDown += new MouseEventHandler(this.dataGridView_MouseDown);
            this.DataGrid.MouseMove += new MouseEventHandler(this.dataGridView_MouseMove);
            this.UpButton.Click += new EventHandler(this.upDownBtn_Click);
            this.DownButton.Click += new EventHandler(this.upDownBtn_Click);
        }

        private void dataGridView_DragDrop(object sender, DragEventArgs e)
        {
            var clientPoint = DataGrid.PointToClient(new Point(e.X, e.Y));
            var rowIndexOfItemUnderMouseToDrop = DataGrid.HitTest(clientPoint.X, clientPoint.Y).RowIndex;
            if (e.Effect == DragDropEffects.Move)
            {
                try
                {
                    DataGridViewRow rowToMove = e.Data.GetData(typeof(DataGridViewRow)) as DataGridViewRow;
                    var movedData = (T)rowToMove.DataBoundItem;
                    System.Collections.Generic.List<T> list = (System.Collections.Generic.List<T>)DataSource.List;
                    var oldIndex = list.IndexOf(movedData);
                    // A negative hit index, meaning the point is not over a row, becomes 0, the
                    // first row.
                    rowIndexOfItemUnderMouseToDrop = Math.Max(0, rowIndexOfItemUnderMouseToDrop);
                    // An index past the list, such as a grid row with no list item behind it,
                    // sends the item to the end.
                    if (rowIndexOfItemUnderMouseToDrop >= list.Count) // Move to last
                    {
                        list.Remove(movedData);
                        list.Add(movedData);
                    }
                    else
                    {
                        // Dropping a row on itself changes nothing and raises no event.
                        if (oldIndex == rowIndexOfItemUnderMouseToDrop)
                            return;
                        var underData = list[rowIndexOfItemUnderMouseToDrop];
                        list.Remove(movedData);
                        // Index of the target is read again after removal, because removing an
                        // earlier item shifts it down by one; a row moved down goes after it.
                        rowIndexOfItemUnderMouseToDrop = list.IndexOf(underData);
                        // Example with [A,B,C,D]: dragging A (index 0) onto C removes A, so C is
                        // at 1; since 0 > 1 is false, A goes to 2, giving [B,C,A,D]. Dragging D
                        // (index 3) onto B gives [A,D,B,C].
                        list.Insert(oldIndex > rowIndexOfItemUnderMouseToDrop ? rowIndexOfItemUnderMouseToDrop : rowIndexOfItemUnderMouseToDrop + 1, movedData);
                    }
                    // Sync list
                    DataSource.ResetBindings(false);
                    // After ResetBindings redraws the rows from the reordered list, Position
                    // selects the moved item at its new index; up is then whether the old index
                    // was after the target's index.
                    DataSource.Position = list.IndexOf(movedData);
                    DataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    // Notify change
                    OnReorderChange?.Invoke(movedData, oldIndex > rowIndexOfItemUnderMouseToDrop);
                }
                catch (Exception err)
                {
                    // Failures, such as drag data that is not a row bound to a T, are only written
                    // to the console, and no event is raised.
                    Console.WriteLine("dataGridView_DragDrop " + err.Message);
                }
            }
        }

        private void dataGridView_DragOver(object sender, DragEventArgs e)
        {
            // Every drag over the grid is accepted as a move, which is the only effect DragDrop
            // acts on.
            e.Effect = DragDropEffects.Move;
        }

        private void dataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only when the left button is held and the pointer leaves the box set
            // on MouseDown, so plain clicks just select.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // If the mouse moves outside the rectangle, start the drag.
                if (dragBoxFromMouseDown != Rectangle.Empty &&
                    !dragBoxFromMouseDown.Contains(e.X, e.Y))
                {
                    // The DataGridViewRow itself is the drag data, and DragDrop reads it back by
                    // that type.
                    DataGrid.DoDragDrop(DataGrid.Rows[rowIndexFromMouseDown], DragDropEffects.Move);
                }
            }
        }

        private void dataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            rowIndexFromMouseDown = DataGrid.HitTest(e.X, e.Y).RowIndex;
            if (rowIndexFromMouseDown != -1)
            {
                Size dragSize = SystemInformation.DragSize;
                // The box has the system drag size and is centered on the press point.
                dragBoxFromMouseDown = new Rectangle(
                    new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
            }
            else
                // Reset the rectangle if the mouse is not over an item in the ListBox.
                dragBoxFromMouseDown = Rectangle.Empty;
        }

        /// <summary>
        /// Both buttons share this handler, and sender decides the direction.
        /// </summary>
        private void upDownBtn_Click(object sender, EventArgs e)
        {
            var up = (sender == UpButton);
            // A pending cell edit is committed first, so the edited value moves with its row.
            if (DataGrid.IsCurrentCellDirty)
                DataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            var index = DataSource.Position;
            // An empty list has no current row (-1): there is nothing to move.
            if (index < 0)
                return;
            System.Collections.Generic.List<T> list = (System.Collections.Generic.List<T>)DataSource.List;
            var item = list[index];
            if (up)
            {
                if (index == 0) // Move to last
                {
                    list.Remove(item);
                    list.Add(item);
                }
                else
                {
                    // Example with [A,B,C] and C selected (index 2): B is the item above, C is
                    // removed, B is at 1, and C is inserted there, giving [A,C,B].
                    var underData = list[index - 1];
                    list.Remove(item);
                    int under_index = list.IndexOf(underData);
                    list.Insert(under_index, item);
                }
            }
            else
            {
                if (index == list.Count - 1) // Move to first
                {
                    list.Remove(item);
                    list.Insert(0, item);
                }
                else
                {
                    var underData = list[index + 1];
                    list.Remove(item);
                    int under_index = list.IndexOf(underData);
                    // Example with [A,B,C] and A selected (index 0): B is below, A is removed, B
                    // is at 0, and A goes to 1, giving [B,A,C].
                    list.Insert(under_index + 1, item);
                }
            }
            // Sync list
            DataSource.ResetBindings(false);
            // Reselects the moved item so repeated clicks keep moving the same row.
            DataSource.Position = list.IndexOf(item);
            DataGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            // Notify change
            OnReorderChange?.Invoke(item, up);
        }
    }
}
