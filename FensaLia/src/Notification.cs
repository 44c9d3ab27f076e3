/*
 * Declares a delegate that takes an object state and returns Boolean.
 */
using System;

namespace FensaLia
{
    public delegate Boolean Notification(object state);
}
