/*
 * Edits a grid of G44_Data rows held by a G44 DataSource and keeps related editors and other goods
 * in step with it. Assigning DataSource runs DataSourceChanged, which blanks the organisation
 * fields on every row, binds the grid and makes sure there is at least one row to focus. It also
 * sets which buttons and menu items are enabled from the owner type and wires the goods-number
 * combo. Moving the focused row refills that combo from the row's DTS2GoodVal, and a selection in
 * the combo is written back to the row. Changing the document mode code reloads, from the
 * DesignForms table, which editors are greyed. Other handlers add, delete and reorder rows, open
 * reference dictionaries for the focused row, import from Excel, and copy or remove selected rows
 * across sibling goods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses.Service;

namespace Broker.GTD.DTS2 {
  /// <summary>
  /// Interaction logic for eG8_.xaml
  /// </summary>
  public partial class eG8_: UserControl{
    /// <summary>
    /// Greying style that SetStyleControl applies to editors named in DesignForms. It is fetched
    /// once from the "GTDTextEditGray" resource, and WPF's FindResource throws if that key is
    /// missing.
    /// </summary>
    private Style styleGTDTextEditGray;
    /// <summary>
    /// Editors of the four editor types found under gridRoot, collected once in the constructor.
    /// LoadConfig clears their Style, and SetStyleControl matches entries against component names
    /// by Name.
    /// </summary>
    private readonly List<object> fControls;

    public eG8_(){
      InitializeComponent();
      // DateTime.MinValue is given to the editor as its null value, so an unset date (MinValue) is
      // shown as empty. This matches the MinValue tests used to spot blank rows during import.
      DevExpress.Xpf.Editors.Settings.DateEditSettings settings=new DevExpress.Xpf.Editors.Settings.DateEditSettings();
      settings.NullValue=DateTime.MinValue;
      cDocumentDate.EditSettings=settings;
      // Must run after InitializeComponent, because the named elements under gridRoot exist only
      // from then on.
      fControls=DesignEditorWindow.GetControlsByType(gridRoot,new Type[]{
        typeof(DevExpress.Xpf.Editors.TextEdit)
        ,typeof(DevExpress.Xpf.Editors.DateEdit)
        ,typeof(DevExpress.Xpf.Editors.ComboBoxEdit)
        ,typeof(CommonControl.DateEditor)});
      styleGTDTextEditGray=(Style)this.FindResource("GTDTextEditGray");
    }

    private readonly string[] _diapozonCodov= new[]{"10011","10012","10013","10014","10015","10016","10017","10018","10019","10020"};
    #region DefaultElement
    /// <summary>
    /// The element that bAdd_Click moves keyboard focus to after appending a row.
    /// </summary>
    public UIElement DefaultElement{
      get{
        return ePresentedDocumentModeCode;
      }
    }
    /// <summary>
    /// On Enter in the document mode code editor, the typed code is looked up in the
    /// sprDocumentCode dictionary for the document date. A match is assigned into the focused row
    /// and a miss opens the catalogue. If the dictionary is not an sprDocumentCode, neither
    /// happens. Enter from any sender then moves focus to the next element. F2 opens the catalogue
    /// without moving focus.
    /// </summary>
    private void KeyUp(object sender,KeyEventArgs e){
      if(e.Key==Key.Return){
        #region ePresentedDocumentModeCode
        if(sender==ePresentedDocumentModeCode){
          bool IsOpenCatalog=false;
          // The dictionary is date-dependent, so the same code can resolve differently for
          // documents with different dates.
          var docDate=BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
          var dict=BrokerDataClasses.AppData.Dictionarys.GetDictionary((int) BrokerDataClasses.Spr.DictionaryTypes.sprDocumentCode,docDate);
          BrokerDataClasses.Spr.sprDocumentCodeRec rec=null;
          if(!IsOpenCatalog){
            var  d =  dict as BrokerDataClasses.Spr.sprDocumentCode;
            if(d!=null){
              rec=d.GetDocumentCodeByCode((sender as DevExpress.Xpf.Editors.TextEdit).Text);
              IsOpenCatalog= (rec == null);              
            }
          }
          if(IsOpenCatalog){
            OpenDocumentCode();
          }else if(rec!=null){
            ((Sector.Core.SaveObject)view.FocusedRow).Assign(rec);
          }
        }
        #endregion
        (sender as UIElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        // Marking Enter handled stops it from reaching other handlers after the focus move.
        e.Handled=true;
      }else if(e.Key==Key.F2){
        if(sender==ePresentedDocumentModeCode){
          OpenDocumentCode();
        }
      }
    }
    #region DataSource
    /// <summary>
    /// Every assignment of DataSource goes through DataSourceChanged, which rebuilds grid, button
    /// and combo state from the new value.
    /// </summary>
    public static readonly DependencyProperty DataSourceProperty=DependencyProperty.Register(
      "DataSource",
      typeof(BrokerDataClasses.G44),
      typeof(eG8_),
      new PropertyMetadata(new PropertyChangedCallback(DataSourceChanged)));
    /// <summary>
    /// Throws on null and on any value that is not a G44. For each row, IsLoaded is lowered while
    /// its organisation, address, identity and IIN/BIN/ITN fields are blanked, then restored in
    /// finally even if a Clear throws. The list's own IsLoaded is lowered around the whole loop,
    /// and ReCalcStringValue runs once afterwards.
    /// </summary>
    private static void DataSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e){
      if(e.NewValue==null){
        throw new Exception("eG8_.DataSource не может быть null.");
      }
      var control=(eG8_)sender;
      if(e.NewValue is BrokerDataClasses.G44){
        var ds=(BrokerDataClasses.G44)e.NewValue;
        // KDTGoody and KDTKTSGoody owners lose sorting and up/down reordering; the arrow buttons
        // are dimmed to half opacity to show it.
        if(ds.MainObject is BrokerDataClasses.KDT.KDTGoody || ds.MainObject is BrokerDataClasses.KDTKTS.KDTKTSGoody){
          control.button2.IsEnabled=false;          
          control.bUp.IsEnabled=false;
          control.bUp.Opacity=0.5;
          control.bDown.IsEnabled=false;
          control.bDown.Opacity=0.5;
        }else{
          control.button2.IsEnabled=true;          
          control.bUp.IsEnabled=true;
          control.bUp.Opacity=1;
          control.bDown.IsEnabled=true;
          control.bDown.Opacity=1;
        }
        ds.IsLoaded=false;
        foreach(var rec in ds.List){
          try{
            rec.IsLoaded=false;
            rec.OrganizationName="";
            rec.ShortName="";
            rec.PlaceProcessing.Clear();
            rec.AddressOrganization.Clear();
            rec.IdentityCardOrganization.Clear();
            rec.IIN="";
            rec.BIN="";
            rec.ITN="";
            rec.OrganizationLanguage="";
          }finally{
            rec.IsLoaded=true;
          }
        }
        ds.IsLoaded=true;
        ds.ReCalcStringValue();
        // An empty list gets one blank row here, so focusing the last row below never indexes an
        // empty list.
        control.grid.ItemsSource=ds.List;
        if(ds.List.Count==0){
          ds.List.Add(new BrokerDataClasses.G44_Data(ds.MainObject));
        }
        control.view.FocusedRow=ds.List[ds.List.Count-1];

        // Copy-to-all and delete-all menu items are hidden entirely for KTSGoody2 owners.
        if(ds.MainObject is BrokerDataClasses.KTS.KTSGoody2){
          control.itemCopyAll.Visibility=Visibility.Collapsed;
          control.delItemsAlll.Visibility=Visibility.Collapsed;
        }
        var gtdGoody=ds.MainObject as BrokerDataClasses.GTDGoody;
        // Copying to listed goods and deleting from listed goods require a total goody. Deleting
        // across all goods requires a GTDGoody that is not IsListGoodys. Any other owner type
        // disables all three.
        control.itemCopyonetoall.IsEnabled=(gtdGoody!=null && gtdGoody.IsTotalGoody);
        control.delItemsAlll.IsEnabled=(gtdGoody!=null && !gtdGoody.IsListGoodys);
        control.delItemsAllfromListGoodys.IsEnabled = (gtdGoody != null && gtdGoody.IsTotalGoody);
        // Runs only for GTDGoody owners.
        if(gtdGoody!=null)ds.SyncG44_beforeopenG44();

        // Populate DTS2GoodsCombo
        control.comboDTS2GoodyNums.SelectedChanged-=control.comboDTS2GoodyNums_SelectedChanged;
        // The removal just above makes this leave exactly one subscription, however many times
        // DataSource is assigned. The same holds for FocusedRowChanged.
        control.comboDTS2GoodyNums.SelectedChanged+=control.comboDTS2GoodyNums_SelectedChanged;
        control.view.FocusedRowChanged-=control.view_FocusedRowChanged;
        control.view.FocusedRowChanged+=control.view_FocusedRowChanged;
        // The combo is filled for the same last row that was just focused.
        var initialRow=ds.List[ds.List.Count-1];
        control.PopulateDTS2GoodsCombo(initialRow);
      }else{
        throw new Exception("eG8_.DataSource не поддерживает тип данных \""
          +e.NewValue.GetType().FullName+"\"");
      }
    }
    public BrokerDataClasses.G44 DataSource{
      get{return (BrokerDataClasses.G44)GetValue(DataSourceProperty);}
      set{SetValue(DataSourceProperty,value);}
    }
    #endregion
    /// <summary>
    /// The focused grid row as G44_Data; it is null when no row is focused.
    /// </summary>
    private BrokerDataClasses.G44_Data RowData{
      get{return (BrokerDataClasses.G44_Data)grid.GetFocusedRow();}
    }
    #endregion

    /// <summary>
    /// Asks the LayerManager stored in Tag to go back from this control's ZIndex layer, then clears
    /// its LastLayerTypeName. Tag must hold a LayerManager.
    /// </summary>
    private void button1_Click(object sender,RoutedEventArgs e){
      (this.Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
      (this.Tag as LayerManager).LastLayerTypeName="";
    }

    #region bAdd_Click
    /// <summary>
    /// Unlike the placeholder rows added elsewhere, a row created here runs Init before it is
    /// appended and focused. Focus then goes to DefaultElement so the code can be typed at once.
    /// </summary>
    private void bAdd_Click(object sender,RoutedEventArgs e){
      var rec=new BrokerDataClasses.G44_Data(DataSource.MainObject);
      rec.Init();
      DataSource.List.Add(rec);
      view.FocusedRow=rec;
      FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this),DefaultElement);
    }
    #endregion
    #region bDelete_Click
    /// <summary>
    /// After removal, focus goes to the row just before the deleted one, or to the first row if the
    /// first was deleted. For example, deleting index 3 of 5 focuses the new index 2, and deleting
    /// index 0 focuses the new index 0. An emptied list gets a fresh blank row.
    /// </summary>
    private void bDelete_Click(object sender,RoutedEventArgs e){
      var rec=grid.GetFocusedRow() as BrokerDataClasses.G44_Data;
      if(rec==null){
        MessageBox.Show("Выберите запись для удаления!","Внимание!",
          MessageBoxButton.OK,MessageBoxImage.Asterisk);
        return;
      }
      var res=MessageBox.Show(
        "Вы действительно хотите удалить выбранную запись?",
        "Внимание!",MessageBoxButton.YesNo,MessageBoxImage.Question);
      if(res==MessageBoxResult.Yes){
        int i=DataSource.List.IndexOf(rec);
        DataSource.List.Remove(rec);        
        if(DataSource.List.Count>0){
          view.FocusedRow=i>0?DataSource.List[i-1]:DataSource.List[0];
        }
        if(DataSource.List.Count==0){
          DataSource.List.Add(new BrokerDataClasses.G44_Data(DataSource.MainObject));
          view.FocusedRow=DataSource.List[0];
        }
      }
    }
    #endregion

    #region DTS2 Goods Combo Helpers
    /// <summary>
    /// Builds the item set and restores the row's saved choice. When the owner is a DTSout_CUType
    /// with goods customs costs, each cost gets a key "Товар N" mapped to N; for any other owner
    /// the set is empty. The saved text is always shown verbatim, even when no item matched it.
    /// </summary>
    private void PopulateDTS2GoodsCombo(BrokerDataClasses.G44_Data rowData){
      // Detached while items, selection and text are reset, so the resets are not written back
      // into the focused row by comboDTS2GoodyNums_SelectedChanged.
      comboDTS2GoodyNums.SelectedChanged-=comboDTS2GoodyNums_SelectedChanged;
      var dict=new Dictionary<string,object>();
      var gtdNode=this.DataSource?.MainObject as BrokerDataClasses.DTS2.DTSout_CUType;
      if(gtdNode!=null && gtdNode.DTSout_CUGoodsCustomsCost!=null){
        // For example, three cost entries give keys "Товар 1", "Товар 2" and "Товар 3" with values
        // 1, 2 and 3.
        for(int i=1;i<=gtdNode.DTSout_CUGoodsCustomsCost.Count;i++){
          dict.Add("Товар "+i,i);
        }
      }
      comboDTS2GoodyNums.ItemsSource=dict;

      // Reset selection state
      comboDTS2GoodyNums.SelectedItems=new Dictionary<string,object>();
      // The previous row's text is cleared even when the new row has nothing saved.
      comboDTS2GoodyNums.Text="";

      // Restore saved selection
      if(rowData!=null && !string.IsNullOrEmpty(rowData.DTS2GoodVal)){
        // Either the flag or the exact all-goods text, as written by
        // comboDTS2GoodyNums_SelectedChanged, restores the all-goods selection.
        if(rowData.IsAllDTS2Goods || rowData.DTS2GoodVal=="Все товары"){
          comboDTS2GoodyNums.SetAllGoodys();
        }else{
          var selected=new Dictionary<string,object>();
          foreach(var pair in dict){
            // Strips the key prefix to recover the number. For example, "Товар 4" gives 4, which
            // is then tested against the saved ranges.
            var numText=pair.Key.Replace("Товар ","");
            int num;
            if(int.TryParse(numText,out num) && IsGoodNumInSelection(num,rowData.DTS2GoodVal)){
              selected.Add(pair.Key,pair.Value);
            }
          }
          // If nothing parsed matches, SelectedItems stays empty, but the saved text is still
          // shown below.
          if(selected.Count>0){
            comboDTS2GoodyNums.SelectedItems=selected;
          }
        }
        comboDTS2GoodyNums.Text=rowData.DTS2GoodVal;
      }

      comboDTS2GoodyNums.SelectedChanged+=comboDTS2GoodyNums_SelectedChanged;
      // Runs after reattaching, so a later choice made in the opened drop-down is saved to the
      // row.
      TryOpenDts2GoodsSelector(rowData,dict.Count);
    }

    /// <summary>
    /// Opens the drop-down only when there are goods and the row has neither the all flag nor saved
    /// text. The work is queued at Background priority so it runs after the current focus and
    /// layout work. It re-checks that the same row is still focused, because the user may have
    /// moved on in the meantime.
    /// </summary>
    private void TryOpenDts2GoodsSelector(BrokerDataClasses.G44_Data rowData,int goodsCount){
      if(rowData==null || goodsCount==0){
        return;
      }
      if(rowData.IsAllDTS2Goods || !string.IsNullOrWhiteSpace(rowData.DTS2GoodVal)){
        return;
      }
      Dispatcher.BeginInvoke(new Action(()=>{
        var focusedRow=view?.FocusedRowData?.Row as BrokerDataClasses.G44_Data;
        if(focusedRow!=rowData){
          return;
        }
        comboDTS2GoodyNums.Focus();
        comboDTS2GoodyNums.OpenDropDown();
      }),System.Windows.Threading.DispatcherPriority.Background);
    }

    /// <summary>
    /// Treats the saved text as comma-separated items, each either a number or an inclusive range
    /// "from-to". Items that do not parse are skipped. For example, "1,3-5" with num 4: "1" does
    /// not match, then "3-5" gives 3≤4≤5, so the result is true. Null or blank text gives false.
    /// </summary>
    private static bool IsGoodNumInSelection(int num,string dts2GoodVal){
      if(string.IsNullOrWhiteSpace(dts2GoodVal)){
        return false;
      }
      foreach(var part in dts2GoodVal.Split(new char[]{','})){
        var item=part.Trim();
        if(item.Contains("-")){
          var bounds=item.Split(new char[]{'-'});
          int from,to;
          if(bounds.Length==2 && int.TryParse(bounds[0].Trim(),out from) && int.TryParse(bounds[1].Trim(),out to) && num>=from && num<=to){
            return true;
          }
        }else{
          int value;
          if(int.TryParse(item,out value) && value==num){
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Copies the combo text into the focused row. IsAllDTS2Goods becomes true only when the text
    /// is exactly the all-goods text, so PopulateDTS2GoodsCombo can restore it later.
    /// </summary>
    private void comboDTS2GoodyNums_SelectedChanged(object sender,EventArgs e){
      BrokerDataClasses.G44_Data rowData=view.FocusedRowData?.Row as BrokerDataClasses.G44_Data;
      if(rowData!=null){
        rowData.DTS2GoodVal=comboDTS2GoodyNums.Text;
        rowData.IsAllDTS2Goods=comboDTS2GoodyNums.Text=="Все товары";
      }
    }

    /// <summary>
    /// A null new row still clears the combo, but it skips the restore and the auto-open.
    /// </summary>
    private void view_FocusedRowChanged(object sender,DevExpress.Xpf.Grid.FocusedRowChangedEventArgs e){
      var newRow=e.NewRow as BrokerDataClasses.G44_Data;
      PopulateDTS2GoodsCombo(newRow);
    }
    #endregion

    #region Кнопки открытия справочников
    private void linkDocumentCode_Click(object sender,RoutedEventArgs e){
      OpenDocumentCode();
    }
    /// <summary>
    /// Passes the focused row to the sprDocumentCode dictionary's Exec, dated like the Enter lookup
    /// in KeyUp.
    /// </summary>
    private void OpenDocumentCode(){
      if(view.FocusedRow!=null && view.FocusedRow!=null){
        var docDate=BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
        var dict=BrokerDataClasses.AppData.Dictionarys.GetDictionary((int) BrokerDataClasses.Spr.DictionaryTypes.sprDocumentCode,docDate);
        dict.Exec(view.FocusedRow,null);
      }
    }

    /// <summary>
    /// The date comes from the owner's owner: gA.Date for a GTD, DateCalculate for a KTS2,
    /// otherwise today.
    /// </summary>
    private void linkCustomsCode_Click(object sender,RoutedEventArgs e){
      if(view.FocusedRow!=null){
        var dt=DateTime.Today;
        if(DataSource.MainObject.MainObject is BrokerDataClasses.GTD){
          dt=(DataSource.MainObject.MainObject as BrokerDataClasses.GTD).gA.Date;  
        }else if(DataSource.MainObject.MainObject is BrokerDataClasses.KTS.KTS2){
          dt=(DataSource.MainObject.MainObject as BrokerDataClasses.KTS.KTS2).DateCalculate;  
        }
        var dict=BrokerDataClasses.AppData.Dictionarys.GetDictionary(
          (int) BrokerDataClasses.Spr.DictionaryTypes.sprModCustoms,
          (int) BrokerDataClasses.Spr.DictionaryTypesModCustoms.sprCustoms,dt);
        dict.Exec(view.FocusedRow,null);
      }
    }
    private void linkCustomsPaymentModeCodeType_Click(object sender,RoutedEventArgs e){
      if(view.FocusedRow!=null){
        // DateTime.Now.Date gives the same day as DateTime.Today in the neighbouring handlers.
        var dt=DateTime.Now.Date;
        if(DataSource.MainObject.MainObject is BrokerDataClasses.GTD){
          dt=(DataSource.MainObject.MainObject as BrokerDataClasses.GTD).gA.Date;  
        }else if(DataSource.MainObject.MainObject is BrokerDataClasses.KTS.KTS2){
          dt=(DataSource.MainObject.MainObject as BrokerDataClasses.KTS.KTS2).DateCalculate;  
        }
        var dict=BrokerDataClasses.AppData.Dictionarys.GetDictionary(
          (int) BrokerDataClasses.Spr.DictionaryTypes.sprGoodsPaymentType,dt);
        dict.Exec(view.FocusedRow,null);
      }
    }
    private void linkSpecialSimplifiedCode_Click(object sender,RoutedEventArgs e){
      if(view.FocusedRow!=null){
        var dt=DateTime.Today;
        if(DataSource.MainObject.MainObject is BrokerDataClasses.GTD){
          dt=(DataSource.MainObject.MainObject as BrokerDataClasses.GTD).gA.Date;  
        }else if(DataSource.MainObject.MainObject is BrokerDataClasses.KTS.KTS2){
          dt=(DataSource.MainObject.MainObject as BrokerDataClasses.KTS.KTS2).DateCalculate;  
        }
        var dict=BrokerDataClasses.AppData.Dictionarys.GetDictionary(
          (int) BrokerDataClasses.Spr.DictionaryTypes.sprSpecialSimplifiedForm,dt);
        dict.Exec(view.FocusedRow,null);
      }
    }
    /// <summary>
    /// The date is read only from DataSource.MainObject itself. When that is not a GTD with a gA,
    /// today's date is used.
    /// </summary>
    private void linkCountryCode_Click(object sender,RoutedEventArgs e){
      if(view.FocusedRow!=null){
        var gtd=DataSource.MainObject as BrokerDataClasses.GTD;
        DateTime dt=DateTime.Today;
        if(gtd!=null && gtd.gA!=null){
          dt=gtd.gA.Date;
        }
        var dict=BrokerDataClasses.AppData.Dictionarys.GetDictionary((int) BrokerDataClasses.Spr.DictionaryTypes.sprCountry,dt);
        dict.Exec(view.FocusedRow,null);
      }
    }
    /// <summary>
    /// The language dictionary is requested without a date.
    /// </summary>
    private void linkOrganizationLanguage_Click(object sender,RoutedEventArgs e){
      if(view.FocusedRow!=null){
        var dict=BrokerDataClasses.AppData.Dictionarys.GetDictionary((int) BrokerDataClasses.Spr.DictionaryTypes.sprLang);
        dict.Exec(view.FocusedRow,null);
      }
    }
    #endregion

    /// <summary>
    /// Gives a date editor the same MinValue-as-empty rule that the constructor sets for
    /// cDocumentDate.
    /// </summary>
    private void ePrDocumentDate_Loaded(object sender, RoutedEventArgs e) {
      (sender as DevExpress.Xpf.Editors.DateEdit).NullValue=DateTime.MinValue;
    }

    /// <summary>
    /// Fills the unbound NumRow column with the row handle plus one, so rows are numbered from 1 in
    /// display order. For example, the row at handle 0 shows 1.
    /// </summary>
    private void grid_CustomUnboundColumnData(object sender,DevExpress.Xpf.Grid.GridColumnDataEventArgs e){
      if(e.Column.FieldName=="NumRow" && e.IsGetData){
        e.Value=(object) (grid.GetRowHandleByListIndex(e.ListSourceRowIndex)+1);
      }
    }

    #region bDeleteAll_Click(
    /// <summary>
    /// A focused row is needed only to pass the guard. Everything is then cleared and one blank row
    /// is left focused, so the grid is never empty.
    /// </summary>
    private void bDeleteAll_Click(object sender,RoutedEventArgs e){
      var rec=grid.GetFocusedRow() as BrokerDataClasses.G44_Data;
      if(rec==null){
        MessageBox.Show("Выберите запись для удаления!","Внимание!",
          MessageBoxButton.OK,MessageBoxImage.Asterisk);
        return;
      }
      var res=MessageBox.Show(
        "Вы действительно хотите удалить все записи?",
        "Внимание!",MessageBoxButton.YesNo,MessageBoxImage.Question);
      if(res==MessageBoxResult.Yes){
        DataSource.List.Clear();
        DataSource.List.Add(new BrokerDataClasses.G44_Data(DataSource.MainObject));
        view.FocusedRow=DataSource.List[0];
      }
    }
    #endregion

    /// <summary>
    /// For a GTDGoody under a GTD, the dialog fills a temporary list. With IsAllDTS2Goods-style
    /// all-goods import (IsAllGoodys), every goody in GTD.Goodys is processed; otherwise only this
    /// DataSource is. Each target is either cleared (IsClear) or stripped of blank rows, then gets
    /// the imported rows, inside BeginLoad/EndLoad that ends even on error. Any other owner lets
    /// the dialog write straight into DataSource.List.
    /// </summary>
    private void bImport_Click(object sender,RoutedEventArgs e){
      if(DataSource.MainObject is BrokerDataClasses.GTDGoody 
        && (DataSource.MainObject as BrokerDataClasses.GTDGoody).MainObject is BrokerDataClasses.GTD 
        ){

        var g44=new BindingList<BrokerDataClasses.G44_Data>();
        bool? res=ExcelImportDlg.ShowExcelImportDialog(g44,DataSource,null,true);
        if(res==true){
          if(ExcelImportDlg.IsAllGoodys){
            var goslist=((DataSource.MainObject as BrokerDataClasses.GTDGoody).MainObject as BrokerDataClasses.GTD).Goodys;
            foreach(var goody in goslist){
              goody.g44.BeginLoad();
              try{
                if(ExcelImportDlg.IsClear){
                  goody.g44.List.Clear();
                }else{
                  // A blank row has no name, no number and a MinValue start date. ToList snapshots
                  // the matches first, because removing from the list while enumerating it would
                  // fail.
                  goody.g44.List
                    .Where(s=>string.IsNullOrEmpty(s.DocumentName) && string.IsNullOrEmpty(s.DocumentNum) && s.DocumentStartDate==DateTime.MinValue).ToList()
                    .ForEach(s=>goody.g44.List.Remove(s));
                }
                foreach(var item in g44){
                  // Each goody gets a new G44_Data filled by Assign from the imported item.
                  var curg=new BrokerDataClasses.G44_Data(DataSource);
                  curg.Assign(item);
                  goody.g44.List.Add(curg);
                }
              }finally{
                goody.g44.EndLoad();
              }
            }
          }else{
            DataSource.BeginLoad();
            try{
              if(ExcelImportDlg.IsClear){
                DataSource.List.Clear();
              }else{
                DataSource.List
                  .Where(s=>string.IsNullOrEmpty(s.DocumentName) && string.IsNullOrEmpty(s.DocumentNum) && s.DocumentStartDate==DateTime.MinValue).ToList()
                  .ForEach(s=>DataSource.List.Remove(s));
              }
              // Here the imported objects themselves are appended to the list.
              for(int i=0;i<g44.Count;i++){
                DataSource.List.Add(g44[i]);
              }
            }finally{
              DataSource.EndLoad();
            }
          }
        }
      }else {
        ExcelImportDlg.ShowExcelImportDialog(DataSource.List,DataSource,null,false);
      }
    }

    #region SortByCode
    private void button2_Click(object sender,RoutedEventArgs e){
      DataSource.SortByCode();
    }
    #endregion
    #region Сообщения
    private void OpenNR(){
    }
    private void bNR_Click(object sender,RoutedEventArgs e){
    }
    #endregion

    /// <summary>
    /// RemoveBlankRow runs before SyncG44, so the sync works on the list after that method has
    /// dropped its rows.
    /// </summary>
    private void UserControl_Unloaded(object sender,RoutedEventArgs e){
      DataSource.RemoveBlankRow();
      DataSource.SyncG44();
    }

    /// <summary>
    /// Swaps the focused row with its predecessor by index. Focus is cleared and then set to the
    /// moved row so the grid takes notice even though the focused object is the same. For example,
    /// the row at index 2 ends at index 1; the first row is left in place.
    /// </summary>
    private void bUp_Click(object sender,RoutedEventArgs e){
      var rec=grid.GetFocusedRow() as BrokerDataClasses.G44_Data;
      if(rec==null)return;
      var i=DataSource.List.IndexOf(rec);
      if(i>0){
        DataSource.List[i]=DataSource.List[i-1];
        DataSource.List[i-1]=rec;
        view.FocusedRow=null;
        view.FocusedRow=DataSource.List[i-1];
      }
    }
    /// <summary>
    /// Mirror of bUp_Click: swaps with the successor, and leaves the last row in place.
    /// </summary>
    private void bDown_Click(object sender,RoutedEventArgs e){
      var rec=grid.GetFocusedRow() as BrokerDataClasses.G44_Data;
      if(rec==null)return;
      var i=DataSource.List.IndexOf(rec);
      if(i<DataSource.List.Count-1){
        DataSource.List[i]=DataSource.List[i+1];
        DataSource.List[i+1]=rec;
        view.FocusedRow=null;
        view.FocusedRow=DataSource.List[i+1];
      }
    }

    /// <summary>
    /// Only single-character input is checked, and a non-digit is blocked. Longer composed text
    /// passes unchecked.
    /// </summary>
    private void eTIRPageNumber_PreviewTextInput(object sender, TextCompositionEventArgs e) {
      if (e.Text!=null && e.Text.Length==1) {
        var ch=e.Text[0];
        if (!char.IsDigit(ch)) {
          e.Handled=true;
        }
      }
    }

    #region Context Menu

    #region Копировать

    /// <summary>
    /// Replaces the shared buffer with new ownerless G44_Data rows filled from the selected rows.
    /// menu_Loaded later enables Paste because the buffer is non-null.
    /// </summary>
    private void itemCopy_Click(object sender,RoutedEventArgs e) {
      if (view.SelectedRows!=null) {
        var list =new List<object>();
        foreach (object g44 in (System.Collections.ObjectModel.ReadOnlyCollection<object>)view.SelectedRows) {
          var rec=new BrokerDataClasses.G44_Data(null);
          rec.Assign(g44);
          list.Add(rec);
        }
        BrokerDataClasses.AppData.Buffer=list;
      }
    }
    #endregion
    #region Копировать во все инвойсы
    /// <summary>
    /// Appends the selected rows to every goody in both Goodys and ListGoodys of the parent GTD,
    /// after a confirmation. A row is skipped where that goody already has one with the same code,
    /// number and date; the document name is not compared here. New rows are owned by
    /// DataSource.MainObject and filled with IsLoaded lowered.
    /// </summary>
    private void itemCopy_all_Click(object sender, RoutedEventArgs e) {
      if (view.SelectedRows==null && !(DataSource.MainObject is BrokerDataClasses.GTDGoody) || !(DataSource.MainObject.MainObject is BrokerDataClasses.GTD)) {
        return;
      }
      var res =MessageBox.Show(
        "Копировать выбранные документы  на все дополнительные наименования (включая списочные товары)?",
        "Продолжить?",MessageBoxButton.YesNo,MessageBoxImage.Question);
      if (res!=MessageBoxResult.Yes) {
        return;
      }

      // The selection is snapshotted before any list is changed.
      var items=(view.SelectedRows.Cast<object>().ToList());
      (DataSource.MainObject.MainObject as BrokerDataClasses.GTD).Goodys.ToList().ForEach(s => {
        s.g44.BeginLoad();
        try{
          foreach (BrokerDataClasses.G44_Data v in items.Where(obj => obj!=null && obj is BrokerDataClasses.G44_Data)) {
            var addG44=new BrokerDataClasses.G44_Data(DataSource.MainObject);
            addG44.IsLoaded=false;
            addG44.Assign(v);
            addG44.IsLoaded=true;
            if(!s.g44.List.Any(d => d.DocumentCode == addG44.DocumentCode && d.DocumentNum == addG44.DocumentNum && d.DocumentDate == addG44.DocumentDate)){
              s.g44.List.Add(addG44);
            }
          }
        }finally{
          s.g44.EndLoad();
        }
      });

      (DataSource.MainObject.MainObject as BrokerDataClasses.GTD).ListGoodys.ToList().ForEach(s => {
        s.g44.BeginLoad();
        try{
          foreach (BrokerDataClasses.G44_Data v in items.Where(obj => obj!=null && obj is BrokerDataClasses.G44_Data)) {
            var addG44=new BrokerDataClasses.G44_Data(DataSource.MainObject);
            addG44.IsLoaded=false;
            addG44.Assign(v);
            addG44.IsLoaded=true;
            if(!s.g44.List.Any(d => d.DocumentCode == addG44.DocumentCode && d.DocumentNum == addG44.DocumentNum && d.DocumentDate == addG44.DocumentDate)){
              s.g44.List.Add(addG44);
            }
          }
        }finally{
          s.g44.EndLoad();
        }
      });
    }
    #endregion
    #region Вставить
    /// <summary>
    /// Appends a new row owned by DataSource.MainObject for each G44_Data in the buffer; other
    /// entries are ignored. IsLoaded is lowered around the adds, and ReCalcStringValue runs once
    /// afterwards. It also runs when the buffer is null or not an IList&lt;object&gt;.
    /// </summary>
    private void itemPaste_Click(object sender,RoutedEventArgs e) {
      DataSource.IsLoaded=false;
      var list=BrokerDataClasses.AppData.Buffer as IList<object>;
      if(list!=null){
        foreach (var obj in list){
          if (obj!=null && obj is BrokerDataClasses.G44_Data) {
            var rec=new BrokerDataClasses.G44_Data(DataSource.MainObject);
            rec.Assign(obj);
            DataSource.List.Add(rec);
          }
        }
      }
      DataSource.IsLoaded=true;
      DataSource.ReCalcStringValue();
    }
    #endregion
    #region Удалить
    /// <summary>
    /// Removes, from every goody in Goodys and ListGoodys, each row whose code, number and date
    /// equal those of a selected row. A temporary Assign copy supplies the compared values. Null
    /// goody collections are skipped.
    /// </summary>
    private void delItemsAlll_Click(object sender,RoutedEventArgs e)
    {
      if (view.SelectedRows==null && !(DataSource.MainObject is BrokerDataClasses.GTDGoody) || !(DataSource.MainObject.MainObject is BrokerDataClasses.GTD)) {
        return;
      }
      var res =System.Windows.MessageBox.Show(
        "Удалить выбранные документы со всех дополнительных наименований?",
        "Продолжить?",MessageBoxButton.YesNo,MessageBoxImage.Question);
      if (res!=MessageBoxResult.Yes) {
        return;
      }

      var items = (view.SelectedRows.Cast<object>().ToList());

      var goods =new List<BrokerDataClasses.GTDGoody>();
      var z=(DataSource.MainObject.MainObject as BrokerDataClasses.GTD).Goodys;
      if(z!=null){
        goods.AddRange(z);
      }
      z=(DataSource.MainObject.MainObject as BrokerDataClasses.GTD).ListGoodys;
      if (z!=null) {
        goods.AddRange(z);
      }

      goods.ForEach(s => {
        s.g44.BeginLoad();
        try{
          foreach (BrokerDataClasses.G44_Data v in items.Where(obj => obj!=null && obj is BrokerDataClasses.G44_Data)) {
            var addG44=new BrokerDataClasses.G44_Data(DataSource.MainObject);
            addG44.Assign(v);
            // ToList snapshots the matches so removing them does not disturb the enumeration.
            foreach (var dt in s.g44.List.Where(d => d.DocumentCode == addG44.DocumentCode && d.DocumentNum == addG44.DocumentNum && d.DocumentDate == addG44.DocumentDate).ToList()) {
              s.g44.List.Remove(dt);
            }
          }
        }finally{
          s.g44.EndLoad();
        }
      });
    }
    #endregion
    #region menu Loaded -> меняем активность Context Menu

    /// <summary>
    /// Paste is enabled whenever the buffer holds anything, whatever its type.
    /// </summary>
    private void menu_Loaded(object sender, RoutedEventArgs e) {
      itemPaste.IsEnabled=(BrokerDataClasses.AppData.Buffer!=null);
    }

    #endregion
    /// <summary>
    /// Passes the DataSource and the "g44" key to Helper.OpenInstruction.
    /// </summary>
    private void bInstruction_Click(object sender, RoutedEventArgs e) {
      Helper.OpenInstruction(this.DataSource,"g44");
    }
    #endregion
    /// <summary>
    /// A null or non-string edit value becomes "" before LoadConfig.
    /// </summary>
    private void ePresentedDocumentModeCode_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e) {
      var code=e.NewValue as string;
      if(code==null){
        code="";
      }
      LoadConfig(code);
    }
    #region LoadConfig
    /// <summary>
    /// True only while LoadConfig runs; the finally block resets it even if the query throws.
    /// </summary>
    public bool IsLoadingConfig=false;
    /// <summary>
    /// Resets every collected editor to the default style and collapses expProcess. It then applies
    /// the component list stored under code '-', which applies to every code, followed by the list
    /// stored for this code. The code is passed as a SQL parameter. ExecuteReader requires
    /// AppData.Connection to be open already.
    /// </summary>
    public void LoadConfig(string code){
      IsLoadingConfig=true;
      try{
        foreach(var control in fControls){
          if(control is FrameworkElement){
            (control as FrameworkElement).Style=null;
          }
        }
        expProcess.IsExpanded=false;

        var sqlcom = new System.Data.SqlClient.SqlCommand();
        sqlcom.Connection=BrokerDataClasses.AppData.Connection;
        sqlcom.CommandText=
@"select [component],[code] from [DesignForms] where [code]='-'
union all
select [component],[code] from [DesignForms] where [code]=@code";
        sqlcom.Parameters.AddWithValue("@code",code);
        using (var sqlread = sqlcom.ExecuteReader()){
          while (sqlread.Read()){
            if((string) sqlread["code"]=="-" || (string) sqlread["code"]==code){
              SetStyleControl((string) sqlread["component"]);
            }
          }
        }
      }finally{
        IsLoadingConfig=false;
      }
    }
    /// <summary>
    /// The name "expProcess" only expands that expander. "Container.Name" greys the editor Name
    /// only if it sits under an element named Container; a plain "Name" greys every collected
    /// editor with that name. For example, "panelA.eDocNum" greys eDocNum only when an ancestor, or
    /// the editor itself, is named panelA.
    /// </summary>
    private void SetStyleControl(string componentName){
      if(componentName=="expProcess"){
        expProcess.IsExpanded=true;
        return;
      }

      string name=componentName;
      string containerName="";
      var sarr=componentName.Split(new char[]{'.'});
      // Only an exact two-part split is treated as container-qualified. Any other dotted string is
      // kept whole as the name.
      if(sarr!=null && sarr.Length==2){
        name=sarr[1];
        containerName=sarr[0];
      }
      foreach(var control in fControls){
        if(control is FrameworkElement){
          var fe=(FrameworkElement) control;
          if(fe.Name==name){
            if(containerName==""){
              fe.Style=styleGTDTextEditGray;
            }else{
              if(fe!=null){
                var p=fe as FrameworkElement;
                // The walk follows the logical Parent chain and stops at the first parent that is
                // not a FrameworkElement; if that happens, no style is set.
                while(p!=null){
                  if(p.Name==containerName){
                    fe.Style=styleGTDTextEditGray;
                    break;
                  }
                  if(p.Parent is FrameworkElement){
                    p=p.Parent as FrameworkElement;
                  }else{
                    p=null;
                  }
                }
              }
            }
          }
        }
      }
    }

    private void EPresentedDocumentModeCode_OnLostFocus(object sender, RoutedEventArgs e) {
    }
    #endregion
    #region к отдельному списочному товару
    /// <summary>
    /// к отдельному списочному товару
    /// </summary>
    private void itemCopyonetoall_Click(object sender,RoutedEventArgs e)
    {
      // Copies the selected rows to each listed goody whose TotalGoodyID equals this goody's ID,
      // after a confirmation. The list of goods comes from a GTD or KTS2 parent; any other parent
      // throws. Unlike copy-to-all, the duplicate test here also compares DocumentName. New rows
      // are owned by the target goody.
      if (view.SelectedRows == null && !(DataSource.MainObject is BrokerDataClasses.GTDGoody)) {
        return;
      }
      var thisgoody = DataSource.MainObject as BrokerDataClasses.GTDGoody;
      if (thisgoody == null) {
        return;
      }

      var gtdgoody_mo = thisgoody.MainObject as BrokerDataClasses.GTD;
      List<BrokerDataClasses.GTDGoody> goodylist;
      if (gtdgoody_mo == null) {
        var kgoody = thisgoody.MainObject as BrokerDataClasses.KTS.KTS2;
        if(kgoody==null){
          throw new Exception("Не удалось скопировать. eG8_.itemCopyonetoall_Click()");
        }
        goodylist = kgoody.ListGoodys.Cast<BrokerDataClasses.GTDGoody>().ToList();
      }else{
        goodylist = gtdgoody_mo.ListGoodys.ToList();
      }
      var res =System.Windows.MessageBox.Show(
        "Копировать выбранные документы  на списочные товары?",
        "Продолжить?",MessageBoxButton.YesNo,MessageBoxImage.Question);
      if (res!=MessageBoxResult.Yes) {
        return;
      }

      var items=(view.SelectedRows.Cast<object>().ToList());

      goodylist.Where(s => s.TotalGoodyID==thisgoody.ID).ToList().ForEach(goody => {
        if (goody==null || goody.g44==null) return;
        items.Cast<BrokerDataClasses.G44_Data>().Where(s => !goody.g44.List.Any(d => d.DocumentCode==s.DocumentCode && d.DocumentNum==s.DocumentNum && d.DocumentName==s.DocumentName && d.DocumentDate==s.DocumentDate)).ToList().ForEach(s => {
          var addG44=new BrokerDataClasses.G44_Data(goody);
          addG44.Assign(s);
          goody.g44.List.Add(addG44);
        });
      });
    }
    #endregion
    #region Key - delete

    /// <summary>
    /// Backspace or Delete clears the combo's value to null; the key is not marked handled, so it
    /// still reaches the editor.
    /// </summary>
    private void ETemporaryImportCode_OnPreviewKeyDown(object sender, KeyEventArgs e) {
      if (e.Key==Key.Back || e.Key==Key.Delete) {
        (sender as DevExpress.Xpf.Editors.ComboBoxEdit).EditValue=null;
      }
    }

    #endregion

    /// <summary>
    /// Picks a customs office from the sprCustoms dictionary for the document date, passing "KZ",
    /// and stores its CodeFull in the focused row's PrevDocPost. It does nothing when no row is
    /// focused, the dictionary is null, or the pick is not an sprCustomsRec.
    /// </summary>
    private void Hyperlink_SprCustomOpen_OnClick(object sender, RoutedEventArgs e) {
      
      var rowData=RowData;
      if(rowData==null){
        return;
      }
      var docDate=BrokerDataClasses.Service.GTDService.GetDocumentDate(DataSource);
      var dict=BrokerDataClasses.AppData.Dictionarys.GetDictionary(
          (int) BrokerDataClasses.Spr.DictionaryTypes.sprModCustoms,
          (int) BrokerDataClasses.Spr.DictionaryTypesModCustoms.sprCustoms,docDate,"KZ");
      if(dict!=null){
        var rec = dict.ExecAndGetRec(null);
        var r =  rec as BrokerDataClasses.Spr.sprCustomsRec;
        if(r!=null){
          rowData.PrevDocPost=r.CodeFull;
        }
      }
    }

    #region Удалить из товаров - списка
    /// <summary>
    /// Удалить из товаров - списка
    /// </summary>
    private void delItemsAllfromListGoodys_Click(object sender, RoutedEventArgs e) {
      // For a total goody only. Matching rows (code, number, date) are first removed from each
      // listed goody linked by TotalGoodyID, then from this goody's own list.
      if(view.SelectedRows==null && !(DataSource.MainObject is BrokerDataClasses.GTDGoody) || !(DataSource.MainObject.MainObject is BrokerDataClasses.GTD)){
        return;
      }
      var gtdGoody = ((DataSource.MainObject as BrokerDataClasses.GTDGoody));
      if(gtdGoody == null || !gtdGoody.IsTotalGoody){
        return;
      }
      var res = System.Windows.MessageBox.Show(
          "Удалить выбранные документы с товаров списка?",
          "Продолжить?",MessageBoxButton.YesNo,MessageBoxImage.Question);
      if(res!=MessageBoxResult.Yes){
        return;
      }

      var items = (view.SelectedRows.Cast<object>().ToList());
      List<BrokerDataClasses.G44_Data> remlist = new List<BrokerDataClasses.G44_Data>();

      ((DataSource.MainObject as BrokerDataClasses.GTDGoody).MainObject as BrokerDataClasses.GTD).ListGoodys.Where(s => s.TotalGoodyID == gtdGoody.ID).ToList().ForEach(s => {
        s.g44.BeginLoad();
        try{
          foreach(BrokerDataClasses.G44_Data v in items.Where(obj => obj!=null && obj is BrokerDataClasses.G44_Data)){
            var addG44=new BrokerDataClasses.G44_Data(DataSource.MainObject);
            addG44.Assign(v);
            foreach(var dt in s.g44.List.Where(d => d.DocumentCode == addG44.DocumentCode && d.DocumentNum == addG44.DocumentNum && d.DocumentDate == addG44.DocumentDate).ToList()){
              s.g44.List.Remove(dt);
            }
            remlist.Add(addG44);
          }
        }finally{
          s.g44.EndLoad();
        }
      });
      // remlist holds one copy per selected row per linked goody, so with no linked goods nothing
      // is removed here. Later passes for an entry that was already removed find nothing left.
      foreach(var item in remlist.Distinct()){
        var addG44=new BrokerDataClasses.G44_Data(DataSource.MainObject);
        addG44.Assign(item);
        foreach(var dt in gtdGoody.g44.List.Where(d => d.DocumentCode == addG44.DocumentCode && d.DocumentNum == addG44.DocumentNum && d.DocumentDate == addG44.DocumentDate).ToList()){
          gtdGoody.g44.List.Remove(dt);
        }
      }
      remlist.Clear();
    }
    #endregion

    private void Grid_OnItemsSourceChanged(object sender, DevExpress.Xpf.Grid.ItemsSourceChangedEventArgs e) {
      
    }
  }
}
