using System;
using System.Globalization;
using System.Threading;
using System.Web.Services.Protocols;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography;
using System.Diagnostics;
using SyriRen.Werks.RemoteServices.com.selnevik.services_3.WerksService;
using SyriRen.Logging;

namespace SyriRen.Evrotec.RemoteServices
{
  public class RemoteAdapterWS : IDisposable
  {
    #region Events
    public event DisposedEventHandler Disposed;
    public event CreateAccountEventHandler CreateAccountEvent;
    public event ExceptionEventHandler ExceptionEvent;        
    #endregion

    #region Fields
    private readonly string iv64 = System.Configuration.ConfigurationManager.AppSettings["ticketIV64"];
    private readonly string key64 = System.Configuration.ConfigurationManager.AppSettings["ticketKey64"];
    private object _lockObj = new object();
    private const int MAX_INTERVAL = 15000;
    
    private string _wsUrl;
    private string _username;
    private string _password;
    private Guid _siteGuid;
    private WerksService30 _service;
    private Timer _timer;
    private int _major;
    private int _minor;
    private int _build;
    private int _revision;

    private ILog _evrotecLog;
    private string _ticket;
    private string _firstName;
    private string _lastName;
    private string _secretQuestion;
    private string _secretAnswer;
    private string _purchased;
    private bool _accept;
    private bool _contact;
    bool _bDisposed;
    bool _bDisposing;
    #endregion

    #region Constructor / Destructor
    public RemoteAdapterWS(string username, string password, Guid siteGuid, int major, int minor, int build, int revision, string exePath)
    {
      // open the event log
      _evrotecLog = Logs.OpenNamedLog("Commander Event Log");
      if (_evrotecLog != null)
      {
        _evrotecLog.Write("RemoteViewing",
          string.Format(CultureInfo.InvariantCulture, "Constructed RemoteAdapterWS, username: {0}", username));
      }

      // certificate validation callback: accept only certificates without policy errors
      System.Net.ServicePointManager.ServerCertificateValidationCallback = delegate(
          object sender,
          System.Security.Cryptography.X509Certificates.X509Certificate certificate,
          System.Security.Cryptography.X509Certificates.X509Chain chain,
          System.Net.Security.SslPolicyErrors sslPolicyErrors)
      {
        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
      };

      // create the web service
      _service = new WerksService30();
      _wsUrl = System.Configuration.ConfigurationManager.AppSettings["wsUrl"];
      if (_wsUrl == null)
      {
        System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(exePath);
        if (config != null)
        {
          _wsUrl = config.AppSettings.Settings["wsUrl"].Value;
        }
      }
      _service.Url = _wsUrl;

      _username = username;
      _password = password;
      _siteGuid = siteGuid;

      _major = major;
      _minor = minor;
      _build = build;
      _revision = revision;

      _service.RequestAuthTicketCompleted += new RequestAuthTicketCompletedEventHandler(_service_RequestAuthTicketCompleted);
      _service.CreateUserAccountCompleted += new CreateUserAccountCompletedEventHandler(_service_CreateUserAccountCompleted);
      _service.CheckAccountAvailabilityCompleted += new CheckAccountAvailabilityCompletedEventHandler(_service_CheckAccountAvailabilityCompleted);
      _service.CheckAccountValidityCompleted += new CheckAccountValidityCompletedEventHandler(_service_CheckAccountValidityCompleted);
      _service.Disposed += new EventHandler(_service_Disposed);
    }

    void _service_CheckAccountValidityCompleted(object sender, CheckAccountValidityCompletedEventArgs e)
    {
      try
      {
        // all you get is E R R O R S
        CreateAccountEventArgs newE = new CreateAccountEventArgs(
          e.Error,
          e.Cancelled,
          e.Error == null && !e.Cancelled ? e.Result : AccountResponse.Success,
          CreateAccountEventArgs.EventTypes.AccountValidity);
        if (e.Cancelled == true && _evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Warning, "RemoteViewing",
          string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: Check Account Validity completed but was cancelled."));
        }
        else if ((e.Error != null) && _evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: Unexpected exception with Check Account Validity: {0}", e.Error));
        }

        // send RemoteAdapterControl an Error event
        if (CreateAccountEvent != null)
        {
          CreateAccountEvent(this, newE);
        }
        else if (_evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: CreateAccountEvent delegate unexpectedly is null in _service_CheckAccountValidityCompleted"));
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: CreateAccountEventArgs received Result: {0}, EventType: {1}, Canceled: {2}, Error: {3}",
            newE.Result, newE.EventType, newE.Canceled, newE.Error));
        }
      }
      catch (Exception ex)
      {
        if (_evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: _service_CheckAccountValidityCompleted unexpected exception: {0}", ex));
        }

        if (ExceptionEvent != null)
        {
          ExceptionEvent(this, null);
        }
      }
    }

    void _service_Disposed(object sender, EventArgs e)
    {
      if (_evrotecLog != null)
      {
        _evrotecLog.Write(LogLevel.Debug, "RemoteViewing",
          string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: Service disposed"));
      }

      if (Disposed != null)
      {
        Disposed(sender, e);
      }
    }

    void _service_CheckAccountAvailabilityCompleted(object sender, CheckAccountAvailabilityCompletedEventArgs e)
    {
      try
      {
        // all you get is E R R O R S
        CreateAccountEventArgs newE = new CreateAccountEventArgs(
          e.Error,
          e.Cancelled,
          e.Error == null && !e.Cancelled ? e.Result : AccountResponse.Success,
          CreateAccountEventArgs.EventTypes.AccountAvailability);
        if (e.Cancelled == true && _evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Warning, "RemoteViewing",
          string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: Check Account Availability completed but was cancelled."));
        }
        else if ((e.Error != null) && _evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: Unexpected exception with Check Account Availability: {0}", e.Error));
        }

        // send RemoteAdapterControl an Error event
        if (CreateAccountEvent != null)
        {
          CreateAccountEvent(this, newE);
        }
        else if (_evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: CreateAccountEvent delegate unexpectedly is null in _service_CheckAccountAvailabilityCompleted"));
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: CreateAccountEventArgs received Result: {0}, EventType: {1}, Canceled: {2}, Error: {3}",
            newE.Result, newE.EventType, newE.Canceled, newE.Error));
        }
      }
      catch (Exception ex)
      {
        if (_evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: _service_CheckAccountAvailabilityCompleted unexpected exception: {0}", ex));
        }

        if (ExceptionEvent != null)
        {
          ExceptionEvent(this, null);
        }
      }
    }

    private void _service_CreateUserAccountCompleted(object sender, CreateUserAccountCompletedEventArgs e)
    {
      try
      {
        // all you get is E R R O R S
        CreateAccountEventArgs newE = new CreateAccountEventArgs(
          e.Error,
          e.Cancelled,
          e.Error == null && !e.Cancelled ? e.Result : AccountResponse.Success,
          CreateAccountEventArgs.EventTypes.AccountCreation);
        if (e.Cancelled == true)
        {
          // must be a user cancel... handled in RemoteAdapterControl
          if (_evrotecLog != null)
          {
            _evrotecLog.Write(LogLevel.Warning, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: Create User Account completed but was cancelled."));
          }
        }
        else if ((e.Error != null) && _evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: Unexpected exception with Create User Account: {0}", e.Error));
        }

        // send RemoteAdapterControl an Error event
        if (CreateAccountEvent != null)
        {
          CreateAccountEvent(this, newE);
        }
        else if (_evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: CreateAccountEvent delegate unexpectedly is null in _service_CreateUserAccountCompleted"));
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: CreateAccountEventArgs received Result: {0}, EventType: {1}, Canceled: {2}, Error: {3}",
            newE.Result, newE.EventType, newE.Canceled, newE.Error));
        }
      }
      catch (Exception ex)
      {
        if (_evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: _service_CreateUserAccountCompleted unexpected exception: {0}", ex));
        }

        if (ExceptionEvent != null)
        {
          ExceptionEvent(this, null);
        }
      }
    }
    private void _service_RequestAuthTicketCompleted(object sender, RequestAuthTicketCompletedEventArgs e)
    {
      try
      {
        // all you get is E R R O R S
        CreateAccountEventArgs newE = new CreateAccountEventArgs(
          e.Error,
          e.Cancelled,
          AccountResponse.Success,
          CreateAccountEventArgs.EventTypes.AuthTicket);
        if (e.Cancelled == true)
        {
          // must be a user cancel... handled in RemoteAdapterControl
          if (_evrotecLog != null)
          {
            _evrotecLog.Write(LogLevel.Warning, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: Request Auth Ticket completed but was cancelled."));
          }
        }
        else if (e.Error != null)
        {
          if (_evrotecLog != null)
          {
            _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
              string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: Unexpected exception with Request Auth Ticket: {0}", e.Error));
          }
        }
        else
        {
          _ticket = e.Result;
          if (string.IsNullOrEmpty(_ticket))
          {
            // this should never happen
            newE.Result = AccountResponse.MissingOrInvalidTicket;
          }
        }

        // send RemoteAdapterControl an Error event
        if (CreateAccountEvent != null)
        {
          CreateAccountEvent(this, newE);
        }
        else if (_evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: CreateAccountEvent delegate unexpectedly is null in _service_RequestAuthTicketCompleted"));
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: CreateAccountEventArgs received Result: {0}, EventType: {1}, Canceled: {2}, Error: {3}",
            newE.Result, newE.EventType, newE.Canceled, newE.Error));
        }
      }
      catch (Exception ex)
      {
        if (_evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: _service_RequestAuthTicketCompleted unexpected exception: {0}", ex));
        }

        if (ExceptionEvent != null)
        {
          ExceptionEvent(this, null);
        }
      }
    }

    #region Public Properties

    public bool IsDisposing
    {
      get { return _bDisposing; }
    }

    public bool IsDisposed
    {
      get { return _bDisposed; }
    }

    #endregion

    // finalizer
    ~RemoteAdapterWS()
    {
      Dispose();
    }


    private ResponseType GetErrorResponseCode(Exception e)
    {
      ResponseType responseType = ResponseType.ServiceResponseCommError;
      if (e is System.Net.WebException)
      {
        switch ((e as System.Net.WebException).Status)
        {
          case System.Net.WebExceptionStatus.ConnectFailure:
          case System.Net.WebExceptionStatus.ReceiveFailure:
          case System.Net.WebExceptionStatus.SendFailure:
          case System.Net.WebExceptionStatus.PipelineFailure:
          case System.Net.WebExceptionStatus.ProtocolError:
          case System.Net.WebExceptionStatus.ConnectionClosed:
          case System.Net.WebExceptionStatus.ServerProtocolViolation:
          case System.Net.WebExceptionStatus.Timeout:
          case System.Net.WebExceptionStatus.UnknownError:
            responseType = ResponseType.ServiceResponseServiceUnreachable;
            break;
          case System.Net.WebExceptionStatus.NameResolutionFailure:
          case System.Net.WebExceptionStatus.CacheEntryNotFound:
            responseType = ResponseType.ServiceResponseServiceNotFound;
            break;
          case System.Net.WebExceptionStatus.ProxyNameResolutionFailure:
          case System.Net.WebExceptionStatus.RequestProhibitedByCachePolicy:
          case System.Net.WebExceptionStatus.RequestProhibitedByProxy:
            responseType = ResponseType.ServiceResponseProxyReject;
            break;
          case System.Net.WebExceptionStatus.TrustFailure:
          case System.Net.WebExceptionStatus.SecureChannelFailure:
            responseType = ResponseType.ServiceResponseSecureConnectionFailure;
            break;
          default:
            break;
        }
      }
      else if (e is SoapException)
      {
        if (SoapException.IsClientFaultCode((e as SoapException).Code))
        {
          responseType = ResponseType.ServiceResponseCommunicationClientError;
        }
        else if (SoapException.IsMustUnderstandFaultCode((e as SoapException).Code))
        {
          responseType = ResponseType.ServiceResponseCommunicationNotUnderstood;
        }
        else if (SoapException.IsServerFaultCode((e as SoapException).Code))
        {
          responseType = ResponseType.ServiceResponseCommunicationServerError;
        }
        else if (SoapException.IsVersionMismatchFaultCode((e as SoapException).Code))
        {
          responseType = ResponseType.ServiceResponseCommunicationVersionMismatch;
        }
      }
      return responseType;
    }

    /// <summary>
    /// Debugging hook for thread tracing
    /// </summary>
    /// <param name="func"></param>
    protected void LogThreadMessage(string func)
    {
    }
    #endregion

    #region Public methods
    // login and create account methods

    #region Login Methods

    //    Before a user can create a new Evrotec account on a particular site or subscribe to an existing 
    //    account on the site, the client has to establish a logical session with the service 
    //    and request a ticket from the Evrotec API.This ticket will throughout the user's session to 
    //    use the various capabilities of the Evrotec API.To request a ticket, the client makes use of the 
    //    Request auth ticket function

  
    //    An account validity test can be used to determine whether an e-mail address is already in use with a user
    //    account in the Evrotec service, as long as the account is marked as "active" and "accepted". 
    //    Because the addresses are checked in lower case, we recommend that applications enforce to use lower 
    //    case characters for e-mail addresses.A Product validity test can be used to determine whether a product
    //    key is already in use with a product registration in the Evrotec service and whether it is linked to licensing 
    //    information as well.
    public void CheckAccountValidity(string username, string password)
    {
      LogThreadMessage("CheckAccountValidity");
      _service.CheckAccountValidityAsync(_ticket, username, password, Guid.NewGuid());
    }

    /// <summary>
    /// Before a user can create a new Evrotec account on a particular site or subscribe to an existing 
    /// account on the site, the client has to establish a logical session with the service 
    /// and request a ticket from the Evrotec API.  This ticket will throughout the user's session to 
    /// use the various capabilities of the Evrotec API.To request a ticket, the client makes use of the 
    /// Request auth ticket function
    /// /// 
    /// In the request message, an nOnce element should be included. The nOnce is some random value 
    /// the client includes with the request which can be used to associate the response with the 
    /// request preventing the service from serving cached data. 
    /// The application keys present in the ticket need to match the ones the service knows for the 
    /// submitting application.
    /// </summary>
    public void GetAuthorizationTicket()
    {
      LogThreadMessage("GetAuthorizationTicket");

      // ticket is object optimized for easy processing by service, not as EvrotecLogon input
      Ticket ticket;
      ticket = new Ticket();

      // Use the Random class to generate a value for nonce 
      Random random = new Random();
      ticket.nOnce = random.Next();

      // it is suggested that clients validate the clock, then use same time for every subsequent submit ticket requests
      ticket.utcCreated = DateTime.UtcNow;

      // although ticket contains proper info, needs to be of type string for web service
      _ticket = SerializeTicket(ticket);

      // you do not need siteId because ticket provides it
      _service.RequestAuthTicketAsync(_ticket, Guid.NewGuid());
    }


    #region CheckAccountAvailability

    /// <summary>
    /// Before a user can subscribe to an existing account on a site, we have to enter the e-mail address 
    /// and verify that the account actually exists in the Evrotec service. This step will also allow us to 
    /// obtain licensing information about that account on the site, which will be important as well.
    /// </summary>
    public void CheckAccountAvailability(string username)
    {
       LogThreadMessage("CheckAccountAvailability");

      _service.CheckAccountAvailabilityAsync(_ticket, username, Guid.NewGuid());
      }

    #endregion

    #region CreateUserAccount

    /// <summary>
    /// The second step for a new user on a site is to create an account once an existing account 
    /// has not been found.
    /// This creates a new account for the the first user on a site who is not associated with an 
    /// account, and who has not yet associated a product(site) license.
    /// </summary>
    /// <param name="firstName"></param>
    /// <param name="lastName"></param>
    /// <param name="username"></param>
    /// <param name="password"></param>
    /// <param name="secretQuestion"></param>
    /// <param name="secretAnswer"></param>
    /// <param name="accept"></param>
    /// <param name="contact"></param>
    /// <param name="purchased"></param>
    public void CreateUserAccount(string firstName, string lastName, 
      string username, string password, string secretQuestion, string secretAnswer, 
      bool accept, bool contact, string purchased)
    {
      LogThreadMessage("CreateUserAccount");

      // save parameters for use in event when service is complete
      _firstName = firstName;
      _lastName = lastName;
      _username = username;
      _password = password;
      _secretQuestion = secretQuestion;
      _secretAnswer = secretAnswer;
      _accept = accept;
      _contact = contact;
      _purchased = purchased;

      _service.CreateUserAccountAsync(
        _ticket,
        _firstName,
        _lastName,
        _username,
        _password,
        _secretQuestion,
        _secretAnswer,
        _accept,
        _contact,
        _purchased);
    }
    #endregion

#endregion

    #region Cleanup / Destructor


    protected void EndConnection()
    {
      LogThreadMessage("EndConnection");

      if (_evrotecLog != null)
      {
        _evrotecLog.Write("RemoteViewing",
          string.Format(CultureInfo.InvariantCulture, "Remote viewing:  Ending connection"));
      }

      // end the connection status timer
      if (_timer != null)
      {
        _timer.Dispose();
      }
      _timer = null;
    }

    public void Dispose()
    {
      _bDisposing = true;
      if (_timer != null)
      {
        _timer.Dispose();
      }
      _timer = null;

      EndConnection();

      // it's really done here...
      _evrotecLog = null;
    }
    #endregion
    #endregion

    #region Utility methods
    public delegate void DisposedEventHandler(object sender, EventArgs e);
    public delegate void ConnectionTestEventHandler(object sender, ConnectionTestEventArgs e);
    public delegate void CreateAccountEventHandler(object sender, CreateAccountEventArgs e);
    public delegate void ExceptionEventHandler(object sender, EventArgs e);


    #endregion


    #region Static messageQueue convert methods

    /// <summary>
    /// Deserialize ticket and decode ~so we can get the nOnce and created from it for authentiicist checking
    /// DO NOT USE; for debugging only
    /// </summary>
    /// <param name="ticketString"></param>
    /// <returns>Ticket</returns>
    public Ticket DeserializeTicket(string ticketString)
    {
      byte[] encodedData = null;
      Ticket ticket = new Ticket();

      try
      {
        // Decode the string using the same key the evrotec web service uses
        encodedData = Convert.FromBase64String(ticketString);

        // Decrypt the data back into a byte array with Rinjadel implementation of AES
        XmlSerializer serializer = new XmlSerializer(typeof(Ticket));
        RijndaelManaged cypher = new RijndaelManaged();

        using (MemoryStream byteStream = new MemoryStream(encodedData))
        {
          using (CryptoStream cryptStream = new CryptoStream(byteStream,
            cypher.CreateDecryptor(Convert.FromBase64String(key64), Convert.FromBase64String(iv64)), CryptoStreamMode.Read))
          {
            ticket = (Ticket)serializer.Deserialize(cryptStream);
          }
        }

      }
      catch (Exception ex)
      {
        if (_evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing", 
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: DeserializeTicket unexpected exception: {0}", ex));
        }
      }

      return ticket;
    }

    public string SerializeTicket(Ticket t)
    {
      // Serialize and encrypt the ticket, then Base64 encode it for the web service

      byte[] encodedData = null;

      try
      {
        // Encrypt the data with Rinjadel implementation of AES
        RijndaelManaged cypher = new RijndaelManaged();

        using (MemoryStream byteStream = new MemoryStream())
        {
          using (CryptoStream cryptStream = new CryptoStream(byteStream,
            cypher.CreateEncryptor(Convert.FromBase64String(key64), Convert.FromBase64String(iv64)), CryptoStreamMode.Write))
          {
            // serializer writes to cryptStream which encrypts it and backs it up in byteStream
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Ticket));
            xmlSerializer.Serialize(cryptStream, t);

            // Do this to complete the encryption process.
            cryptStream.FlushFinalBlock();

            // get the encrypted byte array
            encodedData = byteStream.ToArray();
          }
        }

      }
      catch (Exception ex)
      {
        if (_evrotecLog != null)
        {
          _evrotecLog.Write(LogLevel.Error, "RemoteViewing",
            string.Format(CultureInfo.InvariantCulture, "RemoteAdapterWS: SerializeTicket unexpected exception: {0}", ex));
        }
      }

      // Base64 coded ticket string
      if (encodedData == null)
      {
        return null;
      }

      return Convert.ToBase64String(encodedData);
    }

    #endregion

  }
}
