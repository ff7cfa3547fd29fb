/*
 * Test page tracking one selected point of interest and an address string. Coordinate picks update
 * the point, address changes rebuild the string, and two click handlers show or hide a modal.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using TalriNo.SharedUI.Components;
using static TalriNo.SharedUI.Components.MapComponent;


namespace TalriNo.SharedUI.Pages.Tests;

[Route("/tests/maptest")]
public partial class MapTest
{
    private POI? selectedPoi;
    private Modal modal = default!;
    private string? selectedAddress;

    private async Task OnShowModalClick() => await modal?.ShowAsync();
    private async Task OnHideModalClick() => await modal?.HideAsync();

    /// <summary>
    /// The first pick creates the POI with Id 1, and later picks reuse that same object, changing
    /// only Lon and Lat. For example, picking (10.7, 59.9) sets Lon 10.7 and Lat 59.9.
    /// </summary>
    private async Task HandleSelectPoi((double Longitude, double Latitude) coordinates)
    {
        var (longitude, latitude) = coordinates;

        if (selectedPoi is not null)
        {
            selectedPoi.Lon = longitude;
            selectedPoi.Lat = latitude;
        }
        else
        {
            selectedPoi = new POI
            {
                Id = 1,
                Lon = longitude,
                Lat = latitude
            };
        }
    }

    private void HandleAddressChanged(AutoCompletePoi.AddressData addressData)
    {
        selectedAddress = $"{addressData.Name}, {addressData.Label}, {addressData.Location}";
    }
}
