/*
 * Defines numeric server error codes, string reasons attached when the server drops a connection,
 * and helpers that build and inspect RPC result objects. Each result is a Dbase whose integer
 * errType field signals the outcome. The failure builders set errType 2 or 3, with an optional
 * errDesc text. A result with no errType reads as 0 through QueryInt, which IsSuccess counts as
 * success. Each builder property creates a fresh Dbase on every access, so callers may modify what
 * they receive.
 */
using Swift.Lib;
using System;

namespace Swift.Server
{
    /**
     * 服务器返回码
     */
    public class ErrCode
    {
        // 客户端登录
        public const int HOST_ID_IS_NULL = 10001;
        /// <summary>
        /// Codes are grouped by range: 100xx for login, connection and command processing, 101xx
        /// for LS and 102xx for GS.
        /// </summary>
        public const int CANNT_FIND_AGENT = 10002;
        public const int HOST_CANNT_CONNECT = 10003;
        public const int LOGIN_EXCEPTION = 10004;
        public const int RECONNECT_EXCEPTION = 10005;
        // 处理命令异常
        public const int PROCESS_COMMAND_EXCEPTION = 10006;
        public const int LOAD_PLAYER_EXCEPTION = 10007;
        public const int CREATE_PLAYER_EXCEPTION = 10008;
        public const int SQL_EXECUTE_FAILED = 10009;

        // LS
        public const int LS_PROCESS_CMD_LOGIN_EXCEPTION1 = 10100;
        public const int LS_PROCESS_CMD_LOGIN_EXCEPTION2 = 10101;
        public const int LS_FAILED_ALLOCATE_NODE = 10102;
        public const int LS_FAILED_INSERT_NEW_ACCOUNT = 10103;
        public const int LS_PROCESS_CMD_FAILED = 10104;
        public const int LS_CHECK_PASSWORD_EXCEPTION = 10105;


        // GS
        public const int GS_LOGIN_PROCESS_LOGIN_EXCEPTION = 10200;
        public const int GS_LOGIN_CREATE_ROLE_EXCEPTION = 10201;
        public const int GS_LOGIN_CHOOSE_ROLE_EXCEPTION = 10202;
        public const int GS_LOGIN_FAILED_LOAD_LDATA = 10203;
        public const int GS_LOGIN_FAILED_LOAD_PDATA = 10204;
        public const int GS_LOGIN_PDATA_IS_NULL = 10205;
        public const int GS_LOGIN_FAILED_CHECK_ROLE_NAME = 10206;
        public const int GS_LOGIN_FAILED_BIND_ROLE_TO_ACCOUNT = 10207;
        public const int GS_LOGIN_FAILED_CREATE_PDATA = 10208;

        public const int GS_LOGIN_INVALID_GUID = 10209;


        public static string BuildString(int errcode)
        {
            // The message carries only the numeric code; for example, 10006 gives "exception,
            // contact GM, code: 10006".
            return string.Format("exception, contact GM, code: {0}", errcode);
        }
    }

    // 服务器中断连接时附加的消息
    public class DisposeCode
    {
        /// <summary>
        /// Each value equals its field name.
        /// </summary>
        public const string COMMON = "COMMON";
        public const string BACK_TO_LOGIN = "BACK_TO_LOGIN";
        public const string DEBUG_DESTROY = "DEBUG_DESTROY";
        public const string UN_REACH = "UN_REACH";
        public const string UN_CONNECT = "UN_CONNECT";
        public const string SIMU_DISCONNECT = "SIMU_DISCONNECT";
        public const string NET_EXCEPTION = "NET_EXCEPTION";
        public const string TIMEOUT = "TIMEOUT";
    }

    public static class RpcResponseUtil
    {
        public static Dbase NetworkException
        {
            get
            {
                // errType 2, with no description.
                return new Dbase(
                    "errType", 2
                );
            }
        }

        public static Dbase SystemException
        {
            get
            {
                // errType 3 with a fixed description; CommonError uses the same type with
                // caller-supplied text.
                return new Dbase(
                        "errType", 3,
                        "errDesc", "exception, contact GM to resolve it");
            }
        }
        public static Dbase CommonError(string msg)
        {
            return new Dbase("errType", 3, "errDesc", msg);
        }
        public static Dbase Success
        {
            get
            {
                // An empty Dbase counts as success, because a missing errType reads as 0.
                return new Dbase();
            }
        }

        public static bool IsSuccess(Dbase db)
        {
            if (db == null)
                return false;

            return db.QueryInt("errType") == 0;
        }

        /// <summary>
        /// Also treats errType 4 as success, unlike IsSuccess.
        /// </summary>
        public static bool IsSuccessAll(Dbase db)
        {
            if (db == null)
                return false;

            int errtype = db.QueryInt("errType");
            return errtype == 0 || errtype == 4;
        }

        /// <summary>
        /// Returns an empty string for a null result but null when errDesc is absent.
        /// </summary>
        public static string Desc(Dbase db)
        {
            if (db == null)
                return "";

            return db.QueryString("errDesc");
        }

        public static Dbase OnProcess
        {
            get
            {
                // Carries onProcess but no errType, so IsSuccess reports it as a success.
                return new Dbase(
                    "onProcess", true
                );
            }
        }

        /// <summary>
        /// Being static readonly rather than const, this value is read at run time instead of being
        /// copied into calling code.
        /// </summary>
        public readonly static string NoConfig = "NoConfig";
    }
}
