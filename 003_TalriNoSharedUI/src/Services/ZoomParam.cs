/*
 * Carries a zoom request: its kind, an optional trip and an optional target object.
 */
using System;
using TalriNo.Shared.Models;

namespace TalriNo.SharedUI.Services;

public class ZoomParam
{
    public ZoomType Type { get; set; }
    public Trip? Trip { get; set; }
    public object? Object { get; set; }
}
