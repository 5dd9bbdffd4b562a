/*
 * Declares the saved pet data under a pets_data root: the player's current pet and the pet
 * collection. The static load, save and delete methods operate on BalanceDataCollection at
 * data/balance through LoadSaveHelper, the same way BalanceDataCollection's own methods do.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace Survival.Save
{
    [XmlType("pets_data")]
    public class PetsData
    { 
        [XmlElement("player_pet")]
        public SavePlayerPet PlayerPet;

        [XmlElement("playet_pets_collection")]
        public SavePlayerPetCollection PetCollection;

        private static void NewTestCollections(string path)
        {
            var test = new PetsData();

            XmlSerializer serializer = new XmlSerializer(typeof(BalanceDataCollection), new XmlRootAttribute("pets_data"));
            var writer = new StreamWriter(path + "/pets_data.xml", false);
            serializer.Serialize(writer, test);
            writer.Close();
        }

        /// <summary>
        /// Returns balance data, not a PetsData. The path argument only decides which directory is
        /// created before CheckCurrentAndOld overwrites it.
        /// </summary>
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
            // Saves under root "balance" to data/balance with the same backup rotation as
            // BalanceDataCollection.SaveCurrentBalance.
            LoadSaveHelper.SaveWithBackup("balance", balance, "data/balance");
        }

        public static void DeleteBalance()
        {
            FileInfo file = new FileInfo(Application.persistentDataPath + "/data/balance.xml");
            if (file.Exists)
                file.Delete();
        }
    }
}
