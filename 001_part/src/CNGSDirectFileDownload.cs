using System.Runtime.InteropServices;

public class CNGSDirectFileDownload
{
#if UNITY_IPHONE
	private const string m_ExternalFileName = "__Internal";
#else
	private const string m_ExternalFileName = "ngserv";
#endif

	public enum RequestType {
		CNGSDFD_TYPE_JSON_BATCH = 0, 	// deferred batch version of JSON request with wrapped data
		CNGSDFD_TYPE_JSON_DATA = 1, 	// JSON request with wrapped data
		CNGSDFD_TYPE_DATA = 2,			// Binary, textual etc. file request with data returned as is
		CNGSDFD_TYPE_ENCODED_DATA = 3,  // Binary, textual etc. encoded file request with data returned as is
		CNGSDFD_TYPE_JSON = 4,			// JSON request with data wrapped in a json header/footer
		REQUEST_TYPE_DIRECT_SERVER = CNGSDFD_TYPE_DATA,
		REQUEST_TYPE_MANAGED_DOWNLOAD = CNGSDFD_TYPE_JSON_BATCH,
		REQUEST_TYPE_CONTENT_SERVER = CNGSDFD_TYPE_ENCODED_DATA
	};

	public enum DownloadControl {
		CNGSDFD_CACHE_ABSENTFROMCACHE = 0,
		CNGSDFD_CACHE_IFMODIFIED = 1,
		CNGSDFD_CACHE_FORCE = 2,
		DOWNLOAD_CONTROL_ASYNCHRONOUS = CNGSDFD_CACHE_ABSENTFROMCACHE
	};

	public enum RequestList {
		Completed = 0,
		Queued = 1,
		REQUEST_LIST_COMPLETED = Completed,
		REQUEST_LIST_QUEUED = Queued
	};

	[DllImport (m_ExternalFileName)]
	private static extern void CNGSDirectFileDownload_SetDownloadServerURL(string url);
	[DllImport (m_ExternalFileName)]
	private static extern void CNGSDirectFileDownload_AddToDownloadQueue(string name, string uri, uint crc32, string jsonPath, RequestType type, DownloadControl downloadMethod);
	[DllImport (m_ExternalFileName)]
	private static extern void CNGSDirectFileDownload_StartNextDownload();
	[DllImport (m_ExternalFileName)]
	private static extern void CNGSDirectFileDownload_DisableDownloads();
	[DllImport (m_ExternalFileName)]
	private static extern int CNGSDirectFileDownload_GetRequestsCount(RequestList list);
	[DllImport (m_ExternalFileName)]
	private static extern void CNGSDirectFileDownload_ClearRequests(RequestList list);
	[DllImport (m_ExternalFileName)]
	private static extern string CNGSDirectFileDownload_GetRequestName(RequestList list, int index);
	[DllImport (m_ExternalFileName)]
	private static extern string CNGSDirectFileDownload_GetRequestURI(RequestList list, int index);
	[DllImport (m_ExternalFileName)]
	private static extern RequestType CNGSDirectFileDownload_GetRequestType(RequestList list, int index);
	[DllImport (m_ExternalFileName)]
	private static extern string CNGSDirectFileDownload_GetRequestFileCachePath(RequestList list, int index);

	public static void SetDownloadServerURL(string url) {
		CNGSDirectFileDownload_SetDownloadServerURL(url);
	}
	public static void AddToDownloadQueue(string name, string uri, uint crc32, string jsonPath, RequestType type, DownloadControl downloadMethod) {
		CNGSDirectFileDownload_AddToDownloadQueue(name, uri, crc32, jsonPath, type, downloadMethod);
	}
	public static void StartNextDownload() {
		CNGSDirectFileDownload_StartNextDownload();
	}
	public static void DisableDownloads() {
		CNGSDirectFileDownload_DisableDownloads();
	}
	public static int GetRequestsCount(RequestList list) {
		return CNGSDirectFileDownload_GetRequestsCount(list);
	}
	public static void ClearRequests(RequestList list) {
		CNGSDirectFileDownload_ClearRequests(list);
	}

	public static string GetRequestName(RequestList list, int index) {
		return CNGSDirectFileDownload_GetRequestName(list, index);
	}
	public static string GetRequestURI(RequestList list, int index) {
		return CNGSDirectFileDownload_GetRequestURI(list, index);
	}
	public static RequestType GetRequestType(RequestList list, int index) {
		return CNGSDirectFileDownload_GetRequestType(list, index);
	}
	public static string GetRequestFileCachePath(RequestList list, int index) {
		return CNGSDirectFileDownload_GetRequestFileCachePath(list, index);
	}
}
