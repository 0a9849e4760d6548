/*
 * Railway-station classifier row stored in the RailwayStations table with a generated key.
 */
using Sector.Core;

namespace BrokerDataClasses.Spr
{
    [SaveClass(AutoIncKey = true, TableName = "RailwayStations")]
    public class sprRailwayStationsRec : sprClassifierRec
    {
    }
}
