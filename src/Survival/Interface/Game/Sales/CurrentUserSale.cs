/*
 * Persists the player's current sale state as XML under the persistent data folder: the active
 * sale plus a down-time value and its start time. Loading goes through
 * LoadSaveHelper.CheckCurrentAndOld, which picks the main file or its Old backup. When neither
 * parses, a default object is written to the main path and then read back. Saving goes through
 * SaveWithBackup, and DeleteCurrentSales removes both the main and the Old files.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace Survival.Interface.Game.Sales
{
	[XmlType("current_user_sales")]
	public class CurrentUserSale
	{
		[XmlElement("active_sale")]
		public Sale ActiveSale;

		[XmlAttribute("current_down_time")]
		public float CurrentDownTime;

		[XmlAttribute("current_down_time_start")]
		public DateTime CurrentDownTimeStart;

		private static void NewTestCollections(string path)
		{
			var test = new CurrentUserSale
			{
                CurrentDownTime = 0,
				CurrentDownTimeStart = DateTime.MinValue
			};
			XmlSerializer serializer = new XmlSerializer(typeof(CurrentUserSale), new XmlRootAttribute("current_user_sales"));
			var writer = new StreamWriter(path, false);
			serializer.Serialize(writer, test);
			writer.Close();
		}

		public static CurrentUserSale LoadFromPersistentData(string path)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(CurrentUserSale), new XmlRootAttribute("current_user_sales"));
			// The argument only decides which directory is created. CheckCurrentAndOld then
			// overwrites path with the file that is actually read.
			var DirInfo = new DirectoryInfo(path);
			if (!DirInfo.Exists)
			{
				DirInfo.Create();
			}

			if (!LoadSaveHelper.CheckCurrentAndOld("data/currentSales", out path, serializer))
			{
				NewTestCollections(path);
			}

			XmlReader reader = XmlReader.Create(path);
			var loaded = serializer.Deserialize(reader);
			reader.Close();
			return loaded as CurrentUserSale;
		}

		public static void SaveCurrentUserSales(CurrentUserSale sales)
		{
			LoadSaveHelper.SaveWithBackup("current_user_sales", sales, "/data/currentSales");
		}

		public static void DeleteCurrentSales()
		{
			FileInfo file = new FileInfo(Application.persistentDataPath + "/data/currentSales.xml");
			if (file.Exists)
				file.Delete();
			file = new FileInfo(Application.persistentDataPath + "/data/currentSalesOld.xml");
			if (file.Exists)
				file.Delete();
		}
	}
}
