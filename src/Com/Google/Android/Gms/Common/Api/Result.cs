/*
 * Declares a result contract whose one member returns the operation's Status.
 */
using UnityEngine;
namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		Status getStatus();
	}
}
