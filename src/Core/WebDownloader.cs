/*
 * Runs one UnityWebRequest GET at a time. CheckComplete, polled by the caller, hands the body to
 * the GameScript handler on success, or a resource string on error.
 */
using App.Localization;
using UnityEngine;
using UnityEngine.Networking;
using ResponseHandler = Core.GameScript;
namespace Core
{
	internal class WebDownloader
	{
		public static void CheckComplete()
		{
			if (WebDownloader.request != null && WebDownloader.request.isDone)
			{
				string text = StringResources.GetString5();
				if (WebDownloader.request.error == null || WebDownloader.request.error.Equals(StringResources.GetString5()))
				{
					text = WebDownloader.request.downloadHandler.text;
				}
				// The request is disposed and cleared before the handler runs, so the handler can
				// start the next download.
				WebDownloader.request.Dispose();
				WebDownloader.request = null;
				WebDownloader.handler.OnResponse(text);
			}
		}
		public static void BeginDownload(string url, ResponseHandler responseHandler)
		{
			// A request still in flight is reported but then replaced, along with its handler.
			if (WebDownloader.request != null)
			{
				Debug.LogError(StringResources.GetString28());
			}
			Debug.LogWarning(StringResources.GetString29() + url);
			WebDownloader.request = UnityWebRequest.Get(url);
			WebDownloader.request.SendWebRequest();
			WebDownloader.handler = responseHandler;
		}
		public static UnityWebRequest request;
		public static ResponseHandler handler;
	}
}
