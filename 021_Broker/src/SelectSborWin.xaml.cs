/*
 * A window that loads fee rates, adds their currency data and lists them for selection. On
 * confirmation it writes the chosen rate's currency into the declaration and its rates into every
 * goods item. Each item's G47 lines are recalculated when the declaration's auto-calc flag is set,
 * and GB is recalculated once at the end.
 */
using Cat.Desktop.SDK.Dtos;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BrokerDataClasses;
using BrokerDataClasses.Service.G47Recalc;
using static BrokerDataClasses.Service.GTDService;
using Cat.Desktop.SDK.Services;


namespace Broker {
	public partial class SelectSborWin : Window {
		private readonly BrokerDataClasses.GTD gtd;
		/// <summary>
		/// This is a deferred query, so new Sbor objects are built each time the list box
		/// enumerates it.
		/// </summary>
		private readonly IEnumerable<Sbor> List;

		public SelectSborWin(BrokerDataClasses.GTD _gtd) {
			gtd = _gtd;

			var factory = new RateSborDtoFactory((BrokerDataClasses.Spr.sprCurrency)AppData.Dictionarys.GetDictionary(SprTypes.sprCurrency));
			var sborRates = AppData.UseRatesService(s => s.GetSborRates(factory));

			List = factory.EnrichWithCurrency(sborRates).Select(x => new Sbor
			{
				Description = x.Description,
				TaxAdvalor = x.TaxAdvalor,
				TaxSpecific = x.TaxSpecific,
				TaxCurrencyId = x.TaxCurrencyId,
				Comment = x.Comment,
				CurLat = x.CurLat,
				ShotName = x.ShotName,
			});

			InitializeComponent();
			// The query is first run when the list box is bound to it.
			Loaded += (s, e) => {
				ListBox.ItemsSource = List;
			};
		}

		public SelectSborWin(BrokerDataClasses.GTD _gtd, string v) : this(_gtd) {
			Title = Title + " " + v;
		}

		/// <summary>
		///     Сбор. Нужен для добавления имени.
		/// </summary>
		private class Sbor : RateSborDto {
			public string Name {
				get {
					// With no description, a zero specific rate drops the slash and its value,
					// because the "#" format prints nothing for zero: rates 5 and 0 give "5 " plus
					// the currency, while 5 and 2 give "5/2 " plus the currency.
					if (string.IsNullOrEmpty(Description)) {
						return string.Format("{0:#}{1}{2:#} {3}", TaxAdvalor,
							TaxSpecific > 0 ? "/" : "", TaxSpecific, CurLat);
					}
					return string.Format("{0} ({1:#} {2})", Description, TaxAdvalor, CurLat);
				}
			}
		}

		private async void ButtonBase_OnClick(object sender,RoutedEventArgs e) {
			if (ListBox.SelectedItems.Count > 0) {
				// Only the first selected item is applied.
				var selectedSbor = ListBox.SelectedItems[0] as Sbor;
				if (selectedSbor != null) {
					gtd.CurrencyList.SborCurCode = selectedSbor.CurLat;
					gtd.SborCurCodeLat = selectedSbor.CurLat;
					gtd.SborCurShortName = selectedSbor.ShotName;

					foreach (GTDGoody gtdG in gtd.Goodys) {
						gtdG.SelectedSborOsn = selectedSbor.TaxAdvalor;
						gtdG.SelectedSborDop = selectedSbor.TaxSpecific;
						gtdG.SelectedSborRateDisplay = selectedSbor.Description;

						if (gtd.AutoCalcG47) {
							if (G47RecalcRouting.UseNewMechanism) {
								// Goods items are recalculated one after another; a failure is
								// logged and the loop goes on to the next item.
								try {
									await gtdG.RecalcG47NewAsync(calcGb: false);
								}
								catch (Exception exception) {
									Logger.GetLogger().LogException(exception);
								}
							}
							else {
								gtdG.CalcG47Lines(true);
							}
						}
					}
					// This runs after every goods item has its new rates and recalculated lines.
					if (gtd.AutoCalcGB)
						gtd.DoCalcGB(false, true);

					DialogResult = true;
					Close();
				}
				else {
					MessageBox.Show("Не удается применить сбор");
				}
			}
			else {
				MessageBox.Show("Вначале необходимо выбрать сбор");
			}
		}
	}
}
