/*
 * Keeps a static registry of named listeners. post passes a state object to each Notification
 * under a name and drops the ones that return true. All methods lock the same dictionary.
 */
using System;
using System.Collections.Generic;
namespace FensaLia
{

public class Linker
{

    /// <summary>
    /// MainGame reads this flag to load game data on a new thread instead of the dispatch queue.
    /// </summary>
    public static bool IOS = false; 
    public static bool SwapScreenSize = false; 

    static Dictionary<string, List<Notification>> _notifs = new Dictionary<string, List<Notification>>();
    public static void listen(string name, Notification notif)
    {
        lock(_notifs)
        {
            if( !_notifs.ContainsKey(name) )
            {
                var list = new List<Notification>();
                _notifs[name] = list;
            }
            // Duplicates are kept, so one delegate added twice runs twice per post.
            _notifs[name].Add(notif);
        }
    }

    public static void removeListener(string name, Notification notif)
    {
        lock(_notifs)
        {
            if( _notifs.ContainsKey(name) )
            {
                var list = _notifs[name];
                if( list.Contains(notif) ) list.Remove(notif);
                if( list.Count == 0 ) _notifs.Remove(name);
            }
        }
    }

    public static void post(string name, object state)
    {
        lock(_notifs)
        {
            if( _notifs.ContainsKey(name) )
            {
                var list = _notifs[name];
                // Looping over a snapshot lets listeners be removed mid-loop. The lock stays held
                // while the callbacks run.
                foreach( var not in list.ToArray() )
                {
                    if( not(state) ) list.Remove(not);
                }
                if( list.Count == 0 ) _notifs.Remove(name);
            }
        }
    }
}

}
