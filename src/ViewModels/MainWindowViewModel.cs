/*
 * Keeps a list of discovered radios in step with the FlexLib discovery events and exposes the
 * window's bindable state as properties that announce changes through RaisePropertyChanged. The
 * constructor hooks the static API.RadioAdded and API.RadioRemoved events. Their handlers wrap
 * each radio in a RadioModel and add it to, or drop it from, one shared collection under
 * lock(this). The remaining members are mostly independent fields with notifying setters: AGC
 * thresholds are clamped to 0..100, and some setters notify on every assignment while others
 * notify only when the value changes. The selected RadioModel is the only property that attaches
 * an event handler to another object.
 */
using Flex.Smoothlake.FlexLib;
using RadioConnectionManager.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using Flex.UiWpfFramework.Mvvm;

namespace RadioConnectionManager.ViewModels
{
	public class MainWindowViewModel : ObservableObject
	{
		#region Radio Discovery

		/// <summary>
		/// The single backing store for RadioModelList. Both discovery handlers mutate it, and each
		/// mutation happens inside lock(this), so an add and a remove never interleave on it.
		/// </summary>
		private readonly SafeObservableCollection<RadioModel> m_radiomodellist = new SafeObservableCollection<RadioModel>();
		/// <summary>
		/// Declared as IEnumerable, so binding sees the collection itself while callers get no Add
		/// or Remove through the declared type.
		/// </summary>
		public IEnumerable<RadioModel> RadioModelList
		{
			get => m_radiomodellist;
		}

		/// <summary>
		/// Because the events are static, the handlers stay attached to the API after construction,
		/// and each instance built receives every discovery callback.
		/// </summary>
		public MainWindowViewModel()
		{
			API.RadioAdded += new API.RadioAddedEventHandler(API_RadioAdded);
			API.RadioRemoved += new API.RadioRemovedEventHandler(API_RadioRemoved);
		}

		/// <summary>
		/// Finds the first RadioModel whose RadioObject compares equal to the removed radio using
		/// ==. If none matches, for example when the radio was never added, it returns without
		/// change. If the same radio had been added twice, one removal drops only the first entry.
		/// </summary>
		void API_RadioRemoved(Radio radio)
		{
			lock (this)
			{
				var elem = m_radiomodellist.Where(r => r.RadioObject==radio).FirstOrDefault();

				if (elem == null) return;

				m_radiomodellist.Remove(elem);
			}
		}

		/// <summary>
		/// The wrapper is built and linked back to this view model before the lock is taken, so
		/// only the Add itself is serialized against removals. No check for an existing entry is
		/// made, so a repeated RadioAdded for the same radio adds a second RadioModel.
		/// </summary>
		void API_RadioAdded(Radio radio)
		{
			RadioModel m = new RadioModel();
			m.RadioObject = radio;
			m.ViewModel = this;

			lock (this)
			{
				m_radiomodellist.Add(m);
			}
		}
		#endregion

		#region Private Member Variables

		private double m_txfreq;
		private Radio m_connectedRadio = null;
		private string m_RxAnt;
		private string m_RxAntB;
		private string m_Nickname;
		private bool isRadioConnected = false;
		private bool _headphoneMute = false;
		private bool _lineoutMute = false;
        /// <summary>
        /// IsRadioConnected and ConnectedRadio raise PropertyChanged on every assignment, even when
        /// the new value equals the old one.
        /// </summary>
        public bool IsRadioConnected
        {
            get => isRadioConnected;
			set
			{
				isRadioConnected = value;
				RaisePropertyChanged("IsRadioConnected");
			}
        }

		public Radio ConnectedRadio
		{
			get => m_connectedRadio;
			set
			{
				m_connectedRadio = value;
				RaisePropertyChanged("ConnectedRadio");
			}
		}
		/// <summary>
		/// Gets or sets the mute state of the headphone output of the radio
		/// </summary>
		public bool HeadphoneMute
		{
			get
			{
				return _headphoneMute;
			}
			set
			{
				// Notifies only on a real change, so assigning the current value raises nothing.
				if (_headphoneMute != value)
				{
					_headphoneMute = value;

					RaisePropertyChanged("HeadphoneMute");
				}
			}
		}

		/// <summary>
		/// Gets or sets the mute state of the lineout output of the radio
		/// </summary>
		public bool LineoutMute
		{
			get
			{
				return _lineoutMute;
			}
			set
			{
				if (_lineoutMute != value)
				{
					_lineoutMute = value;

					RaisePropertyChanged("LineoutMute");
				}
			}
		}

		private bool _binauralRX = false;
		public bool BinauralRX
		{
			get
			{
				return _binauralRX;
			}
			set
			{
				if (_binauralRX != value)
				{
					_binauralRX = value;

					RaisePropertyChanged("BinauralRX");
				}
			}
		}

		private RadioModel _radioModel;
		/// <summary>
		/// Gets or sets the active radio
		/// </summary>
		public RadioModel RadioModel
		{
			get { return _radioModel; }
			set
			{
				// Returning early on the same instance avoids detaching and reattaching the
				// handler. Unsubscribing the previous model before subscribing the new one keeps
				// each model with at most one handler from this view model, and a null on either
				// side skips that step.
				if (_radioModel == value) return;
				if (_radioModel != null) _radioModel.PropertyChanged -= RadioModel_PropertyChanged;
				_radioModel = value;
				if (_radioModel != null) _radioModel.PropertyChanged += RadioModel_PropertyChanged;
			}
		}

		private bool _active;
		/// <summary>
		/// Gets or sets whether this UI is de / active
		/// </summary>
		public bool Active
		{
			get { return _active; }
			set { _UpdateActive(value, true); }
		}

		/// <summary>
		/// Changes _active only when the value differs. update_radio decides whether Active is
		/// announced: the public setter passes true, while a call with false updates the field
		/// silently, so going from true to false that way leaves bound controls showing the old
		/// state.
		/// </summary>
		private void _UpdateActive(bool new_active_value, bool update_radio)
		{
			if (_active == new_active_value) return;

			_active = new_active_value;

			if (update_radio) RaisePropertyChanged("Active");
		}

		// handle property updates from the radio
		private void RadioModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{

		}

		/// <summary>
		/// The threshold fields are written only by their setters here, which clamp to 0..100, so
		/// they stay within that range.
		/// </summary>
		private AGCMode m_agcModeA;
		private AGCMode m_agcModeB;
		private int m_agcThresholdA;
		private int m_agcThresholdAA;
		private int m_agcThresholdB;
		private int m_agcThresholdBB;
		private string m_bandA;
		private string m_bandB;
		private string m_station;

		/// <summary>
		/// RxAnt, RxAntB, Nickname and TxFreq notify on every set with no equality check.
		/// </summary>
		public string RxAnt
		{
			get
			{
				return m_RxAnt;
			}
			set
			{
				m_RxAnt = value;
				RaisePropertyChanged("RxAnt");

			}
		}

		public string RxAntB
		{
			get
			{
				return m_RxAntB;
			}
			set
			{
				m_RxAntB = value;
				RaisePropertyChanged("RxAntB");

			}
		}

		public AGCMode AGCModeA
		{
			get
			{
				return m_agcModeA;
			}
			set
			{
				if (m_agcModeA != value)
				{
					m_agcModeA = value;

					RaisePropertyChanged("AGCModeA");
				}
			}
		}

		public AGCMode AGCModeB
		{
			get
			{
				return m_agcModeB;
			}
			set
			{
				if (m_agcModeB != value)
				{
					m_agcModeB = value;

					RaisePropertyChanged("AGCModeB");
				}
			}
		}
		public int AGCThresholdA
		{
			get
			{
				return m_agcThresholdA;
			}
			set
			{
				int val = value;
				// Input is clamped to 0..100. Out-of-range values are not rejected.
				if (val > 100)
				{
					val = 100;
				}
				if (val < 0)
				{
					val = 0;
				}

				// Worked case: with 100 stored and 150 assigned, val is 100 and equals the stored
				// value, so the first branch is skipped. Because val differs from the input, the
				// else branch still raises the event, and a bound control showing 150 reads back
				// 100. Setting -5 over a stored 40 stores 0 and notifies once.
				if (m_agcThresholdA != val)
				{
					m_agcThresholdA = val;

					RaisePropertyChanged("AGCThresholdA");
				}
				else if (val != value)
					RaisePropertyChanged("AGCThresholdA");
			}
		}

		public int AGCThresholdAA
		{
			get
			{
				return m_agcThresholdAA;
			}
			set
			{
				// Clamped to 0..100 in the same way as AGCThresholdA, so the stored value equals the
				// clamped input.
				int val = value;
				if (val > 100)
				{
					val = 100;
				}
				if (val < 0)
				{
					val = 0;
				}

				if (m_agcThresholdAA != val)
				{
					m_agcThresholdAA = val;

					RaisePropertyChanged("AGCThresholdAA");
				}
				else if (val != value)
					RaisePropertyChanged("AGCThresholdAA");
			}
		}

		/// <summary>
		/// Same clamping and notification rule as AGCThresholdA, for example 250 is stored as 100.
		/// </summary>
		public int AGCThresholdB
		{
			get
			{
				return m_agcThresholdB;
			}
			set
			{
				int val = value;
				if (val > 100)
				{
					val = 100;
				}
				if (val < 0)
				{
					val = 0;
				}

				if (m_agcThresholdB != val)
				{
					m_agcThresholdB = val;

					RaisePropertyChanged("AGCThresholdB");
				}
				else if (val != value)
					RaisePropertyChanged("AGCThresholdB");
			}
		}

		public int AGCThresholdBB
		{
			get
			{
				return m_agcThresholdBB;
			}
			set
			{
				// Clamped to 0..100 in the same way as AGCThresholdAA.
				int val = value;
				if (val > 100)
				{
					val = 100;
				}
				if (val < 0)
				{
					val = 0;
				}

				if (m_agcThresholdBB != val)
				{
					m_agcThresholdBB = val;

					RaisePropertyChanged("AGCThresholdBB");
				}
				else if (val != value)
					RaisePropertyChanged("AGCThresholdBB");
			}
		}

		public string BandA
		{
			get
			{
				return m_bandA;
			}
			set
			{
				// BandA, BandB and Station compare strings by value, so assigning an equal string,
				// including null over null, raises nothing.
				if (m_bandA != value)
				{
					m_bandA = value;

					RaisePropertyChanged("BandA");
				}
			}
		}

		public string BandB
		{
			get
			{
				return m_bandB;
			}
			set
			{
				if (m_bandB != value)
				{
					m_bandB = value;

					RaisePropertyChanged("BandB");
				}
			}
		}

		public string Nickname
		{
			get
			{
				return m_Nickname;
			}
			set
			{
				m_Nickname = value;
				RaisePropertyChanged("Nickname");
			}
		}

		public string Station
		{
			get
			{
				return m_station;
			}
			set
			{
				if (m_station != value)
				{
					m_station = value;

					RaisePropertyChanged("Station");
				}
			}
		}
		public double TxFreq
		{
			get
			{
				return m_txfreq;
			}
			set
			{
				m_txfreq = value;
				RaisePropertyChanged("TxFreq");
			}
		}

		/// <summary>
		/// Each button and receiver brush starts as the system control background brush and is
		/// replaced wholesale by its setter, which raises PropertyChanged every time, even for the
		/// same brush.
		/// </summary>
		private System.Windows.Media.SolidColorBrush _sliceAButtonColor = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush SliceAButtonColor
		{
			get
			{
				return _sliceAButtonColor;
			}
			set
			{
				_sliceAButtonColor = value;
				RaisePropertyChanged("SliceAButtonColor");
			}
		}


		private System.Windows.Media.SolidColorBrush _sliceBButtonColor = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush SliceBButtonColor
		{
			get
			{
				return _sliceBButtonColor;
			}
			set
			{
				_sliceBButtonColor = value;
				RaisePropertyChanged("SliceBButtonColor");
			}
		}
		

		private System.Windows.Media.SolidColorBrush _gainButton1Color = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush GainButton1Color
		{
			get
			{
				return _gainButton1Color;
			}
			set
			{
				_gainButton1Color = value;
				RaisePropertyChanged("GainButton1Color");
			}
		}

		private System.Windows.Media.SolidColorBrush _gainButton2Color = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush GainButton2Color
		{
			get
			{
				return _gainButton2Color;
			}
			set
			{
				_gainButton2Color = value;
				RaisePropertyChanged("GainButton2Color");
			}
		}

		private System.Windows.Media.SolidColorBrush _gainButton3Color = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush GainButton3Color
		{
			get
			{
				return _gainButton3Color;
			}
			set
			{
				_gainButton3Color = value;
				RaisePropertyChanged("GainButton3Color");
			}
		}

		private System.Windows.Media.SolidColorBrush _gainButton4Color = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush GainButton4Color
		{
			get
			{
				return _gainButton4Color;
			}
			set
			{
				_gainButton4Color = value;
				RaisePropertyChanged("GainButton4Color");
			}
		}

		private System.Windows.Media.SolidColorBrush _gainButton5Color = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush GainButton5Color
		{
			get
			{
				return _gainButton5Color;
			}
			set
			{
				_gainButton5Color = value;
				RaisePropertyChanged("GainButton5Color");
			}
		}

		private System.Windows.Media.SolidColorBrush _gainButton0Color = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush GainButton0Color
		{
			get
			{
				return _gainButton0Color;
			}
			set
			{
				_gainButton0Color = value;
				RaisePropertyChanged("GainButton0Color");
			}
		}

		private System.Windows.Media.SolidColorBrush _rX1Color = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush RX1Color
		{
			get
			{
				return _rX1Color;
			}
			set
			{
				_rX1Color = value;
				RaisePropertyChanged("RX1Color");
			}
		}

		private System.Windows.Media.SolidColorBrush _rX2Color = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush RX2Color
		{
			get
			{
				return _rX2Color;
			}
			set
			{
				_rX2Color = value;
				RaisePropertyChanged("RX2Color");
			}
		}
		private System.Windows.Media.SolidColorBrush _rXAColor = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush RXAColor
		{
			get
			{
				return _rXAColor;
			}
			set
			{
				_rXAColor = value;
				RaisePropertyChanged("RXAColor");
			}
		}
		private System.Windows.Media.SolidColorBrush _rXBColor = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush RXBColor
		{
			get
			{
				return _rXBColor;
			}
			set
			{
				_rXBColor = value;
				RaisePropertyChanged("RXBColor");
			}
		}
		private System.Windows.Media.SolidColorBrush _rX1BColor = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush RX1BColor
		{
			get
			{
				return _rX1BColor;
			}
			set
			{
				_rX1BColor = value;
				RaisePropertyChanged("RX1BColor");
			}
		}

		private System.Windows.Media.SolidColorBrush _rX2BColor = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush RX2BColor
		{
			get
			{
				return _rX2BColor;
			}
			set
			{
				_rX2BColor = value;
				RaisePropertyChanged("RX2BColor");
			}
		}
		private System.Windows.Media.SolidColorBrush _rXABColor = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush RXABColor
		{
			get
			{
				return _rXABColor;
			}
			set
			{
				_rXABColor = value;
				RaisePropertyChanged("RXABColor");
			}
		}
		private System.Windows.Media.SolidColorBrush _rXBBColor = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush RXBBColor
		{
			get
			{
				return _rXBBColor;
			}
			set
			{
				_rXBBColor = value;
				RaisePropertyChanged("RXBBColor");
			}
		}

		#endregion
		#region public properties
		/// <summary>
		/// Follows the same pattern as the brushes above: it defaults to the system control brush
		/// and notifies on every assignment.
		/// </summary>
		private System.Windows.Media.SolidColorBrush _xVTBColor = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush XVTBColor
		{
			get
			{
				return _xVTBColor;
			}
			set
			{
				_xVTBColor = value;
				RaisePropertyChanged("XVTBColor");
			}
		}

		private System.Windows.Media.SolidColorBrush _xVTAColor = SystemColors.ControlBrush;
		public System.Windows.Media.SolidColorBrush XVTAColor
		{
			get
			{
				return _xVTAColor;
			}
			set
			{
				_xVTAColor = value;
				RaisePropertyChanged("XVTAColor");
			}
		}
		#endregion

	}
}
