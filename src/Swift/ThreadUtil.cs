using System.Threading;

namespace Swift
{
    public static class ThreadUtil
    {
        /// <summary>
        /// A named background thread, not yet started, so it does not keep the process alive.
        /// </summary>
        public static Thread NewBg(string name, ThreadStart start, ThreadPriority priority)
        {
            return new Thread(start) { Name = name, IsBackground = true, Priority = priority };
        }
    }
}
