/*
 * Turns an exception into text through the subclass's Format, falling back to its safe message if
 * formatting throws.
 */
using Elbetra.Shared.Util.Extensions;

namespace Elbetra.Shared.Integrations;

public abstract class IntegrationErrorFormatter
{
	protected abstract Task<string> Format(Exception ex);
	
	public async Task<string> TryFormat(Exception ex)
	{
		try
		{
			return await Format(ex);
		} 
		catch (Exception)
		{
			return await ex.GetMessageSafe();
		}
	}
}
