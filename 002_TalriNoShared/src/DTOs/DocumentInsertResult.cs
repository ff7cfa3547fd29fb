/*
 * Answers an upload with the stored document and any validation messages.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class DocumentInsertResult
    {
        public Document document { get; set; }

        public List<ValidationMessage> validationResults { get; set; }
    }
}
