/*
 * The result of one request: the parsed JSON reply, or an error code with its message. A JSON
 * reply counts as an error when it is null or carries a nonzero errorCode. The other two
 * constructors always produce errors. ErrorMessage and FullError give the message only for error
 * responses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace Net.Core
{
    public class NetResponse : Dictionary<string, String>
    {
        private JSONNode _Data;
        private bool _Error;
        private int _ErrorCode;
        private string _ErrorMsg;

        private static string ERROR_CODE = "errorCode";

        public NetResponse(JSONNode data)
        {
            _Error = false;
            _Data = data;

            if (data == null)
            {
                // A null reply, such as unparsable text, gets code 1000000, and being nonzero, it
                // is always an error.
                _ErrorCode = 1000000;
                _Error = (_ErrorCode != 0);

                if (_Error)
                {
                    _ErrorMsg = "Invalid data!";
                }

                return;
            }

            // A missing or empty errorCode, or one equal to 0, leaves the response successful with
            // code 0.
            if (!string.IsNullOrEmpty(data[ERROR_CODE].Value))
            {
                _ErrorCode = data[ERROR_CODE].AsInt;
                _Error = (_ErrorCode != 0);

                if (_Error)
                {
                    _ErrorMsg = data["errorMessage"].Value;
                }
            }
        }

        public NetResponse(string error)
        {
            _Error = true;

            // Splits text such as "404 Not Found" at the first space. The part before it becomes
            // the code, or 0 if it is not numeric, and the rest becomes the message.
            var parts = error.Split(new[] { ' ' }, 2);
            int.TryParse(parts[0], out _ErrorCode);
            _ErrorMsg = parts[1];
        }

        public NetResponse(BelnotiaErrorType errorType, string msg)
        {
            _Error = true;
            _ErrorCode = (int) errorType;
            _ErrorMsg = msg;
        }

        public string ErrorMessage
        {
            get
            {
                if (_Error)
                {
                    return _ErrorMsg;
                }

                return string.Empty;
            }
        }

        public int ErrorCode
        {
            get { return _ErrorCode; }
            set
            {
                _ErrorCode = value;
                Debug.LogError("NetResponse ErrorCode changing denied!");
            }
        }

        public bool IsError
        {
            get { return _Error; }
        }

        public JSONNode Data
        {
            get { return _Data; }
        }

        public string FullError
        {
            get
            {
                // For example, an unparsable reply gives "Invalid data! (1000000)".
                if (_Error)
                {
                    return _ErrorMsg + " (" + _ErrorCode + ")";
                }

                return "No errors!";
            }
        }
    }
}
