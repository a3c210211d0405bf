using Newtonsoft.Json;

using Elbetra.Shared.Integrations.Integrations.LANBETO.Elbetra.Integration;

namespace Elbetra.Shared.Integrations;

/// <summary>
/// A strongly-typed class for firm-defined error codes.
/// Integrations can utilize these firm-defined codes anywhere appropriate.
/// However, these codes shouldn't be used inside Shared since users may not use the integrations that
/// recognize them (also niche situations that _specific_ codes are applicable anyway).
/// </summary>
public class ErrorCode
{
    /// <summary>
    /// The code-value of the error code.
    /// </summary>
    [JsonProperty("code")]
    public int Code {get;}

    /// <summary>
    /// The name of error code.
    /// </summary>
    [JsonProperty("name")]
    public string Name {get;}

    /// <summary>
    /// A user-friendly message associated with the <see cref="ErrorCode"/>.
    /// </summary>
    [JsonProperty("message")]
    public string Message { get;}

    /// <summary>
    /// The integration associated with the <see cref="ErrorCode"/>.
    /// </summary>
    [JsonProperty("integrationName")]
    public IntegrationName IntegrationName { get; }

    /// <summary>
    /// Private so the static properties below are the only instances; callers cannot invent codes
    /// outside this fixed set, which also means Newtonsoft.Json has no public constructor to
    /// deserialize into.
    /// </summary>
    private ErrorCode(int code, string name, string message, IntegrationName integrationName)
    {
        // Values are set only here; the properties have getters alone, so a code never changes
        // after creation.
        Code = code;
        Name = name;
        Message = message;
        IntegrationName = integrationName;
    }

    /// <summary>
    /// Each code is built once at type initialization and the same instance is returned on every
    /// read, so two references to one code are equal by reference. Code numbers run 1 to 6 with no
    /// duplicates; a new code needs a number not already taken.
    /// </summary>
    public static ErrorCode RetrieveInvoices { get; } = new ErrorCode(1,
                                                                      "RetrieveInvoices",
                                                                      "Failed to retrieve invoice",
                                                                      IntegrationName.AutoInvoice);

    /// <summary>
    /// The message text is shown to users, so it states the failure rather than the cause.
    /// </summary>
    public static ErrorCode ParseStartTime { get; } = new ErrorCode(2,
                                                                    "ParseStartTime",
                                                                    "Failed to parse startTime",
                                                                    IntegrationName.AutoInvoice);

    public static ErrorCode RetrieveExtraAttachment { get; } = new ErrorCode(3,
                                                                             "RetrieveExtraAttachment",
                                                                             "Extra attachment got rejected",
                                                                             IntegrationName.AutoInvoice);

    public static ErrorCode FailedInvoiceFailedAgain { get; } = new ErrorCode(4,
                                                                              "FailedInvoiceFailedAgain",
                                                                              "Failed invoice failed re-try",
                                                                              IntegrationName.AutoInvoice);

    /// <summary>
    /// The Name matches the property name so the serialized "name" identifies which static member
    /// produced it; keep the two in step when renaming.
    /// </summary>
    public static ErrorCode SendInvoiceResponseReceived { get; } = new ErrorCode(5,
                                                                                 "SendInvoiceResponseReceived",
                                                                                 "Sending invoice response AB failed",
                                                                                 IntegrationName.AutoInvoice);

    public static ErrorCode SendInvoiceResponseAccepted { get; } = new ErrorCode(6,
                                                                                 "SendInvoiceResponseAccepted",
                                                                                 "Sending invoice response AP failed",
                                                                                 IntegrationName.AutoInvoice);
}
