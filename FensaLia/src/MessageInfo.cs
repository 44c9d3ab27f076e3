/*
 * Carries the title, text, button labels and callback of a message shown by posting Message_Show.
 */
namespace FensaLia
{



public class MessageInfo
{

    public string title = "";
    public string message = "";
    public string[] buttons = {"Ok"};
    public MessageCallback call;

    public MessageInfo()
    {
    }

    public MessageInfo(string title, string message, MessageCallback call, params string[] buttons)
    {
        this.title = title;
        this.message = message;
        this.call = call;
        // An empty list keeps the default single Ok button.
        if(buttons.Length != 0)
            this.buttons = buttons;
    }
}

}
