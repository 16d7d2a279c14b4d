/*
 * Hashes strings to 32-bit values with FNV-1a and has two methods that return fixed strings; the
 * hash and those methods share no state.
 */
using ChatManagerShared;
using Newtonsoft.Json;
using System.Buffers.Text;
using System.Net.Http;
using System.Reactive.Linq;
using System.Web;
using Websocket.Client;
using System.Net.Http.Json;
using System.Runtime.ConstrainedExecution;
using System.Collections.Concurrent;
using Microsoft.VisualBasic;
using System.Net.WebSockets;

namespace ChatShopeeCoId
{
    internal sealed class ChatShopeeCoIdHelper
    {
        internal static uint ComputeStringHash(string s)
        {
            // Null maps to 0, which differs from the empty-string result.
            if (s == null)
            {
                return 0;
            }

            // use FNV hash algorithm
            uint hash = 2166136261;
            for (int i = 0; i < s.Length; i++)
            {
                // Each char is XORed into the hash before it is multiplied by the FNV prime, and
                // unchecked lets the product wrap modulo 2^32; an empty string skips the loop and
                // returns 2166136261.
                hash = unchecked((s[i] ^ hash) * 16777619);
            }
            
            return hash;
        }

        public static string baaea3c693190de8c4713a37ee783404()
        {
            return "c67323be824c9b48a5d53afed9214892";
        }

        public static string b1fcf490f17e229a6f9ed0b7691b4b0d()
        {
            return "e0ecc5eed09e15a67c36dbde375433fc";
        }
    }
}
