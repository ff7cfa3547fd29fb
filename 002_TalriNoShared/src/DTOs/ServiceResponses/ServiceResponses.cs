namespace TalriNo.Shared.DTOs.ServiceResponses
{
    /// <summary>
    /// Answer of an account call: Flag tells success, Message what to show.
    /// </summary>
    public record class GeneralResponse(bool Flag, string Message = null!);

    /// <summary>
    /// Answer of a call that signs the user in: on success it carries the new token pair.
    /// </summary>
    public record class LoginResponse(bool Flag, string Message = null!, string Token = null!, string RefreshToken = null!);
}
