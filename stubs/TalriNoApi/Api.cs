// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using TalriNo.Shared;
using TalriNo.Shared.DataViews;
using TalriNo.Shared.Models;

namespace TalriNoApi;

/// <summary>A refused request; answered as a result envelope with this message.</summary>
public sealed class Failure(string message) : Exception(message);

/// <summary>
/// Answers in the shapes the client reads: JSON as the client writes it, and on failure the
/// result envelopes (<c>SaveResultWithValidation</c>, <c>DeleteResultWithValidation</c>, ...)
/// with a non-null <c>validationResults</c>.
/// </summary>
public static class Api
{
    /// <summary>
    /// The web defaults (camelCase, case-insensitive reading, numbers also from strings); enums
    /// stay integers, since the client reads some answers with no string-enum converter, and
    /// dictionary keys stay verbatim ("MapyCz:ApiKey"). No reference handling: the models mark
    /// their back-references with [JsonIgnore].
    /// </summary>
    public static JsonSerializerOptions Configure(JsonSerializerOptions options)
    {
        options.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
        options.PropertyNameCaseInsensitive = true;
        options.NumberHandling = JsonNumberHandling.AllowReadingFromString;
        options.DictionaryKeyPolicy = null;
        return options;
    }

    public static readonly JsonSerializerOptions Json = Configure(new JsonSerializerOptions(JsonSerializerDefaults.Web));

    public static string? UserId(this ClaimsPrincipal user) => user.FindFirstValue(ClaimTypes.NameIdentifier);

    /// <summary>
    /// Serializes at once, so that an answer taken under the store's lock is a snapshot and not
    /// read later while another request changes the graph.
    /// </summary>
    public static IResult Reply(object value, int status = StatusCodes.Status200OK) =>
        Results.Text(JsonSerializer.Serialize(value, value.GetType(), Json), "application/json", Encoding.UTF8, status);

    /// <summary>
    /// One page of a list's sorted rows (the first page for an index under 1, the default size
    /// for a size under 1), with the totals the client pages by.
    /// </summary>
    public static IResult Page<T>(DataViewRequest request, List<T> rows)
    {
        var pageSize = request.PageSize < 1 ? DataViewRequest.DefaultPageSize : request.PageSize;
        return Reply(new DataViewResult<T>
        {
            Data = rows.Skip((Math.Max(request.PageIndex, 1) - 1) * pageSize).Take(pageSize).ToList(),
            TotalCount = rows.Count,
            TotalPages = (rows.Count + pageSize - 1) / pageSize,
        });
    }

    public static List<ValidationMessage> Messages(string message) => [new ValidationMessage(message)];

    public static IResult Saved<T>(T obj) where T : BaseDbObject =>
        Reply(new SaveResultWithValidation<T> { Object = obj, validationResults = [] });

    /// <summary>Success of a call answered with <c>SaveResultWithValidationEmpty</c>: no results at all.</summary>
    public static IResult Done() => Reply(new SaveResultWithValidationEmpty());

    public static IResult Deleted() => Reply(new DeleteResultWithValidation { IsDeleted = true, validationResults = [] });

    /// <summary>
    /// One failure body that every envelope reads as failed: no object, not deleted, and the
    /// message in <c>validationResults</c> (and as an account answer: flag false and the
    /// message). HTTP 400, which the client shows without navigating.
    /// </summary>
    public static IResult Failed(string message) => Reply(new
    {
        @object = (object?)null,
        isDeleted = false,
        validationResults = Messages(message),
        flag = false,
        message,
    }, StatusCodes.Status400BadRequest);

    /// <summary>The DTO's data annotations ([Required], [Range], [Compare], ...), as one readable text, or null.</summary>
    public static string? Problems(object dto)
    {
        var results = new List<ValidationResult>();
        return Validator.TryValidateObject(dto, new ValidationContext(dto), results, true)
            ? null
            : string.Join(" ", results.Select(r => r.ErrorMessage));
    }

    public static void Validate(object dto)
    {
        if (Problems(dto) is { } problems) throw new Failure(problems);
    }

    /// <summary>
    /// Middleware: a <see cref="Failure"/> and a body that could not be read answer with the
    /// failure envelope instead of an exception page or an empty 400.
    /// </summary>
    public static async Task Envelope(HttpContext context, RequestDelegate next)
    {
        string? message = null;
        try
        {
            await next(context);
            if (context.Response.StatusCode == StatusCodes.Status400BadRequest && !context.Response.HasStarted)
                message = "The request could not be read.";
        }
        catch (Exception e) when (e is Failure or BadHttpRequestException && !context.Response.HasStarted)
        {
            message = e.Message;
        }
        if (message != null)
            await Failed(message).ExecuteAsync(context);
    }
}
