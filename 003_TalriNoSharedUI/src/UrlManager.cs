/*
 * Rewrites the current URL so its query string mirrors the selected trip tab and, for the
 * itinerary tab, the selected day. ReplaceUrl threads the address through AddOrReplaceParam once
 * per parameter, then navigates with replace so no new history entry is added.
 */
using Microsoft.AspNetCore.Components;
using TalriNo.SharedUI.Services;
using System;
using System.Net.Http.Json;
using System.Web;


namespace TalriNo.SharedUI
{
    public static class UrlManager
    {
        public static void ReplaceUrl(NavigationManager navigation,TripUIParams reloadTripParam)
        {
            string newUrl = navigation.Uri; 

            // With null params, the current URL is navigated to unchanged.
            if(reloadTripParam!= null)
            {
                newUrl = AddOrReplaceParam(newUrl, "tab", (int?)reloadTripParam.tripTabIndex);
                if(reloadTripParam.tripTabIndex == enmTripTabIndex.Itinerary)
                {
                    newUrl = AddOrReplaceParam(newUrl, "page", reloadTripParam.SelectDayIndex);
                }
                else
                {
                    // On any tab other than the itinerary, a leftover page parameter is removed.
                    newUrl = AddOrReplaceParam(newUrl, "page", null);
                }
            }
            navigation.NavigateTo(newUrl, forceLoad: false, replace: true);
        }

        /// <summary>
        /// A null value removes an existing parameter and leaves an absent one absent. Any other
        /// value's string form overwrites or appends the parameter, and the collection's ToString
        /// re-encodes the whole query.
        /// </summary>
        static string AddOrReplaceParam(string url, string paramName, object value)
        {
            var uriBuilder = new UriBuilder(url);
            var queryParams = HttpUtility.ParseQueryString(uriBuilder.Query);

            if (queryParams[paramName] != null)
            {
                if(value == null)
                {
                    queryParams.Remove(paramName);
                }
                else
                {
                    queryParams[paramName] = value.ToString(); // Nahradí existující hodnotu
                }

                
                    
            }
            else if (value != null)
            {
                queryParams.Add(paramName, value.ToString()); // Přidá nový parametr
            }
            uriBuilder.Query = queryParams.ToString();
            return uriBuilder.ToString();
        }

    }

  
        
}
