// Stand-in for UnityEngine's MasterServer: a host list shared by the processes of this machine, one file per host in a temp folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public static class MasterServer
    {
        static readonly string folder = Path.Combine(Path.GetTempPath(), "legacy-masterserver");
        static readonly int pid = Environment.ProcessId;
        static readonly string guid = Guid.NewGuid().ToString("N");
        static string entryFile { get { return Path.Combine(folder, pid + ".host"); } }

        static string registeredType, registeredName, registeredComment;
        static HostData[] hosts = new HostData[0];

        // Kept, unused: no address is dialled.
        public static string ipAddress { get; set; }
        /// <summary>
        /// Unity uses this and ipAddress to reach the master server; here neither is read.
        /// </summary>
        public static int port { get; set; }

        // Only a server can register (an offline match's calls are ignored).
        public static void RegisterHost(string gameTypeName, string gameName, string comment)
        {
            if (!Network.isServer) return;
            registeredType = gameTypeName;
            registeredName = gameName;
            registeredComment = comment;
            WriteEntry();
        }

        // Writes this process's entry from the server's state (again after players join or leave).
        internal static void WriteEntry()
        {
            if (registeredType == null) return;
            Directory.CreateDirectory(folder);
            var lines = new List<string>
            {
                "pid=" + pid,
                "guid=" + guid,
                "gameType=" + Uri.EscapeDataString(registeredType),
                "gameName=" + Uri.EscapeDataString(registeredName ?? ""),
                "comment=" + Uri.EscapeDataString(registeredComment ?? ""),
                "ip=127.0.0.1",
                "port=" + Network.listenPort,
                "connectedPlayers=" + (Network.connections.Length + 1),
                "playerLimit=" + (Network.maxConnections + 1),
                "passwordProtected=" + (!string.IsNullOrEmpty(Network.incomingPassword))
            };
            string temp = entryFile + ".tmp";
            File.WriteAllLines(temp, lines);
            File.Move(temp, entryFile, true);
        }

        public static void UnregisterHost()
        {
            if (registeredType == null) return;
            registeredType = null;
            File.Delete(entryFile);
        }

        public static void ClearHostList() { hosts = new HostData[0]; }

        // Reads the folder now; OnMasterServerEvent(HostListReceived) follows on the next frame.
        public static void RequestHostList(string gameTypeName)
        {
            var list = new List<HostData>();
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*.host"))
                {
                    HostData host = ReadEntry(file);
                    if (host != null && host.gameType == gameTypeName) list.Add(host);
                }
            }
            hosts = list.ToArray();
            Network.Queue(() => Network.SendToAll("OnMasterServerEvent", MasterServerEvent.HostListReceived));
        }

        public static HostData[] PollHostList() { return hosts; }

        // An entry whose process has ended, or that vanished while being read, is skipped.
        static HostData ReadEntry(string file)
        {
            var values = new Dictionary<string, string>();
            try
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) values[line.Substring(0, eq)] = Uri.UnescapeDataString(line.Substring(eq + 1));
                }
            }
            catch (IOException)
            {
                return null;
            }
            if (!values.ContainsKey("pid") || !Alive(int.Parse(values["pid"]))) return null;
            return new HostData
            {
                gameType = values["gameType"],
                gameName = values["gameName"],
                comment = values["comment"],
                guid = values["guid"],
                ip = new[] { values["ip"] },
                port = int.Parse(values["port"]),
                connectedPlayers = int.Parse(values["connectedPlayers"]),
                playerLimit = int.Parse(values["playerLimit"]),
                passwordProtected = bool.Parse(values["passwordProtected"])
            };
        }

        static bool Alive(int processId)
        {
            try
            {
                using (Process process = Process.GetProcessById(processId)) return !process.HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
