/*
 * A MonoBehaviour singleton that posts NetRequests to the HTTP service strictly one at a time.
 * Send adds a request to a FIFO queue and starts a coroutine only when the queue was empty. The
 * coroutine adds the session id, pid, app id and an HMAC-SHA1 signature, then posts the form with
 * WWW and wraps the reply in a NetResponse. It then fires the request's events, dequeues the
 * request, and starts the next one. The request in flight stays at the head until it is handled,
 * so Peek always returns it. On error code 108, a relogin is sent outside the queue, and if it
 * succeeds the head request is sent again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using SimpleJSON;

namespace Net.Core
{
    public class BelnotiaServer : MonoBehaviour
    {
        private string _ServerName = "belnotia-prod.ralnotra.example";
        private bool _Secured = false;
        /// <summary>
        /// The default port of 80 is left out of the URL. The URL is rebuilt by UpdateUrl whenever
        /// any endpoint property changes.
        /// </summary>
        private int _ServerPort = 80;

        private string _Url;
        /// <summary>
        /// The last non-empty session_key from a successful reply. It is sent as sid on every later
        /// request, including relogins.
        /// </summary>
        private string _SessionID;
        private string _UrlSuffix = string.Empty;

        private HMACSHA1 hashProvider;
        private bool Logging = false;

        /// <summary>
        /// Holds pending requests; the one in flight stays at the head until its reply has been
        /// dispatched.
        /// </summary>
        private Queue<NetRequest> _RequestsQueue;

        public delegate NetRequest LoginRequestDelegate();
        /// <summary>
        /// Factory for a fresh login request, used when the session expires. The registration and
        /// login handlers set it; while it is null, a 108 error goes to the request's own error
        /// handler.
        /// </summary>
        public LoginRequestDelegate LoginRequest;

        private static string SESSION_PARAM = "session_key";
        private static string APPLICATION_ID = "com.quadatix.teamforce";
        /// <summary>
        /// Used both as the HMAC key and as a suffix of the signed string.
        /// </summary>
        private static string PUBLIC_DATA = "YOUR_SIGNATURE_KEY";



        private static BelnotiaServer _instance;

        private void Awake()
        {
            // A second instance logs an error and returns before initialising. _instance keeps
            // pointing at the first instance.
            if (_instance != null)
            {
                Debug.LogError("BelnotiaServer should be only ONE!");
                return;
            }

            _instance = this;

            Debug.Log("BelnotiaServer Awake!");

            _RequestsQueue = new Queue<NetRequest>();
            hashProvider = new HMACSHA1(Encoding.ASCII.GetBytes(PUBLIC_DATA));

            UpdateUrl();
        }

        IEnumerator SendPostRequest(NetRequest request, bool relogin = false)
        {
            // sid is added before signing so that the signature also covers it. On a retry after
            // relogin, the new sid replaces the old one.
            if (!string.IsNullOrEmpty(_SessionID))
            {
                request.AddParam("sid", _SessionID);
            }

            request.AddParam("pid", request.Pid);
            request.AddParam("app_id", APPLICATION_ID);

            // This must run after every other parameter has been added, because the signature
            // covers the full sorted parameter string.
            AddHash(request);

            // The endpoint is the base URL followed by the command name.
            WWW www = new WWW(_Url + request.Command, CreateForm(request));

            if (Logging && request.Command != RequestType.SAVE_PROFILE)
            {
                Debug.Log("[BelnotiaServer] Send to " + www.url + "\nParams:\n" + request.GetOrderedParamsString("\n") + "\nBinary:\n" +
                          request.GetBinaryParams("\n"));
            }

            while (!www.isDone)
            {
                yield return www;
            }

            NetResponse response;
            if (!string.IsNullOrEmpty(www.error))
            {
                // Any transport error becomes HttpErrorUrlNotFound, with the WWW error text as its
                // message.
                response = new NetResponse(BelnotiaErrorType.HttpErrorUrlNotFound, www.error);
                Debug.Log("[BelnotiaServer] " + request.Command + " error data: " + www.error);
            }
            else
            {
                // Text that is not JSON parses to null, which NetResponse turns into an error with
                // code 1000000.
                response = new NetResponse(JSON.Parse(www.text));
                if (!response.IsError)
                {
                    //Получаем session_id каждый раз
                    string sid = response.Data[SESSION_PARAM].Value;
                    // A reply without session_key keeps the current session id.
                    if (!string.IsNullOrEmpty(sid))
                    {
                        _SessionID = sid;
                    }
                }
            }

            if (Logging)
            {
                if (response.IsError)
                {
                    Debug.LogWarning("[BelnotiaServer] SendPostRequest " + request.Command + " ERROR: " + response.ErrorMessage + " (" +
                               response.ErrorCode + ")");
                }
                else
                {
                    Debug.Log("[BelnotiaServer] " + request.Command + " input data: " + www.text);
                }
            }

            // Code 108 triggers at most one relogin per attempt: the nested call runs with relogin
            // set to true, so a 108 returned to the login itself is not retried. The original
            // request stays at the head, and its events are not fired here.
            if (!relogin && response.IsError && response.ErrorCode == 108 && LoginRequest != null)
            {
                // Session expired - try to relogin
                yield return StartCoroutine(SendPostRequest(LoginRequest.Invoke(), true));
            }
            else if (!relogin)
            {
                //Relogin - not needed
                request.CallEvents(response);

                // The dequeue comes after the events fire. A Send made inside a handler therefore
                // sees a non-empty queue, does not start a second coroutine, and is picked up just
                // below.
                _RequestsQueue.Dequeue(); // Дождались ответа - можно выкинуть запрос
                if (_RequestsQueue.Count > 0)
                {
                    ProcessNextRequest();
                }
            }
            else if (!response.IsError && _RequestsQueue.Count > 0) //Relogin - success
            {
                // The relogin succeeded, and the original request is still at the head, so it is
                // sent again with the new sid and a fresh signature.
                ProcessNextRequest();
            }
            else
            {
                //Relogin failed! We are need to clear event queue
                NetRequest _firstRequest = _RequestsQueue.Dequeue();

                // When the relogin fails, the waiting request receives a NoInternet error, and the
                // queue moves on.
                _firstRequest.CallEvents(new NetResponse(BelnotiaErrorType.NoInternet, "Session expired. Relogin failed!"));

                if (_RequestsQueue.Count > 0)
                {
                    ProcessNextRequest();
                }
            }

            yield return response;
        }

        /// <summary>
        /// Removes any old sig first, so a resent request is not signed over its previous
        /// signature. For example, parameters b=2 and a=1 are signed as "a=1b=2" followed by
        /// PUBLIC_DATA. The HMAC is then Base64-encoded, with '/' and '+' replaced by '_' and '-'.
        /// </summary>
        private void AddHash(NetRequest request)
        {
            request.RemoveParam("sig");
            var str = request.GetOrderedParamsString(string.Empty) + PUBLIC_DATA;

            var shaHash = hashProvider.ComputeHash(Encoding.UTF8.GetBytes(str));

            var hash = System.Convert.ToBase64String(shaHash).Replace('/', '_').Replace('+', '-');

            request.AddParam("sig", hash);
        }

        private static WWWForm CreateForm(NetRequest request)
        {
            WWWForm form = new WWWForm();

            // A null value is logged but still passed to AddField.
            foreach (KeyValuePair<string, string> fieldValue in request)
            {
                if (fieldValue.Value == null)
                {
                    Debug.LogError("WWW | Createform: " + request.Command + " key " + fieldValue.Key + " is null!");
                }

                form.AddField(fieldValue.Key, fieldValue.Value);
            }

            if (request.DataFields != null)
            {
                foreach (KeyValuePair<string, byte[]> fieldValue in request.DataFields)
                {
                    form.AddBinaryData(fieldValue.Key, fieldValue.Value);
                }
            }

            return form;
        }

        public void Send(NetRequest request, bool post = true)
        {
            // With no network reachable, the request fails at once. Its error handlers run
            // synchronously inside Send, and the request is never queued.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                NetResponse response = new NetResponse(BelnotiaErrorType.NoInternet, "No internet connection");

                request.CallEvents(response);
                return;
            }

            _RequestsQueue.Enqueue(request);

            // Only a request arriving at an empty queue starts the coroutine; later ones wait for
            // the running coroutine to call ProcessNextRequest.
            if (_RequestsQueue.Count == 1)
            {
                ProcessNextRequest();
            }
        }

        private void ProcessNextRequest()
        {
            StartCoroutine(SendPostRequest(_RequestsQueue.Peek()));
        }

        private void UpdateUrl()
        {
            _Url = (_Secured ? "https" : "http") + "://" + _ServerName +
                   (_ServerPort != 80 ? ":" + _ServerPort : string.Empty) + "/" + _UrlSuffix;
        }

        public string UrlSuffix
        {
            get { return _UrlSuffix; }

            set
            {
                // null clears the suffix; any other value gets a slash appended, so "v2" is stored
                // and returned as "v2/".
                _UrlSuffix = value;

                if (_UrlSuffix == null)
                {
                    _UrlSuffix = string.Empty;
                }
                else
                {
                    _UrlSuffix = _UrlSuffix + "/";
                }

                UpdateUrl();
            }
        }

        public bool Secured
        {
            get { return _Secured; }

            set
            {
                _Secured = value;
                UpdateUrl();
            }
        }

        public int ServerPort
        {
            get { return _ServerPort; }

            set
            {
                _ServerPort = value;
                UpdateUrl();
            }
        }

        public string ServerName
        {
            get { return _ServerName; }

            set
            {
                if(string.IsNullOrEmpty(value))
                {
                    // null or empty falls back to "localhost".
                    value = "localhost";
                }

                _ServerName = value;
                UpdateUrl();
            }
        }

        public static BelnotiaServer Instance
        {
            get { return _instance; }
        }
    }
}
