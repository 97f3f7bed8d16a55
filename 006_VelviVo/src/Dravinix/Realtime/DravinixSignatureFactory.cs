/*
 * Caches a connect signature with its timestamp, nonce and expiry, and returns it until the expiry
 * passes. Once the current Unix time is past the stored expiry, CreateConnectSignature requests a
 * fresh one through the CreatSignature RPC. SetSign can fill the cache from a dictionary; given
 * null, it zeroes the expiry so the next call fetches a new signature.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dravinix;

namespace Dravinix.Realtime
{
    public class DravinixSignatureFactory : ISignatureFactory
    {
        private long _timestamp;
        private long _expireAt;
        private string _nonce;
        private string _signatureContent;

        public async Task<Signature> CreateConnectSignature(string clientId)
        {
            if (DateTimeEngine.GetUnixTime() > _expireAt)
            {
                JsonRPCResult result = await AsyncJsonRPC.Request("CreatSignature", new object[] { clientId });
                // All four keys must be present. Otherwise the method returns null and keeps the
                // old cached values, and because the expiry is still past, the next call tries
                // again.
                if (result.Success && result.ContainsKey("s") && result.ContainsKey("t") && result.ContainsKey("n") && result.ContainsKey("et"))
                {
                    _expireAt = (long)(object)result["et"];
                    _timestamp = (long)(object)result["t"];
                    _nonce = (string)(object)result["n"];
                    _signatureContent = (string)(object)result["s"];
                    return new Signature(_signatureContent, _timestamp, _expireAt, _nonce);
                }

                return null;
            }

            return new Signature(_signatureContent, _timestamp, _expireAt, _nonce);
        }

        public void SetSign(IDictionary<string, object> sign)
        {
            if (sign != null)
            {
                _timestamp = (long)sign["t"];
                _expireAt = (long)sign["et"];
                _nonce = (string)sign["n"];
                _signatureContent = (string)sign["s"];
                return;
            }

            _expireAt = 0L;
        }
    }
}
