/*
 * Shows and edits one goods item of a payment guarantee calculation at a time, chosen by a 1-based
 * position that starts at 2, so the first item in Goodys is never shown here. Setting DataSource
 * subscribes to list changes and then refreshes the count, the number picker and the displayed
 * item. Every change to GoodyIndex runs DoLink, which feeds the goods editor, the G47 grid and the
 * price lookup. Add, delete and previous/next buttons move the index, and when only one item is
 * left the selected tab of the enclosing MainWindow is closed. G47 editing opens a layer only once
 * LayerManager has been assigned.
 */
using BrokerDataClasses;
using BrokerDataClasses.PaymentGuaranteeCalculation;
using BrokerDataClasses.Service;
using BrokerDataClasses.Service.G47Recalc;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Broker.PGC
{
  public partial class PGCGoods : UserControl, System.ComponentModel.INotifyPropertyChanged
  {
    public PGCGoods()
    {
      // The index starts at 2, the first item shown here. Both bindings use this control as their
      // source, so DoPropertyChange keeps the picker and the count label current.
      InitializeComponent();
      fGoodyIndex = 2;
      Binding itemBinding = new Binding();
      itemBinding.Source = this;
      itemBinding.Path = new PropertyPath("GoodyIndex");
      eSelectedNum.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, itemBinding);
      Binding itemBindingCount = new Binding();
      itemBindingCount.Source = this;
      itemBindingCount.Path = new PropertyPath("GoodyCount");
      lGoodyCount.SetBinding(Label.ContentProperty, itemBindingCount);
    }
    /// <summary>
    /// The 1-based position of the displayed item in Goodys; DoLink reads the item at fGoodyIndex -
    /// 1.
    /// </summary>
    int fGoodyIndex;
    BrokerDataClasses.PaymentGuaranteeCalculation.PGC fData;
    public BrokerDataClasses.PaymentGuaranteeCalculation.PGC DataSource
    {
      get { return fData; }
      set
      {
        if (fData == value)
          return;
        // Unhooks the previous list so that its changes no longer refresh this control.
        if (fData != null)
          fData.Goodys.ListChanged -= Goodys_ListChanged;
        fData = value;
        fData.Goodys.ListChanged += Goodys_ListChanged;
        DoPropertyChange("GoodyCount");
        DoLink();
        FillComboGoodyNums();
      }
    }
    private void Goodys_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
    {
      DoPropertyChange("GoodyCount");
      // Only additions and removals change the range of numbers, so only they rebuild the picker;
      // other list changes just refresh the count.
      if (e.ListChangedType == System.ComponentModel.ListChangedType.ItemAdded || e.ListChangedType == System.ComponentModel.ListChangedType.ItemDeleted)
        FillComboGoodyNums();
    }
    private void FillComboGoodyNums()
    {
      if (DataSource == null)
        return;
      eSelectedNum.Items.Clear();
      // Offers numbers 2 through Count. With four items the picker holds 2, 3 and 4; with one item
      // it stays empty.
      for (int i = 1; i < DataSource.Goodys.Count; i++)
      {
        eSelectedNum.Items.Add(i + 1);
      }
    }
    private void eSelectedNum_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Enter moves focus away and back, so the editor goes through one loss of focus, as it would
      // if the user tabbed out, and its value gets processed.
      if (e.Key == Key.Enter)
      {
        button2.Focus();
        eSelectedNum.Focus();
      }
    }
    private void eSelectedNum_SelectedIndexChanged(object sender, RoutedEventArgs e)
    {
      button2.Focus();
      eSelectedNum.Focus();
    }
    private void eSelectedNum_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
    {
      if (DataSource == null)
        return;
      if (e.Value != null)
      {
        int result;
        string value = Convert.ToString(e.Value);
        // Accepts only an integer from 2 to Count. With five items, 2 to 5 pass, while 1, 6 or
        // text fail with the message below.
        if (value != null && value != "" && int.TryParse(value, out result) && result > 1 && result < DataSource.Goodys.Count + 1)
        {
          e.IsValid = true;
          return;
        }
      }
      e.ErrorContent = "Номер товара должен быть числовым и не может выходить за пределы от 2 до " + DataSource.Goodys.Count.ToString();
      e.IsValid = false;
    }
    public int GoodyIndex
    {
      get { return fGoodyIndex; }
      set
      {
        // Negatives throw before anything changes; otherwise the value is stored, announced to the
        // binding and then displayed through DoLink.
        if (value < 0)
          throw new Exception("Отрицательное значение номера товара");
        fGoodyIndex = value;
        DoPropertyChange("GoodyIndex");
        DoLink();
      }
    }
    public int GoodyCount => fData == null ? 0 : fData.Goodys.Count;
    public void ReLink()
    {
      // With one item left there is nothing this view can show, so it walks up the parent chain to
      // MainWindow and closes whichever tab is selected there; otherwise it returns to the first
      // item shown here.
      if (fData.Goodys.Count == 1)
      {
        FrameworkElement nextKDTG;
        for (nextKDTG = Parent as FrameworkElement; nextKDTG != null; nextKDTG = nextKDTG.Parent as FrameworkElement)
        {
          if (nextKDTG is MainWindow)
          {
            ((MainWindow)nextKDTG).Tabs.Items.Remove(((MainWindow)nextKDTG).Tabs.SelectedItem);
            break;
          }
        }
      }
      else
        GoodyIndex = 2;
    }
    protected void DoLink()
    {
      // The layer manager is passed on even when no item gets displayed.
      eGoods1.LayerManager = fLayerManager;
      // With one item or none, nothing is linked and the editor keeps whatever data it had before.
      if (fData.Goodys.Count > 1)
      {
        eGoods1.DataSource = fData.Goodys[fGoodyIndex - 1];
        // The G47 grid is rebound only when the item's g47 is a G47PGC; otherwise it keeps its old
        // items.
        G47PGC tgG47PGC = fData.Goodys[fGoodyIndex - 1].g47 as G47PGC;
        if (tgG47PGC != null)
        {
          GridG47.ItemsSource = tgG47PGC.ResultList;
        }
        Binding PriceInformationDataContext = new Binding("PriceInformation");
        PriceInformationDataContext.Source = this.fData.Goodys[fGoodyIndex - 1];
        // Looks up price information for the displayed item from its g34 code and its g33.
        fData.Goodys[fGoodyIndex - 1].PriceInformation.Select(fData.Goodys[fGoodyIndex - 1].g34.Code, fData.Goodys[fGoodyIndex - 1].g33);
        DataSource_HasDataChanged(null, null);
      }
    }
    private void DataSource_HasDataChanged(object sender, EventArgs e)
    {
    }
    private async void button1_Click(object sender, RoutedEventArgs e)
    {
      PGCGoody goody = new PGCGoody(fData);
      eGoods1.LayerManager = fLayerManager;
      // Adding the item raises ListChanged, which refreshes the count and the picker. Setting
      // GoodyIndex then displays the new item before its G47 lines are calculated.
      fData.Goodys.Add(goody);
      GoodyIndex = fData.Goodys.IndexOf(goody) + 1;
      // Under the new mechanism the recalculation is awaited, and a failure is logged rather than
      // raised, so SetAllChanged still runs.
      if (G47RecalcRouting.UseNewMechanism)
      {
        try
        {
          await goody.RecalcG47NewAsync(false);
        }
        catch (Exception exception)
        {
          GTDService.Logger.GetLogger().LogException(exception);
        }
      }
      else
      {
        goody.CalcG47Lines(true);
      }
      goody.SetAllChanged();
    }
    LayerManager fLayerManager;
    public LayerManager LayerManager
    {
      get { return fLayerManager; }
      set { fLayerManager = value; }
    }
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected void DoPropertyChange(string property)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
    }

    private void button2_Click(object sender, RoutedEventArgs e)
    {
      // Previous stops at 2, the lowest number shown here.
      if (GoodyIndex > 2)
        GoodyIndex--;
    }

    private void button3_Click(object sender, RoutedEventArgs e)
    {
      // Next stops at GoodyCount, the last item.
      if (GoodyIndex < GoodyCount)
        GoodyIndex++;
    }
    private void GridG47_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      if (this.LayerManager != null)
      {
        // Nothing opens while the layer manager is in its DoBack state.
        if (!this.LayerManager.DoBack)
        {
          // Focus on the link always requests the G47 layer. Other focus requests it only when
          // eG47 is not already the active layer, and OpenG47 repeats that check.
          if (Keyboard.FocusedElement == link47)
          {
            OpenG47();
            return;
          }
          FrameworkElement Tt = (FrameworkElement)(object)Keyboard.FocusedElement;
          if (fLayerManager.ActiveLayer.GetType() != typeof(eG47))
          {
            OpenG47();
          }
        }
      }

    }
    void OpenG47()
    {
      if (!fLayerManager.DoBack)
      {
        if (fLayerManager.ActiveLayer.GetType() != typeof(eG47))
        {
          eG47 eG47t = new eG47();
          eG47t.DataSource = fData.Goodys[fGoodyIndex - 1].g47 as BrokerDataClasses.PaymentGuaranteeCalculation.G47PGC;
          // The G47 editor is placed 10 units right of and below canvas47's canvas position, and
          // it shows the current item's g47 as a G47PGC (null if it is another type).
          fLayerManager.AddLayer((int)Canvas.GetLeft(canvas47) + 10, (int)Canvas.GetTop(canvas47) + 10, eG47t, GridG47);
        }
      }
    }

    private void button4_Click(object sender, RoutedEventArgs e)
    {
      MessageBoxResult result =
        System.Windows.MessageBox.Show
        (
          "Удалить дополнительное наименование?",
          "Внимание!", MessageBoxButton.OKCancel, MessageBoxImage.Question
        );
      switch (result)
      {
        case MessageBoxResult.OK:
          {
            // The position before removal decides which item is shown next.
            int index = fGoodyIndex;
            // Related list entries are deleted by the item's ID before the item itself leaves
            // Goodys. RemoveAt raises ListChanged, which refreshes the count and the picker.
            fData.DeleteListGoodys(fData.Goodys[fGoodyIndex - 1].ID);
            fData.Goodys.RemoveAt(GoodyIndex - 1);
            MainWindow mw = fLayerManager.Owner as MainWindow;
            // When no lists remain, the PGCListGoodys tab is closed. isLock is raised around the
            // removal and reset in finally even if Remove throws.
            if (fData.ListGoodys.Count == 0)
            {
              DevExpress.Xpf.Core.DXTabItem pgType = null;
              foreach (DevExpress.Xpf.Core.DXTabItem item in mw.Tabs.Items)
              {
                if (item != null && item.Tag is MainWindow.PageInfo &&
                    ((MainWindow.PageInfo)item.Tag).Type == MainWindow.PageInfo.PageType.PGCListGoodys)
                {
                  pgType = item;
                  break;
                }
              }
              if (pgType != null)
              {
                mw.isLock = true;
                try
                {
                  mw.Tabs.Items.Remove(pgType);
                }
                finally
                {
                  mw.isLock = false;
                }
              }
            }
            // If only the first item is left, the selected tab is closed and the handler stops.
            if (fData.Goodys.Count == 1)
            {
              FrameworkElement nextKDTG;
              for (nextKDTG = Parent as FrameworkElement; nextKDTG != null; nextKDTG = nextKDTG.Parent as FrameworkElement)
              {
                if (nextKDTG is MainWindow)
                {
                  ((MainWindow)nextKDTG).Tabs.Items.Remove(((MainWindow)nextKDTG).Tabs.SelectedItem);
                  return;
                }
              }
            }
            // Otherwise the view moves back one: deleting item 4 of 4 shows item 3, and deleting
            // item 3 of 5 shows item 2. Deleting item 2 keeps showing number 2, now the former
            // item 3, if one is left.
            if (index > 2)
            {
              GoodyIndex = index - 1;
            }
            else
            {
              if (fData.Goodys.Count > 1)
                GoodyIndex = 2;
            }
            break;
          }
      }
    }

    private void bAddList_Click(object sender, RoutedEventArgs e)
    {
      if (fData.ListGoodys.Count > 0)
      {
        for (int i = 0; i < fData.ListGoodys.Count; i++)
        {
          // Shows one notice for every list whose g33 equals the current item's g33; the answer is
          // not read.
          if (fData.Goodys[this.GoodyIndex - 1].g33 == fData.ListGoodys[i].g33)
            System.Windows.MessageBox.Show("Есть список для товара. Включить?", "Внимание!");
        }
      }
    }

    private void KDTGoods_OnUnloaded(object sender, RoutedEventArgs e)
    {
    }

    private void UnregHdlrs(PGCGoods c)
    {
      // Detaching stops Goodys from calling back into this control.
      if (fData != null) fData.Goodys.ListChanged -= Goodys_ListChanged;
    }
    private void link47_Click(object sender, RoutedEventArgs e)
    {
      // Reuses the focus handler, which ignores its arguments, so a click opens the G47 layer the
      // same way focus does.
      GridG47_GotKeyboardFocus(null, null);
    }
  }
}
