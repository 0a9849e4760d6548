/*
 * Edits a G2 party record and links it to the foreign persons dictionary shown in a grid.
 * Assigning DataSource binds five editors two-way to the record. Check-in saves the record into
 * the dictionary, and check-out copies the focused grid row back into it. Typing an organization
 * name moves the grid focus to the first matching entry. On load, the MPO fields are hidden unless
 * the owning TD's regime direction is Import.
 */
using BrokerDataClasses;
using BrokerDataClasses.Transit;
using DevExpress.Xpf.Core;
using Sector.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using G2 = BrokerDataClasses.Transit.G2;
using Broker.CommonControls;

namespace Broker.Transit
{
  public partial class eG2 : UserControl
	{
		static eG2()
		{
			// Registering the property with a change callback makes every new DataSource value
			// rebind the editors.
			PropertyMetadata md = new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged));
			DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G2), typeof(eG2), md);
		}

		public G2 DataSource
		{
			get { return GetValue(DataSourceProperty) as G2; }
			set { SetValue(DataSourceProperty, value); }
		}
		public static readonly DependencyProperty DataSourceProperty;

		private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// A null value is rejected with an exception, so DataSource is never null after a
			// successful assignment. The handlers below rely on this.
			if (e.NewValue == null)
				throw new Exception("eG2i.DataSource не может быть null.");
			eG2 eG2 = (eG2)sender;
			if (e.NewValue is G2)
			{
				G2 G2 = (G2)e.NewValue;
				Binding b = new Binding("OrganizationName");
				b.Source = G2;
				b.Mode = BindingMode.TwoWay;
				eG2.eOrganizationName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);

				b = new Binding("ShortName");
				b.Source = G2;
				b.Mode = BindingMode.TwoWay;
				eG2.eKrName.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);

				b = new Binding("MPO");
				b.Source = G2;
				b.Mode = BindingMode.TwoWay;
				eG2.eMPO.SetBinding(DevExpress.Xpf.Editors.TextEdit.EditValueProperty, b);

				b = new Binding("NameLang");
				b.Source = G2;
				b.Mode = BindingMode.TwoWay;
				eG2.eLang.SetBinding(DevExpress.Xpf.Editors.TextEdit.TextProperty, b);

				b = new Binding("Address");
				b.Source = G2;
				b.Mode = BindingMode.TwoWay;
				// The address is not a simple text field, so it is passed whole to the nested
				// eAddress control through that control's own DataSource property.
				eG2.eAddress.SetBinding(eAddress.DataSourceProperty, b);
			}
			else
				throw new Exception("eG2i.DataSource не поддерживает тип данных \"" + e.NewValue.GetType().FullName + "\"");
		}

    BrokerDataClasses.Spr.sprForeignPersons fSprForeignPersons;

    public System.Windows.UIElement DefaultElement
    {
      get { return eOrganizationName; }
    }
    public eG2()
    {
      InitializeComponent();
			// The dictionary list is shared with the grid. Changes made to it below therefore show
			// up directly in the grid.
			fSprForeignPersons = (BrokerDataClasses.Spr.sprForeignPersons)BrokerDataClasses.AppData.Dictionarys.GetDictionary((int)Refs.R.ForeignPersons);
			grid.ItemsSource = fSprForeignPersons.List;
      // When the list is empty, no row is focused.
      if (fSprForeignPersons.List.Count > 0)
        view.FocusedRow = fSprForeignPersons.List[0];
    }

    private void button1_Click(object sender, RoutedEventArgs e)
    {
      (Tag as LayerManager).BackLayer(Canvas.GetZIndex(this));
    }

    private void bCheckIn_Click(object sender, RoutedEventArgs e)
    {
      // Check-in needs an organization name. Without one nothing is saved.
      if (string.IsNullOrEmpty(DataSource.OrganizationName))
      {
        DXMessageBox.Show("Не заполненно поле организация", "Внимание", MessageBoxButton.OK, MessageBoxImage.Stop);
        return;
      }
      BrokerDataClasses.Spr.sprForeignPersonsRec Rec = new BrokerDataClasses.Spr.sprForeignPersonsRec();
      Rec.Assign(DataSource);
      // The search uses an exact, case-sensitive match on Name. A match gives the new record that
      // entry's ID and Lang, so Save writes over the existing entry instead of adding a duplicate.
      int Index = -1;
      for (int i = 0; i < fSprForeignPersons.List.Count; i++)
      {
        BrokerDataClasses.Spr.sprForeignPersonsRec TrRec = (BrokerDataClasses.Spr.sprForeignPersonsRec)fSprForeignPersons.List[i];
        if (TrRec.Name == Rec.Name)
        {
          Rec.ID = TrRec.ID;
          Rec.Lang = TrRec.Lang;
          Index = i;
          break;
        }
      }
      Rec.Save();
      // The list slot is replaced on a match and appended to otherwise, and the saved record is
      // then focused.
      if (Index > -1)
        fSprForeignPersons.List[Index] = Rec;
      else
        fSprForeignPersons.List.Add(Rec);
      view.FocusedRow = Rec;
    }

    private void bCheckOut_Click(object sender, RoutedEventArgs e)
    {
      BrokerDataClasses.Spr.sprForeignPersonsRec Rec = grid.GetFocusedRow() as BrokerDataClasses.Spr.sprForeignPersonsRec;
      // When no row is focused, or the row is not a foreign persons record, DataSource is left
      // unchanged.
      if (Rec != null)
        DataSource.Assign(Rec);
    }

    private void linkFIO_Click(object sender, RoutedEventArgs e)
    {
			BrokerDataClasses.AppData.Dictionarys.GetDictionary((int)Refs.R.ForeignPersons).Exec(DataSource, null);
    }

    private void grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Only double-clicks on a cell editor or on text start Exec. Clicks on other parts of the
      // grid are ignored.
      if (e.OriginalSource is DevExpress.Xpf.Grid.CellEditor || e.OriginalSource is System.Windows.Controls.TextBlock)
        fSprForeignPersons.Exec(DataSource, null);
    }

    private void eOrganizationName_TextInput(object sender, TextCompositionEventArgs e)
    {
    }

    private void eOrganizationName_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
    {
      // The match is a case-insensitive substring test, and only the first hit is focused. For
      // example, typing "tra" focuses the first name whose upper-case form contains "TRA". Empty
      // text leaves the focus where it was.
      if (!string.IsNullOrEmpty(eOrganizationName.Text))
      {
        for (int i = 0; i < fSprForeignPersons.List.Count; i++)
          if (((BrokerDataClasses.Spr.sprForeignPersonsRec)fSprForeignPersons.List[i]).Name.ToUpper().Contains(eOrganizationName.Text.ToUpper()))
          {
            view.FocusedRow = fSprForeignPersons.List[i];
            break;
          }
      }
    }

    private void eOrganizationName_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {
        // Utils.RefreshBinding is called on the editor before focus moves to the next control.
        Utils.RefreshBinding(sender);
        ((UIElement)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
      }
    }

    private void eOrganizationName_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
    }
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      // MainObject must be a TD for this cast to succeed. Both the MPO label and its editor stay
      // visible only for imports.
      if ((DataSource.MainObject as BrokerDataClasses.Transit.TD).Regime.Direction != BrokerDataClasses.Direction.Import)
      {
        tbMPO.Visibility = Visibility.Hidden;
        eMPO.Visibility = Visibility.Hidden;
      }
    }

    private void linkLang_Click(object sender, RoutedEventArgs e)
    {
      BrokerDataClasses.AppData.Dictionarys.GetDictionary((int)Refs.R.Lang).Exec(DataSource, null);
    }
  }
}
