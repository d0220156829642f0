// Stand-in for FlexLib, the radio maker's client library: only the members that the program
// calls. See README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using Flex.UiWpfFramework.Mvvm;

namespace Flex.Smoothlake.FlexLib
{
    public enum AGCMode
    {
        Off,
        Slow,
        Medium,
        Fast
    }

    public class Slice : ObservableObject
    {
        private double m_freq;
        private bool m_isTransmitSlice;
        private string m_rxant;
        private AGCMode m_agcMode;
        private int m_agcThreshold;
        private bool m_active;

        internal Slice(int index)
        {
            Index = index;
            Panadapter = new Panadapter();
        }

        public int Index { get; private set; }
        public Panadapter Panadapter { get; private set; }
        public double Freq => m_freq;
        public bool IsTransmitSlice => m_isTransmitSlice;
        public string RXAnt => m_rxant;
        public AGCMode AGCMode => m_agcMode;
        public int AGCThreshold => m_agcThreshold;
        public bool Active => m_active;

        /// <summary>
        /// Takes every value from the slice's line in radios.txt; a missing or unreadable value
        /// counts as 0, empty or off. Each slice property that changes raises PropertyChanged.
        /// </summary>
        internal void Apply(Dictionary<string, string> line)
        {
            double freq;
            AGCMode agcMode;
            int agcThreshold, rfGain;
            double.TryParse(API.Value(line, "freq"), NumberStyles.Float, CultureInfo.InvariantCulture, out freq);
            Enum.TryParse(API.Value(line, "agc_mode"), true, out agcMode);
            int.TryParse(API.Value(line, "agc_threshold"), out agcThreshold);
            int.TryParse(API.Value(line, "rfgain"), out rfGain);

            Panadapter.Band = API.Value(line, "band");
            Panadapter.RFGain = rfGain;
            Set(ref m_freq, freq, "Freq");
            Set(ref m_rxant, API.Value(line, "rxant"), "RXAnt");
            Set(ref m_agcMode, agcMode, "AGCMode");
            Set(ref m_agcThreshold, agcThreshold, "AGCThreshold");
            Set(ref m_active, API.Value(line, "active") == "1", "Active");
            Set(ref m_isTransmitSlice, API.Value(line, "tx") == "1", "IsTransmitSlice");
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            RaisePropertyChanged(propertyName);
        }
    }
}
