/*
 * Holds string identifiers for server responses, mostly login outcomes, grouped under general, LS
 * and GS headings. Most values are the field name rewritten in mixed case.
 */
using System;

namespace Swift.Server
{
    /// <summary>
    /// The fields are static but neither const nor readonly, so any code can reassign them and
    /// every later reader sees the new value.
    /// </summary>
    public class StringConstUtil
    {
        // 服务器登录返回
        public static string TIMEOUT = "Timeout";
        public static string SYSTEM_EXCEPTION = "SystemException";
        public static string UNSUPPORTED_COMMAND = "UnsupportedCommand";
        public static string FAILED_CHECK_ARGUMENT = "FailedCheckArgument";
        public static string DEF_SYSTEM_EXCEPTION = "DefSystemException";
        public static string SERVER_IS_IN_MAINTAIN = "ServerIsInMaintain";

        // LS
        public static string LS_LOGIN_NO_MORE_ACCOUNT = "LsLoginNoMoreAccount";
        public static string LS_LOGIN_TICKET_WRONG = "LsLoginTicketWrong";


        // GS
        public static string GS_LOGIN_INVALID_AUTHKEY = "GsLoginInvalidAuthkey";
        // 顶号提示
        public static string GS_LOGIN_REPLACE_LOGIN_PROMPT = "GsLoginReplaceLoginPrompt";
        public static string LS_LOGIN_ACCOUNT_NO_EXIST = "LsLoginAccountNoExist";
        public static string GS_LOGIN_RECONECT_GUID_IS_OVERTIME = "GsLoginReconectGuidIsOvertime";
        public static string GS_LOGIN_PERMANENT_BLOCKED = "GsLoginPermanentBlocked";
        public static string GS_LOGIN_TEMPORARY_BLOCKED = "GsLoginTemporaryBlocked";
        public static string GS_LOGIN_VERSION_NOT_MATCH = "GsLoginVersionNotMath";
    }
}
