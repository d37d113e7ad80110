/*
 * Drives ErrorListControl on a shown form. Text boxes on tab pages get errors attached to the
 * control's manager, and the tests then read the grid and click it. Shown lists the message column
 * of the visible data rows, Button finds toolbar items by caption, and Click fakes a left click by
 * raising the grid's protected OnMouseClick at a computed point. The checks cover filtering,
 * navigation to the source control, the error icons on sources, and step links through several
 * sources.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ErrorList;
using PluginInterfaces.PluginHost.ErrorList;
using PluginSdk.ErrorList;
using SourceGrid;
using Xunit;

namespace Tests
{
	public class ErrorListTests : IDisposable
	{
		readonly Form _f = new Form { Size = new Size(800, 600) };
		readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
		readonly ErrorListControl _el = new ErrorListControl { Dock = DockStyle.Bottom, Height = 300 };
		/// <summary>
		/// The control's grid is taken as its first Grid child.
		/// </summary>
		Grid G { get { return _el.Controls.OfType<Grid>().First(); } }

		public ErrorListTests() { _f.Controls.Add(_tabs); _f.Controls.Add(_el); _f.Show(); }
		public void Dispose() { _f.Dispose(); }

		TextBox Box(TabControl tabs, string page)
		{
			var p = new TabPage(page); tabs.TabPages.Add(p);
			var t = new TextBox(); p.Controls.Add(t); return t;
		}
		ControlTextEmptyError Empty(TextBox t, string text) { var e = new ControlTextEmptyError(t, text); e.AttachToManager(_el.Manager); return e; }
		/// <summary>
		/// Row 0 is the header, so data rows run from 1 to Count-1; column 7 holds the message
		/// text.
		/// </summary>
		string[] Shown() { return Enumerable.Range(1, G.Rows.Count - 1).Where(r => G.Rows[r].Visible).Select(r => (string)G[r, 7].Value).ToArray(); }
		ToolStripItem Button(string text) { return _el.Controls.OfType<ToolStrip>().First().Items.Cast<ToolStripItem>().First(i => i.Text == text); }
		void Click(int row, int col)
		{
			// The point lies 3 pixels inside the target cell. x adds the widths of the columns
			// before it; y counts the visible rows before it, header included, and multiplies by
			// DefaultHeight. This assumes every row has the default height; for example, row 2
			// with all rows visible gives y = 2 * DefaultHeight + 3.
			int x = Enumerable.Range(0, col).Sum(c => G.Columns[c].Width) + 3, y = Enumerable.Range(0, row).Count(r => G.Rows[r].Visible) * G.DefaultHeight + 3;
			typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(G, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		[Fact]
		public void Panel_lists_failed_members_filters_goes_to_sources_and_marks_them()
		{
			TextBox name = Box(_tabs, "Общие"), city = Box(_tabs, "Адрес");
			var nameError = Empty(name, "Не указано имя");
			var gp = new ControlsGroupErrorParams("Нет города", ErrorLevel.Warning);
			gp.AddBind(city, "TextChanged");
			gp.CheckMethod = (ControlsGroupError s, Control c, out bool e) => e = city.Text == "";
			new ControlsGroupError(gp).AttachToManager(_el.Manager);
			Assert.Equal(new[] { "Не указано имя", "Нет города" }, Shown());
			// Row 2 is the group warning; column 1 shows its level as text together with an icon.
			Assert.Equal("Предупреждение", G[2, 1].Value);
			Assert.NotNull(G[2, 1].Image);

			// Column 4 is the go-to link, and it selects the tab page holding city.
			Click(2, 4);
			Assert.Same(city.Parent, _tabs.SelectedTab);
			// The level buttons toggle. Ошибки hides errors and leaves the warning; Предупреждения
			// then hides warnings too; pressing Ошибки again brings the errors back on their own.
			Button("Ошибки").PerformClick();
			Assert.Equal(new[] { "Нет города" }, Shown());
			Button("Предупреждения").PerformClick();
			Assert.Empty(Shown());
			Button("Ошибки").PerformClick();
			Assert.Equal(new[] { "Не указано имя" }, Shown());

			// The ErrorProvider is private to ControlTextError, so it is read by reflection. The
			// toolbar toggle below clears its message on the source control.
			var ep = (ErrorProvider)typeof(ControlTextError).GetField("_ep", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(nameError);
			Assert.Equal("Не указано имя", ep.GetError(name));
			Button("Отображать на источниках").PerformClick();
			Assert.Equal("", ep.GetError(name));

			name.Text = "Иван";
			city.Text = "Москва";
			// Once both inputs are filled, both errors leave the grid and only the header row
			// remains.
			Assert.Equal(1, G.Rows.Count);
		}

		[Fact]
		public void Row_added_under_a_filter_takes_it()
		{
			// The filter is set before any row exists. The new row is still created (count 2 with
			// the header) but hidden, and setting the filter to All shows it.
			_el.Manager.Filter = ErrorLevel.Warning;
			Empty(Box(_tabs, "Общие"), "Пусто");
			Assert.Equal(2, G.Rows.Count);
			Assert.Empty(Shown());
			_el.Manager.Filter = ErrorLevel.All;
			Assert.Equal(new[] { "Пусто" }, Shown());
		}

		[Fact]
		public void Rows_come_and_go_and_links_keep_to_their_members()
		{
			TextBox a = Box(_tabs, "A"), b = Box(_tabs, "B"), c = Box(_tabs, "C");
			Empty(a, "a"); var eb = Empty(b, "b"); Empty(c, "c");
			// Filling a removes its row. Emptying it later appends a fresh row at the end instead
			// of restoring its old place, and the link in row 2 follows whichever member now sits
			// there.
			a.Text = "1";
			Assert.Equal(new[] { "b", "c" }, Shown());
			Click(2, 4);
			Assert.Same(c.Parent, _tabs.SelectedTab);
			a.Text = "";
			eb.DetachFromManager();
			Assert.Equal(new[] { "c", "a" }, Shown());
			Click(2, 4);
			Assert.Same(a.Parent, _tabs.SelectedTab);
		}

		[Fact]
		public void Step_links_go_through_sources_selecting_nested_tab_pages()
		{
			var inner = new TabControl();
			Box(_tabs, "Пусто");
			TextBox first = Box(_tabs, "Первый");
			// Both sources sit behind other pages: first is on the second outer page, and second
			// is on the second page of a tab control nested in the third outer page.
			var outer = new TabPage("Вложенные"); _tabs.TabPages.Add(outer); outer.Controls.Add(inner);
			Box(inner, "Пусто");
			TextBox second = Box(inner, "Второй");
			var gp = new ControlsGroupErrorParams("Пусто");
			gp.AddBind(first, "TextChanged"); gp.AddBind(second, "TextChanged");
			gp.CheckMethod = (ControlsGroupError s, Control c, out bool e) => e = true;
			new ControlsGroupError(gp).AttachToManager(_el.Manager);

			// Column 6 moves to the second of the two sources and selects both the outer and the
			// nested page. Column 5 at that point keeps the position, and column 3 steps back to
			// the first source. The caption in column 4 tracks the position each time.
			Click(1, 6);
			Assert.Equal("Перейти (2 из 2)", G[1, 4].Value);
			Assert.Same(outer, _tabs.SelectedTab);
			Assert.Same(second.Parent, inner.SelectedTab);
			Click(1, 5);
			Assert.Equal("Перейти (2 из 2)", G[1, 4].Value);
			Click(1, 3);
			Assert.Equal("Перейти (1 из 2)", G[1, 4].Value);
			Assert.Same(first.Parent, _tabs.SelectedTab);
		}
	}
}
