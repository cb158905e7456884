/*
 * Generic callback that receives a finished result of a type implementing Result.
 */
#pragma warning disable 824

namespace Com.Google.Android.Gms.Common.Api
{

#region ResultCallback<R extends Result>

public interface ResultCallback<R> where R : global::Com.Google.Android.Gms.Common.Api.Result
{
	void onResult(R arg_Result_1);
}
#endregion
}
