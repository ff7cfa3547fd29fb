/*
 * A plain latitude and longitude pair behind IGPS; the parameterless constructor leaves both
 * coordinates at zero.
 */
namespace TalriNo.Shared.Models
{
    public class GPS : IGPS
    {
        public GPS()
        {

        }
        public GPS(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
