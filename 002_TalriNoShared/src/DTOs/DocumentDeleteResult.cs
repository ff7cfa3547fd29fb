/*
 * Answers a delete with whether it happened and any validation messages to show.
 */
using System.ComponentModel.DataAnnotations;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class DocumentDeleteResult
    {
        public bool IsDeleted { get; set; }

        public List<ValidationMessage> validationResults { get; set; }
    }
}
