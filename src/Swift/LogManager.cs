/*
 * Each level method passes Each a lambda that runs Format once per bound appender, so the message
 * is formatted again for every appender.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Swift
{
    /// <summary>
    /// Hands each message to every bound ILogAppend. A message with arguments is formatted by
    /// "{}" placeholders in turn when it has any, else by string.Format; a format that does not
    /// fit its arguments is logged as it stands.
    /// </summary>
    public class LogManager : SingleInstance<LogManager>
    {
        /// <summary>
        /// Appenders are kept in bind order; one bound twice receives each message twice.
        /// </summary>
        private readonly List<ILogAppend> appends = new List<ILogAppend>();

        private LogManager()
        {
        }

        public void BindAppend(ILogAppend append)
        {
            lock (this.appends)
            {
                this.appends.Add(append);
            }
        }

        public void Debug(object fmt, params object[] args)
        {
            this.Each(a => a.LogDebug(Format(fmt, args)));
        }

        public void Info(object fmt, params object[] args)
        {
            this.Each(a => a.LogInfo(Format(fmt, args)));
        }

        public void Warning(object fmt, params object[] args)
        {
            this.Each(a => a.LogWarning(Format(fmt, args)));
        }

        public void Error(object fmt, params object[] args)
        {
            this.Each(a => a.LogError(Format(fmt, args)));
        }

        public void Exception(Exception e)
        {
            this.Each(a => a.LogException(e));
        }

        private void Each(Action<ILogAppend> log)
        {
            ILogAppend[] list;
            // Copies the list under the lock so appenders run unlocked, and a BindAppend from
            // another thread during logging cannot change the list being iterated.
            lock (this.appends)
            {
                list = this.appends.ToArray();
            }
            foreach (var a in list)
            {
                log(a);
            }
        }

        private static object Format(object fmt, object[] args)
        {
            string text = fmt as string;
            // A non-string fmt, or a call with no arguments, is passed on unchanged, so a message
            // with literal braces and no args is never formatted.
            if (text == null || args == null || args.Length == 0)
                return fmt;
            if (text.Contains("{}"))
            {
                StringBuilder sb = new StringBuilder();
                int pos = 0, i = 0, at;
                // Stops at whichever runs out first: extra args are dropped, and placeholders
                // beyond the args stay as "{}" in the tail, so "a {} b {}" with (1) gives "a 1 b
                // {}".
                while (i < args.Length && (at = text.IndexOf("{}", pos, StringComparison.Ordinal)) >= 0)
                {
                    sb.Append(text, pos, at - pos).Append(args[i++]);
                    pos = at + 2;
                }
                return sb.Append(text, pos, text.Length - pos).ToString();
            }
            try
            {
                return string.Format(text, args);
            }
            catch (FormatException)
            {
                return text;
            }
        }
    }
}
