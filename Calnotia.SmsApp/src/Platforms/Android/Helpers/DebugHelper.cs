/*
 * Static entry points for debug output: DebugMessage takes a title, a message and an onlyDebug
 * flag, and NotifyBackgroundLaunch takes a source label. Both method bodies are empty, so every
 * call returns at once with no effect.
 */
using Android.Widget;
using Android;
using Mobile.Core.Models.Api;
using AndroidApp = global::Android.App;
using AndroidOS = global::Android.OS;
using Android.Content;
using Android.Media;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Helpers;
using LannoTix.Core.Interfaces;

namespace Calnotia.SmsApp.Platforms.Android.Helpers;

public static class DebugHelper
{
	private static int _debugNotificationId = 9000;
	
	public static void DebugMessage(string title, string message, bool onlyDebug = false)
	{
	}
	
	public static void NotifyBackgroundLaunch(string source)
	{
	}
}
