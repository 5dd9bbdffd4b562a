/*
 * Writes save files in the background with a rotating backup and validates files on load.
 * SaveWithBackup serializes to a Temp file on a new thread. MoveTempSave then checks that the Temp
 * file deserializes before moving the current file to Old and the Temp file into its place, so the
 * current file is replaced only by a readable one. CheckCurrentAndOld is the load side: it prefers
 * the current file and falls back to Old.
 */
using System.Collections.Concurrent;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;
using System.IO;
using System;
using Survival.Interface.Game.Sales;
using UnityEngine;
using Survival.Save;

namespace Survival
{
	public class LoadSaveHelper
	{
		/// <summary>
		/// Serializes writing and file rotation across concurrent save threads so two saves never
		/// write or move the same files at once.
		/// </summary>
		static object _lock = new object();
		static readonly ConcurrentDictionary<(Type, string), XmlSerializer> _serializers = new ConcurrentDictionary<(Type, string), XmlSerializer>();

		static void SaveData(XmlSerializer serializer, string path, object toSaveObj)
		{
			TextWriter writer = new StreamWriter(path);
			serializer.Serialize(writer, toSaveObj);
			writer.Close();
		}

		static void MoveTempSave(XmlSerializer serializer, string tempSavePath, string pathData, string pathOldData)
		{
			lock (_lock)
			{
				if (CheckData(tempSavePath, serializer))
				{
					if (File.Exists(pathData))
					{
						// File.Move throws when the target exists, so Old is deleted first;
						// File.Delete does nothing for a missing file.
						File.Delete(pathOldData);
						File.Move(pathData, pathOldData);
					}
					File.Delete(pathData);
					File.Move(tempSavePath, pathData);
				}
				else
				{
					File.Delete(tempSavePath);
					// The error message is queued to DoOnMainThread instead of being shown from
					// this background thread.
					Action act = () => {
						WorldEvents.BigSystemMsg(Localization.GetText("#FileSaveErrorMessage"));
					};
					DoOnMainThread.AddAction(act);	
				}
			}
		}

		public static void SaveWithBackup<T>(string xmlRoot, T dataObj, string path) where T : class ,new()
		{
			// One serializer per type and root: each one made with a root attribute loads a new assembly.
			XmlSerializer serializer = _serializers.GetOrAdd((dataObj.GetType(), xmlRoot), k => new XmlSerializer(k.Item1, new XmlRootAttribute(k.Item2)));
			// For path "data/balance" this gives data/balanceTemp.xml, data/balanceOld.xml and
			// data/balance.xml under persistentDataPath.
			var tempSavePath = $"{Application.persistentDataPath}/{path}Temp.xml";
			var pathOldData = $"{Application.persistentDataPath}/{path}Old.xml";
			path = $"{Application.persistentDataPath}/{path}.xml";

			var act = (ThreadStart)(() => SaveData(serializer, tempSavePath, dataObj));
			// The combined delegate runs SaveData and then MoveTempSave. If writing throws, the
			// move step does not run.
			var threadData = (ThreadStart)Delegate.Combine(
				act,
				new ThreadStart(() => MoveTempSave(serializer, tempSavePath, path, pathOldData)));
			// The write runs under the lock too: two saves of one file share its temp path.
			var newThreadData = new Thread(() => { lock (_lock) threadData(); });
			newThreadData.IsBackground = true;
			newThreadData.Start();
		}

		static bool CheckData(string path, XmlSerializer serializer)
		{
			try
			{
				using XmlReader reader = XmlReader.Create(path);
				serializer.Deserialize(reader);
				reader.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static bool CheckCurrentAndOld(string path, out string actualPath, XmlSerializer serializer)
		{
			var pathOldData = $"{Application.persistentDataPath}/{path}Old.xml";
			path = $"{Application.persistentDataPath}/{path}.xml";
			var file = new FileInfo(path);
			actualPath = path;
			// If the current file is corrupt but Old is valid, actualPath becomes the Old path and
			// true is returned. If both fail, actualPath stays on the current path so the caller
			// can write a fresh file there.
			if (!file.Exists || !CheckData(path, serializer))
			{
				file = new FileInfo(pathOldData);
				if (!file.Exists || !CheckData(pathOldData, serializer))
				{
					return false;
				}

				actualPath = pathOldData;
			}
			return true;
		}
	}
}
