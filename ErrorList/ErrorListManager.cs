/*
 * Keeps every registered IErrorListMember, and shows each member whose Failed flag is set as one
 * grid row with an error-level cell, navigation links and a description. RegisterMember,
 * UnregisterMember and MemberStatusChanged all go through MemberFailedChanged or
 * RemoveFailedMember, which insert or remove grid rows. _failedMembers[i] always sits at grid row
 * i plus the header row count, and every index conversion relies on that alignment. Clicking a
 * navigation link runs a shared Button controller: ChangeIndex moves the source index stored in
 * the row's source cell, and Navigated passes that index to member.GoToSource. The Filter property
 * hides rows by error level, and DisplayOnSources is pushed to all registered members.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Collections.Generic;

using SourceGrid;
using SourceGrid.Cells;

using PluginInterfaces.PluginHost.ErrorList;

namespace ErrorList
{
    public class ErrorListManager : IErrorListManager
    {
        #region NavigateStyle enum

        /// <summary>
        /// Stored in the Tag of the four arrow cells; ChangeIndex casts the Tag back and switches
        /// on it.
        /// </summary>
        private enum NavigateStyle
        {
            First,
            Prev,
            Next,
            Last
        }

        #endregion

        #region internal members

        /// <summary>
        /// The first placeholder gets the one-based current source number, and the second gets the
        /// member's SourcesCount.
        /// </summary>
        private const string NavFormatStr = "Перейти ({0} из {1})";


        private readonly Grid _displayGrid;

        /// <summary>
        /// _members holds every registered member; _failedMembers holds only those currently
        /// Failed, in the same order as their grid rows below the header.
        /// </summary>
        private readonly List<IErrorListMember> _members = new List<IErrorListMember>();
        private readonly List<IErrorListMember> _failedMembers = new List<IErrorListMember>();

        private bool _displayOnSources = true;
        private ErrorLevel _filter = ErrorLevel.All;

        /// <summary>
        /// These views and controllers are each shared by all cells of their kind, so changing a
        /// property through any one cell's View changes it for every cell using that view.
        /// </summary>
        private readonly SourceGrid.Cells.Views.Cell _cellView = new SourceGrid.Cells.Views.Cell();
        private readonly SourceGrid.Cells.Views.Link _navCellView = new SourceGrid.Cells.Views.Link();
        private readonly SourceGrid.Cells.Controllers.Button _indexChange = new SourceGrid.Cells.Controllers.Button();
        private readonly SourceGrid.Cells.Controllers.Button _navigate = new SourceGrid.Cells.Controllers.Button();

        #endregion

        #region Events

        public event EventHandler DisplayOnSourcesChanged;
        public event EventHandler FilterChanged;

        private void FireDisplayOnSourcesChanged() 
        {
            if (DisplayOnSourcesChanged != null) DisplayOnSourcesChanged(this, EventArgs.Empty);
        }

        private void FireFilterChanged() 
        {
            if (FilterChanged != null) FilterChanged(this, EventArgs.Empty);
        }

        #endregion

        #region dispay methods

        private bool MemberPassFilter(IErrorListMember member) 
        {
            // Bitwise test: a member passes when its level shares at least one bit with the
            // filter; for example, a Warning member under a filter of Error alone gives zero and
            // is hidden.
            return (member.ErrorLevel & Filter) != 0;
        }

        private void RefreshFilter() 
        {
            // Rows are hidden rather than removed, so the mapping from member index to grid row
            // stays valid.
            for (int i = 0; i < _failedMembers.Count; i++) 
            {
                _displayGrid.Rows[GetGridRowIndex(i)].Visible = MemberPassFilter(_failedMembers[i]);
            }
        }

        public ErrorLevel Filter
        {
            get { return _filter; }
            set
            {
                // Each assignment refreshes visibility and raises FilterChanged, even when the
                // value is unchanged.
                _filter = value;
                RefreshFilter();
                FireFilterChanged();
            }
        }

        void InitDisplayGrid()
        {
            Debug.Assert(_displayGrid != null);
            // These settings replace the designer's choices for the grid, such as cell selection
            // and a default height of 19.
            _displayGrid.SelectionMode = GridSelectionMode.Row;
            _displayGrid.Selection.EnableMultiSelection = false;
            _displayGrid.Selection.FocusStyle |= FocusStyle.RemoveSelectionOnLostFocus;

            _displayGrid.DefaultHeight = 20;
            _displayGrid.FixedColumns = 1;
            _displayGrid.FixedRows = 1;

            PutColumnHeaders();
        }

        /// <summary>
        /// _headerRowsCount stays zero until PutColumnHeaders sets it to one; with one header row,
        /// member 0 maps to grid row 1 and grid row 3 maps back to member 2.
        /// </summary>
        int _headerRowsCount = 0;
        int _navColIndex = 0;
        private int GetGridRowIndex(int memberIndex) 
        {
            return memberIndex + _headerRowsCount;
        }

        private int GetMemberIndex(int gridRowIndex)
        {
            return gridRowIndex - _headerRowsCount;
        }

        private void PutColumnHeaders()
        {
            Grid grid = _displayGrid;
            SourceGrid.Cells.Views.ColumnHeader headerView = new SourceGrid.Cells.Views.ColumnHeader();
            headerView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;

            SourceGrid.Cells.Views.ColumnHeader head1View = new SourceGrid.Cells.Views.ColumnHeader();
            head1View.WordWrap = true;

            // Rows and columns are rebuilt from scratch; the eight columns here must stay in the
            // same order that FillFailedConditionGridRow writes its cells.
            grid.Rows.Clear();
            grid.Rows.Insert(0);

            int c = 0;
            grid.Columns.Clear();
    
            grid.Columns.Insert(c);
            grid.Columns[c].Width = 20;
            grid.Columns[c].AutoSizeMode = AutoSizeMode.EnableAutoSizeView;
            ColumnHeader head = new ColumnHeader();
            head.ResizeEnabled = false;
            head.View = head1View;
            head.AutomaticSortEnabled = false;
            grid[0, c] = head;
            c++;
        
            grid.Columns.Insert(c);
            grid.Columns[c].Width = 150;
            grid.Columns[c].AutoSizeMode = AutoSizeMode.EnableAutoSizeView;
            head = new ColumnHeader("Тип сообщения");
            head.View = head1View;
            head.AutomaticSortEnabled = false;
            grid[0, c] = head;
            c++;

            
            grid.Columns.Insert(c);
            grid.Columns[c].Width = 25;
            grid.Columns[c].AutoSizeMode = AutoSizeMode.EnableAutoSizeView;
            head = new ColumnHeader("<<");
            head.ResizeEnabled = false;
            head.View = headerView;
            head.AutomaticSortEnabled = false;
            grid[0, c] = head;
            c++;

            grid.Columns.Insert(c);
            grid.Columns[c].Width = 20;
            grid.Columns[c].AutoSizeMode = AutoSizeMode.EnableAutoSizeView;
            head = new ColumnHeader("<");
            head.ResizeEnabled = false;
            head.View = headerView;
            head.AutomaticSortEnabled = false;
            grid[0, c] = head;
            c++;
            
            grid.Columns.Insert(c);
            grid.Columns[c].Width = 120;
            grid.Columns[c].AutoSizeMode = AutoSizeMode.EnableAutoSizeView;
            head = new ColumnHeader("Источник");
            head.View = headerView;
            head.AutomaticSortEnabled = false;
            grid[0, c] = head;
            // Records the source-link column (index 4 with this layout); ChangeIndex and the
            // synthesized navigation context read the current source index from this column.
            _navColIndex = c;
            c++;

            grid.Columns.Insert(c);
            grid.Columns[c].Width = 20;
            grid.Columns[c].AutoSizeMode = AutoSizeMode.EnableAutoSizeView;
            head = new ColumnHeader(">");
            head.ResizeEnabled = false;
            head.View = headerView;
            head.AutomaticSortEnabled = false;
            grid[0, c] = head;
            c++;

            grid.Columns.Insert(c);
            grid.Columns[c].Width = 25;
            grid.Columns[c].AutoSizeMode = AutoSizeMode.EnableAutoSizeView;
            head = new ColumnHeader(">>");
            head.ResizeEnabled = false;
            head.View = headerView;
            head.AutomaticSortEnabled = false;
            grid[0, c] = head;
            c++;
    
            grid.Columns.Insert(c);
            grid.Columns[c].Width = 300;
            grid.Columns[c].AutoSizeMode = AutoSizeMode.Default;
            head = new ColumnHeader("Сообщение");
            head.View = head1View;
            head.AutomaticSortEnabled = false;
            grid[0, c] = head;

            grid.MinimumWidth = 10;
            grid.AutoStretchColumnsToFitWidth = true;
            // With auto-stretch on, columns are widened to fill the grid's width, and the message
            // column, the only one with default auto-size, takes the extra space.
            grid.Columns.StretchToFit();

            _headerRowsCount = 1;
        }

        /// <summary>
        /// Only the exact values Warning and Error are accepted; any other level, including a
        /// combination of bits, throws while the row is being built.
        /// </summary>
        private Cell CellFromErrorLevel(ErrorLevel level)
        {
            string text;
            Icon icon;
            switch(level) 
            {
                case ErrorLevel.Warning:
                    text = "Предупреждение";
                    icon = SystemIcons.Exclamation;
                    break;
                case ErrorLevel.Error:
                    text = "Ошибка";
                    icon = SystemIcons.Error;
                    break;                
                default:
                    throw new Exception("Уровень ошибки не поддерживается"); 
            }
            Cell icell = new Cell(text);
            // The icon bitmap is disposed after being copied into a new 16x16 bitmap that the cell
            // keeps.
            using (Bitmap iconBitmap = icon.ToBitmap())
                icell.Image = new Bitmap(iconBitmap, 16, 16);
            icell.View = _cellView;
            return icell;
        }

        private void AddFailedConditionGridRow(int memberIndex) 
        {
            // AddFailedMember only appends, so this insert always adds the last row; it shifts
            // nothing.
            _displayGrid.Rows.Insert(GetGridRowIndex(memberIndex));
            FillFailedConditionGridRow(memberIndex);
        }

        private void FillFailedConditionGridRow(int memberIndex)
        {
            int c = 0;
            IErrorListMember member = _failedMembers[memberIndex];
            int row = GetGridRowIndex(memberIndex);
            _displayGrid[row, c++] = new RowHeader();
            _displayGrid[row, c++] = CellFromErrorLevel(member.ErrorLevel);

            _displayGrid[row, c] = new Link("<<");
            _displayGrid[row, c].View = _navCellView;
            _displayGrid[row, c].Tag = NavigateStyle.First;
            _displayGrid[row, c++].Controller.AddController(_indexChange);

            _displayGrid[row, c] = new Link("<");
            _displayGrid[row, c].View = _navCellView;
            _displayGrid[row, c].Tag = NavigateStyle.Prev;
            _displayGrid[row, c].View = _navCellView;
            _displayGrid[row, c++].Controller.AddController(_indexChange);

            // Each new row starts at the first source; the Tag holds the zero-based current index,
            // so the text shows position 1 while the Tag is 0.
            _displayGrid[row, c] = new Link(string.Format(NavFormatStr, 1, member.SourcesCount));
            _displayGrid[row, c].Controller.AddController(_navigate);
            _displayGrid[row, c].View = _navCellView;
            _displayGrid[row, c].Tag = 0;
            // This sets WordWrap on the shared link view, so it also applies to every arrow link
            // in every row.
            _displayGrid[row, c++].View.WordWrap = true;

            _displayGrid[row, c] = new Link(">");
            _displayGrid[row, c].Tag = NavigateStyle.Next;
            _displayGrid[row, c].View = _navCellView;
            _displayGrid[row, c++].Controller.AddController(_indexChange);
            
            _displayGrid[row, c] = new Link(">>");
            _displayGrid[row, c].Tag = NavigateStyle.Last;
            _displayGrid[row, c].View = _navCellView;
            _displayGrid[row, c++].Controller.AddController(_indexChange);
            
            
            _displayGrid[row, c] = new Cell(member.Description);
            _displayGrid[row, c].View = _cellView;
            _displayGrid[row, c].View.WordWrap = true;

            // New rows take the current filter at once, so a row added while its level is filtered
            // out starts hidden.
            _displayGrid.Rows[row].Visible = MemberPassFilter(member);
        }

        /// <summary>
        /// The sender is the clicked cell's CellContext; the row index is mapped back to a member,
        /// and the zero-based Tag of the source cell selects which source to open.
        /// </summary>
        private void Navigated(object sender, EventArgs e) 
        {
            Cell cell = (Cell)((CellContext)sender).Cell;

            Debug.Assert(cell.Tag is int);
            int i = (int)cell.Tag;
            IErrorListMember member = _failedMembers[GetMemberIndex(cell.Row.Index)];
            member.GoToSource(i);
        }

        /// <summary>
        /// Reads the index from the source cell in the same row, moves it, updates that cell's Tag
        /// and text, and then opens the source at once. With SourcesCount 3 and index 2, Next
        /// leaves the index at 2 and Prev moves it to 1, so the text shows position 2 of 3.
        /// </summary>
        private void ChangeIndex(object sender, EventArgs e) 
        {
            Cell cell = (Cell)((CellContext)sender).Cell;
            IErrorListMember member = _failedMembers[GetMemberIndex(cell.Row.Index)];
            
            Cell indexCell = (Cell)cell.Grid[cell.Row.Index, _navColIndex];

            int i = (int)indexCell.Tag;
            switch ((NavigateStyle)cell.Tag)
            {
                case NavigateStyle.First :
                    i = 0;
                    break;
                case NavigateStyle.Prev :
                    if (i > 0) i--;
                    break;
                case NavigateStyle.Next :
                    if (i < member.SourcesCount - 1) i++;
                    break;
                case NavigateStyle.Last :
                    i = member.SourcesCount - 1;
                    break;
            }

            indexCell.Tag = i;
            indexCell.Value = string.Format(NavFormatStr, i + 1, member.SourcesCount);
            // A CellContext is built for the source cell, so Navigated reads the Tag just written
            // instead of the arrow cell's NavigateStyle Tag.
            Navigated(new CellContext(_displayGrid, new Position(cell.Row.Index, _navColIndex)), e);
        }

        #endregion

        #region constructing

        internal ErrorListManager(Grid displayGrid)
        {
            if (displayGrid == null) throw new ArgumentNullException("displayGrid");

            _displayGrid = displayGrid;
            InitDisplayGrid();

            _cellView.WordWrap = true;
            _cellView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleLeft;
            _navCellView.TextAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;

            // One controller instance serves all arrow cells and another serves all source links,
            // so each handler finds its row from the sender cell.
            _indexChange.Executed += ChangeIndex;
            _navigate.Executed += Navigated;
        }

        #endregion

        #region status methods

        public bool DisplayOnSources
        {
            get { return _displayOnSources; }
            set
            {
                _displayOnSources = value;
                // Every registered member gets the flag, failed or not, so members that fail later
                // already hold the current setting.
                foreach (IErrorListMember member in _members) 
                {
                    member.DisplayOnSource = DisplayOnSources;
                }
                FireDisplayOnSourcesChanged();
            }
        }

        private void ProcessAddedMember(IErrorListMember member)
        {
            // The member gets the current display setting before its failed state is checked, so
            // it may get a grid row at once.
            member.DisplayOnSource = DisplayOnSources;
            MemberFailedChanged(member);
        }

        private void RemoveFailedMember(IErrorListMember member)
        {
            int i = _failedMembers.IndexOf(member);
            if (i != -1)
            {
                // The grid row is removed before the list entry, using the same index; both shift
                // the later entries up by one, which keeps rows and members aligned.
                _displayGrid.Rows.Remove(GetGridRowIndex(i));
                _failedMembers.RemoveAt(i);
            }
        }

        private void AddFailedMember(IErrorListMember member)
        {
            Debug.Assert(member.Failed);
            Debug.Assert(!_failedMembers.Contains(member));

            _failedMembers.Add(member);
            // With no duplicates, LastIndexOf returns Count - 1, the position just appended.
            AddFailedConditionGridRow(_failedMembers.LastIndexOf(member));
        }

        private void ProcessRemovingMember(IErrorListMember member)
        {
            if (_failedMembers.Contains(member)) RemoveFailedMember(member);
        }

        private void MemberFailedChanged(IErrorListMember sender)
        {
            // Both branches return early when the list already matches the member's Failed flag,
            // so repeated status reports add or remove nothing.
            if (sender.Failed)
            {
                if (_failedMembers.Contains(sender)) return;
                AddFailedMember(sender);
            }
            else
            {
                if (!_failedMembers.Contains(sender)) return;
                RemoveFailedMember(sender);
            }
        }

        #endregion

        #region IErrorListManager Members

        public bool RegisterMember(IErrorListMember member)
        {
            // A duplicate registration returns false and changes nothing; membership uses
            // List.Contains, so it follows the member's Equals.
            if (_members.Contains(member)) return false;

            _members.Add(member);
            ProcessAddedMember(member);
            return true;
        }

        public bool UnregisterMember(IErrorListMember member)
        {
            if (!_members.Contains(member)) return false;

            // The grid row is removed while the member is still registered; afterwards, status
            // reports for it are ignored by MemberStatusChanged.
            ProcessRemovingMember(member);
            _members.Remove(member);
            return true;
        }

        public void MemberStatusChanged(IErrorListMember member)
        {
            // Reports from members that are not registered are ignored.
            if (_members.Contains(member)) MemberFailedChanged(member);
        }

        #endregion

        private ControlActivateDelegate _activateDelegate = ActivateControlDefaultMethod;

        /// <summary>
        /// Recurses to the top-level parent first, then works back down: each TabPage inside a
        /// TabControl becomes the selected tab, and every other control, including the target,
        /// receives Focus. A control on a tab page therefore brings its tab to the front before it
        /// is focused.
        /// </summary>
        private static void ActivateControlDefaultMethod(System.Windows.Forms.Control control)
        {
            if (control == null) return;
            ActivateControlDefaultMethod(control.Parent);
            if (control is System.Windows.Forms.TabPage && control.Parent is System.Windows.Forms.TabControl) 
            {
                System.Windows.Forms.TabPage page = (System.Windows.Forms.TabPage)control;
                System.Windows.Forms.TabControl tab = (System.Windows.Forms.TabControl)control.Parent;
                tab.SelectedTab = page;
            }
            else control.Focus();
        }

        public void ActivateControl(System.Windows.Forms.Control ctrl)
        {
            _activateDelegate(ctrl);
        }

        public void SetActivateMethod(ControlActivateDelegate method)
        {
            // Passing null restores the default parent-walking method instead of storing null.
            if (method == null) _activateDelegate = ActivateControlDefaultMethod;
            else _activateDelegate = method;
        }

    }

    public delegate void ControlActivateDelegate(System.Windows.Forms.Control control);
}
