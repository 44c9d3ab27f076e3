/*
 * Wraps a list of ServerInfo entries as one response body.
 */
using WelleMex.Structures;
using System.Collections.Generic;

namespace WelleMex.WebResponses {
    public class ServerListResponse {
        public List<ServerInfo> Servers { get; set; }
    }
}
