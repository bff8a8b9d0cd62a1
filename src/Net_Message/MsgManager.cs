/*
 * Message layer over NetManager. Outgoing data is built as MsgData, a header holding the player
 * token, message type and broadcast flag plus a JSON body, then serialised by ToJson and sent,
 * connecting first if needed. Incoming text reaches MsgIsComing, is parsed into MsgData and queued
 * under Lock_obj; a consumer takes it with PopUpMsg or peeks with ReadMsg. Listeners are stored
 * per message id, and GetListener hands back the combined delegate for the caller to invoke. Start
 * records the player id used on every outgoing header and runs NetMessageHandler.
 */
using Net_Client;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Net_Message
{
    /// <summary>
    /// 消息管理器(核心类)
    /// </summary>
    public class MsgManager
    {
        public static MsgManager Instance = new MsgManager();

        public string PlayerID;
        
        public delegate void MsgListener(MsgData data);

        private Dictionary<eMsgHeadDefine, MsgListener> dicListeners;

        //用于接收数据转换为对象并临时保存起来
        private Queue<MsgData> ReceiveQueue;

        /// <summary>
        /// Guards ReceiveQueue, which the network thread fills while another thread reads it;
        /// dicListeners is not covered by this lock.
        /// </summary>
        private object Lock_obj = new object();
        
        public MsgManager()
        {
            dicListeners = new Dictionary<eMsgHeadDefine, MsgListener>();
            ReceiveQueue = new Queue<MsgData>();
        }


        #region 开启消息服务

        public void Destroy()
        {
            // Destroy only empties the listeners and the queue; stopping NetMessageHandler is done
            // separately by ShutDown.
            if (dicListeners != null) {
                dicListeners.Clear();
            }

            if (ReceiveQueue != null) {
                lock (Lock_obj) {
                    ReceiveQueue.Clear();
                }
            }
        }

        public void Start(string playerid)
        {
            PlayerID = playerid;
            NetMessageHandler.Run(); //开启MSG协议的解析线(解析压入的字节协议，并保存到临时消息队列中)
        }


        public void ShutDown()
        {
            NetMessageHandler.Stop();
        }

        #endregion

        #region 增删监听事件
        /// <summary>
        /// 添加监听事件
        /// </summary>
        /// <param name="emhd">指定消息号</param>
        ///<param name="listener">指定监听回调</param>
        public void AddListener(eMsgHeadDefine emhd, MsgListener listener)
        {
            if (listener != null)
            {
                if (dicListeners.ContainsKey(emhd))
                {
                    // Removing before adding stops one listener from being registered twice for
                    // the same id. If the removal empties the entry, null plus listener is just
                    // that listener.
                    dicListeners[emhd] = dicListeners[emhd] - listener;
                    dicListeners[emhd] = dicListeners[emhd] + listener;
                }
                else
                {
                    dicListeners.Add(emhd, listener);
                }
            }
        }

        /// <summary>
        /// 移除指定监听事件
        /// </summary>
        /// <param name="emhd"></param>
        /// <param name="listener"></param>
        public void RemoveListener(eMsgHeadDefine emhd, MsgListener listener)
        {
            if (listener != null && dicListeners.ContainsKey(emhd))
            {
                // Removing the last listener leaves the key mapped to null, so GetListener then
                // returns null, as it does for an id that was never added.
                dicListeners[emhd] = dicListeners[emhd] - listener;
            }
        }

        /// <summary>
        /// 获取指定消息事件
        /// </summary>
        public MsgListener GetListener(eMsgHeadDefine emhd)
        {
            //获得事件
            if (dicListeners.ContainsKey(emhd))
            {
                return dicListeners[emhd];
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region 数据队列(msg queue)操作

        void AddReceivedMsg_lock(MsgData msgData)
        {
            lock (Lock_obj)
            {
                ReceiveQueue.Enqueue(msgData);
            }
        }

        MsgData RemoveReceivedMsg_lock() {
            lock (Lock_obj)
            {
                return ReceiveQueue.Dequeue();
            }
        }

        /// <summary>
        /// 弹出消息
        /// </summary>
        public MsgData PopUpMsg()
        {
            if (ReceiveQueue.Count > 0)
            {
                return RemoveReceivedMsg_lock();
            }
            return null;
        }

        /// <summary>
        /// 读取消息(读一条，但队列中并不删除当前读到的)
        /// </summary>
        public MsgData ReadMsg()
        {
            lock (Lock_obj)
            {
                if (ReceiveQueue.Count > 0)
                {
                    // Peek leaves the message at the front, so the next PopUpMsg returns this same
                    // message.
                    return ReceiveQueue.Peek();
                }
                return null;
            }
        }

        #endregion

        #region 客户端数据发送

        /// <summary>
        /// 发送消息
        /// </summary>
        public bool SendMessage(eMsgHeadDefine emhd, string strbody)
        {
            MsgData data = new MsgData();
            data.head.usertoken = PlayerID;
            data.head.msgtype = (int)emhd;
            data.body = strbody;

            // Always sends with auto connect, and reports true whether or not the send happens.
            SendMessage(data, true);
            return true;
        }
        /// <summary>
        /// 发送数据
        /// </summary>
        public bool SendMessage(MsgData data, bool AutoConnect = false)
        {
            try
            {
                if (AutoConnect)
                {
                    if (!NetManager.Instance.Connected)//未连接
                    {
                        // When not connected, the message is sent from the connect callback only
                        // if the connect succeeds; on failure it is dropped and nothing is
                        // reported to the caller.
                        NetManager.Instance.ConnectToServer((ret, msg) => {
                            if (ret)
                            {
                                SendMessage(data, false);
                            }
                        });
                    }
                    else
                    {
                        NetManager.Instance.Send(data.ToJson());//发送消息
                    }
                }
                else
                {
                    NetManager.Instance.Send(data.ToJson());//发送消息
                }
            }
            catch (Exception e)
            {
                // Errors from connecting, serialising or sending are logged, not rethrown, so the
                // return value is true in every case.
                LogHelper.LogError("SendMessage", "{0}\r\n{1}", e.Message, e.StackTrace);
            }

            return true;
        }

        /// <summary>
        /// 广播消息
        /// </summary>
        public bool BroadcastMessage(eMsgHeadDefine emhd, string strbody)
        {
            MsgData data = new MsgData();
            data.head.usertoken = PlayerID;
            data.head.msgtype = (int)emhd;
            // Differs from SendMessage(eMsgHeadDefine, string) only by setting broadcast to 1.
            data.head.broadcast = 1;
            data.body = strbody;

            SendMessage(data, true);
            return true;
        }

        #endregion

        /// <summary>
        /// 当收到后端服务器发送的数据后回调
        /// </summary>
        /// <param name="str">数据</param>
        public void MsgIsComing(string str)
        {
            try
            {
                MsgData data = new MsgData(str);
                // The constructor never yields null. If the text has no "head" or "body" key,
                // indexing gives null and ToString throws, so the catch below discards the
                // message. If ParseJson yields null, the message is still queued with msgtype -1
                // and an empty body.
                if (data == null)
                    return;
                    AddReceivedMsg_lock(data); //添加一个收到的消息到队列中
            }
            catch { }
        }
    }

    public class UserInfo
    {
        /// <summary>
        /// 用户唯一ID，这个值从服务端返回
        /// </summary>
        public static string UserID = string.Empty; //用户ID

        public static string UserName = string.Empty;

    }

    /// <summary>
    /// 消息头
    /// </summary>
    public class MsgHeader
    {
        /// <summary>
        /// 用户唯一标识，也就是SessionID标识
        /// </summary>
        public string usertoken { get; set; }
        /// <summary>
        /// 消息号，标识消息类型用的，与C#的前端后一致
        /// </summary>
        public int msgtype { get; set; }
        //广播标志
        public int broadcast { get; set; }

        public MsgHeader()
        {
            usertoken = string.Empty;
            // -1 marks a header whose message type was never set.
            msgtype = -1;
            broadcast = 0;
        }

        public MsgHeader Clone()
        {
            MsgHeader data = new MsgHeader();
            data.usertoken = usertoken;
            data.msgtype = msgtype;
            data.broadcast = broadcast;
            return data;
        }
    }
    /// <summary>
    /// 消息内容=》由二部份内容组成=》消息头+消息体
    /// </summary>
    public class MsgData
    {
        public MsgHeader head;

        public string body = string.Empty;
        //原始字符串
        public string originaljson = string.Empty;

        /// <summary>
        /// 获取消息对象的JSON字符串
        /// </summary>
        public string ToJson()
        {
            JObject jsonhead = JObject.FromObject(head);
            JObject json = new JObject();
            json["head"] = jsonhead;
            // A non-empty body must be the text of a JSON object, since JObject.Parse throws on an
            // array, which is why PackArray wraps arrays. An empty body is written as the empty
            // string "".
            if (body != string.Empty)
            {
                JObject jsonbody = JObject.Parse(body);
                json["body"] = jsonbody;
            }
            else {// 可以为空
                json["body"] = string.Empty;
            }
               
            return json.ToString();
        }

        public MsgData()
        {
            head = new MsgHeader();
        }

        public MsgData(string json)
        {
            FromJson(json);
            if (head == null)
                head = new MsgHeader();
        }
        /// <summary>
        /// 由JSON字符串解析出一个消息对象
        /// </summary>
        public bool FromJson(string json)
        {
            bool bRet = false;
            JObject jsonobj = Newton_JsonHelper.ParseJson(json);
            if (jsonobj != null)
            {
                // Both keys are required. The body is kept as text, so an empty-string body reads
                // back as empty, and an object body reads back as indented JSON.
                string strhead = jsonobj["head"].ToString();
                head = Newtonsoft.Json.JsonConvert.DeserializeObject<MsgHeader>(strhead); // 将JSON字符串转换为消息头数据对象
                body = jsonobj["body"].ToString();
                bRet = true;
            }
            // The raw text is stored even when parsing finds no object.
            this.originaljson = json;
            return bRet;
        }

        /// <summary>
        /// 返回body中key的数据
        /// </summary>
        /// <returns>返回属性的字符串值，注意，如果不存在时，返回string.Empty</returns>
        public string GetValueInBody(string key) {
            if (string.IsNullOrEmpty(body)) {
                return string.Empty;
            }
            JObject jsonobj = Newton_JsonHelper.ParseJson(body);
            if (jsonobj != null){
                if (jsonobj.ContainsKey(key))
                {
                    // For a string value this is the bare text; for an object or array it is JSON
                    // text.
                    return jsonobj[key].ToString();
                }
            }
            return string.Empty; // 默认返回空字符串
        }
        /// <summary>
        /// 将JSON数组字符串打包为带isarray标志的对象
        /// </summary>
        /// <returns>打包后的JSON字符串</returns>
        public static string PackArray(string str)
        {
            JObject jsonobj = new JObject();
            JArray jArray = JArray.Parse(str);
            // For example "[1,2]" becomes {"isarray":1,"array":[1,2]}; BodyIsArray then finds a
            // non-empty "isarray" value.
            jsonobj["isarray"] = 1;
            jsonobj["array"] = jArray;
            return jsonobj.ToString();
        }
        /// <summary>
        /// 是否要数组输出
        /// </summary>
        public bool BodyIsArray(){
            return GetValueInBody("isarray") != string.Empty;
        }
        /// <summary>
        /// 复制
        /// </summary>
        public MsgData Clone()
        {
            MsgData data = new MsgData();
            // The header is copied field by field, so changing the copy's header leaves this one
            // untouched; the strings are shared.
            data.head = this.head.Clone();
            data.body = this.body;
            data.originaljson = this.originaljson;
            return data;
        }
    }
    /// <summary>
    /// 消息打包器
    /// </summary>
    public class MsgPacking
    {		
		/// <summary>
        /// 登录一个用户
        /// </summary>
        public static void UserLogin(string username, string clientver, int prover, int score)
        {// 用户登录消息
            JObject json = new JObject();
            json.Add("username", username);// 姓名(内部唯一)
            json.Add("clientver", clientver);// 客户端版本
            json.Add("prover", prover);// 协议版本

            json.Add("score", score);        // 积分

            // Goes through SendMessage(eMsgHeadDefine, string), so it connects first when there is
            // no connection.
            MsgManager.Instance.SendMessage(eMsgHeadDefine.msgLogin, json.ToString());
        }	
        public static void Test()
        {
            // An empty body is written as "body":"" by ToJson.
            MsgManager.Instance.SendMessage(eMsgHeadDefine.msgTest, string.Empty);
        }
    }
}
