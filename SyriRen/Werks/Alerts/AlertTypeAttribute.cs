/*
 * Links extended alert parameters to value classes and holds the settings for each alert type. A
 * member of AlertTypeExtendedParameterName can carry an
 * AlertTypeExtendedParameterValueClassAttribute that names a subclass of
 * AlertTypeExtendedParameterValue. AlertTypeAttributeHelpers reads that attribute by reflection
 * and builds an instance of the class from a string. Values therefore travel as strings:
 * AlertTypeSettings.Clone copies each extended parameter by writing it out with GetValueAsString
 * and rebuilding it through the helper. GetExtendedParameterValue reads a stored value back as a
 * typed value.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace SyriRen.Werks.Alerts
{
   /// <summary>
   /// Marker attribute with no data; only its presence carries meaning.
   /// </summary>
   public class AlertTypeIsPerCameraAttribute : Attribute
	{
		public AlertTypeIsPerCameraAttribute()
		{
			// no-op
		}
	}

   /// <summary>
   /// Names the value class for the enum member it is placed on;
   /// GetAlertTypeExtendedParameterValueClassType reads it back.
   /// </summary>
   public class AlertTypeExtendedParameterValueClassAttribute : Attribute
	{
      private Type m_classTypeAttribute;

      public Type ClassTypeAttribute
      {
         get { return m_classTypeAttribute; }
      }

      public AlertTypeExtendedParameterValueClassAttribute(Type classTypeAttribute)
		{
			m_classTypeAttribute = classTypeAttribute;
		}
	}

   public class AlertTypeAttributeHelpers
   {
      /// <summary>
      /// Finds the public static field that backs the enum member of the same name and reads that
      /// field's attributes without inheritance. It returns the first attribute's type, or null
      /// when the member has none.
      /// </summary>
      public static Type GetAlertTypeExtendedParameterValueClassType(AlertTypeExtendedParameterName value)
      {
         // Get the type
         Type type = value.GetType();
         // Get fieldinfo for this type
         FieldInfo fieldInfo = type.GetField(value.ToString());
         // Get the extended parameter attributes
         AlertTypeExtendedParameterValueClassAttribute[] attrs = fieldInfo.GetCustomAttributes(typeof(AlertTypeExtendedParameterValueClassAttribute), false) as AlertTypeExtendedParameterValueClassAttribute[];
         // Return the first if there was a match.
         if (attrs.Length > 0)
            return attrs[0].ClassTypeAttribute;

         return null;
      }
      /// <summary>
      /// Checks the AlertTypeExtendedParameterValueClassAttribute for a value and creates the associated type
      /// </summary>
      /// <param name="name">AlertTypeExtendedParameterName to get the AlertTypeExtendedParameterValueClassAttribute for.</param>
      /// <param name="value">The string value to set on the created type.</param>
      /// <returns>A type based on the AlertTypeExtendedParameterValueClassAttribute or null if the type does not exist.</returns>
      public static AlertTypeExtendedParameterValue CreateAlertTypeExtendedParameterValueClass(AlertTypeExtendedParameterName name, string value)
      {
         AlertTypeExtendedParameterValue extendedParameterValue = null;
         Type classType = GetAlertTypeExtendedParameterValueClassType(name);
         if (classType != null)
         {
            // Activator.CreateInstance needs a public parameterless constructor, which is why each
            // value class declares an empty one. The cast throws InvalidCastException if the
            // attributed type does not derive from AlertTypeExtendedParameterValue.
            extendedParameterValue = (AlertTypeExtendedParameterValue)Activator.CreateInstance(classType);
            if (extendedParameterValue != null)
            {
               // The new instance holds its type's default value until SetValueFromString parses
               // the string. Parse errors pass up to the caller.
               extendedParameterValue.SetValueFromString(value);
            }
         }
         return extendedParameterValue;
      }
   }

   /// <summary>
   /// Each subclass stores one typed value and converts it to and from a string, so a value can be
   /// rebuilt knowing only its class and its string.
   /// </summary>
   public abstract class AlertTypeExtendedParameterValue
   {
      // this allows the class to be constructed via reflection
      public abstract void SetValueFromString(string value);
      public abstract string GetValueAsString();
      /// <summary>
      /// T must be exactly the stored type; the shown subclasses throw ArgumentException for any
      /// other T.
      /// </summary>
      public abstract T GetValue<T>();
   }

   public class AlertTypeIntParameterValue : AlertTypeExtendedParameterValue
   {
      private int m_value;

      public AlertTypeIntParameterValue()
      {
      }
      public AlertTypeIntParameterValue(int value)
      {
         m_value = value;
      }

      public override void SetValueFromString(string value)
      {
         // Parses with the invariant culture. "30" gives 30, while "1,000" or a non-number throws
         // FormatException.
         m_value = Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
      }

      public override string GetValueAsString()
      {
         return m_value.ToString(System.Globalization.CultureInfo.InvariantCulture);
      }

      public int Value
      {
         get { return m_value; }
         set { m_value = value; }
      }

      public override T GetValue<T>()
      {
         // Only T = int is accepted, and any other T, even long, throws. Boxing through object
         // lets the generic cast compile.
         if (typeof(T) == typeof(int))
         {
            return (T)(object)m_value;
         }
         throw new ArgumentException("Generic type does not match");
      }
   }

   public class AlertTypeTimeSpanParameterValue : AlertTypeExtendedParameterValue
   {
      private TimeSpan m_value;

      public AlertTypeTimeSpanParameterValue()
      {
      }
      public AlertTypeTimeSpanParameterValue(TimeSpan value)
      {
         m_value = value;
      }

      public override void SetValueFromString(string value)
      {
         // Saved values are ISO 8601 durations such as "PT1H30M". When that parse fails,
         // TimeSpan.Parse accepts forms such as "01:30:00". If both fail, the TimeSpan.Parse
         // exception reaches the caller.
         try
         {
            // Try to load using the ISO 8601 standard
            m_value = XmlConvert.ToTimeSpan(value);
         }
         catch(Exception )
         {
            // If it is not saved using the standart method, maybe a standard
            // DateTime method was used.  This ensures some round trip ability.
            m_value = TimeSpan.Parse(value);
         }
      }

      public override string GetValueAsString()
      {
         // Always writes the ISO 8601 form, so 90 minutes gives "PT1H30M", which the first branch
         // of SetValueFromString reads back.
         return XmlConvert.ToString(m_value);
      }

      public TimeSpan Value
      {
         get { return m_value; }
         set { m_value = value; }
      }

      public override T GetValue<T>()
      {
         // Only T = TimeSpan is accepted; any other T throws.
         if (typeof(T) == typeof(TimeSpan))
         {
            return (T)(object)m_value;
         }
         throw new ArgumentException("Generic type does not match");
      }
   }

   #region AlertTypeSettings
   /// <summary>
   /// Holds the choices for one alert type: which alert actions are on, the sound, the notification
   /// background, the application to run, the last alert time and optional extended parameters.
   /// </summary>
   public class AlertTypeSettings
   {
      /// <summary>
      /// Notification alerts are on by default; sound and run-app alerts stay off until they are
      /// enabled.
      /// </summary>
      private bool m_enableNotificationAlert = true;
      private bool m_enableSoundAlert;
      private bool m_enableRunAppAlert;
      private NotificationWindowBackground m_notificationBackground;
      private AlertSound m_sound;
      private string m_applicationPath;
      private string m_applicationArguments;
      private DateTime m_lastAlertTime = DateTime.MinValue;

      Dictionary<AlertTypeExtendedParameterName, AlertTypeExtendedParameterValue> m_extendedParameters;

      public AlertTypeSettings()
      {
      }
      public AlertTypeSettings(bool enableNotificationAlert, 
                               bool enableSoundAlert, 
                               bool enableRunAppAlert)
      {
         m_enableNotificationAlert = enableNotificationAlert;
         m_enableSoundAlert = enableSoundAlert;
         m_enableRunAppAlert = enableRunAppAlert;
      }

      public AlertTypeSettings Clone()
      {
         AlertTypeSettings alertType = new AlertTypeSettings(this.m_enableNotificationAlert, 
                                                             this.m_enableSoundAlert, 
                                                             this.m_enableRunAppAlert);
         alertType.NotificationBackground = this.NotificationBackground;
         // Sets the field directly because the Sound setter would turn the sound flag on whenever
         // the sound is non-null, which would override the flag copied through the constructor.
         // The AlertSound object itself is shared, not copied.
         alertType.m_sound = this.m_sound;
         alertType.ApplicationPath = this.ApplicationPath;
         alertType.ApplicationArguments = this.ApplicationArguments;
         if (HasExtendedParameters)
         {
            foreach (AlertTypeExtendedParameterName name in m_extendedParameters.Keys)
            {
               AlertTypeExtendedParameterValue value = m_extendedParameters[name];
               // Each value is rebuilt from its string form, so the clone gets its own objects.
               // The class comes from the enum attribute, so a name without that attribute stores
               // null.
               AlertTypeExtendedParameterValue newValue = AlertTypeAttributeHelpers.CreateAlertTypeExtendedParameterValueClass(name, value.GetValueAsString());
               alertType.ExtendedParameters[name] = newValue;
            }
         }
         // LastAlertTime is not copied, so the clone starts at DateTime.MinValue.
         return alertType;
      }

      #region Properties
      public bool EnableNotificationAlert
      {
         get { return m_enableNotificationAlert; }
         set { m_enableNotificationAlert = value; }
      }
      public bool EnableSoundAlert
      {
         get { return m_enableSoundAlert; }
         set { m_enableSoundAlert = value; }
      }
      public bool EnableRunAppAlert
      {
         get { return m_enableRunAppAlert; }
         set { m_enableRunAppAlert = value; }
      }
      public NotificationWindowBackground NotificationBackground
      {
         get { return m_notificationBackground; }
         set { m_notificationBackground = value; }
      }
      public AlertSound Sound
      {
         get { return m_sound; }
         set 
         { 
            // Assigning a sound turns sound alerts on and assigning null turns them off, so the
            // flag and the field agree whenever the sound is set through this property.
            m_enableSoundAlert = (value != null);
            m_sound = value; 
         }
      }
      public string ApplicationPath
      {
         get { return m_applicationPath; }
         set { m_applicationPath = value; }
      }
      public string ApplicationArguments
      {
         get { return m_applicationArguments; }
         set { m_applicationArguments = value; }
      }
      public DateTime LastAlertTime
      {
         get { return m_lastAlertTime; }
         set { m_lastAlertTime = value; }
      }
      public bool HasExtendedParameters
      {
         // Reads the field rather than ExtendedParameters, so the check does not create the
         // dictionary.
         get { return (m_extendedParameters != null && m_extendedParameters.Count > 0); }

      }
      public Dictionary<AlertTypeExtendedParameterName, AlertTypeExtendedParameterValue> ExtendedParameters
      {
         get
         {
            // Created on first access so that callers, Clone among them, can add entries directly.
            if (m_extendedParameters == null)
            {
               m_extendedParameters = new Dictionary<AlertTypeExtendedParameterName, AlertTypeExtendedParameterValue>();
            }
            return m_extendedParameters;
         }
      }

      #endregion


      public T GetExtendedParameterValue<T>(AlertTypeExtendedParameterName name, T defaultValue)
      {
         // Returns defaultValue when no parameters exist or the name is absent. When the name is
         // present, T must match the stored class's type; for example, asking for a TimeSpan from
         // an int parameter throws ArgumentException.
         T value = defaultValue;

         if(m_extendedParameters != null && 
            m_extendedParameters.ContainsKey(name))
         {
            AlertTypeExtendedParameterValue extendedParameterValue = m_extendedParameters[name];
            value = extendedParameterValue.GetValue<T>();
         }
         return value;
      }
   }
   #endregion AlertTypeSettings
}
