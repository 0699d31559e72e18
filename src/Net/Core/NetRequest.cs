/*
 * A request holds its command name, with string parameters kept in the dictionary itself. It also
 * carries optional binary fields, a process-wide increasing pid, and success and error callbacks.
 * Numeric and boolean parameters are stored as strings, and adding an existing key replaces its
 * value. CallEvents runs one of the two callbacks depending on the response, then removes every
 * listener, so each subscription fires at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Net.Core
{
    public class NetRequest : Dictionary<string, string>
    {
        private readonly string _Command;
        private int _Pid;

        /// <summary>
        /// A shared counter: each constructor takes the current value and then increments it. Pids
        /// therefore start at 1 and follow creation order, relogin requests included.
        /// </summary>
        public static int NEXT_PID = 1;

        private Dictionary<string, byte[]> _DataFields;

        public NetRequest(string command)
        {
            _Command = command;
            _Pid = NEXT_PID++;
        }

        public Action<NetRequest, NetResponse> SuccessEvent;
        public Action<NetRequest, NetResponse> ErrorEvent;

        /// <summary>
        /// Removes each delegate in the invocation list, leaving both events null.
        /// </summary>
        private void ClearListeners()
        {
            if (SuccessEvent != null)
            {
                foreach (var a in SuccessEvent.GetInvocationList())
                {
                    SuccessEvent -= (Action<NetRequest, NetResponse>) a;
                }
            }

            if (ErrorEvent != null)
            {
                foreach (var a in ErrorEvent.GetInvocationList())
                {
                    ErrorEvent -= (Action<NetRequest, NetResponse>) a;
                }
            }
        }

        public void AddParam(string key, string value)
        {
            if (ContainsKey(key))
            {
                this[key] = value;
            }
            else
            {
                Add(key, value);
            }
        }

        public void AddParam(string key, long value)
        {
            AddParam(key, value.ToString());
        }

        /// <summary>
        /// Stored as "1" or "0" through the long overload.
        /// </summary>
        public void AddParam(string key, bool value)
        {
            AddParam(key, value ? 1 : 0);
        }

        public void AddBinaryData(string key, byte[] value)
        {
            if (_DataFields == null)
            {
                _DataFields = new Dictionary<string, byte[]>();
            }
            _DataFields[key] = value;
        }

        public void RemoveParam(string key)
        {
            if (ContainsKey(key))
            {
                Remove(key);
            }
        }

        public string GetParamsString(string separator = "")
        {
            return String.Join(separator, this.Select(n => n.Key + "=" + n.Value).ToArray());
        }

        /// <summary>
        /// Lists only the keys, as "key=&lt;data&gt;". It returns "&lt; Empty &gt;" when no binary
        /// field was ever added.
        /// </summary>
        public string GetBinaryParams(string separator = "")
        {
            if (_DataFields == null)
            {
                return "< Empty >";
            }

            return String.Join(separator, _DataFields.Select(n => n.Key + "=<data>").ToArray());
        }

        /// <summary>
        /// Keys are sorted with the default string comparison and joined as key=value. For example,
        /// the keys pid, app_id and sid give "app_id=…" + separator + "pid=…" + separator +
        /// "sid=…". AddHash signs this string with an empty separator.
        /// </summary>
        public string GetOrderedParamsString(string separator = "")
        {
            var keysList = Keys.ToList();
            keysList.Sort();
            var result = string.Empty;
            for (var i = 0; i < keysList.Count; ++i)
            {
                if (i > 0)
                {
                    result += separator;
                }
                result += keysList[i] + "=" + this[keysList[i]];
            }
            return result;
        }

        public string Command
        {
            get { return _Command; }
        }

        public int Pid
        {
            get { return _Pid; }
        }

        /// <summary>
        /// Exactly one side runs: the error callback for an error response, otherwise the success
        /// callback. Listeners are then cleared even if neither was attached.
        /// </summary>
        public void CallEvents(NetResponse response)
        {
            if (response.IsError)
            {
                if (ErrorEvent != null)
                {
                    ErrorEvent(this, response);
                }
            }
            else if (SuccessEvent != null)
            {
                SuccessEvent(this, response);
            }

            ClearListeners();
        }

        public Dictionary<string, byte[]> DataFields
        {
            get { return _DataFields; }
        }

        /// <summary>
        /// Returns null for a missing key instead of throwing.
        /// </summary>
        public string getParam(string key)
        {
            if (ContainsKey(key))
            {
                return this[key];
            }
            else
            {
                return null;
            }
        }
    }
}
