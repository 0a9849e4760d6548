/*
 * Wraps the base input data with a country record, so that setting Country also fills CountryID
 * and CountryName and raises a change notification.
 */
using System;
using BrokerDataClasses;

namespace Broker
{
  public class InputData2 : GoodsInfo.ProductInfo.InputData
  {
    private BrokerDataClasses.Spr.sprCountryRec country;

    public BrokerDataClasses.Spr.sprCountryRec Country
    {
      get { return country; }
      set
      {
        if (country == value)
          return;
        country = value;
        // A null country clears both derived values: the ID becomes null and the name becomes an
        // empty string.
        CountryID = country == null ? (Guid?)null : country.ID;
        CountryName = country == null ? "" : country.Name;
        OnPropertyChanged("Country");
      }
    }

    public bool IsTnvedTree { get; set; }
  }
}
