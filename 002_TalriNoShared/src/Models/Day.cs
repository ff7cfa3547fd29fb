/*
 * Models one trip day whose number and date are not stored but derived from its position in the
 * loaded Trip.Days and from the trip's start date.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models
{
    public partial class Day: BaseDbObject, IOrdering
    {
        [System.ComponentModel.DataAnnotations.Required]
        public int TripId { get; set; }
        [JsonIgnore]
        public Trip? Trip { get; set; }

        [NotMapped]
        public int? Number => OrderIndex() + 1;

        /// <summary>
        /// Returns the index of this day, matched by Id, in Trip.Days, or null when Trip or Days is
        /// not loaded.
        /// </summary>
        public int? OrderIndex() => Trip?.Days?.IndexOf(Trip.Days.FirstOrDefault(d => d.Id == Id));
        /// <summary>
        /// Example: index 2 gives Number 3, so the date is DateOfStart plus two days.
        /// </summary>
        [NotMapped]
        public DateOnly? Date => Number == null ? null : Trip?.DateOfStart.AddDays(Number.Value - 1);

        [NotMapped]
        public string DateFormated => TextHelper.FormatDateShort(Date);

        public string? Title { get; set; }
        public string? Description { get; set; }
        public bool RouteToPreviousDay { get; set; }

        public OrderingList<Poi> Pois { get; set; }
        public IList<RouteSum> RouteSums { get; set; }

        public override List<ValidationMessage> ClientValidate()
        {
            return base.ClientValidate();
        }
        public string TitleOrGenericTitle()
        {
            if (!string.IsNullOrEmpty(Title)) return Title;
            return DayNumberFormated();
        }
        public string DayNumberFormated()
        {
            return string.Format(Resources.Model.Trip_Day_DayNumberFormated, OrderIndex()+1);
        }

        [Required]
        public string Order { get; set; } = "";
        public Day()
        {

        }

        public Poi? GetFirstRoutingPoiInDay()
        {
            // Skips not_route points, sorts the rest by the string Order key and takes the first,
            // or null if none remain.
            return Pois.Where(p => p.RouteType != enmPoiRouteType.not_route).OrderBy(p => p.Order).FirstOrDefault();
        }
        public Poi? GetLastRoutingPoiInDay(int? deletingPoiId = null)
        {
            // Also drops the point with deletingPoiId, so callers can find the last point once
            // that one is removed, and drops points whose Day is flagged IsDeleting.
            return Pois.Where(p => p.RouteType != enmPoiRouteType.not_route && !(deletingPoiId!=null && p.Id==deletingPoiId)  && !p.Day.IsDeleting).OrderBy(p => p.Order).LastOrDefault();
        }
    }
}
