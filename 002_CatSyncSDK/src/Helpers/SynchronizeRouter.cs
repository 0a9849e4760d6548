namespace Cat.Sync.SDK.Helpers
{
	/// <summary>
	/// Переиспользуемые маршруты контроллера <see cref="Synchronizer{TBatchRequest, TBatchResponse, TExecutionBatchRequest, TExecutionBatchResponse}"/>
	/// </summary>
	public static class SynchronizeRouter
	{
		/// <summary>
		/// Gives "/synchronize/batch/preflight"; const order in the class does not matter.
		/// </summary>
		public const string PreflightBatch = Batch + "/preflight";

		public const string StreamBatch = Batch + "/stream";

		/// <summary>
		/// Gives "/synchronize/image/link", outside the batch prefix.
		/// </summary>
		public const string ImageLink = ROOT + "/image/link";

		private const string ROOT = "/synchronize";

		private const string Batch = ROOT + "/batch";
	}
}
