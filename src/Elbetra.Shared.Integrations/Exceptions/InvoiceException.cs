/*
 * Defines an exception that pairs its message with a separate translation key.
 */
namespace Elbetra.Shared.Integrations.Exceptions;

public class InvoiceException : Exception
{
    public string TranslationKey { get; }

    public InvoiceException(string message, string translationKey) : base(message)
    {
        TranslationKey = translationKey;
    }
}
