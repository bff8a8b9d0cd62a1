/*
 * Runs queued actions on a fixed set of background worker threads shared through
 * ThreadPoll.Instance. DispatchService appends an action to a locked FIFO list and releases the
 * semaphore once. Each worker waits on the semaphore and then takes exactly one action from the
 * front. AsyncThreadedRequest submits one action and exposes its completion and any exception, for
 * polling or for a coroutine wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Swift;


namespace TalteBex
{
	public class ThreadPoll
	{
        public static ThreadPoll Instance = new ThreadPoll();

		private Thread[] threadList;
		private LinkedList<Action> actions;
		private Semaphore sema;

        /// <summary>
        /// Number of actions queued or still running; it drops only after an action finishes.
        /// </summary>
        private int count;
        
        /// <summary>  
        /// 创建一个线程管理器  
        /// </summary>  
        public ThreadPoll()  
        {
            // Two threads per processor, clamped to between 2 and 8; e.g. 6 processors give 12,
            // cut to 8, and 1 processor gives 2.
            int processorCount = UnityEngine.SystemInfo.processorCount * 2;
            if (processorCount > 8)
                processorCount = 8;
            if (processorCount < 2)
                processorCount = 2;

            actions = new LinkedList<Action>();
            sema = new Semaphore(0, int.MaxValue);
            threadList = new Thread[processorCount];

            for (int i = 0; i < processorCount; ++ i)
            {
                var thread = new Thread(Daemon); 
                thread.IsBackground = true; 
                thread.Priority = System.Threading.ThreadPriority.BelowNormal;
                
                threadList[i] = thread; 
                thread.Start(); 
            } 
        }

        public int GetCount()
        {
            return count;
        }

        private void Daemon()
        {
            while (true)
            { 
                // Each release matches one queued action, so a successful wait always finds a node
                // to take.
                if (sema.WaitOne())
                {
                    Action task = null;
                    lock (actions)
                    {
                        task = actions.First.Value;
                        actions.RemoveFirst();
                    }

                   if (task != null)
                   {
                        // Exceptions are logged, so the worker thread keeps running.
                        try
                        {
                            task();
                        }
                        catch (Exception ex)
                        {
                            LogManager.Instance.Exception(ex);
                        }
                   }

                    lock (actions)
                    {
                        count -= 1;
                    }
                }
           }
        }
           
        public void DispatchService(Action task)  
        {  
            // A null task is neither queued nor signalled, which keeps the list and semaphore
            // counts equal.
            if (task != null)  
			{
				lock (actions)
				{
					actions.AddLast(task);
                    count += 1;
                }
				sema.Release();
			}
        }
	}

    public class AsyncThreadedRequest
    {
        private bool isDone;
        private Exception exception;

        public AsyncThreadedRequest(Action action)
        {
            exception = null;
            isDone = false;

            // In the failure path, exception is assigned before isDone, so a caller that sees
            // IsDone can read Error.
            Action task = () =>
            {
                try
                {
                    action();
                    isDone = true;
                }
                catch(Exception ex)
                {
                    exception = ex;
                    isDone = true;
                }
            };
            ThreadPoll.Instance.DispatchService(task);
        }

        public bool IsDone
        {
            get
            {
                return isDone;
            }
        }

        public Exception Error
        {
            get
            {
                return exception;
            }
        }

        /// <summary>
        /// Coroutine that yields one frame at a time until the action ends, whether it succeeded or
        /// threw.
        /// </summary>
        public IEnumerator WaitForEnd()
        {
            while (!this.IsDone)
                yield return null;
        }

    }
}
