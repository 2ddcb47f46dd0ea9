// Stand-in for the ObjectListView library (namespace BrightIdeasSoftware), written from its callers in this
// code base only: just the types and members they use, over System.Windows.Forms.ListView, for Mono.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CheckBoxState = System.Windows.Forms.VisualStyles.CheckBoxState;

namespace BrightIdeasSoftware;

public delegate object AspectGetterDelegate(object rowObject);
public delegate bool BooleanCheckStateGetterDelegate(object rowObject);
public delegate bool BooleanCheckStatePutterDelegate(object rowObject, bool newValue);
public delegate bool CanExpandGetterDelegate(object model);
public delegate IEnumerable ChildrenGetterDelegate(object model);

public interface IRenderer { }

public class TextMatchFilter
{
    internal string Text;
    /// <summary>
    /// The list argument is ignored and the filter only carries its text for HighlightTextRenderer
    /// to draw; ObjectListView's filter also hides non-matching rows once set as the list's filter,
    /// which never happens here.
    /// </summary>
    public static TextMatchFilter Contains(ObjectListView olv, string text) => new TextMatchFilter { Text = text };
}

// Draws the first case-insensitive match of its filter's text in a cell of the column it renders.
public class HighlightTextRenderer : IRenderer
{
    internal TextMatchFilter Filter;
    public HighlightTextRenderer(TextMatchFilter filter) { Filter = filter; }
    public Pen FramePen { get; set; }
    public Brush FillBrush { get; set; } = Brushes.Yellow;
    public Brush TextBrush { get; set; }
}

/// <summary>
/// LinePen is never read: the tree draws only its indent and +/- box, with no connecting lines,
/// whereas ObjectListView's TreeRenderer draws those lines with this pen.
/// </summary>
public class TreeRenderer { public Pen LinePen { get; set; } }

// Kept only: the callers never show an overlay.
public class TextOverlay
{
    public ContentAlignment Alignment { get; set; }
    public Font Font { get; set; }
    public Color TextColor { get; set; }
    public Color BorderColor { get; set; }
    public float BorderWidth { get; set; }
    public int Rotation { get; set; }
    public string Text { get; set; }
}

// Kept only: the callers never attach it.
public class CellBorderDecoration
{
    public Pen BorderPen { get; set; }
    public Brush FillBrush { get; set; }
    public Size BoundsPadding { get; set; }
    public float CornerRounding { get; set; }
}

public class HeaderStateStyle
{
    public Color BackColor { get; set; }
    public Color ForeColor { get; set; }
    public Color FrameColor { get; set; }
    public float FrameWidth { get; set; }
}

public class HeaderFormatStyle { public HeaderStateStyle Normal { get; set; } }

public class ToolTipShowingEventArgs : EventArgs
{
    public int ColumnIndex { get; internal set; }
    public OLVListItem Item { get; internal set; }
    public string Text { get; set; }
    public int? AutoPopDelay { get; set; }
}

/// <summary>
/// Derived from EventArgs, so a handler cannot cancel the change: OnColumnClick applies the new
/// state right after raising the event, whereas ObjectListView's arguments are cancellable.
/// </summary>
public class HeaderCheckBoxChangingEventArgs : EventArgs { public CheckState NewCheckState { get; internal set; } }
public class TreeBranchCollapsedEventArgs : EventArgs { public object Model { get; internal set; } }
/// <summary>
/// Both carry no data here, so FormatCell and CellClick handlers learn nothing about the row,
/// column or cell and cannot change its look, unlike ObjectListView's versions.
/// </summary>
public class FormatCellEventArgs : EventArgs { }
public class CellClickEventArgs : EventArgs { }

public class OLVListItem : ListViewItem
{
    internal OLVListItem(object row) { RowObject = row; }
    public object RowObject { get; }
}

public class HeaderControl
{
    static readonly FieldInfo field = typeof(ListView).GetField("header_control", BindingFlags.NonPublic | BindingFlags.Instance);
    readonly ObjectListView olv;
    internal readonly Control Ctl; // Mono's header child control, if there is one
    internal HeaderControl(ObjectListView lv) { olv = lv; Ctl = field?.GetValue(lv) as Control; }
    public void Invalidate() { if (Ctl != null) Ctl.Invalidate(); else olv.Invalidate(); }
}

public class OLVColumn : ColumnHeader
{
    CheckState headerCheckState;
    public string AspectName { get; set; }
    public AspectGetterDelegate AspectGetter { get; set; }
    public bool AutoCompleteEditor { get; set; }
    public AutoCompleteMode AutoCompleteEditorMode { get; set; }
    public bool CheckBoxes { get; set; }
    public bool FillsFreeSpace { get; set; }
    public bool Groupable { get; set; }
    public bool HeaderCheckBox { get; set; }
    public bool HeaderCheckBoxUpdatesRowCheckBoxes { get; set; } = true;
    public bool IsVisible { get; set; } = true;
    public IRenderer Renderer { get; set; }
    public bool ShowTextInHeader { get; set; } = true;

    public CheckState HeaderCheckState
    {
        get => headerCheckState;
        set { headerCheckState = value; (ListView as ObjectListView)?.HeaderControl.Invalidate(); }
    }

    public object GetValue(object rowObject)
    {
        if (AspectGetter != null) return AspectGetter(rowObject);
        if (rowObject == null || string.IsNullOrEmpty(AspectName)) return null;
        Type t = rowObject.GetType();
        // Only a plain property or field name is found; a dotted path, which ObjectListView's
        // AspectName follows through nested objects, finds neither here and gives null.
        PropertyInfo p = t.GetProperty(AspectName);
        return p != null ? p.GetValue(rowObject, null) : t.GetField(AspectName)?.GetValue(rowObject);
    }
}

// Always a virtual ListView: rows are made on demand from the models, and cells, check boxes and
// headers are drawn here (OwnerDraw).
public class ObjectListView : ListView, ISupportInitialize
{
    public enum ColumnSelectBehaviour { None }

    internal List<object> objs = new List<object>();
    readonly HashSet<object> checkedSet = new HashSet<object>(); // check state when there is no getter
    readonly Timer tipTimer = new Timer { Interval = 500 };
    OLVColumn sortColumn;
    SortOrder sortOrder;
    bool selPending, tipHeader;
    int tipRow = -2, tipCol = -2;
    Point tipAt;

    public ObjectListView()
    {
        View = View.Details;
        OwnerDraw = true;
        VirtualMode = true;
        // Windows selects a row on a click anywhere in its first column; Mono only on its text's measured
        // width from x=2 (missing the tree's indent). Every list here has one column or sets this anyway.
        FullRowSelect = true;
        HeaderControl = new HeaderControl(this);
        tipTimer.Tick += (s, e) => ShowTip();
        if (HeaderControl.Ctl != null)
        {
            HeaderControl.Ctl.MouseMove += (s, e) => Hover(true, -1, ColumnAt(e.X), e.Location);
            HeaderControl.Ctl.MouseLeave += (s, e) => Hover(false, -2, -2, Point.Empty);
        }
    }

    public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();
    public Color AlternateRowBackColor { get; set; }
    public bool UseAlternatingBackColors { get; set; }
    public BooleanCheckStateGetterDelegate BooleanCheckStateGetter { get; set; }
    public BooleanCheckStatePutterDelegate BooleanCheckStatePutter { get; set; }
    public ToolTip CellToolTip { get; } = new ToolTip();
    /// <summary>
    /// Stored only: Ctrl+C copies nothing to the clipboard here, whereas ObjectListView copies the
    /// selected rows when this is set.
    /// </summary>
    public bool CopySelectionOnControlC { get; set; }
    public bool CopySelectionOnControlCUsesDragSource { get; set; }
    public HeaderControl HeaderControl { get; }
    public HeaderFormatStyle HeaderFormatStyle { get; set; }
    public TextOverlay OverlayText { get; set; } = new TextOverlay();
    /// <summary>
    /// Stored only: no Ctrl+A handling is added, unlike ObjectListView, which selects every row
    /// when this is set.
    /// </summary>
    public bool SelectAllOnControlA { get; set; }
    public bool SelectColumnsMenuStaysOpen { get; set; }
    /// <summary>
    /// Stored only: a right-click on the header opens no column chooser here, unlike
    /// ObjectListView.
    /// </summary>
    public bool SelectColumnsOnRightClick { get; set; }
    public ColumnSelectBehaviour SelectColumnsOnRightClickBehaviour { get; set; }
    public Color SelectedForeColor { get; set; }
    public bool ShowImagesOnSubItems { get; set; }
    public bool UseCellFormatEvents { get; set; }
    public bool UseFilterIndicator { get; set; }
    /// <summary>
    /// Both stored only: rows are never filtered and no filter indicator is drawn in any header.
    /// </summary>
    public bool UseFiltering { get; set; }
    public Color UnfocusedHighlightBackgroundColor { get; set; }
    public Color UnfocusedHighlightForegroundColor { get; set; }

    public event EventHandler<CellClickEventArgs> CellClick;
    public event EventHandler<ToolTipShowingEventArgs> CellToolTipShowing;
    public event EventHandler<FormatCellEventArgs> FormatCell;
    public event EventHandler<HeaderCheckBoxChangingEventArgs> HeaderCheckBoxChanging;
    public event EventHandler<ToolTipShowingEventArgs> HeaderToolTipShowing;
    public event EventHandler SelectionChanged;

    void ISupportInitialize.BeginInit() { }
    void ISupportInitialize.EndInit() { }

    // The models, overridden by the virtual list (its data source) and the tree (its visible rows).
    internal virtual int ModelCount => objs.Count;
    internal virtual object ModelAt(int i) => objs[i];
    internal virtual int ModelIndex(object m) => objs.IndexOf(m);
    internal virtual void SortBy(OLVColumn c, SortOrder o)
    {
        int sign = o == SortOrder.Ascending ? 1 : -1;
        objs.Sort((x, y) =>
        {
            IComparable a = c.GetValue(x) as IComparable, b = c.GetValue(y) as IComparable;
            return sign * (a == null || b == null ? (a == null ? 0 : 1) - (b == null ? 0 : 1) : a.CompareTo(b));
        });
    }

    public IEnumerable Objects => Models(m => true);
    public IList CheckedObjects => Models(IsChecked);
    public IList SelectedObjects => new ArrayList(SelectedIndices.Cast<int>().Where(i => i < ModelCount).Select(ModelAt).ToList());

    ArrayList Models(Func<object, bool> keep)
    {
        var l = new ArrayList();
        for (int i = 0; i < ModelCount; i++) if (keep(ModelAt(i))) l.Add(ModelAt(i));
        return l;
    }

    public object SelectedObject
    {
        get => SelectedIndices.Count > 0 && SelectedIndices[0] < ModelCount ? ModelAt(SelectedIndices[0]) : null;
        set
        {
            int i = value == null ? -1 : ModelIndex(value);
            if (i >= 0 && SelectedIndices.Count == 1 && SelectedIndices[0] == i) return;
            SelectedIndices.Clear();
            if (i < 0) return;
            SelectedIndices.Add(i);
            if (IsHandleCreated) EnsureVisible(i);
        }
    }

    public void SetObjects(IEnumerable collection)
    {
        Rebuild(() =>
        {
            objs = collection == null ? new List<object>() : collection.Cast<object>().ToList();
            if (sortColumn != null) SortBy(sortColumn, sortOrder);
        });
    }

    public void BuildList() => Rebuild(null);

    // Refreshes the row count and redraws. When this class changes the models itself (change), the
    // selected models stay selected where they still are; Mono drops the selection when the count changes.
    internal void Rebuild(Action change)
    {
        bool had = SelectedIndices.Count > 0;
        var sel = change == null ? null : new HashSet<object>(SelectedObjects.Cast<object>());
        change?.Invoke();
        int n = ModelCount;
        if (VirtualListSize != n) VirtualListSize = n;
        if (sel != null && sel.Count > 0)
        {
            var want = new List<int>();
            for (int i = 0; i < n; i++) if (sel.Contains(ModelAt(i))) want.Add(i);
            if (!new HashSet<int>(want).SetEquals(SelectedIndices.Cast<int>()))
            {
                SelectedIndices.Clear();
                foreach (int i in want) SelectedIndices.Add(i);
            }
        }
        if (had && SelectedIndices.Count < (sel?.Count ?? 1)) SelectionMayHaveChanged();
        Invalidate();
    }

    public void RebuildColumns()
    {
        var shown = AllColumns.Where(c => c.IsVisible).ToArray();
        if (!shown.SequenceEqual(Columns.OfType<OLVColumn>()))
        {
            Columns.Clear();
            Columns.AddRange(shown);
        }
        BuildList();
    }

    public OLVColumn GetColumn(int index) => (OLVColumn)Columns[index];
    public OLVListItem GetItem(int index) => (OLVListItem)Items[index];
    public int GetItemCount() => ModelCount;

    bool IsChecked(object m) => BooleanCheckStateGetter != null ? BooleanCheckStateGetter(m) : checkedSet.Contains(m);

    void PutChecked(object m, bool v)
    {
        if (BooleanCheckStatePutter != null) BooleanCheckStatePutter(m, v);
        else if (v) checkedSet.Add(m);
        else checkedSet.Remove(m);
    }

    public void CheckObject(object modelObject) { PutChecked(modelObject, true); Invalidate(); }

    public void UncheckAll()
    {
        foreach (object m in Models(m => true)) PutChecked(m, false);
        checkedSet.Clear();
        Invalidate();
    }

    /// <summary>
    /// dx is ignored and dy is turned into whole rows by the top row's height, e.g. dy 50 with
    /// 17-pixel rows moves the top item down 2 rows; ObjectListView scrolls by pixels in both
    /// directions.
    /// </summary>
    public void LowLevelScroll(int dx, int dy)
    {
        int n = Items.Count;
        if (n == 0 || !IsHandleCreated) return;
        int top = TopItem?.Index ?? 0;
        int h = Math.Max(1, Items[top].Bounds.Height);
        TopItem = Items[Math.Max(0, Math.Min(n - 1, top + dy / h))];
    }

    protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
    {
        object m = e.ItemIndex < ModelCount ? ModelAt(e.ItemIndex) : null;
        var it = new OLVListItem(m);
        for (int c = 0; c < Columns.Count; c++)
        {
            string s = m == null ? "" : ((Columns[c] as OLVColumn)?.GetValue(m)?.ToString() ?? "");
            if (c == 0) it.Text = s; else it.SubItems.Add(s);
            if (UseCellFormatEvents) FormatCell?.Invoke(this, new FormatCellEventArgs());
        }
        if (m != null) it.Checked = IsChecked(m);
        it.BackColor = UseAlternatingBackColors && e.ItemIndex % 2 == 1 && !AlternateRowBackColor.IsEmpty ? AlternateRowBackColor : BackColor;
        e.Item = it;
    }

    protected override void OnCacheVirtualItems(CacheVirtualItemsEventArgs e)
    {
        if (this is VirtualObjectListView v) v.VirtualListDataSource?.PrepareCache(e.StartIndex, e.EndIndex);
        base.OnCacheVirtualItems(e);
    }

    // Mono toggles the item it made for a check box click and reports it here: keep it in the model.
    protected override void OnItemChecked(ItemCheckedEventArgs e)
    {
        if (e.Item is OLVListItem it && it.RowObject != null) PutChecked(it.RowObject, it.Checked);
        Invalidate();
        base.OnItemChecked(e);
    }

    protected override void OnSelectedIndexChanged(EventArgs e) { SelectionMayHaveChanged(); base.OnSelectedIndexChanged(e); }

    protected override void OnVirtualItemsSelectionRangeChanged(ListViewVirtualItemsSelectionRangeChangedEventArgs e)
    {
        SelectionMayHaveChanged();
        base.OnVirtualItemsSelectionRangeChanged(e);
    }

    // SelectionChanged is raised once, after a run of item selection changes has finished.
    void SelectionMayHaveChanged()
    {
        if (selPending) return;
        selPending = true;
        if (IsHandleCreated) BeginInvoke((Action)RaiseSelectionChanged); else RaiseSelectionChanged();
    }

    void RaiseSelectionChanged() { selPending = false; SelectionChanged?.Invoke(this, EventArgs.Empty); }

    int ColumnLeft(ColumnHeader c) => Columns.Cast<ColumnHeader>().Where(o => o.DisplayIndex < c.DisplayIndex).Sum(o => o.Width);

    int ColumnAt(int x)
    {
        foreach (ColumnHeader c in Columns)
            if (x >= ColumnLeft(c) && x < ColumnLeft(c) + c.Width) return c.Index;
        return -1;
    }

    // A click on a header's check box toggles it; a click elsewhere on a header sorts by that column.
    protected override void OnColumnClick(ColumnClickEventArgs e)
    {
        base.OnColumnClick(e);
        OLVColumn c = Columns[e.Column] as OLVColumn;
        if (c == null) return;
        if (c.HeaderCheckBox && PointToClient(MousePosition).X - ColumnLeft(c) < 20)
        {
            var ns = c.HeaderCheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
            HeaderCheckBoxChanging?.Invoke(this, new HeaderCheckBoxChangingEventArgs { NewCheckState = ns });
            c.HeaderCheckState = ns;
            if (c.HeaderCheckBoxUpdatesRowCheckBoxes)
                for (int i = 0; i < ModelCount; i++) { OLVListItem it = GetItem(i); if (it.Checked != (ns == CheckState.Checked)) it.Checked = !it.Checked; }
            Invalidate();
            return;
        }
        sortOrder = c == sortColumn && sortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
        sortColumn = c;
        Rebuild(() => SortBy(c, sortOrder));
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
        base.OnMouseClick(e);
        if (HitTest(e.Location).Item != null) CellClick?.Invoke(this, new CellClickEventArgs());
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        ListViewHitTestInfo h = HitTest(e.Location);
        Hover(false, h.Item?.Index ?? -2, h.Item == null ? -2 : h.Item.SubItems.IndexOf(h.SubItem), e.Location);
    }

    protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); Hover(false, -2, -2, Point.Empty); }

    // A tool tip is asked for after the mouse has rested half a second on one cell or header.
    void Hover(bool header, int row, int col, Point p)
    {
        if (header == tipHeader && row == tipRow && col == tipCol) return;
        tipHeader = header; tipRow = row; tipCol = col; tipAt = p;
        tipTimer.Stop();
        CellToolTip.Hide(this);
        if (col >= 0 && (header || row >= 0 && row < ModelCount)) tipTimer.Start();
    }

    void ShowTip()
    {
        tipTimer.Stop();
        if (!tipHeader && tipRow >= Items.Count) return;
        var e = new ToolTipShowingEventArgs { ColumnIndex = tipCol, Item = tipHeader ? null : GetItem(tipRow) };
        (tipHeader ? HeaderToolTipShowing : CellToolTipShowing)?.Invoke(this, e);
        if (!string.IsNullOrEmpty(e.Text))
            CellToolTip.Show(e.Text, this, tipAt.X + 12, tipAt.Y + 20, e.AutoPopDelay ?? CellToolTip.AutoPopDelay);
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        foreach (OLVColumn c in Columns.OfType<OLVColumn>().Where(c => c.FillsFreeSpace))
            c.Width = Math.Max(30, ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 4 - Columns.Cast<ColumnHeader>().Where(o => o != c).Sum(o => o.Width));
    }

    protected override void Dispose(bool disposing) { if (disposing) tipTimer.Dispose(); base.Dispose(disposing); }

    static Color Or(Color c, Color d) => c.IsEmpty ? d : c;

    protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
    {
        HeaderStateStyle s = HeaderFormatStyle?.Normal;
        Rectangle r = e.Bounds;
        using (var b = new SolidBrush(Or(s?.BackColor ?? Color.Empty, SystemColors.Control))) e.Graphics.FillRectangle(b, r);
        using (var p = new Pen(Or(s?.FrameColor ?? Color.Empty, SystemColors.ControlDark), Math.Max(1, s?.FrameWidth ?? 1)))
            e.Graphics.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
        var c = e.Header as OLVColumn;
        r.X += 3; r.Width -= 3;
        if (c != null && c.HeaderCheckBox)
        {
            CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(r.X, r.Y + (r.Height - 13) / 2),
                c.HeaderCheckState == CheckState.Checked ? CheckBoxState.CheckedNormal : c.HeaderCheckState == CheckState.Indeterminate ? CheckBoxState.MixedNormal : CheckBoxState.UncheckedNormal);
            r.X += 17; r.Width -= 17;
        }
        if (c == null || c.ShowTextInHeader)
            TextRenderer.DrawText(e.Graphics, e.Header.Text, Font, r, Or(s?.ForeColor ?? Color.Empty, ForeColor), Flags);
    }

    const TextFormatFlags Flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;

    protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
    {
        Graphics g = e.Graphics;
        Rectangle r = e.Bounds;
        var it = (OLVListItem)e.Item;
        bool sel = (e.ItemState & ListViewItemStates.Selected) != 0 && (Focused || !HideSelection) && (FullRowSelect || e.ColumnIndex == 0);
        Color back = !sel ? it.BackColor : Focused ? SystemColors.Highlight : Or(UnfocusedHighlightBackgroundColor, SystemColors.Highlight);
        Color fore = !sel ? ForeColor : Focused ? Or(SelectedForeColor, SystemColors.HighlightText) : Or(UnfocusedHighlightForegroundColor, SystemColors.HighlightText);
        using (var b = new SolidBrush(back)) g.FillRectangle(b, r);
        if (e.ColumnIndex == 0)
        {
            int x = DrawTreePart(g, it, r);
            r.X += x; r.Width -= x;
            if (CheckBoxes)
            {
                CheckBoxRenderer.DrawCheckBox(g, new Point(r.X + 2, r.Y + (r.Height - 13) / 2), it.Checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
                r.X += 18; r.Width -= 18;
            }
        }
        r.X += 2; r.Width -= 2;
        string text = e.SubItem.Text;
        var hr = (Columns[e.ColumnIndex] as OLVColumn)?.Renderer as HighlightTextRenderer;
        string find = hr?.Filter?.Text;
        int at = string.IsNullOrEmpty(find) ? -1 : text.IndexOf(find, StringComparison.OrdinalIgnoreCase);
        if (at >= 0)
        {
            var sz = new Size(int.MaxValue, r.Height);
            int x0 = TextRenderer.MeasureText(g, text.Substring(0, at), Font, sz, Flags).Width;
            if (at == 0) x0 = 0;
            var m = new Rectangle(r.X + x0, r.Y + 1, TextRenderer.MeasureText(g, text.Substring(at, find.Length), Font, sz, Flags).Width, r.Height - 2);
            if (hr.FillBrush != null) g.FillRectangle(hr.FillBrush, m);
            if (hr.FramePen != null) g.DrawRectangle(hr.FramePen, m.X, m.Y, m.Width - 1, m.Height - 1);
            TextRenderer.DrawText(g, text.Substring(0, at), Font, r, fore, Flags);
            TextRenderer.DrawText(g, text.Substring(at, find.Length), Font, m, (hr.TextBrush as SolidBrush)?.Color ?? fore, Flags);
            r.X = m.Right; r.Width -= m.Right - e.Bounds.X;
            text = text.Substring(at + find.Length);
        }
        TextRenderer.DrawText(g, text, Font, r, fore, Flags | TextFormatFlags.EndEllipsis);
    }

    // The tree draws its indentation and expand marker here and returns their width.
    internal virtual int DrawTreePart(Graphics g, OLVListItem it, Rectangle r) => 0;
}

public interface IVirtualListDataSource
{
    int GetObjectCount();
    object GetNthObject(int n);
    int GetObjectIndex(object model);
    void PrepareCache(int from, int to);
    void Sort(OLVColumn column, SortOrder order);
    void RemoveObjects(ICollection modelObjects);
}

public abstract class AbstractVirtualListDataSource : IVirtualListDataSource
{
    /// <summary>
    /// The list view is not kept, so a derived source has no reference to it, unlike
    /// ObjectListView's class, which stores it in a protected listView field.
    /// </summary>
    protected AbstractVirtualListDataSource(VirtualObjectListView listView) { }
    public virtual int GetObjectCount() => 0;
    public virtual object GetNthObject(int n) => null;
    public virtual int GetObjectIndex(object model) => -1;
    public virtual void PrepareCache(int from, int to) { }
    public virtual void Sort(OLVColumn column, SortOrder order) { }
    public virtual void RemoveObjects(ICollection modelObjects) { }
}

public class VirtualObjectListView : ObjectListView
{
    IVirtualListDataSource source;

    public IVirtualListDataSource VirtualListDataSource
    {
        get => source;
        set { Rebuild(() => source = value); }
    }

    internal override int ModelCount => source?.GetObjectCount() ?? base.ModelCount;
    internal override object ModelAt(int i) => source != null ? source.GetNthObject(i) : base.ModelAt(i);
    internal override int ModelIndex(object m) => source?.GetObjectIndex(m) ?? base.ModelIndex(m);
    internal override void SortBy(OLVColumn c, SortOrder o) { if (source != null) source.Sort(c, o); else base.SortBy(c, o); }
}

// The visible rows of the tree are kept as the plain model list: roots, and below each expanded
// branch its children, one indent deeper.
public class TreeListView : VirtualObjectListView
{
    const int Indent = 16;
    IEnumerable roots = new ArrayList();
    readonly HashSet<object> expanded = new HashSet<object>();
    readonly Dictionary<object, IList> children = new Dictionary<object, IList>();
    readonly Dictionary<object, int> depth = new Dictionary<object, int>();

    /// <summary>
    /// Stored only: checking a branch neither checks its children nor updates its parent, unlike
    /// ObjectListView's hierarchical check boxes.
    /// </summary>
    public bool HierarchicalCheckboxes { get; set; }
    public CanExpandGetterDelegate CanExpandGetter { get; set; }
    public ChildrenGetterDelegate ChildrenGetter { get; set; }
    public TreeRenderer TreeColumnRenderer { get; } = new TreeRenderer();
    public event EventHandler<TreeBranchCollapsedEventArgs> Collapsed;

    public IEnumerable Roots
    {
        get => roots;
        set { roots = value ?? new ArrayList(); expanded.Clear(); children.Clear(); Flatten(); }
    }

    public void Expand(object model) { if (CanExpand(model) && expanded.Add(model)) Flatten(); }

    /// <summary>
    /// Private here, so a branch can only be collapsed by a click on its marker; ObjectListView's
    /// Collapse is public.
    /// </summary>
    void Collapse(object model)
    {
        if (!expanded.Remove(model)) return;
        Flatten();
        Collapsed?.Invoke(this, new TreeBranchCollapsedEventArgs { Model = model });
    }

    // Expands the branches above the model when it is not shown yet, then scrolls it into view.
    public void EnsureModelVisible(object modelObject)
    {
        if (ModelIndex(modelObject) < 0 && Reveal(roots, modelObject)) Flatten();
        int i = ModelIndex(modelObject);
        if (i >= 0 && IsHandleCreated) EnsureVisible(i);
    }

    bool Reveal(IEnumerable nodes, object m)
    {
        foreach (object n in nodes)
            if (Equals(n, m) || CanExpand(n) && Reveal(Children(n), m)) { if (!Equals(n, m)) expanded.Add(n); return true; }
        return false;
    }

    bool CanExpand(object m) => CanExpandGetter != null && CanExpandGetter(m);

    IList Children(object m)
    {
        if (!children.TryGetValue(m, out IList l))
            children[m] = l = new ArrayList((ChildrenGetter?.Invoke(m) ?? new object[0]).Cast<object>().ToList());
        return l;
    }

    void Flatten()
    {
        Rebuild(() =>
        {
            objs.Clear();
            depth.Clear();
            Add(roots, 0);
        });
    }

    void Add(IEnumerable nodes, int d)
    {
        foreach (object n in nodes)
        {
            objs.Add(n);
            depth[n] = d;
            if (expanded.Contains(n)) Add(Children(n), d + 1);
        }
    }

    /// <summary>
    /// Sorting does nothing in the tree: a header click still records the sort column but keeps the
    /// rows in tree order, whereas ObjectListView's TreeListView sorts each branch's children.
    /// </summary>
    internal override void SortBy(OLVColumn c, SortOrder o) { }

    internal override int DrawTreePart(Graphics g, OLVListItem it, Rectangle r)
    {
        if (it.RowObject == null) return 0;
        int x = r.X + depth[it.RowObject] * Indent + 3, y = r.Y + (r.Height - 9) / 2;
        if (CanExpand(it.RowObject))
        {
            g.FillRectangle(Brushes.White, x, y, 8, 8);
            g.DrawRectangle(Pens.Gray, x, y, 8, 8);
            g.DrawLine(Pens.Black, x + 2, y + 4, x + 6, y + 4);
            if (!expanded.Contains(it.RowObject)) g.DrawLine(Pens.Black, x + 4, y + 2, x + 4, y + 6);
        }
        return x + Indent - r.X;
    }

    // A click on a branch's +/- marker expands or collapses it.
    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        var it = HitTest(e.Location).Item as OLVListItem;
        if (it?.RowObject == null || Columns.Count == 0 || !CanExpand(it.RowObject)) return;
        int x = e.X - (it.Bounds.X + depth[it.RowObject] * Indent);
        if (x < 0 || x >= Indent) return;
        if (expanded.Contains(it.RowObject)) Collapse(it.RowObject); else Expand(it.RowObject);
    }
}
