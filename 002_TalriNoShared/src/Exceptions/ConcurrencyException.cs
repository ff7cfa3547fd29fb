/*
 * Exception type for concurrency conflicts, created with or without a message.
 */
namespace TalriNo.Shared.Exceptions;

public class ConcurrencyException : Exception
{
    public ConcurrencyException() { }

    public ConcurrencyException(string message)
        : base(message)
    { }
}
