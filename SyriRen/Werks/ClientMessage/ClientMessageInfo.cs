/*
 * Holds one client message as a bindable object: an ID, title, text, URL, culture, severity
 * string, a CanIgnore flag and a RecheckAfter number. Each property setter stores a new value and
 * raises a change notification through the base class's RaisePropertyChangedEvent, passing the
 * property's name. When the value is unchanged, the setter does nothing.
 */
using System;

namespace SyriRen.Werks.ClientMessage
{
  public class ClientMessageInfo : Utilities.ObservableObjectErrorInfo
  {
    private Guid _id;
    private string _title;
    private string _text;
    private string _url;
    private string _culture;
    private string _severity;
    private bool _canIgnore;
    private int _recheckAfter;

    public ClientMessageInfo()
        : base()
    {
    }

    /// <summary>
    /// Assigns the backing fields directly, so building a message this way raises no change
    /// notifications.
    /// </summary>
    public ClientMessageInfo(Guid id, string title, string text, string url, string culture, string severity, bool canIgnore, int recheckAfter)
    {
      this._id = id;
      this._title = title;
      this._text = text;
      this._url = url;
      this._culture = culture;
      this._severity = severity;
      this._canIgnore = canIgnore;
      this._recheckAfter = recheckAfter;
    }

    public Guid ID
    {
      get { return this._id; }
      set
      {
        // Comparing first means reassigning the same value raises no event, so listeners see one
        // notification per actual change.
        if (this._id != value)
        {
          this._id = value;
          RaisePropertyChangedEvent("ID");
        }
      }

    }

    public string Title
    {
      get { return this._title; }
      set
      {
        // String != compares by content, so an equal string from another instance raises no event,
        // while null and an empty string count as different.
        if (this._title != value)
        {
          this._title = value;
          RaisePropertyChangedEvent("Title");
        }
      }
    }

    public string Text
    {
      get { return this._text; }
      set
      {
        if (this._text != value)
        {
          this._text = value;
          RaisePropertyChangedEvent("Text");
        }
      }
    }

    public string URL
    {
      get { return this._url; }
      set
      {
        if (this._url != value)
        {
          this._url = value;
          RaisePropertyChangedEvent("URL");
        }
      }
    }

    public string Culture
    {
      get { return this._culture; }
      set
      {
        if (this._culture != value)
        {
          this._culture = value;
          RaisePropertyChangedEvent("Culture");
        }
      }
    }

    public string Severity
    {
      get { return this._severity; }
      set
      {
        if (this._severity != value)
        {
          this._severity = value;
          RaisePropertyChangedEvent("Severity");
        }
      }
    }

    public bool CanIgnore
    {
      get { return this._canIgnore; }
      set
      {
        if (this._canIgnore != value)
        {
          this._canIgnore = value;
          RaisePropertyChangedEvent("CanIgnore");
        }
      }
    }

    public int RecheckAfter
    {
      get { return this._recheckAfter; }
      set
      {
        if (this._recheckAfter != value)
        {
          this._recheckAfter = value;
          RaisePropertyChangedEvent("RecheckAfter");
        }
      }
    }
  }
}
