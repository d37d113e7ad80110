/*
 * Lists the work controls installed in a WorkControlsManager and keeps the list view in sync.
 * Assigning Manager unhooks the old manager's install and uninstall events and clears the rows. It
 * then hooks the new manager and fills the list from GetInstalledWorkControls. Rows are keyed by
 * TypeIdentifier with the info object in Tag, which is how selection and removal find them. On
 * disposal Manager is set to null, so the manager's events stop referencing this control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ProjectFramework.Common;
using ReportsDesign.Storage.WorkControls;

namespace ReportsDesign.UserControls
{
  public partial class UcWorkControlsModules : UserControl
  {
    private WorkControlsManager _manager;

    public UcWorkControlsModules()
    {
      InitializeComponent();
      Disposed += Cleanup;
    }

    private void Cleanup(object sender, EventArgs e)
    {
      Manager = null;
    }

    public WorkControlsManager Manager
    {
      get { return _manager; }
      set
      {
        // The rows are left alone while the control is disposing.
        if (!Disposing)
          ClearList();

        if (_manager != null)
        {
          _manager.WorkControlInstalled -= WorkControlInstalled;
          _manager.WorkControlUninstalling -= WorkControlUninstalling;
        }

        _manager = value;

        if (_manager != null)
        {
          _manager.WorkControlInstalled += WorkControlInstalled;
          _manager.WorkControlUninstalling += WorkControlUninstalling;
          FillList();
        }
      }
    }

    private void FillList()
    {
      if (_manager == null)
        return;

      lvWorkControls.BeginUpdate();
      foreach (IWorkControlInfo info in _manager.GetInstalledWorkControls())
      {
        AddElementToList(info);
      }
      lvWorkControls.EndUpdate();
    }

    /// <summary>
    /// Tags are copied out first because removing rows while enumerating Items would change the
    /// collection being iterated.
    /// </summary>
    private void ClearList()
    {
      List<IWorkControlInfo> elements = new List<IWorkControlInfo>();
      foreach (ListViewItem item in lvWorkControls.Items)
      {
        elements.Add((IWorkControlInfo)item.Tag);
      }

      lvWorkControls.BeginUpdate();
      foreach (IWorkControlInfo element in elements)
      {
        RemoveElementFromList(element);
      }
      lvWorkControls.EndUpdate();
    }

    public event EventHandler SelectedChanged;

    private void FireSelectedChanged()
    {
      if (SelectedChanged != null)
        SelectedChanged(this, EventArgs.Empty);
    }

    public IWorkControlInfo SelectedWorkControl
    {
      get
      {
        // Returns null unless exactly one row is selected.
        if (lvWorkControls.SelectedItems.Count == 1)
          return (IWorkControlInfo)lvWorkControls.SelectedItems[0].Tag;
        return null;
      }
    }

    private void AddElementToList(IWorkControlInfo element)
    {
      // A row with the same TypeIdentifier is replaced, so an element reported twice yields one
      // row holding the latest info.
      if (lvWorkControls.Items.ContainsKey(element.TypeIdentifier))
        RemoveElementFromList(element);

      ListViewItem item = new ListViewItem(new string[] { element.TypeIdentifier, element.HeaderText });
      item.Name = element.TypeIdentifier;
      item.Tag = element;
      lvWorkControls.Items.Add(item);
    }

    private void RemoveElementFromList(IWorkControlInfo element)
    {
      // The lookup by key needs a row whose Name equals TypeIdentifier, which AddElementToList
      // sets.
      lvWorkControls.Items[element.TypeIdentifier].Remove();
    }

    private void WorkControlInstalled(object sender, ElementInstalledEventArgs<IWorkControlInfo> e)
    {
      AddElementToList(e.Element);
    }

    private void WorkControlUninstalling(object sender, ElementUninstallingEventArgs<IWorkControlInfo> e)
    {
      RemoveElementFromList(e.Element);
    }

    private void lvWorkControls_SelectedIndexChanged(object sender, EventArgs e)
    {
      FireSelectedChanged();
    }
  }
}
