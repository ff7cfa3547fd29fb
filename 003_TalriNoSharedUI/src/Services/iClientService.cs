/*
 * Declares client platform capabilities: opening external map apps at a coordinate, connectivity
 * and display-mode queries, file saving and an API version check. Online status and the maps
 * toggle each expose a change event for subscribers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace TalriNo.SharedUI.Services;

public interface iClientService
{
    bool IsOtherMapAppsAvailable();
    void OpenOtherMapApps(double latitude, double longitude, string Title);

    public bool UseOfflineVariant { get; set; }
    public CultureInfo Culture { get; set; }

    public event Action OnlineStatusChanged;

    public bool UseMaps { get; set; }
    public event Action UseMapsChanged;

    bool IsOnline();
    bool IsOnlineEnable();
    int GetSignalStrength();
    string GetConnectionType();
    bool GetValidatedStatus();
    bool IsStandAloneApp();
    bool IsFullScreenEnable();

    Task SaveFileAsync(string fileName, Stream stream);
    Task SaveFileAsync(string fileName, byte[] fileBytes);
    /// <summary>
    /// The nullable result allows a third outcome besides true and false.
    /// </summary>
    Task<bool?> CheckAPIVersion();
}
