// Stand-in for FlexLib, the radio maker's client library: only the members that the program
// calls. The radio itself is its lines in radios.txt; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Flex.UiWpfFramework.Mvvm;

namespace Flex.Smoothlake.FlexLib
{
    public class Radio : ObservableObject
    {
        private readonly string m_serial;
        private readonly List<Slice> m_sliceList = new List<Slice>();

        public event Action<Slice> SliceAdded;
        public event Action<Slice> SliceRemoved;

        /// <summary>
        /// Made by discovery from the radio's line; an address that does not parse is left null.
        /// </summary>
        internal Radio(string serial, Dictionary<string, string> line)
        {
            IPAddress ip;
            IPAddress.TryParse(API.Value(line, "ip"), out ip);
            m_serial = serial;
            IP = ip;
            Model = API.Value(line, "model");
            Nickname = API.Value(line, "nickname");
        }

        public IPAddress IP { get; private set; }
        public string Model { get; private set; }
        public string Nickname { get; private set; }
        public bool Connected { get; private set; }
        public List<Slice> SliceList => m_sliceList;

        /// <summary>
        /// Fails when already connected or when the radio's line is gone from radios.txt.
        /// </summary>
        public bool Connect()
        {
            List<Dictionary<string, string>> radios, slices;
            if (Connected || !API.ReadRadiosFile(out radios, out slices)) return false;

            Dictionary<string, string> line = radios.FirstOrDefault(r => API.Value(r, "serial") == m_serial);
            if (line == null) return false;

            Connected = true;
            Nickname = API.Value(line, "nickname");
            RaisePropertyChanged("Nickname");
            ApplySlices(slices);
            return true;
        }

        public void Disconnect()
        {
            foreach (Slice slc in m_sliceList.ToList())
            {
                SliceRemoved?.Invoke(slc);
            }
            m_sliceList.Clear();
            Connected = false;
        }

        /// <summary>
        /// Called by discovery on each read while connected.
        /// </summary>
        internal void Apply(Dictionary<string, string> line, List<Dictionary<string, string>> slices)
        {
            string nickname = API.Value(line, "nickname");
            if (nickname != Nickname)
            {
                Nickname = nickname;
                RaisePropertyChanged("Nickname");
            }
            ApplySlices(slices);
        }

        /// <summary>
        /// Slices are told apart by index; a later line with the same index wins.
        /// </summary>
        private void ApplySlices(List<Dictionary<string, string>> slices)
        {
            Dictionary<int, Dictionary<string, string>> lines = new Dictionary<int, Dictionary<string, string>>();
            foreach (Dictionary<string, string> line in slices.Where(s => API.Value(s, "serial") == m_serial))
            {
                int index;
                int.TryParse(API.Value(line, "index"), out index);
                lines[index] = line;
            }

            foreach (Slice slc in m_sliceList.Where(s => !lines.ContainsKey(s.Index)).ToList())
            {
                m_sliceList.Remove(slc);
                SliceRemoved?.Invoke(slc);
            }

            foreach (KeyValuePair<int, Dictionary<string, string>> line in lines)
            {
                Slice slc = m_sliceList.FirstOrDefault(s => s.Index == line.Key);
                if (slc != null)
                {
                    slc.Apply(line.Value);
                    continue;
                }
                slc = new Slice(line.Key);
                slc.Apply(line.Value);
                m_sliceList.Add(slc);
                SliceAdded?.Invoke(slc);
            }
        }
    }
}
