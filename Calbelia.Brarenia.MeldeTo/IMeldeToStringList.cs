using System;
using System.Runtime.InteropServices;

namespace Calbelia.Brarenia.MeldeTo
{
    /// <summary>
    /// Interface for MeldeToStringList.
    /// </summary>
    [ComImport]
    [ComVisible(false)]
    [Guid("088C7262-2F51-41ee-8CFA-320819334D84")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMeldeToStringList
    {
        /// <summary>
        /// Count.
        /// </summary>
        int Count
        {
            // Valid indexes run from zero to Count minus one.
            get;
        }

        /// <summary>
        /// this.
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>item at index</returns>
        string this[int index]
        {
            get;
            // The indexer takes a get slot and a set slot, in that order.
            set;
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="item">item</param>
        void Add(
            string item);

        /// <summary>
        /// AddList
        /// </summary>
        /// <param name="list">list</param>
        void AddList(
            IMeldeToStringList list);

        /// <summary>
        /// Insert.
        /// </summary>
        /// <param name="index">index</param>
        /// <param name="item">item</param>
        void Insert(
            int index,
            string item);

        /// <summary>
        /// Remove
        /// </summary>
        /// <param name="item">item</param>
        void Remove(
            string item);

        /// <summary>
        /// RemoveAt.
        /// </summary>
        /// <param name="index">index</param>
        void RemoveAt(
            int index);

        /// <summary>
        /// Clear.
        /// </summary>
        void Clear();
    }
}
