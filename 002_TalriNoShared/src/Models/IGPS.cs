/*
 * Declares read-write latitude and longitude coordinates as double values.
 */
namespace TalriNo.Shared.Models
{
    public interface IGPS
    {
        double Latitude { get; set; }

        double Longitude { get; set; }

    }
}
