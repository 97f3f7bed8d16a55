/*
 * Reads claims from a dot-separated token by decoding its second segment from base64url to UTF-8
 * text and deserializing it as JSON. Access levels are kept per token string in a static
 * dictionary, so each token is decoded for that purpose only once.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dravinix
{
    public static class TokenHelper
    {
        /// <summary>
        /// Keyed by the full token text. Nothing here removes entries.
        /// </summary>
        static Dictionary<string, int> CacheAccessLevels = new Dictionary<string, int>();
        
        public static TokenPayload GetTokenPayloadWithoutVerify(string token)
        {
            // Only segment 1 is read; the other segments are ignored.
            string[] parts = token.Split('.');
            var payloadJson = parts[1].FromBase64UrlStringToUtf8();
            return JsonConvert.DeserializeObject<TokenPayload>(payloadJson);
        }
        
        public static long GetPlayerIdFromToken(string token)
        {
            var payload = GetTokenPayloadWithoutVerify(token);
            var id = payload.ClientId;

            long lid;
            // A ClientId that is not a valid long gives 0.
            var playerID = long.TryParse(id, out lid) ? lid : 0;

            return playerID;
        }

        public static int GetAccessLevelFromToken(string token)
        {
            int accessLevel;
            if (CacheAccessLevels.TryGetValue(token, out accessLevel))
            {
                return accessLevel;
            }

            var payload = GetTokenPayloadWithoutVerify(token);
            accessLevel = payload.AccessLevel; 
            // Stored after the first decode, so later calls with the same token skip parsing.
            CacheAccessLevels[token] = accessLevel;
            return accessLevel;
        }
    }
}
