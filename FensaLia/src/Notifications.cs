namespace FensaLia
{



/// <summary>
/// Names used as dictionary keys by Linker; each value must stay distinct, or two notifications
/// would reach the same listeners. Trailing comments name the state object each carries.
/// </summary>
public class Notifications
{

    public const string Keyboard_Show = "show_keyboard"; // KeyboardInfo
    public const string Keyboard_Result = "result_keyboard"; // String
    public const string Keyboard_Dismiss = "dismiss_keyboard"; // String

    public const string Message_Show = "message_show"; // MessageInfo

    public const string Purchase_Init = "purchase_init"; // Bool indicating whether or not the store is available
    // String - item requested: gold_x - open dialog to purchase
    public const string Purchase_Gold = "purchase_gold"; 
    public const string Purchase_Finished = "purchase_finished"; // IAPProduct
    // (string - order id, long - price in cents, string - product id)
    public const string Purchase_Verify = "verify_purchase"; // PurchaseInfo
    // no data
    public const string Purchase_Closed = "purchase_closed";

    // no data
    public const string GameCenter_Authenticate = "gamecenter_authenticate"; 

    // no data
    public const string Application_ResignActive = "application_resignactive"; 
    // no data
    public const string Application_BecameActive = "application_becameactive"; 

    // long int - amount in cents/low denomination
    // Result should be a string of the passed in price formatted according to the phone region - ie EUR5,99
    public const string Format_Price = "format_price"; 

    // String
    public const string Chat_Show = "chat_show";
    // String
    public const string Chat_Result = "chat_result"; 

    // no data
    public const string Chat_WillShow = "chat_willshow";
    // no data
    public const string Chat_WillHide = "chat_willhide";
    // no data
    public const string Chat_Hide = "chat_hide";

    public const string Http_GetIP = "http_getip"; // GetIpInfo
    public const string Analytics_BoughtItem = "gai_boughtitem"; // BoughtItemData
    public const string Analytics_IAP = "gai_iap"; // IAPData

    // no data
    public const string iCloud_Save = "icloud_save";

    // NotificationData
    public const string Notification_Make = "notif_make";
    // System.Action (NotificationSettings)
    public const string Notification_Register = "notif_register";
}

}
