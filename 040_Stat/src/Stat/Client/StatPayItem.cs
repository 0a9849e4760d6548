/*
 * Holds one pending StatPay row read by GetReadyForSend; Data contains its JSON payload.
 */
using System;

namespace Stat.Client
{
	public class StatPayItem
	{
		public System.Guid ID { get; set; }
		public string NumID { get; set; }
		public string KeyNo { get; set; }
		public string Data { get; set; }
		public StatDataTypeEnum DataType { get; set; }
	}
}
