/*
 * Defines three severity levels, numbered 0 to 2: Attention, Warning, Error.
 */
namespace Validator.SDK.Enums
{
	public enum ImportanceLevel
	{
		Attention,
		Warning,
		Error
	}
}
