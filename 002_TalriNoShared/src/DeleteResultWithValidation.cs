/*
 * Pairs a delete flag with the validation messages returned alongside it.
 */
namespace TalriNo.Shared;

public class DeleteResultWithValidation
{
	public bool IsDeleted { get; set; }

	public List<ValidationMessage> validationResults { get; set; }
}
