/*
 * Declares the callback signatures through which application code answers remote viewer requests.
 * Request handlers return a result code of their own type, the streaming handlers a StateCodes
 * value. Handlers for notifications such as registered products, changed credentials, deleted
 * videos and playback control return nothing. Out and ref parameters carry the answer back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using Syriren.Core.Interfaces;
using Syriren.Core.Interfaces.RemoteViewing;
using Syriren.Core.Types;
using Syriren.Core.Types.Products;
using Syriren.Core.Types.RemoteViewing;
using Syriren.Core.Types.VideoSearch;

namespace SyriRen.Werks.XMPP.HandlerDelegates
{
	/// <summary>
	/// The application callbacks the packet handlers call for each request from a remote viewer.
	/// The ref arguments start as the parts of the response packet and are filled in place.
	/// </summary>
	public delegate CameraGetSettingsResult CameraGetSettingsHandlerDelegate(MacAddress macAddress, ref ICamera cameraProperties, ref ICameraConstraints cameraConstraints);

	public delegate CameraSetSettingsResult CameraSetSettingsHandlerDelegate(ICamera cameraProperties);

	public delegate VideoSearchCamerasResult VideoSearchCamerasHandlerDelegate(int latestVideoRequestCount, List<MacAddress> requestedCameras, ref VideoSearchCameraCollection cameraResults);

	public delegate VideoSearchFieldsResult VideoSearchFieldsHandlerDelegate(ref VideoSearchFieldCollection<VideoSearchDataField> resultFieldsResponse);

	/// <summary>
	/// The first three parameters are the request; the three ref parameters form the response.
	/// </summary>
	public delegate VideoSearchQueryResult VideoSearchQueryHandlerDelegate(VideoSearchResultSet resultSetRequest, VideoSearchFieldCollection<VideoSearchField> resultFieldsRequest, VideoSearchFieldCollection<VideoSearchDataField> criteriaFieldsRequest,
		ref VideoSearchResultSet resultSetResponse, ref VideoSearchFieldCollection<VideoSearchDataField> resultFieldsResponse, ref VideoSearchResultItemCollection resultItemsResponse);

	/// <summary>
	/// validAlertsModes is a list of string pairs, and the handler may replace either ref argument.
	/// </summary>
	public delegate AlertsModeGetResult AlertsModeGetHandlerDelegate(ref List<KeyValuePair<string, string>> validAlertsModes, ref string activeAlertsMode);

	public delegate AlertsModeSetResult AlertsModeSetHandlerDelegate(string newActiveAlertsMode);

	public delegate void RegisteredProductHandlerDelegate(ProductCollection<RegisteredProduct> registeredProducts);

	public delegate void UserCredentialsChangedHandlerDelegate(string userName);

	public delegate void DeletedVideosHandlerDelegate(Collection<VideoFile> files);

	/// <summary>
	/// A C# handler must assign both out values on every path, even when it has no duration to
	/// report.
	/// </summary>
	public delegate StateCodes EndVideoStreamHandlerDelegate(out bool durationValid, out TimeSpan duration);

	/// <summary>
	/// Takes all stream parameters by value and answers only with a StateCodes value.
	/// </summary>
	public delegate StateCodes VideoRequestHandlerDelegate(string streamName, List<IVideoSource> sources, Uri url, TimeSpan timeLimit, Int32 dataRate, Int16 frameRate, IPAddress requestIP, StreamType stream, Int16 width, Int16 height);

	public delegate void VideoControlHandlerDelegate(VideoControl control, string currentItem);
}
