/*
 * Delegate for reporting a progress value for an id, with the outcome passed to a bool callback.
 */
using System;
using GooglePlayGames.Native;
namespace GooglePlayGames
{
	internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
