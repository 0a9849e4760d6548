/*
 * Edit dialog for one record, which the constructor binds field by field to eight editors. Each
 * binding updates on PropertyChanged, so values reach the record as they are typed rather than
 * when the editor loses focus. OK and Cancel only set DialogResult. Two links open other
 * dictionaries with the record as the argument, making this dialog BaseDictSettings.Owner only for
 * the length of that call.
 */
using BaseDict;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Sector.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Broker.SprDlg
{
    /// <summary>
    /// Логика взаимодействия для dlgSVH.xaml
    /// </summary>
    public partial class dlgSVH : BaseDlgEdit
    {
        /// <summary>
        /// Builds the UI without any bindings, so the editors are not tied to a record.
        /// </summary>
        public dlgSVH()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The record is passed to the base class, which holds it as fRec for DataSource, and each
        /// editor's EditValue is bound to the matching property of the same object.
        /// </summary>
        public dlgSVH(SaveObject aRec)
            : base(aRec)
        {
            InitializeComponent();
            Binding lBinding;

            lBinding = new Binding("SVHName");
            lBinding.Source = aRec;
            lBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            eSVHName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, lBinding);

            lBinding = new Binding("DocName");
            lBinding.Source = aRec;
            lBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            eName.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, lBinding);
            
            lBinding = new Binding("DocNumber");
            lBinding.Source = aRec;
            lBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            eCodeDoc.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, lBinding);

            lBinding = new Binding("DocDate");
            lBinding.Source = aRec;
            lBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            eDate.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, lBinding);

            lBinding = new Binding("Type");
            lBinding.Source = aRec;
            lBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            eType.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, lBinding);

            lBinding = new Binding("OwnerBIN");
            lBinding.Source = aRec;
            lBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            eBIN.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, lBinding);

            lBinding = new Binding("CustomsPost");
            lBinding.Source = aRec;
            lBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            eCustomPost.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, lBinding);


            lBinding = new Binding("IsReestr");
            lBinding.Source = aRec;
            lBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            eIsReestr.SetBinding(DevExpress.Xpf.Editors.BaseEdit.EditValueProperty, lBinding);
        }
        /// <summary>
        /// Casts fRec through object to sprSVHRec, so accessing it with a record of another type
        /// throws InvalidCastException.
        /// </summary>
        public sprSVHRec DataSource
        {
            get
            {
                return (sprSVHRec)(object)fRec;
            }
        }
        /// <summary>
        /// Setting DialogResult closes a window shown with ShowDialog and passes true back to the
        /// caller.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Passes false back; edits already pushed into the record by the bindings are not reverted
        /// here.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

    /// <summary>
    /// Runs only when dictionary 56 exists. It saves the current owner and puts this dialog in its
    /// place so the dictionary window opens over it, then restores the owner in finally even if
    /// Exec throws.
    /// </summary>
    private void linkWarehouseType_Click(object sender, RoutedEventArgs e)
        {
            if (AppData.Dictionarys.ExistDictionary(56))
            {
                Window lOwner = BaseDictSettings.Owner;
                try
                {
                    BaseDictSettings.Owner = this;
                    AppData.Dictionarys.GetDictionary(56).Exec(DataSource);
                }
                finally
                {
                    BaseDictSettings.Owner = lOwner;
                }
            }
        }

        /// <summary>
        /// Works like linkWarehouseType_Click, but with dictionary 14.
        /// </summary>
        private void linkCustomsPost_Click(object sender, RoutedEventArgs e)
        {
            if (AppData.Dictionarys.ExistDictionary(14))
            {
                Window lOwner = BaseDictSettings.Owner;
                try
                {
                    BaseDictSettings.Owner = this;
                    AppData.Dictionarys.GetDictionary(14).Exec(DataSource);
                }
                finally
                {
                    BaseDictSettings.Owner = lOwner;
                }
            }
        }

    }
}
