/*
 * Save results: the saved object with validation messages, or the messages alone.
 */
using TalriNo.Shared.Models;

namespace TalriNo.Shared;

public class SaveResultWithValidation<T> where T : BaseDbObject
{
	public T Object {get; set; }

	public List<ValidationMessage> validationResults { get; set; }
}

public class SaveResultWithValidationEmpty
{
	public List<ValidationMessage> validationResults { get; set; }
}
