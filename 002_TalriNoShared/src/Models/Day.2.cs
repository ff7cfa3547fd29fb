using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.Models
{
}
