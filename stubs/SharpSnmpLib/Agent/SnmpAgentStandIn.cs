// Stand-in written for this project: the SNMP agent of a simulated device (no counterpart in Lextm.SharpSnmpLib).
using System;
using System.Collections.Generic;
using System.Linq;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib.Agent
{
    /// <summary>
    /// Answers SNMP v1/v2c Get and GetNext requests from the values of one simulated device.
    /// </summary>
    public static class SnmpAgentStandIn
    {
        /// <summary>
        /// Returns the response bytes, or null when the request is no v1/v2c Get/GetNext, cannot be
        /// parsed or names another community (a null community accepts any).
        /// </summary>
        public static byte[] Respond(byte[] request, IDictionary<ObjectIdentifier, ISnmpData> values, string community = null)
        {
            if (request == null || values == null)
            {
                return null;
            }

            ISnmpMessage message;
            try
            {
                message = MessageFactory.ParseMessages(request, 0, request.Length, new UserRegistry())[0];
            }
            catch (Exception)
            {
                return null;
            }

            bool isGet = message is GetRequestMessage;
            if ((!isGet && !(message is GetNextRequestMessage))
                || (community != null && message.Community.ToString() != community))
            {
                return null;
            }

            ISnmpPdu pdu = message.Scope.Pdu;
            var answers = new List<Variable>();
            for (int i = 0; i < pdu.Variables.Count; i++)
            {
                ObjectIdentifier id = pdu.Variables[i].Id;
                Variable answer = isGet ? Get(id, values) : GetNext(id, values);
                if (message.Version == VersionCode.V1 && IsException(answer.Data))
                {
                    // v1 knows no exceptions: the whole request fails with noSuchName at this binding.
                    return new ResponseMessage(pdu.RequestId.ToInt32(), message.Version, message.Community, ErrorCode.NoSuchName, i + 1, pdu.Variables).ToBytes();
                }

                answers.Add(answer);
            }

            return new ResponseMessage(pdu.RequestId.ToInt32(), message.Version, message.Community, ErrorCode.NoError, 0, answers).ToBytes();
        }

        private static bool IsException(ISnmpData data)
        {
            return data is NoSuchObject || data is NoSuchInstance || data is EndOfMibView;
        }

        private static Variable Get(ObjectIdentifier id, IDictionary<ObjectIdentifier, ISnmpData> values)
        {
            ISnmpData data;
            if (values.TryGetValue(id, out data) && data != null)
            {
                return new Variable(id, data);
            }

            // The object exists when some instance lies below the requested OID's parent.
            uint[] arcs = id.ToNumerical();
            bool objectKnown = arcs.Length > 1 && values.Keys.Any(k => k.StartsWith(new ObjectIdentifier(arcs.Take(arcs.Length - 1).ToArray())));
            return new Variable(id, objectKnown ? (ISnmpData)new NoSuchInstance() : new NoSuchObject());
        }

        private static Variable GetNext(ObjectIdentifier id, IDictionary<ObjectIdentifier, ISnmpData> values)
        {
            ObjectIdentifier next = null;
            foreach (KeyValuePair<ObjectIdentifier, ISnmpData> pair in values)
            {
                if (pair.Value != null && pair.Key.CompareTo(id) > 0 && (next == null || pair.Key.CompareTo(next) < 0))
                {
                    next = pair.Key;
                }
            }

            return next == null ? new Variable(id, new EndOfMibView()) : new Variable(next, values[next]);
        }
    }
}
