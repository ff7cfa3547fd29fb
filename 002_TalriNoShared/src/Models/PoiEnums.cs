/*
 * Defines the enums for Poi routes, Poi types and geometry use, each member tagged with a Display
 * attribute whose name is a key in the Model resources. The numeric values, not declaration order,
 * identify each member; some lists start at zero while others start at one.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using NetTopologySuite.IO.Converters;
using NetTopologySuite.Geometries;

namespace TalriNo.Shared.Models
{
    /// <summary>
    /// Members mirror the text codes in the comment below, in the same order, with cableway and ski
    /// added after other; space is zero, the default value, and pairs with the empty string in that
    /// list.
    /// </summary>
    public enum enmPoiRouteTransportType
    {
        //"", "car", "foot", "airplane", "bus", "train", "tram", "subway", "taxi", "motorcycle", "bike", "scooter", "boat", "other"
        [Display(Name = "PoiRouteTransportType_Space", ResourceType = typeof(Resources.Model))]
        space = 0x00,
        [Display(Name = "PoiRouteTransportType_Car", ResourceType = typeof(Resources.Model))]
        car = 0x01,
        [Display(Name = "PoiRouteTransportType_Foot", ResourceType = typeof(Resources.Model))]
        foot = 0x02,
        [Display(Name = "PoiRouteTransportType_Airplane", ResourceType = typeof(Resources.Model))]
        airplane = 0x03,
        [Display(Name = "PoiRouteTransportType_Bus", ResourceType = typeof(Resources.Model))]
        bus = 0x04,
        [Display(Name = "PoiRouteTransportType_Train", ResourceType = typeof(Resources.Model))]
        train = 0x05,
        [Display(Name = "PoiRouteTransportType_Tram", ResourceType = typeof(Resources.Model))]
        tram = 0x06,
        [Display(Name = "PoiRouteTransportType_Subway", ResourceType = typeof(Resources.Model))]
        subway = 0x07,
        [Display(Name = "PoiRouteTransportType_Taxi", ResourceType = typeof(Resources.Model))]
        taxi = 0x08,
        [Display(Name = "PoiRouteTransportType_Motorcycle", ResourceType = typeof(Resources.Model))]
        motorcycle = 0x09,
        [Display(Name = "PoiRouteTransportType_Bike", ResourceType = typeof(Resources.Model))]
        bike = 0x0A,
        [Display(Name = "PoiRouteTransportType_Scooter", ResourceType = typeof(Resources.Model))]
        scooter = 0x0B,
        [Display(Name = "PoiRouteTransportType_Boat", ResourceType = typeof(Resources.Model))]
        boat = 0x0C,        
        [Display(Name = "PoiRouteTransportType_Other", ResourceType = typeof(Resources.Model))]
        other = 0x0D,
        /// <summary>
        /// Appended after other with the next free values 0x0E and 0x0F, so existing values stay
        /// unchanged.
        /// </summary>
        [Display(Name = "PoiRouteTransportType_CableWay", ResourceType = typeof(Resources.Model))]
        cableway = 0x0E,
        [Display(Name = "PoiRouteTransportType_Ski", ResourceType = typeof(Resources.Model))]
        ski = 0x0F,
    }

    /// <summary>
    /// Values do not follow declaration order: car_short is 7 although declared second, and
    /// asTheCrowFlies is 8, while the comment list spells it as_the_crow_flies.
    /// </summary>
    public enum enmPoiRouteType
    {
        //"not_route", "car_fast", "car_short", "foot_fast", "bike_road", "bike_mountain", "space", "own", "as_the_crow_flies"
        [Display(Name = "PoiRouteType_NotRoute", ResourceType = typeof(Resources.Model))]
        not_route = 0x00,
        [Display(Name = "PoiRouteType_CarFast", ResourceType = typeof(Resources.Model))]
        car_fast = 0x01,
        /// <summary>
        /// Enum.GetValues sorts by value, so lists built from it show car_short after own, not
        /// after car_fast.
        /// </summary>
        [Display(Name = "PoiRouteType_CarShort", ResourceType = typeof(Resources.Model))]
        car_short = 0x07,  
        [Display(Name = "PoiRouteType_FootFast", ResourceType = typeof(Resources.Model))]
        foot_fast = 0x02,
        [Display(Name = "PoiRouteType_BikeRoad", ResourceType = typeof(Resources.Model))]
        bike_road = 0x03,
        [Display(Name = "PoiRouteType_BikeMountain", ResourceType = typeof(Resources.Model))]
        bike_mountain = 0x04,
        [Display(Name = "PoiRouteType_Space", ResourceType = typeof(Resources.Model))]
        space = 0x05,
        [Display(Name = "PoiRouteType_Own", ResourceType = typeof(Resources.Model))]
        own = 0x06,
        /// <summary>
        /// Enum.Parse of "as_the_crow_flies" would not find this member; the name is
        /// asTheCrowFlies.
        /// </summary>
        [Display(Name = "PoiRouteType_AsTheCrowFlies", ResourceType = typeof(Resources.Model))]
        asTheCrowFlies = 0x08,
    }

    /// <summary>
    /// Starts at 1, so a zero value names neither the basic nor the route type.
    /// </summary>
    public enum enmPoiType
    {
        [Display(Name = "PoiType_Basic", ResourceType = typeof(Resources.Model))]
        ptBasic = 0x01,
        [Display(Name = "PoiType_Route", ResourceType = typeof(Resources.Model))]
        ptRoute = 0x02,
    }

    /// <summary>
    /// Starts at 1; there is no Flags attribute and routing is 3, the bitwise OR of display and
    /// statistics, so values must not be combined as bits.
    /// </summary>
    public enum enmGeometryUsing
    {
        [Display(Name = "GeometryUsing_Display", ResourceType = typeof(Resources.Model))]
        display = 0x01,
        [Display(Name = "GeometryUsing_Statistics", ResourceType = typeof(Resources.Model))]
        statistics = 0x02,
        [Display(Name = "GeometryUsing_Routing", ResourceType = typeof(Resources.Model))]
        routing = 0x03,
    }
}
