/*
 * Describes an on-screen keyboard prompt posted with a Keyboard_Show notification.
 */
namespace FensaLia
{



public class KeyboardInfo
{

    public string title;
    public string message;
    public string defaultText = "";
    public bool secureText;
}

}
