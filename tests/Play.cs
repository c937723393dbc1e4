using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in holds one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The example's scene in a fresh data folder, played through its typed commands; with a port,
    /// app.json points the game at the server stand-in there.
    /// </summary>
    public class Play : IDisposable
    {
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "biblememory-" + Guid.NewGuid().ToString("N"));
        public Commands Commands;
        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter console = Console.Out;

        public Play(int port = 0, int level = 0, int points = 0)
        {
            Directory.CreateDirectory(Path.Combine(DataPath, "Configuration"));
            if (port > 0)
            {
                File.WriteAllText(Path.Combine(DataPath, "Configuration", "app.json"), "{\"api_url\":\"http://127.0.0.1:" + port + "\",\"api_key\":\"test\"}");
            }
            if (level > 0 || points > 0)
            {
                File.WriteAllText(Path.Combine(DataPath, "playerData.dat"), "{\"Level\":" + level + ",\"LevelsState\":[{\"Level\":1,\"GameData\":\"12\",\"Seconds\":30,\"Points\":" + points + "}]}");
            }
            Console.SetOut(output);
            Restart();
        }

        /// <summary>
        /// Starts the game again on the same data folder.
        /// </summary>
        public void Restart()
        {
            Commands = new Commands(DataPath, output);
        }

        /// <summary>
        /// Runs the command lines and gives what they printed.
        /// </summary>
        public string Do(params string[] lines)
        {
            output.GetStringBuilder().Clear();
            foreach (string line in lines)
            {
                Commands.Run(line);
            }
            return output.ToString();
        }

        public string Show()
        {
            return Do("show");
        }

        public BibleMemoryPuzzle Puzzle
        {
            get { return Commands.Game.GetComponent<BibleMemory>().memoryPuzzle; }
        }

        public string Face(int card)
        {
            return Puzzle.transform.Find("Card" + card).GetComponent<Image>().sprite.name;
        }

        /// <summary>
        /// Turns every card once, in order, and gives the card numbers of each face.
        /// </summary>
        public List<List<int>> Reveal()
        {
            Dictionary<string, List<int>> faces = new Dictionary<string, List<int>>();
            for (int card = 1; card <= Puzzle.transform.childCount; card++)
            {
                Do("click Card" + card);
                string face = Face(card);
                if (!faces.ContainsKey(face))
                {
                    faces[face] = new List<int>();
                }
                faces[face].Add(card);
            }
            return faces.Values.ToList();
        }

        /// <summary>
        /// A pair that the reveal turned as one try is matched already.
        /// </summary>
        public static bool Matched(List<int> pair)
        {
            return pair[0] % 2 == 1 && pair[1] == pair[0] + 1;
        }

        /// <summary>
        /// Solves the open board.
        /// </summary>
        public void Solve()
        {
            foreach (List<int> pair in Reveal().Where(pair => !Matched(pair)))
            {
                Do("click Card" + pair[0], "click Card" + pair[1]);
            }
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Directory.Delete(DataPath, true);
        }
    }
}
