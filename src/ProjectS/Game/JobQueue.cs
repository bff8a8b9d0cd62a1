/*
 * Job holds one queued task and persists itself through DBExecute.SaveJob, while JobQueue keeps a
 * single shared in-memory list of jobs. The list itself is neither saved nor locked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ProjectS.Game
{
    public class Job
    {
       public string Token;
       public int ClassId;
       public DateTime BeginTime;
       public int JobType;
       public int Lasting;
       public int Status;

       public void Save()
       {
            DBExecute.SaveJob(this);
       }

    }


    public class JobQueue
    {
        public static JobQueue Instance = new JobQueue();

        List<Job> Qe;
        private JobQueue()
        {
            Qe = new List<Job>();
        }

        public void Clear()
        {
            if (Qe == null)
                return;

            Qe.Clear();
        }

        public void AddJob(Job j)
        {
            Qe.Add(j);
        }

        public void RemoveJob(Job j)
        {
            Qe.Remove(j);
        }

        /// <summary>
        /// Matches on Token and removes only the first job found; an unknown token leaves the list
        /// unchanged.
        /// </summary>
        public void RemoveJob(string jid)
        {
            for (int idx = 0; idx < Qe.Count; ++ idx)
            {
                if (Qe[idx].Token == jid)
                {
                    Qe.RemoveAt(idx);
                    return;
                }
            }
        }
    }
}
