using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SyriRen.Werks.Utilities
{
    public class ObservableObjectErrorInfo : ObservableObject, IDataErrorInfo
    {
        /// <summary>
        /// Keys are property names; an empty or null value counts as no error.
        /// </summary>
        protected Dictionary<string, string> ValidationErrors;

        public ObservableObjectErrorInfo()
        {
            ValidationErrors = new Dictionary<string, string>();
        }

        /// <summary>
        /// This property returns whether any validation error is present.
        /// </summary>
        public bool HasValidationErrors
        {
            get
            {
                // Entries with null or empty text are skipped, so a property can be cleared by
                // setting its text to empty without removing the key.
                foreach (var error in ValidationErrors.Values)
                {
                    if (false == string.IsNullOrEmpty(error))
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        public void ClearValidationErrors()
        {
            ValidationErrors.Clear();
        }
        #region IDataErrorInfo Implementation

        public string Error
        {
            get
            {
                // Only per-property errors are reported; the object-level error is always null.
                return null;
            }
        }

        /// <summary>
        /// Provides error details for a specific property.
        /// </summary>
        /// <param name="columnName">
        /// The name of the property to get the error for.
        /// </param>
        /// <returns>The error text, or an empty string when there is no error.</returns>
        public virtual string this[string columnName]
        {
            get
            {
                // Unknown property names give an empty string, which binding reads as valid.
                if (ValidationErrors.ContainsKey(columnName))
                {
                    return ValidationErrors[columnName];
                }

                return string.Empty;
            }
        }

        #endregion

        #region Overrides of Object

        public override string ToString()
        {
            var result = new StringBuilder(300);

            result.AppendLine("ValidationErrors: [");

            foreach (var element in ValidationErrors)
            {
                result.AppendFormat("<{0} : {1}>,", element.Key, element.Value).AppendLine();
            }

            result.Append("]");

            return result.ToString();
        }
        #endregion
    }
}
