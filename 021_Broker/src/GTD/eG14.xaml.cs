/*
 * Edits a G14 object by passing it to the nested eDcl control, which does the actual binding. Link
 * handlers open dictionaries that fill either DataSource itself or its BranchDescription; these
 * handlers cast DataSource to Declarant, so they need it to be one. Every DataSource change also
 * stores the control in the static fThis field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
using Sector.Core;
using Sender;

namespace Broker.GTD
{
	public partial class eG14 : UserControl
	{

		public static readonly DependencyProperty DataSourceProperty;

		public BrokerDataClasses.G14 DataSource
		{
			get { return (BrokerDataClasses.G14)this.GetValue(eG14.DataSourceProperty); }
			set { this.SetValue(eG14.DataSourceProperty, value); }
		}

        /// <summary>
        /// Exposes the eRNN editor nested inside eDcl's eITN1 part.
        /// </summary>
        public UIElement DefaultElement
		{
			get { return this.eDcl.eITN1.eRNN; }
		}

		public eG14()
		{
			InitializeComponent();
		}
        /// <summary>
        /// Static, so it is shared by all instances and holds the control whose DataSource changed
        /// last.
        /// </summary>
        static eG14 fThis = null;
		static eG14()
		{
			PropertyMetadata meta = new PropertyMetadata(DataSourceChnaged);
			DataSourceProperty = DependencyProperty.Register("DataSource", typeof(G14), typeof(eG14), meta);
		}
		private static void DataSourceChnaged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
            // Assigned before the null check, so a rejected null value still records the sender.
            eG14.fThis = (eG14)sender;
			if (e.NewValue == null)
				throw new Exception("eG14.DataSource не может быть null.");

			if (e.NewValue is G14)
			{
				eG14 o = (eG14)sender;
				G14 ed = (G14)e.NewValue;

				o.eDcl.DataSource = ed;
				return;
			}
			throw new Exception("eG14.DataSource не поддерживает тип объекта \"" + e.NewValue.GetType().FullName + "\"");
		}

		/// <summary>
		/// Returns to the previous layer through the LayerManager kept in Tag; unlike eExcise,
		/// LastLayerTypeName is left unchanged.
		/// </summary>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
			(Tag as LayerManager).BackLayer(Panel.GetZIndex(this));
		}
		private void linkINN_Click(object sender, RoutedEventArgs e)
		{
			// When dictionary 20 applies a record, every branch field, including the nested ITN,
			// address and country parts, is reset to an empty string.
			if (AppData.Dictionarys.GetDictionary(20).Exec(DataSource, null))
			{
				((Declarant)DataSource).BranchDescription.BIN = "";
				((Declarant)DataSource).BranchDescription.KPP = "";
                ((Declarant)DataSource).BranchDescription.OrganizationName = "";
                ((Declarant)DataSource).BranchDescription.ITN.RNN = "";
                ((Declarant)DataSource).BranchDescription.ITN.Kat = "";
                ((Declarant)DataSource).BranchDescription.ITN.Kato = "";
                ((Declarant)DataSource).BranchDescription.Address.City = "";
                ((Declarant)DataSource).BranchDescription.Address.Country.Code = "";
                ((Declarant)DataSource).BranchDescription.Address.Country.Name = "";
                ((Declarant)DataSource).BranchDescription.Address.PostalCode = "";
                ((Declarant)DataSource).BranchDescription.Address.Region = "";
                ((Declarant)DataSource).BranchDescription.Address.StreetHouse = "";
			}
		}

		private void linkNameOb_Click(object sender, RoutedEventArgs e)
		{
			// The participant record that matches DataSource is found first; its ID then filters
			// the filials dictionary, and a record chosen from it is written into
			// BranchDescription.
			sprParticipantsVEDRec ved = AppData.Dictionarys.GetDictionary(20).GetDictionaryRecord(DataSource) as sprParticipantsVEDRec;
			if (ved != null)
			{
				sprFilials f = (sprFilials)AppData.Dictionarys.GetDictionary((int)DictionaryType.sprFilials, 570, ved.ID);
				if (f.List.Count > 0)
				{
					f.Exec(((Declarant)DataSource).BranchDescription, null);
				}
				else
					MessageBox.Show("Филиалы не найдены!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			else
				MessageBox.Show("В справочнике не найден участник ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}

		private void ClassKeyUp(object sender, KeyEventArgs e)
		{
			// Unlike eExcise, the key event is not marked handled here.
			if (e.Key == Key.Return && Keyboard.FocusedElement != null)
			{
				Utils.RefreshBinding(sender);
				((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

		private void lKato_Click(object sender, RoutedEventArgs e)
		{
			// The KATO and category dictionaries fill the main object, while the lBr handlers
			// below fill BranchDescription instead.
			AppData.Dictionarys.GetDictionary((int)DictionaryType.sprKATO).Exec(DataSource, null);
		}

		private void lKategory_Click(object sender, RoutedEventArgs e)
		{
			AppData.Dictionarys.GetDictionary((int)DictionaryType.sprKATEGORY).Exec(DataSource, null);
		}

		private void lBrKategory_Click(object sender, RoutedEventArgs e)
		{
			AppData.Dictionarys.GetDictionary((int)DictionaryType.sprKATEGORY).Exec(((Declarant)DataSource).BranchDescription, null);
		}

		private void lBrKato_Click(object sender, RoutedEventArgs e)
		{
			AppData.Dictionarys.GetDictionary((int)DictionaryType.sprKATO).Exec(((Declarant)DataSource).BranchDescription, null);
		}

    }
}
