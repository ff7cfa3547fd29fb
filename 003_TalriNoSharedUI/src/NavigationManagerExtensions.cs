/*
 * Adds a NavigationManager shortcut that navigates within the app to the offlineControl page with
 * httpexception=true, without a full reload, and pushes a new history entry.
 */
using System.Net.Http;
using Microsoft.AspNetCore.Components;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI
{
    public static class NavigationManagerExtensions
    {
        public static void NavigateTo_OfflineControlWithError(this NavigationManager navManager)
        {
            navManager.NavigateTo("offlineControl?httpexception=true", false, false);
        }
    }
}
