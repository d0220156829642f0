// Stand-in for FlexLib, the radio maker's client library: only the members that the program
// calls. Discovery reads radios.txt beside the program instead of listening on the network;
// see README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;

namespace Flex.Smoothlake.FlexLib
{
    public static class API
    {
        private static readonly Dictionary<string, Radio> m_radios = new Dictionary<string, Radio>();
        private static DispatcherTimer m_discoveryTimer;

        public delegate void RadioAddedEventHandler(Radio radio);
        public delegate void RadioRemovedEventHandler(Radio radio);
        public static event RadioAddedEventHandler RadioAdded;
        public static event RadioRemovedEventHandler RadioRemoved;

        public static string ProgramName { get; set; }
        public static bool IsGUI { get; set; }

        /// <summary>
        /// Starts discovery on the calling thread's dispatcher: radios.txt is read about once a
        /// second, so every event is raised on that thread.
        /// </summary>
        public static void Init()
        {
            m_discoveryTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            m_discoveryTimer.Tick += Discover;
            m_discoveryTimer.Start();
        }

        public static void CloseSession()
        {
            m_discoveryTimer?.Stop();
            foreach (Radio radio in m_radios.Values.Where(r => r.Connected))
            {
                radio.Disconnect();
            }
        }

        private static void Discover(object sender, EventArgs e)
        {
            List<Dictionary<string, string>> radios, slices;
            if (!ReadRadiosFile(out radios, out slices)) return;

            foreach (string serial in m_radios.Keys.Where(s => !radios.Any(r => Value(r, "serial") == s)).ToList())
            {
                Radio radio = m_radios[serial];
                m_radios.Remove(serial);
                RadioRemoved?.Invoke(radio);
            }

            foreach (Dictionary<string, string> line in radios)
            {
                Radio radio;
                string serial = Value(line, "serial");
                if (m_radios.TryGetValue(serial, out radio))
                {
                    if (radio.Connected) radio.Apply(line, slices);
                    continue;
                }
                radio = new Radio(serial, line);
                m_radios[serial] = radio;
                RadioAdded?.Invoke(radio);
            }
        }

        /// <summary>
        /// Splits radios.txt into its radio and slice lines, each as its key=value words; lines
        /// without a serial are skipped. False when the file cannot be read.
        /// </summary>
        internal static bool ReadRadiosFile(out List<Dictionary<string, string>> radios, out List<Dictionary<string, string>> slices)
        {
            radios = new List<Dictionary<string, string>>();
            slices = new List<Dictionary<string, string>>();
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "radios.txt");
            string[] text;
            try
            {
                text = File.ReadAllLines(path);
            }
            catch (IOException)
            {
                return false;
            }

            foreach (string row in text)
            {
                string[] words = row.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;

                Dictionary<string, string> line = new Dictionary<string, string>();
                foreach (string word in words.Skip(1))
                {
                    int eq = word.IndexOf('=');
                    if (eq > 0) line[word.Substring(0, eq)] = word.Substring(eq + 1);
                }
                if (Value(line, "serial") == null) continue;
                if (words[0] == "radio") radios.Add(line);
                if (words[0] == "slice") slices.Add(line);
            }
            return true;
        }

        internal static string Value(Dictionary<string, string> line, string key)
        {
            string value;
            return line.TryGetValue(key, out value) ? value : null;
        }
    }
}
