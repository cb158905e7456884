/*
 * Receives integer result codes for the requests to write external storage and to access coarse
 * location.
 */
#pragma warning disable 824

namespace AppodealAds.Unity.Common
{

#region IPermissionGrantedListener

public interface IPermissionGrantedListener
{
	void writeExternalStorageResponse(global::System.Int32 result);

	void accessCoarseLocationResponse(global::System.Int32 result);
}
#endregion
}
