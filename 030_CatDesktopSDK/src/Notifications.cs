/*
 * Defines the message classes that pass through MessageSerializer. Each derives from BaseMessage,
 * which stamps its runtime class name and a UTC creation time, and each carries read-only values
 * set by its constructor. MessageWrapper is the one class with settable properties; it holds
 * another message with a correlation id and a response flag.
 */
using System;
using System.Collections.Generic;
using Cat.Sync.SQLite.SDK.Models;
using Cat.Desktop.SDK.Services;

namespace Cat.Desktop.SDK;

public abstract class BaseMessage
{
    public string MessageType { get; }
    public DateTime Timestamp { get; }

    /// <summary>
    /// MessageType is the bare class name, so IsCatalogsUpdating.Request and
    /// IsCatalogsUpdating.Response report just "Request" and "Response".
    /// </summary>
    protected BaseMessage()
    {
        MessageType = GetType().Name;
        Timestamp = DateTime.UtcNow;
    }
}

public class TextMessage : BaseMessage
{
    public string Message { get; }

    public TextMessage(string message)
    {
        Message = message;
    }
}

public class BackgroundSynchronizationSucceed : BaseMessage
{
    public int StructVersion { get; }
    public List<SQLiteBatchResponse.CatalogModel> CatalogsInfo { get; } = new();

    /// <summary>
    /// The properties have no setters, so Json.NET fills them through constructor parameters
    /// matched by name, not by order; renaming a parameter drops that value on deserialization.
    /// </summary>
    public BackgroundSynchronizationSucceed(int structVersion, List<SQLiteBatchResponse.CatalogModel> catalogsInfo)
    {
        StructVersion = structVersion;
        CatalogsInfo = catalogsInfo;
    }
}

/// <summary>
/// Only groups the request and response pair; it is not itself a message.
/// </summary>
public class IsCatalogsUpdating
{
    public class Request : BaseMessage
    {
        public int StructVersion { get; }

        public Request(int structVersion)
        {
            StructVersion = structVersion;
        }
    }

    public class Response : BaseMessage
    {
        public bool InProcess { get; }
        public bool InProcessDifferentStructVersion {get;}
        public string? Message { get; }

        public Response(bool inProcess, bool inProcessDifferentStructVersion, string? message = null)
        {
            InProcess = inProcess;
            InProcessDifferentStructVersion = inProcessDifferentStructVersion;
            Message = message;
        }
    }
}

public class CatalogsUpdateFailed : BaseMessage
{
    public int StructVersion { get; }
    public UpdateFailureType FailureType { get; }

    public CatalogsUpdateFailed(UpdateFailureType failureType, int structVersion)
    {
        FailureType = failureType;
        StructVersion = structVersion;
    }
}

public class CatalogsUpdatingProgress : BaseMessage
{
    public int StructVersion { get; }
    public int PercentCompleted { get; }
    public string? ProgressMessage { get; }

    public CatalogsUpdatingProgress(int percentCompleted, string? progressMessage, int structVersion)
    {
        PercentCompleted = percentCompleted;
        ProgressMessage = progressMessage;
        StructVersion = structVersion;
    }
}

public class PingMessage : BaseMessage
{
    /// <summary>
    /// This is one shared instance, so its Timestamp is fixed when the class is first used, not at
    /// each send.
    /// </summary>
    public static readonly PingMessage Instance = new();
}

public class MessageWrapper : BaseMessage
{
    public string? CorrelationId { get; set; }
    public bool IsResponse { get; set; }
    public BaseMessage Message { get; set; }
}
