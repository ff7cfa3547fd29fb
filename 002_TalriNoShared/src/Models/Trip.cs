/*
 * Database entity for a trip owned by one user, holding its date span, publication setting,
 * routing defaults, and its days, POIs, route sums, permissions and comments. Helper members
 * derive the end date and the POIs that belong to no day. One helper walks back through earlier
 * days to find the last POI a route can continue from.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;
using TalriNo.Shared.Managers;

namespace TalriNo.Shared.Models;

//  Models - slouží k přenosu datových objektů v aplikaci mezi front-end a back-end
///////////////////////////////////////////////////////////////////


public class Trip : BaseDbObject, IObjectWithPhotoGallery, IObjectWithDocumentBinder, IPermissionToObject
{
    /// <summary>
    /// Defaults to a fresh GUID in 'N' format: 32 hex digits without hyphens.
    /// </summary>
    [Required]
    public string Guid { get; set; } = System.Guid.NewGuid().ToString("N");

    #region Basic props

    [Required]
    public string Name { get; set; } = "";

    public string Description { get; set; } = "";

    /// <summary>
    /// Vlastník
    /// </summary>
    public ApplicationUser? User { get; set; }
    [Required]
    public string ApplicationUserId { get; set; } = "";

    /// <summary>
    /// Náhled fotky, která je zde vybraná ca MainPhotoGuid
    /// </summary>
    public string? MainPhotoGuid { get; set; }

    [Required]
    public enmTripPublication Publication { get; set; } = enmTripPublication.tpPrivate;
    public Right? NewUserRight { get; set; } = null;

    [Required]
    [Range(typeof(DateOnly), "1/1/1900", "1/1/3000",
        ErrorMessage = "Value for {0} must be between {1} and {2}")]
    public DateOnly DateOfStart { get; set; } = DateOnly.FromDateTime(DateTime.Today);
    
    /// <summary>
    /// With a minimum of 1, DateOfEnd falls on or after DateOfStart. For example, 3 days end two
    /// days after the start.
    /// </summary>
    [Range(1, int.MaxValue, ErrorMessage = "Value has to be greater than 0.")]
    public int NumberOfDays { get; set; } = 1;

    public enmPoiRouteTransportType DefaultRoutingTransportType { get; set; } = enmPoiRouteTransportType.car;
    public enmPoiRouteType DefaultRoutingType { get; set; } = enmPoiRouteType.car_fast;
    public bool RouteNewlyAddedPois { get; set; } = false;
    public bool DefaultRouteToPreviousDay { get; set; } = false;

    #endregion

    #region Other property

    public bool UseRouteForTrip { get; set; } = true;
    public enmTripStatus Status { get; set; } = enmTripStatus.tsTrip;

    public int? PhotoGalleryId { get; set; }
    public PhotoGallery? PhotoGallery { get; set; }
    /// <summary>
    /// These explicit interface members return this trip itself.
    /// </summary>
    Trip IObjectWithPhotoGallery.Trip { get { return this; } }

    public int? DocumentBinderId { get; set; }
    public DocumentBinder? DocumentBinder { get; set; }
    Trip IObjectWithDocumentBinder.Trip { get { return this; } }

    /// <summary>
    /// The collections default to null! and must be assigned, for example when loaded, before
    /// helpers such as PoisWithoutDay read them.
    /// </summary>
    public OrderingList<Day> Days { get; set; } = null!;
    public IList<Poi> Pois { get; set; } = null!;

    public IList<RouteSum> RouteSums { get; set; } = null!;

    #endregion

    #region Helper function

    [NotMapped]
    public DateOnly DateOfEnd
    {
        get
        {
            return DateOfStart.AddDays(NumberOfDays - 1);
        }
    }


    [JsonIgnore]
    [NotMapped]
    public List<Poi> PoisWithoutDay
    {
        get
        {
            // A POI with a null DayId belongs to the trip but not to any day. JsonIgnore keeps
            // this derived list out of JSON.
            return Pois.Where(poi => poi.DayId == null).ToList();
        }
    }

    [NotMapped]
    public bool IsDeleting { get; set; } = false;

    public override List<ValidationMessage> ClientValidate()
    {
        return base.ClientValidate();
    }

    /// <summary>
    /// Slouží nejen k nalezení poi pro aktuální den, ale i celý edděhcozí dny
    /// </summary>
    public Poi? GetLastRoutablePoiFromDay(Day day, int? deletingPoiId = null)
    {
        // nalezení aktiního poi
        Poi? poi = null;
        // A day being deleted is skipped for its own POIs. If no POI is found and
        // RouteToPreviousDay is not false, the search repeats on the day at OrderIndex - 1 with
        // the same deletingPoiId, so day 2 falls back to day 1, then day 0. The first day ends the
        // search with null.
        if (!day.IsDeleting)
            poi = day.GetLastRoutingPoiInDay(deletingPoiId);
        if (poi != null)
            return poi;

        if (day?.RouteToPreviousDay == false)
            return null;

        if (day != null && day.OrderIndex() > 0)
            return GetLastRoutablePoiFromDay(day.Trip.Days[day.OrderIndex()!.Value - 1], deletingPoiId);

        return null;
    }

    public string JsonString()
    {
        // Uses System.Text.Json defaults, so members marked JsonIgnore are left out.
        return System.Text.Json.JsonSerializer.Serialize(this);
    }

    #endregion


    public IList<PermissionToObject>? PermissionToObjects { get; set; } = null!;

    /// <summary>
    /// Not mapped, so it is set at run time and not loaded from the database.
    /// </summary>
    [NotMapped]
    public enmPermissionRole Role { get; set; }

    public OrderingList<Comment> Comments { get; set; } = null!;
}
