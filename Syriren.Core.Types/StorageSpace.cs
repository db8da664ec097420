namespace Syriren.Core.Types
{
    /// <summary>
    /// Storage use in bytes: the space allowed (TotalBytes) and the space taken by protected and by
    /// unprotected videos.
    /// </summary>
    public class StorageSpace
    {
        public StorageSpace(long totalBytes, long protectedBytes, long unprotectedBytes)
        {
            TotalBytes = totalBytes;
            ProtectedBytes = protectedBytes;
            UnprotectedBytes = unprotectedBytes;
        }

        public long TotalBytes { get; set; }

        public long ProtectedBytes { get; set; }

        public long UnprotectedBytes { get; set; }

        public long UsedBytes
        {
            get { return ProtectedBytes + UnprotectedBytes; }
        }

        /// <summary>
        /// Negative when more is used than allowed.
        /// </summary>
        public long AvailableBytes
        {
            get { return TotalBytes - UsedBytes; }
        }

        public static StorageSpace operator +(StorageSpace a, StorageSpace b)
        {
            return new StorageSpace(a.TotalBytes + b.TotalBytes, a.ProtectedBytes + b.ProtectedBytes, a.UnprotectedBytes + b.UnprotectedBytes);
        }

        public static StorageSpace operator -(StorageSpace a, StorageSpace b)
        {
            return new StorageSpace(a.TotalBytes - b.TotalBytes, a.ProtectedBytes - b.ProtectedBytes, a.UnprotectedBytes - b.UnprotectedBytes);
        }
    }
}
