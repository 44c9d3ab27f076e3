/*
 * Tests how game data is read: decimal values must parse the same under a culture that uses a
 * decimal comma, and one malformed data file must not stop the others from loading. Both tests
 * change shared static state (the current culture, FileVersions.FileDictionary, GameData.Shared
 * and DataManager.Data), and each restores it in a finally block. The class is in the client
 * statics collection, so it doesn't run in parallel with the other tests there.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using FensaLia.Data;
using JalbeVia.Data;
using Xunit;

namespace Tests
{
    [Collection(ClientStatics.Name)]
    public class GameDataTests
    {
        [Fact]
        public void DecimalsInTheDataAreReadAlikeUnderACommaDecimalCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            // de-DE reads "0.5" as a comma-decimal culture would, so this catches parsing that
            // depends on the culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var data = new GameData(true);
                data.ParseXml(XElement.Parse(
                    "<Objects><Object type=\"0x1110\" id=\"Health Potion\"><Class>Item</Class><File>Items</File><Index>10</Index><Scale>0.5</Scale></Object>" +
                    "<Object type=\"0x1111\" id=\"Mana Potion\"><Class>Item</Class><File>Items</File><Index>10</Index></Object>" +
                    "<Affix type=\"1\" id=\"Keen\"><Group>Keen</Group><Tier>1</Tier><Weight>1</Weight><SlotType>Axe</SlotType><Damage>1.5</Damage></Affix></Objects>"));

                Assert.Equal(0.5f, data.Items[0x1110].Scale);
                // Mana Potion has no Scale element, so the test expects a Scale of 1.
                Assert.Equal(1f, data.Items[0x1111].Scale);
                Assert.Equal(1.5f, data.Affixes[1].Damage);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AFileThatFailsToParseIsSkippedAndTheOthersStillLoad()
        {
            // The entries are copied before the dictionary is cleared, so they can be put back
            // afterwards.
            var files = new Dictionary<string, FileDesc>(FileVersions.FileDictionary);
            var shared = GameData.Shared;
            FileVersions.FileDictionary.Clear();
            // "<Objects><Object" is cut off and can't be parsed as XML.
            FileVersions.FileDictionary["Broken"] = new FileDesc { AssetName = "Broken", IsXml = true, Buffer = Encoding.UTF8.GetBytes("<Objects><Object") };
            FileVersions.FileDictionary["Items"] = new FileDesc
            {
                AssetName = "Items", IsXml = true,
                Buffer = Encoding.UTF8.GetBytes("<Objects><Object type=\"0x1110\" id=\"Health Potion\"><Class>Item</Class><File>Items</File><Index>10</Index></Object></Objects>")
            };
            try
            {
                DataManager.LoadGameData();

                // Items comes after Broken here, yet its object must still load.
                Assert.True(DataManager.Data.Items.ContainsKey(0x1110));
            }
            finally
            {
                FileVersions.FileDictionary.Clear();
                foreach (var file in files)
                    FileVersions.FileDictionary[file.Key] = file.Value;
                // Both references are reset, because the load replaces DataManager.Data.
                DataManager.Data = GameData.Shared = shared;
            }
        }
    }
}
