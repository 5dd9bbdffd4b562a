/*
 * Loads and saves the player's currency balances and the no-ads and pixel-mode flags as XML under
 * data/balance in the persistent data folder. It uses the same current-or-Old loading and backup
 * saving as the other save files. When no readable file exists, a default object seeded from
 * values already in PlayerPrefs is written and then read back.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace Survival.Save
{
    public class BalanceCollection
    {

    }

	[XmlType("balance")]
	public class BalanceDataCollection
	{
		[XmlAttribute("golds")]
		public float Golds;

		[XmlAttribute("crystal_eggs")]
		public float CrystalEggs;

        [XmlAttribute("ancillary")]
        public float Ancillary;

        [XmlAttribute("noads")]
        public bool NoAds;

        [XmlAttribute("pixelmod")]
        public bool PixelMod;

        private static void NewTestCollections(string path)
		{
			var test = new BalanceDataCollection
			{
				CrystalEggs = PlayerPrefs.GetFloat("BalanceCrystalEgg", 0),
				Golds = PlayerPrefs.GetFloat("BalanceGold", 0),
                Ancillary = PlayerPrefs.GetFloat("BalanceAncillary", 0)
            };

            if (!PlayerPrefs.HasKey("Balance.noAds"))
            {
                // The key is created as 0 when missing, so NoAds starts false on a fresh install.
                PlayerPrefs.SetInt("Balance.noAds", 0);
                PlayerPrefs.Save();
            }
            test.NoAds = PlayerPrefs.GetInt("Balance.noAds") == 1;

            test.PixelMod = false;

            XmlSerializer serializer = new XmlSerializer(typeof(BalanceDataCollection), new XmlRootAttribute("balance"));
			var writer = new StreamWriter(path, false);
			serializer.Serialize(writer, test);
			writer.Close();
		}

		public static BalanceDataCollection LoadFromPersistentData(string path)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(BalanceDataCollection), new XmlRootAttribute("balance"));
			var DirInfo = new DirectoryInfo(path);
			if (!DirInfo.Exists)
			{
				DirInfo.Create();
			}

			if (!LoadSaveHelper.CheckCurrentAndOld("data/balance", out path, serializer))
			{
				NewTestCollections(path);
			}

			XmlReader reader = XmlReader.Create(path);
			var loaded = serializer.Deserialize(reader);
			reader.Close();
			return loaded as BalanceDataCollection;
		}

		public static void SaveCurrentBalance(BalanceDataCollection balance)
		{
			LoadSaveHelper.SaveWithBackup("balance", balance, "data/balance");
		}

		public static void DeleteBalance()
		{
			// Only the main file is removed. balanceOld.xml stays, and CheckCurrentAndOld falls
			// back to it on the next load if it is valid.
			FileInfo file = new FileInfo(Application.persistentDataPath + "/data/balance.xml");
			if(file.Exists)
				file.Delete();
		}
	}
}
