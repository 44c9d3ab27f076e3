using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Utils;

#if IOS
using MonoTouch.Foundation;
using MonoTouch.StoreKit;
#endif

namespace FensaLia.Main
{
    public class Purchasing
    {
        private static PurchaseCallback _callback;

        public static string[] ids;
        public static int[] values;

        public static IAPProduct[] Products;

        public static void Init(Callback callback)
        {
            if (values == null)
            {
                Networking.Client.shared.Send(new GetProductsPacket());
                PacketHandler.AddHandler(PacketType.PRODUCTINFO, delegate (Packet packet)
                {
                    ProductInfoPacket ro = packet as ProductInfoPacket;
                    values = ro.amounts;
                    ids = ro.ids;
                    Linker.post("purchase_init", callback);
                    return true;
                });
            }
            else
                Linker.post("purchase_init", callback);
        }

        public static void Purchase(IAPProduct p, PurchaseCallback callback)
        {
            if (p == null)
            {
                callback(PurchaseStatus.Failed);
                return;
            }
            _callback = callback;
            Linker.listen("purchase_finished", new Notification(PurchaseFinished));
			Linker.post("purchase_gold", p);
        }

        private static bool PurchaseFinished(object state)
        {
            if (_callback != null)
                _callback((PurchaseStatus)state);
            return true;
        }
    }

    public class IAPProduct
    {
        public string Description
        {
            get;
            set;
        }

        public string Price
        {
            get;
            set;
        }

        public string ProductIdentifier
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public string TypeString
        {
            get;
            set;
        }

        public object Product
        {
            get;
            set;
        }
    }
}
