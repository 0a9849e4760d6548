/*
 * Abstract synchronizer whose derived classes build a synchronization batch from a request and
 * execute an execution batch, each asynchronously and cancellable. The constructor requires both
 * logging delegates and keeps them in protected fields for derived classes to use.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cat.Sync.SDK.Models;

namespace Cat.Sync.SDK
{
	public abstract class Synchronizer<TBatchRequest, TBatchResponse, TExecutionBatchRequest, TExecutionBatchResponse>
		where TBatchRequest : BatchRequestBase
		where TBatchResponse : BatchResponseBase
		where TExecutionBatchRequest : ExecutionBatchRequestBase
		where TExecutionBatchResponse : ExecutionBatchResponseBase
	{
		/// <summary>
		/// Throws ArgumentNullException when the options are null or either logger is unset,
		/// checking the message logger first.
		/// </summary>
		protected Synchronizer(SynchronizerOptions.InfrastructureOptions infrastructureOptions)
		{
			_messageLogger =
				infrastructureOptions?.MessageLogger ??
				throw new ArgumentNullException("Необходимо задать поведение для логгирования отладочных сообщений");
			_exceptionLogger =
				infrastructureOptions?.ExceptionLogger ??
				throw new ArgumentNullException("Необходимо задать поведение для логгирования ошибок");
		}


		public abstract Task<TBatchResponse> BuildSynchronizationBatch(TBatchRequest request, CancellationToken cancellationToken = default);

		public abstract Task<TExecutionBatchResponse> ExecuteSynchronizationBatch(TExecutionBatchRequest request, CancellationToken cancellationToken = default);

		protected readonly Action<Exception> _exceptionLogger;
		protected readonly Action<string> _messageLogger;
	}
}
