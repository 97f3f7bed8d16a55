// The game's own connect signature of the realtime client and the factory that supplies it (own code written from its users).
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dravinix.Realtime
{
    public interface ISignatureFactory
    {
        Task<Signature> CreateConnectSignature(string clientId);
        void SetSign(IDictionary<string, object> sign);
    }

    public class Signature
    {
        public string Content { get; }
        public long Timestamp { get; }
        public long ExpireAt { get; }
        public string Nonce { get; }

        public Signature(string content, long timestamp, long expireAt, string nonce)
        {
            Content = content;
            Timestamp = timestamp;
            ExpireAt = expireAt;
            Nonce = nonce;
        }
    }
}
