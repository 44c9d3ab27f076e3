/*
 * Holds the shared game data and runs background work one action at a time. The first read of Data
 * builds it by parsing every XML entry listed in FileVersions into one GameData, which then also
 * becomes GameData.Shared. IOTask runs queued actions on the thread pool, and a single lock guards
 * the queue and the running flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using JalbeVia.Data;
using JalbeVia.Tools;

namespace FensaLia.Data
{
    public static class DataManager
    {
        /// <summary>
        /// True while some IOTask call is working through the queue; it is read and written only
        /// under _ioLock.
        /// </summary>
        private static bool _running;
        private static readonly object _ioLock = new object();
        private static readonly List<Action> _ioActions = new List<Action>();
        private static GameData _data;
        
        public static GameData Data
        {
            get {
                // A read before any load or assignment parses every XML file on the calling
                // thread.
                if (_data == null)
                    LoadGameData();
                return _data;
            }
            set => _data = value;
        }

        /// <summary>
        /// Runs tasks one at a time in the order they were queued; the first caller drains the
        /// queue and later callers only enqueue. A task that throws is logged and the loop
        /// continues with the next queued task.
        /// </summary>
        public static async void IOTask(Action task)
        {
            lock (_ioLock) {
                if (_running) {
                    _ioActions.Add(task);
                    return;
                }
                _running = true;
            }
            do {
                try {
                    // The loop waits for each action to finish before taking the next, so two
                    // queued actions never overlap.
                    await Task.Run(task);
                } catch (Exception e) {
                    Logger.Log("DataManager", $"IO task failed: {e}", ConsoleColor.Red);
                }
                // The next task is taken and _running is cleared in one locked step. A task queued
                // at the same moment is either picked up here, or finds _running false and starts
                // its own loop, so no task is left waiting.
                lock (_ioLock) {
                    task = DequeueIoTask();
                    _running = task != null;
                }
            } while (_running);
        }

        /// <summary>
        /// Removes and returns the oldest queued action, or null when the queue is empty; callers
        /// hold _ioLock.
        /// </summary>
        private static Action DequeueIoTask()
        {
            if (_ioActions.Count <= 0)
                return null;
            var task = _ioActions[0];
            _ioActions.RemoveAt(0);
            return task;
        }

        public static void LoadGameData()
        {
            var data = new GameData(true);

            foreach (var fd in FileVersions.FileDictionary.Values)
            {
                if (!fd.IsXml)
                    continue;

                var file = FileVersions.LoadFile(fd.AssetName, out var bad);
                // A bad file or a parse failure is logged and skipped; the remaining files still
                // load.
                if (bad) {
                    Logger.Log("DataManager", $"{fd.AssetName} could not be loaded", ConsoleColor.Red);
                    continue;
                }

                try {
                    using var ms = new MemoryStream(file);
                    data.ParseXml(XElement.Load(ms));
                } catch (Exception e) {
                    Logger.Log("DataManager", $"{fd.AssetName} could not be parsed: {e}", ConsoleColor.Red);
                }
            }

            data.GenerateHallucinatingGroup();
            SoundManager.LoadSfx(data);
            // Data is set before GameData.Shared reads it, so that read returns the new object
            // instead of starting another load.
            Data = data;
            GameData.Shared = Data;
            
            Logger.Log("DataManager", $"Loaded GameData from Xmls | {Data.Items.Count} items, {Data.Objects.Count} objects", ConsoleColor.Gray);
        }
    }
}
