/*
 * Reads the box's item list and chance weights, then normalizes the weights so they sum to 1.
 * Items[i] pairs with Chances[i], but the two list lengths are not compared.
 */
#region

using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Tools;

#endregion

namespace JalbeVia.Data.Items
{
    public class MysteryBoxData : ItemData
    {
        public short[] Items;
        public double[] Chances;
        public int Row;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            Items = StringUtils.FromElementsSplitByComma(ElementValue(element, "Items", "-1"), StringUtils.ParseShort)
                .ToArray();
            var unNormalizedChances =
                StringUtils.FromElementsSplitByComma(ElementValue(element, "Chances", "1"), a => double.Parse(a, CultureInfo.InvariantCulture))
                    .ToArray();
            Chances = new double[unNormalizedChances.Length];
            Row = int.Parse(ElementValue(element, "Row", "1"));
            // Normalization example: weights "1,3" sum to 4 and become 0.25 and 0.75. The default
            // "1" becomes 1.0. If every weight is 0, the sum is 0 and each chance becomes NaN.
            var sum = 0d;
            foreach (var chanceAmt in unNormalizedChances)
                sum += chanceAmt;
            for (var i = 0; i < unNormalizedChances.Length; i++)
                Chances[i] = unNormalizedChances[i]/sum;
        }
    }
}
