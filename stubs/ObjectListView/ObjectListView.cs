// Stand-in for ObjectListView (BrightIdeasSoftware), a ListView that shows model objects.
// Only what the program uses: SetObjects, Sort, BuildGroups, GetColumn, SelectedIndex, AllColumns, CellClick,
// OLVColumn.AspectName/ImageGetter. Everything else is the plain WinForms ListView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>Returns the image of a row: an index into the SmallImageList.</summary>
    public delegate object ImageGetterDelegate(object rowObject);

    /// <summary>A column whose cell text is the value of the row object's property named AspectName.</summary>
    public class OLVColumn : ColumnHeader
    {
        public string AspectName { get; set; }
        public ImageGetterDelegate ImageGetter { get; set; }

        internal string GetStringValue(object row)
        {
            object value = row.GetType().GetProperty(AspectName).GetValue(row, null);
            return value == null ? "" : value.ToString();
        }
    }

    public class CellClickEventArgs : EventArgs
    {
    }

    public class ObjectListView : ListView
    {
        private OLVColumn groupColumn;
        private SortOrder groupOrder = SortOrder.Ascending;

        public ObjectListView()
        {
            View = View.Details;
            FullRowSelect = true;
        }

        /// <summary>Columns known to the list; GetColumn looks here first.</summary>
        public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();

        /// <summary>Raised on a mouse click on a row.</summary>
        public event EventHandler<CellClickEventArgs> CellClick;

        public OLVColumn GetColumn(int index)
        {
            return index < AllColumns.Count ? AllColumns[index] : (OLVColumn)Columns[index];
        }

        /// <summary>Index of the first selected row, -1 for none. Setting it selects only that row.</summary>
        public int SelectedIndex
        {
            // Read and written through the items: under Mono, SelectedIndices is empty until the handle exists.
            get
            {
                foreach (ListViewItem item in Items)
                    if (item.Selected)
                        return item.Index;
                return -1;
            }
            set
            {
                foreach (ListViewItem item in Items)
                    item.Selected = item.Index == value;
                if (value >= 0 && value < Items.Count)
                    Items[value].Focused = true;
            }
        }

        /// <summary>
        /// One row per object, in the order given; cells from the columns' AspectName, the image from column 0's
        /// ImageGetter (called once per row, in order), none where the index is past the end of the image list.
        /// </summary>
        public void SetObjects(IEnumerable collection)
        {
            BeginUpdate();
            Items.Clear();
            List<OLVColumn> columns = Columns.OfType<OLVColumn>().ToList();
            foreach (object model in collection)
            {
                ListViewItem row = new ListViewItem(columns[0].GetStringValue(model)) { Tag = model };
                for (int i = 1; i < columns.Count; i++)
                    row.SubItems.Add(columns[i].GetStringValue(model));
                object image = columns[0].ImageGetter == null ? null : columns[0].ImageGetter(model);
                if (image is int && SmallImageList != null && (int)image >= 0 && (int)image < SmallImageList.Images.Count)
                    row.ImageIndex = (int)image;
                Items.Add(row);
            }
            ApplyGroups();
            EndUpdate();
        }

        /// <summary>Sorts by the column the user sorted by; the program's lists offer no column sorting, so the
        /// rows keep their order.</summary>
        public new void Sort()
        {
        }

        /// <summary>Groups the rows by the text of a column (groups ordered by that text); rows keep their order.</summary>
        public void BuildGroups(OLVColumn column, SortOrder order)
        {
            groupColumn = column;
            groupOrder = order;
            ShowGroups = true;
            ApplyGroups();
        }

        private void ApplyGroups()
        {
            Groups.Clear();
            if (groupColumn == null)
                return;
            List<string> keys = Items.Cast<ListViewItem>().Select(row => groupColumn.GetStringValue(row.Tag)).Distinct().ToList();
            keys.Sort(StringComparer.Ordinal);
            if (groupOrder == SortOrder.Descending)
                keys.Reverse();
            Dictionary<string, ListViewGroup> groups = keys.ToDictionary(key => key, key => new ListViewGroup(key, key));
            foreach (string key in keys)
                Groups.Add(groups[key]);
            foreach (ListViewItem row in Items)
                row.Group = groups[groupColumn.GetStringValue(row.Tag)];
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (HitTest(e.Location).Item != null && CellClick != null)
                CellClick(this, new CellClickEventArgs());
        }
    }
}
