// Stand-in for ObjectListView (BrightIdeasSoftware), a ListView that shows model objects.
// Only what the program uses: SetObjects, Sort, BuildGroups, GetColumn, SelectedIndex, CellClick,
// OLVColumn.AspectName/ImageGetter. Everything else is the plain WinForms ListView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>Returns the image of a row: an index into the SmallImageList (or an image key).</summary>
    public delegate object ImageGetterDelegate(object rowObject);

    /// <summary>A column whose cell text is the value of the row object's property named AspectName.</summary>
    public class OLVColumn : ColumnHeader
    {
        public string AspectName { get; set; }
        public ImageGetterDelegate ImageGetter { get; set; }

        /// <summary>The cell text of this column for a row object ("" when the aspect is missing or null).</summary>
        public string GetStringValue(object row)
        {
            if (row == null || string.IsNullOrEmpty(AspectName)) return row?.ToString() ?? "";
            var prop = row.GetType().GetProperty(AspectName);
            object value = prop != null ? prop.GetValue(row, null) : row.GetType().GetField(AspectName)?.GetValue(row);
            return value?.ToString() ?? "";
        }
    }

    public class CellClickEventArgs : EventArgs
    {
        public object Model { get; internal set; }
        public ListViewItem Item { get; internal set; }
        public int RowIndex { get; internal set; } = -1;
        public int ColumnIndex { get; internal set; } = -1;
    }

    public class ObjectListView : ListView
    {
        // Each item remembers the object it shows.
        private sealed class Row : ListViewItem { public object Model; }

        private OLVColumn sortColumn, groupColumn;
        private SortOrder sortOrder = SortOrder.None, groupOrder = SortOrder.Ascending;

        public ObjectListView() { View = View.Details; FullRowSelect = true; }

        /// <summary>Columns known to the list; the designer may fill it. GetColumn looks here first.</summary>
        public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();

        public event EventHandler<CellClickEventArgs> CellClick;

        public OLVColumn GetColumn(int index) =>
            index < AllColumns.Count ? AllColumns[index] : (OLVColumn)Columns[index];

        /// <summary>Index of the first selected row, -1 for none. Setting it selects only that row.</summary>
        public virtual int SelectedIndex
        {
            // Read and written through the items: under Mono, SelectedIndices is empty until the handle exists.
            get { foreach (ListViewItem item in Items) if (item.Selected) return item.Index; return -1; }
            set
            {
                foreach (ListViewItem item in Items) item.Selected = item.Index == value;
                if (value >= 0 && value < Items.Count) Items[value].Focused = true;
            }
        }

        /// <summary>One row per object, in the order given; cells from the columns' AspectName.</summary>
        public virtual void SetObjects(IEnumerable collection)
        {
            BeginUpdate();
            Items.Clear();
            var columns = Columns.OfType<OLVColumn>().ToList();
            foreach (object model in collection ?? new object[0])
            {
                var row = new Row { Model = model, Text = columns.Count > 0 ? columns[0].GetStringValue(model) : model?.ToString() ?? "" };
                for (int i = 1; i < columns.Count; i++) row.SubItems.Add(columns[i].GetStringValue(model));
                object image = columns.Count > 0 ? columns[0].ImageGetter?.Invoke(model) : null;
                if (image is int index && SmallImageList != null && index >= 0 && index < SmallImageList.Images.Count) row.ImageIndex = index;
                else if (image is string key && SmallImageList != null && SmallImageList.Images.ContainsKey(key)) row.ImageKey = key;
                Items.Add(row);
            }
            ApplyGroups();
            EndUpdate();
        }

        /// <summary>Re-sorts by the column the user last sorted by (column click); otherwise keeps the order.</summary>
        public new void Sort()
        {
            if (sortColumn == null || sortOrder == SortOrder.None) return;
            var rows = Items.OfType<Row>().ToList();
            var sorted = rows.OrderBy(r => sortColumn.GetStringValue(r.Model), StringComparer.CurrentCultureIgnoreCase).ToList();
            if (sortOrder == SortOrder.Descending) sorted.Reverse();
            BeginUpdate();
            Items.Clear();
            Items.AddRange(sorted.ToArray());
            ApplyGroups();
            EndUpdate();
        }

        /// <summary>Groups rows by the text of a column (groups ordered by that text); rows keep their order.</summary>
        public virtual void BuildGroups(OLVColumn column, SortOrder order)
        {
            groupColumn = column;
            groupOrder = order;
            ShowGroups = column != null;
            ApplyGroups();
        }

        private void ApplyGroups()
        {
            Groups.Clear();
            if (groupColumn == null) return;
            var rows = Items.OfType<Row>().ToList();
            var keys = rows.Select(r => groupColumn.GetStringValue(r.Model)).Distinct().ToList();
            if (groupOrder != SortOrder.None) keys.Sort(StringComparer.Ordinal);
            if (groupOrder == SortOrder.Descending) keys.Reverse();
            var groups = keys.ToDictionary(k => k, k => new ListViewGroup(k, k));
            foreach (string key in keys) Groups.Add(groups[key]);
            foreach (Row row in rows) row.Group = groups[groupColumn.GetStringValue(row.Model)];
        }

        protected override void OnColumnClick(ColumnClickEventArgs e)
        {
            base.OnColumnClick(e);
            if (!(Columns[e.Column] is OLVColumn column)) return;
            sortOrder = column == sortColumn && sortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            sortColumn = column;
            Sort();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            ListViewHitTestInfo hit = HitTest(e.Location);
            if (hit.Item == null) return;
            CellClick?.Invoke(this, new CellClickEventArgs
            {
                Model = (hit.Item as Row)?.Model,
                Item = hit.Item,
                RowIndex = hit.Item.Index,
                ColumnIndex = hit.SubItem != null ? hit.Item.SubItems.IndexOf(hit.SubItem) : 0,
            });
        }
    }
}
