/*
 * Returns purchasable products as an int count followed by each PurchaseProduct, which writes
 * itself and is rebuilt by its reader constructor.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Tools;
using WelleMex.Structures;

namespace WelleMex.Packets.WebServer
{
    public class WbProductsResp : WbPacket
    {
        public PurchaseProduct[] Products;

        public override WbPacketType Type
        {
            get { return WbPacketType.ProductsResp; }
        }

        public override void Read(ByteReader r)
        {
            // Elements are read one by one into a list, then turned into the Products array.
            int count = r.ReadInt32();
            var products = new List<PurchaseProduct>();
            for (int i = 0; i < count; i++)
                products.Add(new PurchaseProduct(r));
            Products = products.ToArray();
        }

        public override void Write(ByteWriter w)
        {
            w.Write(Products.Length);
            for (int i = 0; i < Products.Length; i++)
                Products[i].Write(w);
        }
    }
}
