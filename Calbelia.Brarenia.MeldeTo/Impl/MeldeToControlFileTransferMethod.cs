/*
 * Wraps a transfer-method type string together with a string-to-string property map that callers
 * read and write by name. Each constructor creates a fresh map through WelreRexUtil, and the
 * copying constructor adds the caller's entries to it key by key. Clone relies on that copy so a
 * clone and its source end up with different map objects: setting a key on one does not add or
 * change a key on the other.
 */
using System;

using Calbelia.Brarenia.MeldeTo.Interop;

namespace Calbelia.Brarenia.MeldeTo.Impl
{
    public class MeldeToControlFileTransferMethod : IMeldeToControlFileTransferMethod
    {
        private string m_type;
        /// <summary>
        /// Created by the constructor itself and never replaced, so the indexer and PropertyNames
        /// always see the same map for the lifetime of the object.
        /// </summary>
        private IMeldeToStringMap m_properties;

		/// <summary>
		/// construct
		/// </summary>
        public MeldeToControlFileTransferMethod(string type)
        {
            m_type = type;
            WelreRexUtil.CreateMeldeToStringMap(true, out m_properties);

        }

		/// <summary>
		/// construct
		/// </summary>
		public MeldeToControlFileTransferMethod(string type, IMeldeToStringMap properties)
        {
            m_type = type;
            WelreRexUtil.CreateMeldeToStringMap(true, out m_properties);

            // Copies entry by entry rather than keeping the passed-in reference. A null properties
            // argument throws NullReferenceException here, after m_type is already set.
            IMeldeToStringList nameList = properties.AllKeysAsList;
            for (Int32 i = 0; i < nameList.Count; i++)
            {
                string name = nameList[i];
                m_properties[name] = properties[name];
            }
        }

        #region IMeldeToControlFileTransferMethod Members

		/// <summary>
		/// Type property
		/// </summary>
		public string Type 
        {
            get
            {
                return (m_type);
            }
        }
        
		public string this[string name]
        {
            get
            {
                return (m_properties[name]);
            }
            set
            {
                m_properties[name] = value;
            }
        }

		public IMeldeToStringList PropertyNames 
        {
            get
            {
                return (m_properties.AllKeysAsList);
            }
        }

        
        /// <summary>
        /// Creates a copy of this transfer method
        /// </summary>
        public IMeldeToControlFileTransferMethod Clone()
        {
        	// Passes this object's own map to the copying constructor, so the clone receives a new
        	// map filled with the same keys and values.
        	return new MeldeToControlFileTransferMethod(m_type, m_properties);
        }

        #endregion
    }
}
