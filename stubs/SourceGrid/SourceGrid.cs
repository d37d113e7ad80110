// Stand-in for SourceGrid and DevAge.Drawing (outside code, not served): a grid control that paints rows, columns,
// fixed header rows, text/image/link cells, selects rows and raises the button controller's Executed on a click.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevAge.Drawing
{
	public enum ContentAlignment { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
}

namespace SourceGrid
{
	using SourceGrid.Cells;

	/// <summary>
	/// This stub defines only None and All. SourceGrid's ClipboardMode is a flags enum that also
	/// has separate Copy, Cut, Paste and Delete values.
	/// </summary>
	public enum ClipboardMode { None, All }
	/// <summary>
	/// SourceGrid also has ForColumns. This stub has only Default and ForRows, and its grid never
	/// reads OptimizeMode.
	/// </summary>
	public enum CellOptimizeMode { Default, ForRows }
	/// <summary>
	/// SourceGrid also offers Column selection. Here only Cell and Row exist.
	/// </summary>
	public enum GridSelectionMode { Cell, Row }
	[Flags] public enum FocusStyle { None = 0, RemoveSelectionOnLostFocus = 1 }
	// Default columns share the spare width in StretchToFit; EnableAutoSizeView columns keep theirs.
	public enum AutoSizeMode { Default, EnableAutoSizeView }

	public struct Position
	{
		public readonly int Row, Column;
		public Position(int row, int column) { Row = row; Column = column; }
	}

	public class CellContext
	{
		public readonly Grid Grid;
		public readonly Position Position;
		public CellContext(Grid grid, Position position) { Grid = grid; Position = position; }
		public Cell Cell { get { return Grid[Position.Row, Position.Column]; } }
	}

	public class Selection { public bool EnableMultiSelection; public FocusStyle FocusStyle; }

	public class GridLine { internal Grid Grid; }

	public class GridRow : GridLine
	{
		internal readonly Dictionary<GridColumn, Cell> Cells = new Dictionary<GridColumn, Cell>();
		private bool _visible = true;
		public bool Visible { get { return _visible; } set { _visible = value; Grid.Changed(); } }
		public int Index { get { return Grid.Rows.Items.IndexOf(this); } }
	}

	public class GridColumn : GridLine
	{
		private int _width = -1;
		public int Width { get { return _width < 0 ? Grid.DefaultWidth : _width; } set { _width = value; Grid.Invalidate(); } }
		public AutoSizeMode AutoSizeMode;
	}

	public class Lines<T> where T : GridLine, new()
	{
		protected readonly Grid G;
		internal readonly List<T> Items = new List<T>();
		internal Lines(Grid grid) { G = grid; }
		public T this[int index] { get { return Items[index]; } }
		public int Count { get { return Items.Count; } }
		public void Insert(int index) { Items.Insert(index, new T { Grid = G }); G.Changed(); }
		public void Remove(int index) { Items.RemoveAt(index); G.Changed(); }
		public void Clear() { Items.Clear(); G.Changed(); }
	}

	public class Columns : Lines<GridColumn>
	{
		internal Columns(Grid grid) : base(grid) { }
		public void StretchToFit()
		{
			List<GridColumn> stretch = Items.FindAll(c => c.AutoSizeMode == AutoSizeMode.Default);
			int spare = G.BodyWidth - Items.Sum(c => c.Width);
			foreach (GridColumn c in stretch) c.Width = Math.Max(G.MinimumWidth, c.Width + spare / stretch.Count);
		}
	}

	public class Grid : UserControl
	{
		public Grid()
		{
			Rows = new Lines<GridRow>(this);
			Columns = new Columns(this);
			DoubleBuffered = true;
			ResizeRedraw = true;
			Controls.Add(_vs);
			_vs.ValueChanged += (s, e) => Invalidate();
		}
		public ClipboardMode ClipboardMode { get; set; }
		public CellOptimizeMode OptimizeMode { get; set; }
		public GridSelectionMode SelectionMode { get; set; }
		public string ToolTipText { get; set; }
		public int DefaultHeight { get; set; } = 20;
		public int DefaultWidth { get; set; } = 50;
		public int FixedRows { get; set; }
		public int FixedColumns { get; set; }
		public int MinimumWidth { get; set; }
		public bool AutoStretchColumnsToFitWidth { get; set; }
		public readonly Selection Selection = new Selection();
		public Lines<GridRow> Rows { get; private set; }
		public Columns Columns { get; private set; }
		private GridRow _selRow;
		private int _selCol;
		private readonly VScrollBar _vs = new VScrollBar { Dock = DockStyle.Right, LargeChange = 1, Visible = false };
		internal int BodyWidth { get { return ClientSize.Width - (_vs.Visible ? _vs.Width : 0); } }

		public Cell this[int row, int column]
		{
			get { Cell c; Rows[row].Cells.TryGetValue(Columns[column], out c); return c; }
			set { value.Grid = this; value.Row = Rows[row]; Rows[row].Cells[Columns[column]] = value; Changed(); }
		}

		internal void Changed()
		{
			// The scroll bar steps by whole rows; fixed rows stay on top.
			int hidden = Rows.Items.Count(r => r.Visible) - ClientSize.Height / DefaultHeight;
			_vs.Maximum = Math.Max(0, hidden);
			_vs.Visible = hidden > 0;
			if (AutoStretchColumnsToFitWidth) Columns.StretchToFit();
			Invalidate();
		}

		// Visits the cell rectangles of visible rows, last row first, so fixed (top) rows paint over scrolled ones.
		private void Each(Action<Position, Rectangle> act)
		{
			List<Point> tops = new List<Point>();
			int y = 0;
			for (int r = 0; r < Rows.Count; r++)
				if (Rows[r].Visible) { tops.Add(new Point(r, r < FixedRows ? y : y - _vs.Value * DefaultHeight)); y += DefaultHeight; }
			tops.Reverse();
			foreach (Point t in tops)
				for (int c = 0, x = 0; c < Columns.Count; x += Columns[c++].Width)
					act(new Position(t.X, c), new Rectangle(x, t.Y, Columns[c].Width, DefaultHeight));
		}

		private Cell HitTest(Point pt, out Position pos)
		{
			Position hit = new Position(-1, -1);
			Each((p, r) => { if (r.Contains(pt)) hit = p; });
			pos = hit;
			return hit.Row < 0 ? null : this[hit.Row, hit.Column];
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Each((p, r) =>
			{
				Cell c = this[p.Row, p.Column];
				bool sel = Rows[p.Row] == _selRow && (SelectionMode == GridSelectionMode.Row || p.Column == _selCol);
				if (c != null) c.View.Draw(e.Graphics, r, c, Font, sel);
			});
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			Focus();
			Position p;
			Cell c = HitTest(e.Location, out p);
			if (p.Row >= FixedRows) { _selRow = Rows[p.Row]; _selCol = p.Column; Invalidate(); }
			if (c != null) foreach (Cells.Controllers.Button b in c.Controller.ToArray()) b.OnExecuted(new CellContext(this, p));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			Position p;
			Cell c = HitTest(e.Location, out p);
			Cursor = c != null && c.Controller.Count > 0 ? Cursors.Hand : Cursors.Default;
		}

		/// <summary>
		/// Only Ctrl+C is handled in this stub: for any mode but None, it copies the selected row's
		/// cell values joined by tabs. SourceGrid also handles cut, paste and delete when its
		/// clipboard mode allows them.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Control && e.KeyCode == Keys.C && ClipboardMode != ClipboardMode.None && _selRow != null)
				Clipboard.SetText(string.Join("\t", _selRow.Cells.Values.Select(c => Convert.ToString(c.Value))));
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if ((Selection.FocusStyle & FocusStyle.RemoveSelectionOnLostFocus) != 0) { _selRow = null; Invalidate(); }
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Changed();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			_vs.Value = Math.Max(0, Math.Min(_vs.Maximum, _vs.Value - e.Delta / 120));
		}
	}
}

namespace SourceGrid.Cells
{
	public class Cell
	{
		private object _value;
		public Cell() { }
		public Cell(object value) { _value = value; }
		public object Value { get { return _value; } set { _value = value; if (Grid != null) Grid.Invalidate(); } }
		public Image Image;
		public object Tag;
		public Views.Cell View = new Views.Cell();
		public readonly Controllers.ControllerList Controller = new Controllers.ControllerList();
		public Grid Grid { get; internal set; }
		public GridRow Row { get; internal set; }
	}

	public class ColumnHeader : Cell
	{
		public bool ResizeEnabled = true, AutomaticSortEnabled = true;
		public ColumnHeader() : this(null) { }
		public ColumnHeader(string text) : base(text) { View = new Views.ColumnHeader(); }
	}

	public class RowHeader : Cell { public RowHeader() { View = new Views.ColumnHeader(); } }

	public class Link : Cell { public Link(string text) : base(text) { View = new Views.Link(); } }
}

namespace SourceGrid.Cells.Controllers
{
	public class Button
	{
		public event EventHandler Executed;
		internal void OnExecuted(CellContext context) { if (Executed != null) Executed(context, EventArgs.Empty); }
	}

	public class ControllerList : List<Button> { public void AddController(Button controller) { Add(controller); } }
}

namespace SourceGrid.Cells.Views
{
	public class Cell
	{
		public bool WordWrap;
		public DevAge.Drawing.ContentAlignment TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
		protected Color Back = SystemColors.Window, Fore = SystemColors.WindowText;
		protected FontStyle Style = FontStyle.Regular;
		protected bool Raised;

		internal void Draw(Graphics g, Rectangle r, Cells.Cell cell, Font font, bool selected)
		{
			using (Brush b = new SolidBrush(selected ? SystemColors.Highlight : Back)) g.FillRectangle(b, r);
			if (Raised) ControlPaint.DrawBorder3D(g, r, Border3DStyle.RaisedInner);
			else g.DrawRectangle(Pens.LightGray, r.X, r.Y, r.Width - 1, r.Height - 1);
			r.Inflate(-2, -1);
			if (cell.Image != null)
			{
				g.DrawImage(cell.Image, r.X, r.Y + (r.Height - cell.Image.Height) / 2, cell.Image.Width, cell.Image.Height);
				r.X += cell.Image.Width + 2;
				r.Width -= cell.Image.Width + 2;
			}
			int a = (int)TextAlignment;
			using (StringFormat sf = new StringFormat { Alignment = (StringAlignment)(a % 3), LineAlignment = (StringAlignment)(a / 3), Trimming = StringTrimming.EllipsisCharacter })
			using (Font f = new Font(font, Style))
			using (Brush b = new SolidBrush(selected ? SystemColors.HighlightText : Fore))
			{
				if (!WordWrap) sf.FormatFlags |= StringFormatFlags.NoWrap;
				g.DrawString(Convert.ToString(cell.Value), f, b, r, sf);
			}
		}
	}

	public class Link : Cell { public Link() { Fore = Color.Blue; Style = FontStyle.Underline; } }

	public class ColumnHeader : Cell { public ColumnHeader() { Back = SystemColors.Control; Fore = SystemColors.ControlText; Raised = true; } }
}
