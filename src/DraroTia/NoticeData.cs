/*
 * Stores one notice as an Entity whose fields map to short Dbase keys, such as isR, rT and cond.
 * NoticeContainer builds instances through CreateEntity and searches them by id.
 */
using Swift;
using Swift.Lib;

namespace DraroTia
{
    public class NoticeData : Entity
    {
        public NoticeData(Container container, string index, Dbase db, bool isDirty) : base(container, index, db, isDirty)
        {
            // Token is reset to the container index on every construction. id is the only field
            // given a default, 0, when db is null or lacks the key.
            Token = index;
            if (null == db || !db.ContainsKey("id"))
            {
                id = 0;
            }
        }

        public string Token
        {
            get { return Get<string>("token");}
            set { Set<string>("token", value); }
        }

        public int id
        {
            get { return Get<int>("id"); }
            set { Set<int>("id", value); }
        }

        /// <summary>
        /// isRead, isGet and isDelete are stored under the keys isR, isG and isD, so renaming a key
        /// strands any value already stored under the old one.
        /// </summary>
        public bool isRead
        {
            get { return Get<bool>("isR"); }
            set { Set<bool>("isR", value); }
        }

        public bool isGet
        {
            get { return Get<bool>("isG"); }
            set { Set<bool>("isG", value); }
        }

        public bool isDelete
        {
            get { return Get<bool>("isD"); }
            set { Set<bool>("isD", value); }
        }

        public string title
        {
            get { return Get<string>("title"); }
            set { Set<string>("title", value); }
        }

        /// <summary>
        /// Stored under the key rT as a long; duration below is a double under its full name.
        /// </summary>
        public long receiveTime
        {
            get { return Get<long>("rT"); }
            set { Set<long>("rT", value); }
        }

        public double duration
        {
            get { return Get<double>("duration"); }
            set { Set<double>("duration", value); }
        }

        /// <summary>
        /// haveA flags an address and cond holds condition; both keys are abbreviated like the
        /// flags above.
        /// </summary>
        public bool haveAddress
        {
            get { return Get<bool>("haveA"); }
            set { Set<bool>("haveA", value); }
        }

        public string address
        {
            get { return Get<string>("address"); }
            set { Set<string>("address", value); }
        }

        public int condition
        {
            get { return Get<int>("cond"); }
            set { Set<int>("cond", value); }
        }

        public static Entity CreateEntity(Container container, string index, Dbase db, bool isDirty)
        {
            // Factory passed to the container base so it can build notices from stored records.
            return new NoticeData(container, index, db, isDirty);
        }
    }
}
