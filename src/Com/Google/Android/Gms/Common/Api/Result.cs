/*
 * Contract for an API result object that exposes its status.
 */
#pragma warning disable 824

namespace Com.Google.Android.Gms.Common.Api
{

#region Result

public interface Result
{
	global::Com.Google.Android.Gms.Common.Api.Status getStatus();
}
#endregion
}
