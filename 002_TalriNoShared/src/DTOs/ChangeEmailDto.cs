/*
 * Carries a requested new email address and a password, both nullable.
 */
namespace TalriNo.Shared.DTOs;
public class ChangeEmailDto: BaseDto
{
    public string? NewEmail { get; set; }
    public string? Password { get; set; }

}
