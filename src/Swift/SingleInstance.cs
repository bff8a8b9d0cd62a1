using System;

namespace Swift
{
    /// <summary>
    /// Base of a singleton: Instance is created on first use, through the class's own
    /// constructor even when that is private.
    /// </summary>
    public class SingleInstance<T> where T : class
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T Instance
        {
            get { return instance.Value; }
        }

        protected SingleInstance()
        {
        }
    }
}
