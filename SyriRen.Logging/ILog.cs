namespace SyriRen.Logging
{
    /// <summary>
    /// A log that entries are written to, filtered by level and category.
    /// </summary>
    public interface ILog
    {
        string Name { get; }

        bool IsCategoryEnabled(LogLevel level, string category);

        void Open();

        bool IsOpen { get; }

        void ReOpen();

        void Write(string message);

        void Write(LogLevel level, string message);

        void Write(string category, string message);

        void Write(LogLevel level, string category, string message);

        void Flush();

        void Close();
    }
}
