/*
 * Describes one alert: title, message, button labels and a callback that takes an int.
 */
namespace FensaLia.Darza.Game.UI.Alerts;

using System;

public struct AlertData
{

    public string Title;
    public string Message;
    public string[] Buttons;
    public Action<int> Callback;

}
