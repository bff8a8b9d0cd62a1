/*
 * Provides one shared Player whose NickName is kept in PlayerPrefs under "username"; PlayerID and
 * LTToken are plain in-memory properties.
 */
using Swift;
using UnityEngine;

namespace ProjectS.Game
{
    public class Player
    {
        public static Player Instance = new Player();

        public string NickName
        {
            get
            {
                return this.GetNickName();
            }
            set
            {
                this.SetNickName(value);
            }
        }

        public string PlayerID{ get; set; }
        public string LTToken{ get; set; }

        public Player()
        {
        }

        private string GetPlayerID()
        {
            return PlayerPrefs.GetString("userid");
        }

        private void SetPlayerID(string val)
        {
            PlayerPrefs.SetString("userid", val);
        }

         private string GetPlayerToken()
        {
            return PlayerPrefs.GetString("token");
        }

        private void SetPlayerToken(string val)
        {
            PlayerPrefs.SetString("token", val);
        }

        /// <summary>
        /// An empty or missing stored name falls back to the profile name from PlayerMgr. That name
        /// is not written back, so each read repeats the lookup until a name is set.
        /// </summary>
        private string GetNickName()
        {
            var val = PlayerPrefs.GetString("username");
            if (string.IsNullOrEmpty(val))
                val = PlayerMgr.Instance.Player.Profile.Name;
            return val;
        }

        /// <summary>
        /// Writes only to PlayerPrefs; the profile name used as the fallback is left unchanged.
        /// </summary>
        private void SetNickName(string val)
        {
            PlayerPrefs.SetString("username", val);
        }
    }
}
