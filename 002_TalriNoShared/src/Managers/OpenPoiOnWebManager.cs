/*
 * Collects the websites a point can be opened on. The service constructor fills its list with the
 * mapy.cz, Google Maps and Windy adapters in that order, and each adapter supplies a Title and a
 * URL for an IGPS point.
 */
using System.Security.Cryptography;
using System.Text.Json;
using System.Web;
using TalriNo.Shared.Models;


namespace TalriNo.Shared.Managers
{


    public class OpenPoiOnWebService
    {
        public List<OpenPoiOnWebSite> OpenPoiOnWebSiteList;

        public OpenPoiOnWebService()
        {
            OpenPoiOnWebSiteList = new();
            OpenPoiOnWebSiteList.Add(new OpenPoiOnWebSite_MapyCz());
            OpenPoiOnWebSiteList.Add(new OpenPoiOnWebSite_GoogleMaps());
            OpenPoiOnWebSiteList.Add(new OpenPoiOnWebSite_Windy());
        }
    }

    public abstract class OpenPoiOnWebSite
    {
        public abstract string Title { get; }

        public abstract string CreateUrl(IGPS gps);

        /// <summary>
        /// Opening a list is opt-in, because the base method throws.
        /// </summary>
        public virtual bool SupportPOIList => false;

        public virtual string OpenPOIListOnWebSite(List<IGPS> gpsList)
        {
            throw new NotSupportedException("POI list není podporován pro tento web.");
        }
    }
}
