/*
 * Sends game requests to an HTTP server and passes each reply to a handler chosen by command.
 * NetworkManager.Send starts a coroutine that compresses, encrypts and posts the message through a
 * WebRequest, which registers itself with the manager when constructed. Each frame, Update counts
 * down every registered request's timeout. Whichever comes first, the finished send or the expired
 * timer, calls HandleRequest, which builds a ProtocolMessage with a NetCode and hands it to
 * HandlerProtocolMessage. Handlers are keyed by route string, so Init must run before replies
 * arrive, or each reply ends at the missing-handler log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Experimental.Networking;

namespace CALVINEX
{
    /// <summary>
    /// Wraps a UnityWebRequest with a countdown and the command string used to pick the reply
    /// handler. m_disposed makes HandleRequest act at most once, even though both the coroutine and
    /// the timeout loop may call it.
    /// </summary>
    public class WebRequest
    {
        private UnityWebRequest m_request;
        private float m_timeout;
        private string m_cmd;
        private bool m_disposed;

        public WebRequest( string url ,string method, string cmd , float timeout)
        {
            m_request = new UnityWebRequest(url, method);
            m_timeout = timeout;
            m_cmd = cmd;
            m_disposed = false;

            // Registering puts this request into NetworkManager.Update's timeout loop; Dispose
            // takes it out again.
            Singleton<NetworkManager>.Instance.RegistRequest(this);
        }

        public bool IsTimeout
        {
            get
            {
                // Zero counts as expired, matching CheckTimeOut, which stops decrementing once the
                // value is no longer positive.
                return m_timeout <= 0f;
            }
        }

        public UploadHandler uploadHandler
        {
            set
            {
                m_request.uploadHandler = value;
            }
        }

        public DownloadHandler downloadHandler
        {
            set
            {
                m_request.downloadHandler = value;
            }
        }

        public UnityWebRequest Request
        {
            get
            {
                return m_request;
            }
        }

        public AsyncOperation Send()
        {
            return m_request.Send();
        }

        /// <summary>
        /// Returns true only when the timer was already at or below zero before this call; the call
        /// that crosses zero still returns false. Example: with 0.01 left and a delta of 0.016, the
        /// timer becomes -0.006 and false is returned; the next frame returns true.
        /// </summary>
        public bool CheckTimeOut (float delta)
        {
            if(m_timeout > 0f)
            {
                m_timeout -= delta;
                return false;
            }

            return true;
        }

        public void SetRequestHeader(string key,string value)
        {
            m_request.SetRequestHeader(key, value);
        }


        public void HandleRequest()
        {
            if(!m_disposed)
            {
                // Timeout is checked first, so an expired request reports TimeOut even if the
                // transfer failed or finished.
                if (IsTimeout)
                {
                    ProtocolMessage message = new ProtocolMessage(m_cmd, string.Empty, NetCode.TimeOut);
                    Singleton<NetworkManager>.Instance.HandlerProtocolMessage(message);

                }
                else if (m_request.isError)
                {
                    Debug.LogError("Err " + m_request.error);
                    ProtocolMessage message = new ProtocolMessage(m_cmd, string.Empty, NetCode.RespondError);
                    Singleton<NetworkManager>.Instance.HandlerProtocolMessage(message);

                }
                else if (m_request.isDone)
                {
                    // Only status 200 counts as success; any other code, including other 2xx
                    // codes, is reported as RequestError.
                    if (m_request.responseCode == 200)
                    {
                        string text = string.Empty;
                        ProtocolMessage message = null;
                        try
                        {
                            // The body is Base64 text of encrypted bytes. Decrypting gives another
                            // Base64 string, which decodes to GZip data. This reverses SendAsync,
                            // except that the request body goes out as raw encrypted bytes without
                            // the outer Base64.
                            text = Encrypt.DecryptStringFromBytes(System.Convert.FromBase64String(m_request.downloadHandler.text));
                            text = MRGameUtility.GZipDecompress(System.Convert.FromBase64String(text));
                            message = new ProtocolMessage(m_cmd, text, NetCode.RespondSuccess);
                            Debug.Log(message.Content);
                        }
                        catch (Exception e)
                        {
                            // A failure in Base64 decoding, decryption or decompression becomes
                            // RespondError with empty content, so the handler gets an empty string
                            // to parse.
                            text = string.Empty;
                            message = new ProtocolMessage(m_cmd, text, NetCode.RespondError);
                            Debug.LogError("Error encrypt !" + e.Message);
                        }


                        Singleton<NetworkManager>.Instance.HandlerProtocolMessage(message);
                    }
                    else
                    {
                        ProtocolMessage message = new ProtocolMessage(m_cmd, string.Empty, NetCode.RequestError);
                        Singleton<NetworkManager>.Instance.HandlerProtocolMessage(message);
                        Debug.LogError("Get Response : " + m_cmd + " Error !");
                    }
                }

                // Runs on every branch, including when none matched (not timed out, no error, not
                // done); in that case no message is dispatched.
                Dispose();
            }
        }

        private void Dispose()
        {
            if(!m_disposed)
            {
                // Removing the request from the manager's list is what lets Update's loop move on
                // without raising its index.
                Singleton<NetworkManager>.Instance.RemoveRequest(this);
                m_request.Dispose();
                m_disposed = true;
            }
        }
    }

    public class NetworkManager : Singleton<NetworkManager>
    {

        /// <summary>
        /// Maps each request type to the path appended to _hostUrl. The same path serves as the
        /// message Cmd and as the key into _handlerDic.
        /// </summary>
        public static Dictionary<NetRequestType, string> Router = new Dictionary<NetRequestType, string> {
        { NetRequestType.createuserdata ,"user/create"},
        { NetRequestType.getuserdata,"user/get"},
        { NetRequestType.updateuserdata,"user/update"},
        { NetRequestType.sendfriendrequest,"user/sendfriendrequest"},
        { NetRequestType.addfriend,"user/addfriend"},
        { NetRequestType.fetchfriendlist,"user/fetchfriends"},
        { NetRequestType.removefriend,"user/removefriend"},
        { NetRequestType.sendGift,"user/sendgift"},
        { NetRequestType.receievegift,"user/getgift"},
        { NetRequestType.fetchleadboard,"user/fetchleadboard"},
        { NetRequestType.getbasicuserdatas,"user/getbasic"},
        { NetRequestType.checkiapreceipt,"order/check"},
        { NetRequestType.postorder,"order/post"},
        { NetRequestType.getnotice,"notice/get"},
        { NetRequestType.resetgift,"user/resetgift"},
        { NetRequestType.getsupporter,"user/getsupporter"},
        { NetRequestType.searchfriend,"user/searchfriend"},
        { NetRequestType.removefriendrequest,"user/removerequest"},
        { NetRequestType.updatescore,"user/updatescore"}
        };

        private string _hostUrl = "http://game-server.example/";

        private bool _initOk = false;
        private List<HttpObject> _inProgramHttp = new List<HttpObject>();
        private List<string> _disposeHttpObj = new List<string>();

        private Queue<ProtocolMessage> _receieveMessage = new Queue<ProtocolMessage>();

        private List<ProtocolMessage> _waitMessage = new List<ProtocolMessage>();

        private Dictionary<string, INetworkHandlerBase> _handlerDic = new Dictionary<string, INetworkHandlerBase>();

        /// <summary>
        /// Seconds, since it is counted down with Time.deltaTime.
        /// </summary>
        private static float TIMEOUT = 10f;

        private List<WebRequest> m_request = new List<WebRequest>();

        public Dictionary<string, INetworkHandlerBase> NethanderDic
        {
            get
            {
                return _handlerDic;
            }
        }

        public bool InitOK
        {
            get
            {
                return _initOk;
            }
        }


        public void Init()
        {
            // The guard matters because InitNetHandler uses Dictionary.Add, which throws if the
            // same route is registered twice.
            if (!_initOk)
            {
                InitNetHandler();
                _initOk = true;
            }
        }



        public void RegistRequest(WebRequest req)
        {
            m_request.Add(req);
        }

        public void RemoveRequest(WebRequest req)
        {
            m_request.Remove(req);
        }

        public void InitNetHandler()
        {
            // Routes with no entry here, such as getsupporter, end at the missing-handler log in
            // HandlerProtocolMessage.
            _handlerDic.Add(Router[NetRequestType.createuserdata], new CreateUserDataHandler());
            _handlerDic.Add(Router[NetRequestType.getuserdata], new GetUserDataHandler());
            _handlerDic.Add(Router[NetRequestType.checkiapreceipt], new IAPHandler());
            _handlerDic.Add(Router[NetRequestType.updateuserdata], new UpdateUserDataHandler());
            _handlerDic.Add(Router[NetRequestType.postorder], new DiscardHandler());
            _handlerDic.Add(Router[NetRequestType.addfriend], new AddFriendHandler());
            _handlerDic.Add(Router[NetRequestType.fetchfriendlist], new FetchFriendsHandler());
            _handlerDic.Add(Router[NetRequestType.removefriend], new RemoveFriendHander());
            _handlerDic.Add(Router[NetRequestType.sendGift], new SendGiftHandler());
            _handlerDic.Add(Router[NetRequestType.receievegift], new ReceieveGiftHandler());
            _handlerDic.Add(Router[NetRequestType.getnotice], new GetNotificationHandler());
            _handlerDic.Add(Router[NetRequestType.fetchleadboard], new FetchLeadboardHandler());
            _handlerDic.Add(Router[NetRequestType.getbasicuserdatas], new GetBasicUserDatasHandler());
            _handlerDic.Add(Router[NetRequestType.resetgift], new ResetGiftHandler());
            _handlerDic.Add(Router[NetRequestType.sendfriendrequest], new SendFriendRequestHandler());
            _handlerDic.Add(Router[NetRequestType.searchfriend], new SearchFriendHandler());
            _handlerDic.Add(Router[NetRequestType.removefriendrequest], new RemoveFriendRequestHandler());
            _handlerDic.Add(Router[NetRequestType.updatescore], new UpdateScoreHandler());
        }


        private IEnumerator SendAsync(ProtocolMessage message)
        {
            // message.Cmd is expected to be a Router path such as user/get, which completes the
            // URL.
            string url = _hostUrl + message.Cmd;

            WebRequest request = new WebRequest(url, "POST", message.Cmd, TIMEOUT);
            // Outbound encoding: GZip the content, Base64 it, then encrypt the Base64 string. The
            // encrypted bytes are posted raw as octet-stream.
            byte[] zipData = MRGameUtility.GZipCompress(message.Content);
            byte[] byteData = Encrypt.EncryptStringToBytes(Convert.ToBase64String(zipData));

            request.SetRequestHeader("Content-Type", "application/octet-stream");
            UploadHandler uploader = new UploadHandlerRaw(byteData);
            request.uploadHandler = uploader;
            request.downloadHandler = new DownloadHandlerBuffer();
           // The coroutine waits on the send. If the timeout fired first, the request is already
           // disposed and HandleRequest below does nothing, because m_disposed is set.
           yield return request.Send();
           request.HandleRequest();
        }

        public void Send(ProtocolMessage message)
        {
            // A null message is logged and dropped without starting a coroutine.
            if (message == null)
            {
                Debug.LogError("Send null message");
                return;
            }

            StartCoroutine(SendAsync(message));

        }

        /// <summary>
        /// Returns the empty string on every path. Results reach the game only through the handler:
        /// ParseReceieve gets the content, which may be empty, and Execute gets the parsed data and
        /// the NetCode, even for timeouts and errors.
        /// </summary>
        public string HandlerProtocolMessage(ProtocolMessage message)
        {
            string json = string.Empty;

            if (NethanderDic.ContainsKey(message.Cmd))
            {
                INetworkHandlerBase handler = NethanderDic[message.Cmd];
                NetDataBase data = handler.ParseReceieve(message.Content);
                handler.Execute(data, message.Code);
            }
            else
            {
                Debug.LogError("Find Protocol Message Handler Error !");
            }


            return json;
        }

        private void Update()
        {
            // The index moves on only when nothing was removed. HandleRequest disposes the
            // request, which takes it out of m_request and shifts the next request into slot i.
            for(int i = 0 ; i < m_request.Count ; )
            {
                if( m_request[i].CheckTimeOut(Time.deltaTime))
                {
                    m_request[i].HandleRequest();
                }
                else
                {
                    i++;
                }
            }

        }
    }

}
