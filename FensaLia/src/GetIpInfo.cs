/*
 * Holds the string callback sent with an Http_GetIP notification.
 */
using System;

namespace FensaLia
{



public class GetIpInfo
{

    public Action<string> callback;
}

}
