/*
 * Keeps an encrypted XML copy of the registered product list on disk and totals the registered
 * products into active and inactive counts and cloud-storage byte sums. It also reacts to XMPP
 * session and service-configuration events and exposes the account, alert, schedule, site and
 * camera web calls. Most event handlers write shared state such as LastResponseType, StoredVideos
 * and CurrentStorageSpace under m_threadlock. When the session stream closes, its close reason
 * goes to XMPPErrorOccured, which stops the connection and may schedule a reconnect. Many of the
 * public web methods first check Internet access and a non-empty UserName, then call a WebService_
 * method. Their failures are either logged and turned into a status or bool, or rethrown as
 * ModelException by helpers that test for 401, 409 and name-resolution failures before falling
 * back to a generic message.
 */
using System;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;

using System.Collections.Generic;
using System.Collections.Specialized;

using ICSharpCode.SharpZipLib.Zip;


using System.Net;
using System.Windows.Forms;
using System.Security.Cryptography;

using SyriRen.Logging;
using SyriRen.Werks.Site;
using SyriRen.Werks.User;
using SyriRen.Werks.Alerts;
using SyriRen.Werks.Scheduler;
using SyriRen.Werks.Settings;
using SyriRen.Werks.FirstRunWizard;
using SyriRen.Werks.ClientMessage;
using SyriRen.Werks.XMPP;
using SyriRen.Werks.Interop;

using Syriren.Core.Types;
using Syriren.Core.Types.RemoteViewing;
using Syriren.Core.Types.Products;

namespace SyriRen.Werks.RemoteViewing
{
	#region class RemoteViewingManager

	public partial class RemoteViewingManager : IRemoteViewingManager, IOnlineStatusChecker, IOnlineUserInfoManager, IDisposable
	{
		/// <summary>
		/// Writes the product list to disk encrypted, or removes the cached file when given null.
		/// It returns true only if that write or delete succeeded, so a null list with no existing
		/// file returns false. Exceptions from the delete or the write are logged rather than
		/// thrown.
		/// </summary>
		private bool SaveCachedProductList(ProductCollection<RegisteredProduct> productList)
		{
			bool retval = false;
			// Both the delete and the write target this one path in the per-application settings
			// folder.
			string cachedFileFullname = System.IO.Path.Combine(G.GetSettingsPerApplicationFolder(), _cachedProductListFileName);
			// Only a null list takes the delete branch; an empty but non-null collection is still
			// serialized and written as a file.
			if (productList == null)
			{
				// If the list is empty, just try to delete the cached file and not worry about it if it fails.
				if (System.IO.File.Exists(cachedFileFullname))
				{
					try
					{
						System.IO.File.Delete(cachedFileFullname);
						retval = true;
					}
					catch (Exception ex)
					{
						G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Exception clearing the cached product list. Ignoring.\r\n{0}", ex));
					}
				}
			}
			else
			{
				try
				{
					// Serialize the object, and close the TextWriter
					System.IO.MemoryStream ms = new MemoryStream();
					// The XML is built in memory first so the bytes can be encrypted as one block
					// before anything reaches disk.
					XmlTextWriter xwMemory = new XmlTextWriter(ms, System.Text.Encoding.UTF8);
					xwMemory.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
					xwMemory.Formatting = Formatting.Indented;
					xwMemory.IndentChar = '\t';
					xwMemory.Indentation = 1;
					xwMemory.QuoteChar = '"';
					// Product and RegisteredProduct are passed as extra known types so items of
					// either type in the collection can be serialized.
					XmlSerializer x = new XmlSerializer(typeof(ProductCollection<RegisteredProduct>), new Type[]{typeof(Product),typeof(RegisteredProduct)});
					// The serialized collection sits inside an extra element named by
					// _cachedProductListRootElementLocalName. Code that reads the cache has to
					// step inside this wrapper before deserializing.
					xwMemory.WriteStartElement(_cachedProductListRootElementLocalName);
					x.Serialize(xwMemory, productList);
					xwMemory.WriteEndElement();
					// Flush pushes the writer's buffered output into the MemoryStream; without it
					// ms.Length could be short and the end of the XML would be missing from the
					// encrypted bytes.
					xwMemory.Flush();

					// GetBuffer returns the whole internal array, which can be larger than the
					// data written. Trimming Capacity to Length first makes the array hold exactly
					// the written bytes. For example, 1,300 bytes in a 2,048-byte buffer would
					// otherwise add 748 trailing zero bytes to what gets encrypted.
					ms.Capacity = (int)ms.Length;
					byte[] memBuffer = ms.GetBuffer();
					// LocalMachine scope ties the protected bytes to this machine rather than to
					// one Windows user; decrypting them needs the same scope and the same
					// m_cachedProductListEntropy bytes.
					byte[] protectedBuffer = ProtectedData.Protect(memBuffer, m_cachedProductListEntropy, DataProtectionScope.LocalMachine);
					// WriteAllBytes replaces any existing cache file in full.
					System.IO.File.WriteAllBytes(cachedFileFullname, protectedBuffer);

					retval = true;

					xwMemory.Close();
				}
				catch (Exception ex)
				{
					G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "Exception saving the cached product list.\r\n{0}", ex));
				}
			}
			return retval;
		}

		/// <summary>
		/// This function summarizes the data in SyriRen.RegisteredProductList and returns the number of active products and the amount of storage available for active products.
		/// </summary>
		/// <param name="activeProductsOut">Number of products out</param>
		/// <param name="totalActiveStorageOut">Storage space total</param>
		public bool ExtractRegisteredProductInfo(
			out int activeProductsOut, 
			out long totalActiveStorageOut)
		{
			// Receive the inactive totals, which this overload discards.
			int junkInactiveProducts = 0;
			long junkInactiveStorage = 0;
			return ExtractRegisteredProductInfo(out activeProductsOut, out totalActiveStorageOut, out junkInactiveProducts, out junkInactiveStorage);
		}

		/// <summary>
		/// This function summarizes the data in SyriRen.RegisteredProductList and returns the number of active products and the amount of storage available for active products.
		/// </summary>
		/// <param name="activeProductsOut">Number of products out</param>
		/// <param name="totalActiveStorageOut">Storage space total</param>
		public bool ExtractRegisteredProductInfo(
			out int activeProductsOut, 
			out long totalActiveStorageOut,
			out int inactiveProductsOut, 
			out long totalInactiveStorageOut)
		{
			// Set the out paramaters to the "no account or products" state.
			// This is the free version. That means a single active camera product.
			activeProductsOut = 1;
			totalActiveStorageOut = 0;
			inactiveProductsOut = 0;
			totalInactiveStorageOut = 0;

			// A null product list returns false with the defaults above, so callers still see one
			// active product and zero storage.
			if (m_registeredProducts != null)
			{
				// Example: one product expiring tomorrow with a 5 GB cloud-storage limit and one
				// expired product with 500 MB. That gives 2 active (the starting 1 plus 1), active
				// storage 5 × C.s64OneGB, 1 inactive, and inactive storage 500 × C.s64OneMB.
				foreach(RegisteredProduct product in m_registeredProducts)
				{
					// Null entries are skipped and counted in neither total.
					if (product != null)
					{
						// Grab the limits
						if ((product.DateExpires != null) && ((DateTime)product.DateExpires >= DateTime.Now))
						{
							// Add 1 to the number of Active products.
							activeProductsOut += 1;

							// Active means DateExpires is set and not earlier than the local time
							// now, so a product with no expiry date counts as inactive.
							ExtractRegisteredProductInfo_AccumulateStorage(
								product.ProductLimits,
								ref totalActiveStorageOut);
						}
						else
						{
							// Add 1 to the number of Inactive products.
							inactiveProductsOut += 1;

							ExtractRegisteredProductInfo_AccumulateStorage(
								product.ProductLimits,
								ref totalInactiveStorageOut);
						}
					}
				}

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Adds each cloud-storage limit to totalStorage after scaling it by its unit. Limits of
		/// other types, and units other than Byte, KB, MB, GB and TB, add nothing. Several
		/// cloud-storage limits on one product are summed, e.g. 2 GB plus 512 MB adds 2 ×
		/// C.s64OneGB + 512 × C.s64OneMB.
		/// </summary>
		private void ExtractRegisteredProductInfo_AccumulateStorage(
			ProductLimitList limits, 
			ref long totalStorage
			)
		{
			foreach(ProductLimit limit in limits)
			{
				if (limit.LimitTypeId == ProductLimitType.CloudStorage)
				{
					switch (limit.UnitId)
					{
						case UnitType.Byte:
							totalStorage += limit.Unit;
							break;
						case UnitType.KB:
							totalStorage += (limit.Unit * C.s64OneKB);
							break;
						case UnitType.MB:
							totalStorage += (limit.Unit * C.s64OneMB);
							break;
						case UnitType.GB:
							totalStorage += (limit.Unit * C.s64OneGB);
							break;
						case UnitType.TB:
							totalStorage += (limit.Unit * C.s64OneTB);
							break;
						default:
							// Not worried about this one.
							break;
					}
				}
			}
		}


		#region event handlers

		/// <summary>
		/// Reconnects only when the XMPP server name or either service URL differs after the
		/// refresh and the manager is Enabled; otherwise the new configuration is taken without
		/// touching the connection.
		/// </summary>
		private void ServiceConfig_NewRevisionDownloaded(object sender, EventArgs e)
		{
			// Something may have changed the url, so restart the ssl connection.
			string oldXmppServerName = this.ServiceConfigXmppServerName;
			string oldBrareniaServiceUrl = this.ServiceConfigBrareniaServiceUrl;
			string oldBrareniaServiceSecureUrl = this.ServiceConfigBrareniaServiceSecureUrl;

			// The old values must be read before this call, because it overwrites the properties
			// they are compared with.
			UpdateServiceConfigInfo();

			if ((oldXmppServerName != this.ServiceConfigXmppServerName) || (oldBrareniaServiceUrl != this.ServiceConfigBrareniaServiceUrl) || (oldBrareniaServiceSecureUrl != this.ServiceConfigBrareniaServiceSecureUrl))
			{
				if (this.Enabled)
				{
					// The argument is in milliseconds, the unit XMPPErrorOccured produces by
					// multiplying seconds by 1000, so the reconnect starts after a tenth of a
					// second.
					StartOnlineConnectionAsync(100);
				}
			}
		}

		/// <summary>
		/// Replaces StoredVideos with the files from the completed request while holding
		/// m_threadlock, the lock most handlers here take before touching shared state.
		/// </summary>
		private void XMPPSessionManager_StoredVideoRequestComplete(object sender, VideoCollectionEventArgs e)
		{
			// Pass the results to the Remote Viewing Tab
			lock (m_threadlock)
			{
				this.StoredVideos = e.Files;
			}
		}

		private void XMPPSessionManager_StorageSpaceRequestComplete(object sender, GetStorageSpaceEventArgs e)
		{
			lock (m_threadlock)
			{
				// A failed or cancelled request leaves the previous CurrentStorageSpace in place
				// and logs nothing.
				if ((e.Error == null) && (!e.Cancelled))
				{
					G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "RV: Received new storage space from request: Total Bytes: {0}, Used Bytes: {1}, Available Bytes: {2}", 
						e.AvailableStorageSpace.TotalBytes,
						e.AvailableStorageSpace.UsedBytes,
						e.AvailableStorageSpace.AvailableBytes));

					// Pass the results to the Remote Viewing Tab
					this.CurrentStorageSpace = e.AvailableStorageSpace;
				}
			}
		}

		/// <summary>
		/// Only records the result in LastResponseType; acting on it is left to code that reads
		/// that property.
		/// </summary>
		private void XMPPSessionManager_UpdateCamerasComplete(object sender, ResponseTypeEventArgs e)
		{
			lock (m_threadlock)
			{
				this.LastResponseType = e.Result;
			}
		}

		private void XMPPSessionManager_RegisterCamerasComplete(object sender, ResponseTypeEventArgs e)
		{	
			lock (m_threadlock)
			{
				this.LastResponseType = e.Result;
			}
		}

		/// <summary>
		/// Picks its action from LastResponseType, so that value must be set before the call;
		/// SessionStreamClosed sets it and calls this while holding m_threadlock. Every branch
		/// stops the online connection first. A reconnect is scheduled only for a server error or
		/// an unlisted result, and only when NoOnlineAccountMode is off and UserName is non-empty.
		/// </summary>
		private void XMPPErrorOccured()
		{	
			G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "RV, {0}: {1}", MethodBase.GetCurrentMethod().Name, LastResponseType));

			// Retry or Close Connection if too many errors?
			bool reattemptConnectionOnError = false;
			uint nextInterval = 120;

			switch (this.LastResponseType)
			{
				case ResponseType.SERVER_ERROR:
					// The server host name can't be found, try to reconnect after an extended amount of time.
					StopOnlineConnection();
					// Give it a nice random interval, but make it fairly long.
					RandomizedRetryInterval serverErrorRetryInterval = new RandomizedRetryInterval(30 * 60, 60 * 60, 1.5, 0.25, 1);
					// A new RandomizedRetryInterval, built with 1800 and 3600 seconds among its
					// arguments, supplies this delay. Each server error therefore gets a fresh
					// instance instead of drawing from m_loginRandomizedRetryInterval.
					nextInterval = serverErrorRetryInterval.GetNextInterval();
					reattemptConnectionOnError = !this.NoOnlineAccountMode && !String.IsNullOrEmpty(this.UserName);
					G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "{0}, reattempting to connect to backend servers in {1} seconds", MethodBase.GetCurrentMethod().Name, nextInterval), true);
					break;
				case ResponseType.NOT_AUTHORIZED:
					// If the backend returns this error, the account name or password is wrong. In this case, we should not keep trying
					StopOnlineConnection();
					reattemptConnectionOnError = false;
					break;
				default:
					StopOnlineConnection();
					reattemptConnectionOnError = !this.NoOnlineAccountMode && !String.IsNullOrEmpty(this.UserName);
					// The shared m_loginRandomizedRetryInterval supplies the delay, so repeated
					// failures draw successive intervals from the same object.
					nextInterval = m_loginRandomizedRetryInterval.GetNextInterval();
					break;
			}

			if (reattemptConnectionOnError)
			{
				G.MsgToEventLog(string.Format(CultureInfo.InvariantCulture, "{0}, reattempting to connect to backend servers in {1} seconds", MethodBase.GetCurrentMethod().Name, nextInterval), true);
				// nextInterval is in seconds and the call takes milliseconds, e.g. 1800 becomes
				// 1,800,000.
				this.StartOnlineConnectionAsync((int)nextInterval * 1000);
			}
		}

		/// <summary>
		/// Records the login result and marks the session LoggedIn only on SUCCESS; any other
		/// result leaves LoginStatus unchanged here. The catches cover exceptions raised while
		/// setting LoginStatus: a 401 protocol error rewrites LastResponseType to NOT_AUTHORIZED,
		/// and any failure leaves the status NotLoggedIn.
		/// </summary>
		private void XMPPSessionManager_LoginComplete(object sender, ResponseTypeEventArgs e)
		{
			lock (m_threadlock)
			{
				this.LastResponseType = e.Result;
				if (e.Result == ResponseType.SUCCESS)
				{
					try
					{
						this.LoginStatus = SyriRen.Werks.XMPP.LoginStatus.LoggedIn;

						G.WerksEventLog.Write(LogLevel.Info, string.Format(CultureInfo.InvariantCulture, "Connected to online successfully"));
					}
					catch (WebException webEx)
					{
						G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "{0}: WebException when configuring Commander's online connection info: {1}", 
							MethodBase.GetCurrentMethod().Name,
							webEx));

						if (webEx.Status == WebExceptionStatus.ProtocolError)
						{
							HttpWebResponse hresponse = webEx.Response as HttpWebResponse;
							if ((hresponse != null) && (hresponse.StatusCode == HttpStatusCode.Unauthorized))
							{
								// With this value, a later pass through XMPPErrorOccured takes the
								// NOT_AUTHORIZED branch and does not schedule a reconnect.
								this.LastResponseType = ResponseType.NOT_AUTHORIZED;
							}
						}
						this.LoginStatus = SyriRen.Werks.XMPP.LoginStatus.NotLoggedIn;
					}
					catch( Exception ex )
					{
						G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "{0}: Error when Commander's online connection info: {1}",
							MethodBase.GetCurrentMethod().Name,
							ex));
						this.LoginStatus = SyriRen.Werks.XMPP.LoginStatus.NotLoggedIn;
					}
				}
			}
		}

		/// <summary>
		/// Only logs an error; nothing from the event arguments is used.
		/// </summary>
		private void XMPPSessionManager_RegisterSiteComplete(object sender, RegisterSiteCompleteEventArgs e)
		{
			G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "{0}.{1}: Code called that should be disabled for Wasatch.", 
				MethodBase.GetCurrentMethod().DeclaringType.Name,
				MethodBase.GetCurrentMethod().Name));
		}

		private void XMPPSessionManager_SessionStreamOpened(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Every close, whatever its reason, is routed through XMPPErrorOccured.
		/// </summary>
		private void XMPPSessionManager_SessionStreamClosed(object sender, SessionStreamClosedEventArgs e)
		{
			// Possible to receive SessionOpen state opened and receive a closed notification?
			lock (m_threadlock)
			{
				this.LastResponseType = e.CloseReason;
				XMPPErrorOccured();
			}
		}

		#endregion event handlers

		#region implementation of IRemoteViewingManager

		/// <summary>
		/// Each failed precondition check returns its status at once. Otherwise the web call below
		/// runs, and its outcome decides the value returned.
		/// </summary>
		public AuthenticationStatusCode Authenticate(string username, string password)
		{
			AuthenticationStatusCode retStatus = AuthenticationStatusCode.ErrorUnknown;

			// The checks run in this order, so with no Internet an empty username still yields
			// NoInternetConnection rather than InvalidUserName.
			if (!CCamMaint.CheckInternet())
			{
				retStatus = AuthenticationStatusCode.NoInternetConnection;
				return retStatus;
			}
			if (string.IsNullOrEmpty(username))
			{
				retStatus = AuthenticationStatusCode.InvalidUserName;
				return retStatus;
			}
			if (string.IsNullOrEmpty(password))
			{
				retStatus = AuthenticationStatusCode.InvalidPassword;
				return retStatus;
			}

			try
			{
				this.WebService_Authenticate(username, password);
				retStatus = AuthenticationStatusCode.Success;
			}
			catch
			{
				// Any exception from the web call, including network or server faults, is reported
				// as NotValidAccount.
				retStatus = AuthenticationStatusCode.NotValidAccount;
			}

			return retStatus;
		}

		/// <summary>
		/// Throws ModelException before any web call when offline or when no UserName is set. A
		/// failed call is checked for a 401 first, then for a name-resolution failure, and
		/// otherwise rethrown as a settings-load error.
		/// </summary>
		public void GetUserInfo(IUserInfo userInfo)
		{
			CheckAndThrowNoInternetConnectionError("get user info from online");
			CheckAndThrowInvalidEmailError("get user info from online");

			try
			{
				WebService_GetUserInfo(userInfo);
			}
			catch (Exception ex)
			{
				// ex as WebException is null for other exception types; each CheckAndThrow helper
				// then returns without throwing, leaving the final Throw call to wrap the error.
				CheckAndThrowUnauthorizedFailure(ex as WebException, "get user info from online");
				CheckAndThrowNameResolutionFailure(ex as WebException, "get user info from online");
				ThrowSettingsLoadError(ex, "get user info from online");
			}
		}

		public void GetSecretQuestionForUser(IUserInfo userInfo)
		{
			// This doesn't NEED internet connection or valid email, but this is the easiest way to implement verifying
			CheckAndThrowNoInternetConnectionError("get secret question for user");
			CheckAndThrowInvalidEmailError("get secret question for user");

			try
			{
				WebService_GetSecretQuestionForUser(userInfo);
			}
			catch (Exception ex)
			{
				CheckAndThrowUnauthorizedFailure(ex as WebException, "get secret question for user");
				CheckAndThrowNameResolutionFailure(ex as WebException, "get secret question for user");
				ThrowSettingsLoadError(ex, "get secret question for user");
			}
		}

		/// <summary>
		/// Same pattern as GetUserInfo, but a failure that matches no specific check becomes a
		/// settings-save error.
		/// </summary>
		public void UpdateUserInfo(IUserInfo userInfo)
		{
			CheckAndThrowNoInternetConnectionError("update user info");
			CheckAndThrowInvalidEmailError("update user info");

			try
			{
				WebService_UpdateUserInfo(userInfo);
			}
			catch (Exception ex)
			{
				CheckAndThrowUnauthorizedFailure(ex as WebException, "update user info");
				CheckAndThrowNameResolutionFailure(ex as WebException, "update user info");
				ThrowSettingsSaveError(ex, "update user info");
			}
		}

		/// <summary>
		/// The 409 Conflict check comes before name resolution, so a name already in use is
		/// reported with the account-exists message.
		/// </summary>
		public void UpdateUserName(string newUserName)
		{
			CheckAndThrowNoInternetConnectionError("update user name from online");
			CheckAndThrowInvalidEmailError("update user name from online");

			try
			{
				WebService_UpdateUserName(newUserName);
			}
			catch (Exception ex)
			{
				CheckAndThrowUnauthorizedFailure(ex as WebException, "update user name from online");
				CheckAndThrowConflictAccountError(ex as WebException, "update user name from online");
				CheckAndThrowNameResolutionFailure(ex as WebException, "update user name from online");
				ThrowSettingsSaveError(ex, "update user name from online");
			}
		}

		public void UpdateUserPassword(string newPassword)
		{
			CheckAndThrowNoInternetConnectionError("update password");
			CheckAndThrowInvalidEmailError("update password");

			try
			{
				WebService_UpdateUserPassword(newPassword);
			}
			catch (Exception ex)
			{
				CheckAndThrowUnauthorizedFailure(ex as WebException, "update password");
				CheckAndThrowNameResolutionFailure(ex as WebException, "update password");
				ThrowSettingsSaveError(ex, "update password");
			}
		}

		public void UpdateSecretQuestion(string question, string answer)
		{
			CheckAndThrowNoInternetConnectionError("update secret question");
			CheckAndThrowInvalidEmailError("update secret question");

			try
			{
				WebService_UpdateSecretQuestion(question, answer);
			}
			catch (Exception ex)
			{
				CheckAndThrowUnauthorizedFailure(ex as WebException, "update secret question");
				CheckAndThrowNameResolutionFailure(ex as WebException, "update secret question");
				ThrowSettingsSaveError(ex, "update secret question");
			}
		}

		/// <summary>
		/// Only Internet access is checked, since there is no account name yet to require.
		/// </summary>
		public void CreateUser(IUserInfo userInfo, string password)
		{
			CheckAndThrowNoInternetConnectionError("create user info");

			try
			{
				bool optInProductUpdates = false;
				bool optInNonProductAndPartnerUpdates = false;
				bool optInTermsOfServiceAndPrivacyPolicyInformation = false;

				// Opt-in ids "1", "2" and "3" set product updates, partner updates and terms and
				// privacy information. Other ids are ignored, an absent id leaves false, and a
				// repeated id keeps its last value.
				foreach (UserOptInInfo userOpt in userInfo.UserOptIns)
				{
					if (userOpt.OptInId == "1") {
						optInProductUpdates = userOpt.OptInValue;
					} else if (userOpt.OptInId == "2") {
						optInNonProductAndPartnerUpdates = userOpt.OptInValue;
					} else if (userOpt.OptInId == "3") {
						optInTermsOfServiceAndPrivacyPolicyInformation = userOpt.OptInValue;
					}
				}
				WebService_CreateUser(userInfo.UserName, password, userInfo.FirstName, userInfo.LastName, userInfo.SecretQuestion, userInfo.SecretQuestionAnswer, optInProductUpdates, optInNonProductAndPartnerUpdates, optInTermsOfServiceAndPrivacyPolicyInformation, userInfo.Culture);
			}
			catch (Exception ex)
			{
				// The whole body, including the opt-in loop, is inside the try, so any failure
				// that is neither a 409 nor a name-resolution failure, even a null userInfo, ends
				// up in the generic ModelException below.
				CheckAndThrowConflictAccountError(ex as WebException, "create user info");

				// Can't catch TypeInitializationException here, so let this one slip through and be an
				// unknown exception
				CheckAndThrowNameResolutionFailure(ex as WebException, "create user info");

				// Everything else, though generic...
				throw new ModelException("Couldn't create user info.", FirstRunWizardResources.FRW_NewAccountRemoteViewingError_Msg, ex);
			}
		}

		#endregion	
		#region helpers

		/// <summary>
		/// Throws ModelException with the Internet-problem resource as its user message when
		/// m_internetAccessChecker reports no access; returns normally otherwise.
		/// </summary>
		private void CheckAndThrowNoInternetConnectionError(string description)
		{
			if (!m_internetAccessChecker.CheckInternet())
			{
				string innerMessage = FirstRunWizardResources.FRW_InternetProblem_Msg;
				throw new ModelException(string.Format("Couldn't {0} - no Internet connection", description), innerMessage);
			}
		}

		/// <summary>
		/// Only tests that UserName is non-empty; its format is not examined.
		/// </summary>
		private void CheckAndThrowInvalidEmailError(string description)
		{
			if (string.IsNullOrEmpty(this.UserName))
			{
				string innerMessage = FirstRunWizardResources.FRW_InvalidEmailAccount_Title;
				throw new ModelException(string.Format("Couldn't {0} - no user account", description), innerMessage);
			}
		}

		/// <summary>Private helper function to expose a detailed error for when we can't talk to the backend because of a name resolution failure</summary>
		private void CheckAndThrowNameResolutionFailure(WebException wex, string description, string userMessage = null)
		{
			// A null wex, as produced by casting a non-web exception with as, makes this do
			// nothing. A non-null userMessage replaces the default connect-test text.
			if (wex != null)
			{
				if (wex.Status == WebExceptionStatus.NameResolutionFailure)
				{
					Exception cause = wex;
					string innerMessage = userMessage ?? Properties.Resources.ResponseType_ServiceResponseConnectTestFail_Description;
					throw new ModelException("Couldn't " + description, innerMessage, cause);
				}
			}
		}

		/// <summary>
		/// Looks only at an HTTP 409 on the response, without first checking wex.Status. A
		/// WebException that carries no HttpWebResponse passes through.
		/// </summary>
		private void CheckAndThrowConflictAccountError(WebException wex, string description)
		{
			if (wex != null)
			{
				HttpWebResponse hresponse = wex.Response as HttpWebResponse;
				if ((hresponse != null) && (hresponse.StatusCode == HttpStatusCode.Conflict))
				{
					throw new ModelException(string.Format("Couldn't {0} - account already exists!", description), Properties.Resources.ResponseType_ServiceResponseAlreadyExists_Description);
				}
			}
		}

		/// <summary>
		/// Throws only for a protocol error whose HTTP response is 401, keeping the WebException as
		/// the inner exception.
		/// </summary>
		private void CheckAndThrowUnauthorizedFailure(WebException wex, string description)
		{
			if (wex != null)
			{
				if (wex.Status == WebExceptionStatus.ProtocolError)
				{
					HttpWebResponse hresponse = wex.Response as HttpWebResponse;
					if ((hresponse != null) && (hresponse.StatusCode == HttpStatusCode.Unauthorized))
					{
						throw new ModelException("Couldn't " + description, Properties.Resources.AccountCredentialsChanged, wex);
					}
				}
			}
		}

		/// <summary>
		/// Never returns normally: after the 401 check it always throws. A catch block that ends
		/// with this call therefore rethrows instead of swallowing the error. The repeated 401
		/// check gives callers that skipped it the credentials-changed message.
		/// </summary>
		private void ThrowSettingsSaveError(Exception ex, string description)
		{
			CheckAndThrowUnauthorizedFailure(ex as WebException, description);
			throw new ModelException("Couldn't " + description, Properties.Resources.Settings_Error_Save, ex);
		}

		private void ThrowSettingsLoadError(Exception ex, string description)
		{
			CheckAndThrowUnauthorizedFailure(ex as WebException, description);
			throw new ModelException("Couldn't " + description, Properties.Resources.Settings_Error_Load, ex);
		}

		private void ThrowEmailAlertsError(Exception ex, string description)
		{
			CheckAndThrowUnauthorizedFailure(ex as WebException, description);
			throw new ModelException("Couldn't " + description, Properties.Resources.EmailAlerts_ErrorNoInternet, ex);
		}
		#endregion

		public void GetAlertState(IAlertSiteState alertSiteState)
		{
			// Make sure we have internet connection and valid e-mail before we try to get schedules
			if (!CCamMaint.CheckInternet())
			{
				throw new ModelException("Couldn't get e-mail alerts settings - no Internet connection", Properties.Resources.EmailAlerts_ErrorNoInternet);
			}

			if (string.IsNullOrEmpty(this.UserName))
			{
				throw new ModelException("Couldn't get e-mail alerts settings - no user account", Properties.Resources.EmailAlerts_ErrorNoAccount);
			}

			try
			{
				WebService_GetAlerts(alertSiteState);
			}
			catch (Exception ex)
			{
				// Any failure other than a 401 is reported with the no-Internet alerts message,
				// whatever its underlying cause.
				ThrowEmailAlertsError(ex, "get e-mail alerts settings from online");
			}
		}

		/// <summary>
		/// Failures are not thrown: only ex.Message is logged, without the stack trace, and false
		/// is returned.
		/// </summary>
		public bool PostAlertState(IAlertSiteState alertSiteState)
		{
			bool retVal = true;	// Success, unless we fail.

			try
			{
				// Create a string with all the alerts settings, and POST it to the server
				WebService_PostAlerts(alertSiteState);
			}
			catch (Exception ex)
			{
				retVal = false; // We will save to settings.
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "PostAlertState exception: {0}", ex.Message));
			}

			return retVal;
		}

		public bool PostAlertsEnabledState(IAlertSiteState alertSiteState, bool alertEnabled)
		{
			bool retVal = true;	// Success, unless we fail.

			try
			{
				WebService_PostAlertsEnabled(alertSiteState, alertEnabled);
			}
			catch (Exception ex)
			{
				// Log this error.
				retVal = false; // We will save to settings.
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "PostAlertsEnabledState exception: {0}", ex.Message));
			}

			return retVal;
		}

		/// <summary>
		/// No Internet or account check and no exception translation: any error from
		/// WebService_PostMail reaches the caller unchanged.
		/// </summary>
		public void PostMail(string emailAddress, bool mobile)
		{
			WebService_PostMail(emailAddress, mobile);
		}

		public void GetSchedules(ScheduleCollection schedules)
		{
			// Make sure we have internet connection and valid e-mail before we try to get schedules
			if (!CCamMaint.CheckInternet())
			{
				throw new ModelException("Couldn't get schedule settings - no Internet connection", Properties.Resources.EmailAlerts_ErrorNoInternet);
			}

			if (string.IsNullOrEmpty(this.UserName))
			{
				throw new ModelException("Couldn't get schedule settings - no user account", Properties.Resources.EmailAlerts_ErrorNoAccount);
			}

			try
			{
				WebService_GetSchedules(schedules);
			}
			catch (Exception ex)
			{
				ThrowEmailAlertsError(ex, "get schedule settings from online");
			}
		}

		/// <summary>
		/// Same checks and error mapping as GetSchedules, for the single schedule named by id.
		/// </summary>
		public void GetSchedule(string id, ScheduleInfo schedule)
		{
			// Make sure we have internet connection and valid e-mail before we try to get schedules
			if (!m_internetAccessChecker.CheckInternet())
			{
				throw new ModelException("Couldn't get schedule settings - no Internet connection", Properties.Resources.EmailAlerts_ErrorNoInternet);
			}

			if (string.IsNullOrEmpty(this.UserName))
			{
				throw new ModelException("Couldn't get schedule settings - no user account", Properties.Resources.EmailAlerts_ErrorNoAccount);
			}

			try
			{
				WebService_GetSchedule(id, schedule);
			}
			catch (Exception ex)
			{
				ThrowEmailAlertsError(ex, "get schedule settings from online");
			}
		}

		/// <summary>
		/// Compares the header value case-sensitively against six known codes. Null, empty or any
		/// other text gives ErrorUnknown, e.g. "OverlappingSpans" maps to OverlappingSpans but
		/// "overlappingspans" to ErrorUnknown.
		/// </summary>
		private ScheduleStatusCode GetStatusCodeFromErrorString(string strError)
		{
			ScheduleStatusCode statusCode = ScheduleStatusCode.ErrorUnknown;
			if (!string.IsNullOrEmpty(strError))
			{
				// We unfortunately have to parse the error from the Error Code string that the Web Service Gave Us..
				if (strError == "EmptyScheduleName")
				{
					statusCode = ScheduleStatusCode.EmptyScheduleName;
				}
				else if (strError == "ScheduleNameTooLong")
				{
					statusCode = ScheduleStatusCode.ScheduleNameTooLong;
				}
				else if (strError == "NoScheduleSpans")
				{
					statusCode = ScheduleStatusCode.NoScheduleSpans;
				}
				else if (strError == "DuplicateScheduleName")
				{
					statusCode = ScheduleStatusCode.DuplicateScheduleName;
				}
				else if (strError == "InvalidSpanRange")
				{
					statusCode = ScheduleStatusCode.InvalidSpanRange;
				}
				else if (strError == "OverlappingSpans")
				{
					statusCode = ScheduleStatusCode.OverlappingSpans;
				}
			}
			return statusCode;
		}

		/// <summary>
		/// Returns Success unless the call throws. For a WebException the status comes from the
		/// response: 400 reads X-Error-Code through GetStatusCodeFromErrorString, 401 gives
		/// InvalidCurrentPassword, anything else ErrorUnknown. Every WebException also sets
		/// LoginStatus to NotLoggedIn, while other exceptions are only logged and return
		/// ErrorUnknown.
		/// </summary>
		public ScheduleStatusCode PostSchedule(ScheduleInfo schedule)
		{
			ScheduleStatusCode retStatus = ScheduleStatusCode.Success;
			try
			{
				WebService_PostSchedule(schedule);
			}
			catch (WebException webEx)
			{
				retStatus = ScheduleStatusCode.ErrorUnknown;
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "{0}: WebException when crating schedule: {1}", 
					MethodBase.GetCurrentMethod().Name,
					webEx));

				if (webEx.Status == WebExceptionStatus.ProtocolError)
				{
					HttpWebResponse hresponse = webEx.Response as HttpWebResponse;
					if (hresponse != null)
					{
						if (hresponse.StatusCode == HttpStatusCode.BadRequest)
						{
							string strError = hresponse.Headers["X-Error-Code"];
							retStatus = GetStatusCodeFromErrorString(strError);
						}
						else if (hresponse.StatusCode == HttpStatusCode.Unauthorized)
						{
							retStatus = ScheduleStatusCode.InvalidCurrentPassword;
						}
					}
				}
				this.LoginStatus = SyriRen.Werks.XMPP.LoginStatus.NotLoggedIn;
			}
			catch (Exception ex)
			{
				retStatus = ScheduleStatusCode.ErrorUnknown;
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "PostSchedule exception: {0}", ex.Message));
			}
			return retStatus;
		}

		/// <summary>
		/// Uses the same status mapping as PostSchedule, including setting NotLoggedIn on any
		/// WebException.
		/// </summary>
		public ScheduleStatusCode UpdateSchedule(ScheduleInfo schedule)
		{
			ScheduleStatusCode retStatus = ScheduleStatusCode.Success;
			try
			{
				WebService_UpdateSchedule(schedule);
			}
			catch (WebException webEx)
			{
				retStatus = ScheduleStatusCode.ErrorUnknown;
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "{0}: WebException when crating schedule: {1}", 
					MethodBase.GetCurrentMethod().Name,
					webEx));

				if (webEx.Status == WebExceptionStatus.ProtocolError)
				{
					HttpWebResponse hresponse = webEx.Response as HttpWebResponse;
					if (hresponse != null)
					{
						if (hresponse.StatusCode == HttpStatusCode.BadRequest)
						{
							string strError = hresponse.Headers["X-Error-Code"];
							retStatus = GetStatusCodeFromErrorString(strError);
						}
						else if (hresponse.StatusCode == HttpStatusCode.Unauthorized)
						{
							retStatus = ScheduleStatusCode.InvalidCurrentPassword;
						}
					}
				}
				this.LoginStatus = SyriRen.Werks.XMPP.LoginStatus.NotLoggedIn;
			}
			catch (Exception ex)
			{
				retStatus = ScheduleStatusCode.ErrorUnknown;
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "UpdateSchedule exception: {0}", ex.Message));
			}
			return retStatus;
		}

		/// <summary>
		/// Reports only success or failure; HTTP details of a failure reach the log only through
		/// ex.Message.
		/// </summary>
		public bool DeleteSchedule(ScheduleInfo schedule)
		{
			bool retVal = true;	// Success, unless we fail.

			try
			{
				WebService_DeleteSchedule(schedule);
			}
			catch (Exception ex)
			{
				retVal = false; // We will save to settings.
				G.WerksEventLog.Write(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "DeleteSchedule exception: {0}", ex.Message));
			}

			return retVal;
		}

		/// <summary>
		/// Site status reuses the e-mail alerts messages for its offline, no-account and failure
		/// cases.
		/// </summary>
		public void GetSiteStatus(SiteStatus siteStatus)
		{
			// Make sure we have internet connection and valid e-mail before we try to get status
			if (!m_internetAccessChecker.CheckInternet())
			{
				throw new ModelException("Couldn't get e-mail alerts settings - no Internet connection", Properties.Resources.EmailAlerts_ErrorNoInternet);
			}

			if (string.IsNullOrEmpty(this.UserName))
			{
				throw new ModelException("Couldn't get e-mail alerts settings - no user account", Properties.Resources.EmailAlerts_ErrorNoAccount);
			}

			try
			{
				WebService_GetSiteStatus(siteStatus);
			}
			catch (Exception ex)
			{
				ThrowEmailAlertsError(ex, "get e-mail alerts settings from online");
			}
		}

		/// <summary>
		/// Needs no UserName. Any failure of the web call, a 401 included, is wrapped with the
		/// connect-test message, and runTestMode is passed through unchanged.
		/// </summary>
		public void GetClientMessage(ClientMessageInfo clientMessageInfo, bool runTestMode = false)
		{
			// Make sure we have internet connection before we try to get client message
			if (!CCamMaint.CheckInternet())
			{
				throw new ModelException("Couldn't get client message - no Internet connection", Properties.Resources.EmailAlerts_ErrorNoInternet);
			}

			try
			{
				WebService_GetClientMessage(clientMessageInfo, runTestMode);
			}
			catch (Exception ex)
			{
				throw new ModelException("Couldn't get client message from online", Properties.Resources.ResponseType_ServiceResponseConnectTestFail_Description, ex);
			}
		}

		/// <summary>
		/// Skips the web call when there is no account or the manager is disabled, returning a new
		/// empty dictionary rather than null; otherwise the web service's result is returned as is.
		/// </summary>
		public Dictionary<string, NameValueCollection> GetCamerasBySite()
		{
			// If there is no UserAccount or we are disabled, then there are no cameras.
			if ( (String.IsNullOrEmpty(this.UserName)) || (!this.Enabled) )
			{
				return new Dictionary<string, NameValueCollection>();
			}

			// Return the cameras in the collection...
			return WebService_GetCamerasBySite();
		}
	}

	#endregion class RemoteViewingManager
}
