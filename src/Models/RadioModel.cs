/*
 * Wraps one FlexLib radio and mirrors its slice state into the main window's view model. Assigning
 * RadioObject subscribes to the radio's own property changes. ConnectRadio subscribes to slice add
 * and remove events before connecting, and each added slice then gets its own PropertyChanged
 * handler. The handlers copy values from slice index 0 (A) and index 1 (B) into paired view model
 * properties, and recolour buttons through the UI dispatcher. Every handler writes to m_viewmodel
 * without a null check, so ViewModel must be set before RadioObject is assigned or the radio is
 * connected.
 */
using Flex.Smoothlake.FlexLib;
using Flex.UiWpfFramework.Mvvm;
using RadioConnectionManager.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace RadioConnectionManager.Models
{
    /// <summary>
    /// Only RadioObject raises a change notification through the ObservableObject base; the other
    /// properties and all slice data go straight to the view model, which does its own notifying.
    /// </summary>
    public class RadioModel : ObservableObject
    {
        /// <summary>
        /// Starts as null. ConnectRadio, TxFrequency, DisconnectRadio and ToString test it for
        /// null, but the slice and nickname handlers rely on it being set.
        /// </summary>
        private Radio m_radio;
        /// <summary>
        /// Every handler writes through this field. Nothing here checks it for null, so it must be
        /// assigned before any radio or slice event can fire.
        /// </summary>
        private MainWindowViewModel m_viewmodel;

        #region Static Properties
        public static object xaml { get; private set; }
        #endregion

        #region Constructor

        /// <summary>
        /// The new instance is empty: the caller still has to assign RadioObject and ViewModel
        /// before anything else works.
        /// </summary>
        public RadioModel()
        {
            m_radio = null;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The value must not be null, because the setter attaches RadioObjectChanged to it
        /// directly after raising the change notification.
        /// </summary>
        public Radio RadioObject
        {
            get { return m_radio; }
            set
            {
                m_radio = value;
                RaisePropertyChanged("RadioObject");
                m_radio.PropertyChanged += RadioObjectChanged;
            }
        }

        /// <summary>
        /// This is a plain setter with no change notification, because the view model is only a
        /// write target for this class and is never bound from it.
        /// </summary>
        public MainWindowViewModel ViewModel
        {
            get { return m_viewmodel; }
            set { m_viewmodel = value; }
        }

        #endregion

        #region Radio Specific Functions

        /// <summary>
        /// Handlers are attached before Connect so that slices the radio reports while connecting
        /// are caught; they are detached again on failure so a later retry does not attach them a
        /// second time. With no radio set there is nothing to connect.
        /// </summary>
        public void ConnectRadio()
        {
            if (m_radio == null) return;

            m_radio.SliceAdded += SliceAddedEventHandler;
            m_radio.SliceRemoved += SliceRemovedEventHandler;

            if (m_radio.Connect())
            {
                // The view model is told about the connection only when Connect reports success;
                // on failure IsRadioConnected is left as it was.
                ViewModel.IsRadioConnected = true;
            }
            else
            {
                m_radio.SliceAdded -= SliceAddedEventHandler;
                m_radio.SliceRemoved -= SliceRemovedEventHandler;
            }
        }

        /// <summary>
        /// Only the Nickname property is acted on, and every other property name falls through the
        /// switch. For example, a nickname "Shack" shows as "Shack      *CONNECTED*", with the
        /// marker after six spaces.
        /// </summary>
        public void RadioObjectChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Nickname":
                    {
                        m_viewmodel.Nickname = m_radio.Nickname + "      *CONNECTED*";
                        break;
                    }
            }
        }

        /// <summary>
        /// Index 0 is treated as slice A and index 1 as slice B. A slice with any other index only
        /// gets its property subscription and, if it transmits, the TxFreq update. Plain values are
        /// written on the calling thread. Brushes are created inside Dispatcher.Invoke because a
        /// WPF brush belongs to the thread that created it. Invoke is synchronous, so this handler
        /// waits until the UI thread has run the block.
        /// </summary>
        public void SliceAddedEventHandler(Slice slc)
        {
            //Take care of listening to events on slice properties
            //The slice wil be removed automatically and decoupled from event handling
            slc.PropertyChanged += SlicePropertyChanged;
 

            // The transmit frequency follows whichever slice transmits, whatever its index.
            if (slc.IsTransmitSlice)
            {
                m_viewmodel.TxFreq = slc.Freq;
            }

            // AGCThresholdB and AGCThresholdBB receive the same value, so both bindings start in
            // step.
            if (slc.Index == 1) //Slice B
            {
                m_viewmodel.AGCThresholdB = slc.AGCThreshold;
                m_viewmodel.AGCThresholdBB = slc.AGCThreshold;
                m_viewmodel.AGCModeB = slc.AGCMode;
                m_viewmodel.BandB = slc.Panadapter.Band;
                m_viewmodel.RxAntB = slc.RXAnt;

                Application.Current.Dispatcher.Invoke(() =>
                {

                    // The A and B selector colours change only when B is the active slice. An
                    // inactive B leaves whatever colours are already shown.
                    if (slc.Active)
                    {
                        m_viewmodel.SliceAButtonColor = new SolidColorBrush(Colors.FloralWhite);
                        m_viewmodel.SliceBButtonColor = new SolidColorBrush(Colors.LemonChiffon);
                    }

                    // All five B antenna buttons are reset to the base colour first. This stops an
                    // antenna highlighted earlier from staying lit when the slice now uses another
                    // one.
                    m_viewmodel.RX1BColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RX2BColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RXABColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RXBBColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.XVTBColor = new SolidColorBrush(Colors.FloralWhite);

                    // At most one button ends up highlighted. XVTR and XVTA both map to the single
                    // XVT button, and an antenna name outside the listed five leaves every button
                    // in the base colour.
                    if (slc.RXAnt == "ANT1")
                    {
                        m_viewmodel.RX1BColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slc.RXAnt == "ANT2")
                    {
                        m_viewmodel.RX2BColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slc.RXAnt == "RX_A")
                    {
                        m_viewmodel.RXABColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slc.RXAnt == "RX_B")
                    {
                        m_viewmodel.RXBBColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slc.RXAnt == "XVTR" || slc.RXAnt == "XVTA")
                    {
                        m_viewmodel.XVTBColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                });
            }
            // Slice A fills the unsuffixed view model fields, while slice B uses the B-suffixed
            // ones.
            if (slc.Index == 0) // slice A
            {
                m_viewmodel.RxAnt = slc.RXAnt;
                m_viewmodel.AGCThresholdA = slc.AGCThreshold;
                m_viewmodel.AGCThresholdAA = slc.AGCThreshold;
                m_viewmodel.BandA = slc.Panadapter.Band;
                m_viewmodel.AGCModeA = slc.AGCMode;
                    
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (slc.Active)
                    {
                        m_viewmodel.SliceAButtonColor = new SolidColorBrush(Colors.LemonChiffon);
                        m_viewmodel.SliceBButtonColor = new SolidColorBrush(Colors.FloralWhite);
                    }
                    // All six gain buttons are reset before the match, so only the button for the
                    // current gain stays highlighted.
                    m_viewmodel.GainButton0Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton1Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton2Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton3Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton4Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton5Color = new SolidColorBrush(Colors.FloralWhite);
                    // Each button except button 1 accepts either of two RFGain values. For
                    // example, an RFGain of 16 or 20 highlights button 3, while 0 highlights
                    // button 1. A gain that is not listed, such as 5, leaves all six buttons in
                    // the base colour.
                    if (slc.Panadapter.RFGain == -10 || slc.Panadapter.RFGain == -8) m_viewmodel.GainButton0Color = new SolidColorBrush(Colors.Salmon);
                    if (slc.Panadapter.RFGain == 0) m_viewmodel.GainButton1Color = new SolidColorBrush(Colors.Salmon);
                    if (slc.Panadapter.RFGain == 10 || slc.Panadapter.RFGain == 8) m_viewmodel.GainButton2Color = new SolidColorBrush(Colors.Salmon);
                    if (slc.Panadapter.RFGain == 20 || slc.Panadapter.RFGain == 16) m_viewmodel.GainButton3Color = new SolidColorBrush(Colors.Salmon);
                    if (slc.Panadapter.RFGain == 30 || slc.Panadapter.RFGain == 24) m_viewmodel.GainButton4Color = new SolidColorBrush(Colors.Salmon);
                    if (slc.Panadapter.RFGain == 40 || slc.Panadapter.RFGain == 32) m_viewmodel.GainButton5Color = new SolidColorBrush(Colors.Salmon);

                    m_viewmodel.RX1Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RX2Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RXAColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RXBColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.XVTAColor = new SolidColorBrush(Colors.FloralWhite);

                    if (slc.RXAnt == "ANT1")
                    {
                        m_viewmodel.RX1Color = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slc.RXAnt == "ANT2")
                    {
                        m_viewmodel.RX2Color = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slc.RXAnt == "RX_A")
                    {
                        m_viewmodel.RXAColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slc.RXAnt == "RX_B")
                    {
                        m_viewmodel.RXBColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slc.RXAnt == "XVTR" || slc.RXAnt == "XVTA")
                    {
                        m_viewmodel.XVTAColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                });

            }
        }
        /// <summary>
        /// The handler detaches the per-slice handler and blanks that slot's fields: strings become
        /// three spaces, AGC thresholds become 0 and the antenna buttons return to the base colour.
        /// AGC modes, TxFreq, the gain buttons and the slice selector colours are left as they
        /// were.
        /// </summary>
        public void SliceRemovedEventHandler(Slice slc)
        {
            slc.PropertyChanged -= SlicePropertyChanged;

            if (slc.Index == 1) m_viewmodel.RxAntB = "   ";
            if (slc.Index == 1) m_viewmodel.BandB = "   ";
            if (slc.Index == 0) m_viewmodel.BandA = "   ";
            if (slc.Index == 0) m_viewmodel.AGCThresholdA = 0;
            if (slc.Index == 1) m_viewmodel.AGCThresholdB = 0;
            if (slc.Index == 0) m_viewmodel.AGCThresholdAA = 0;
            if (slc.Index == 1) m_viewmodel.AGCThresholdBB = 0;
            if (slc.Index == 0) m_viewmodel.RxAnt = "   ";
            if (slc.Index == 0) 
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    m_viewmodel.RX1Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RX2Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RXAColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RXBColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.XVTAColor = new SolidColorBrush(Colors.FloralWhite);
                });
            }
            if (slc.Index == 1) 
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    m_viewmodel.RX1BColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RX2BColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RXABColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RXBBColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.XVTBColor = new SolidColorBrush(Colors.FloralWhite);
                });
            }
        }

        /// <summary>
        /// Every change to any property of a slice re-copies all of that slice's shown values and
        /// rebuilds its colours, because e.PropertyName is not examined. A sender that is not a
        /// Slice is ignored.
        /// </summary>
        public void SlicePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Slice slice = sender as Slice;
            if (slice is null) return;

            // The transmit frequency is refreshed on any change to a transmit slice, not only on a
            // change of its frequency.
            if (slice.IsTransmitSlice)
            {
                m_viewmodel.TxFreq = slice.Freq;
            }


            if (slice.Index == 0)
            {
                m_viewmodel.RxAnt = slice.RXAnt;
                m_viewmodel.AGCModeA = slice.AGCMode;
                m_viewmodel.AGCThresholdA = slice.AGCThreshold;
                m_viewmodel.AGCThresholdAA = slice.AGCThreshold;
                m_viewmodel.BandA = slice.Panadapter.Band;
            }
            if (slice.Index == 1)
            { 
                m_viewmodel.RxAntB = slice.RXAnt;
                m_viewmodel.AGCModeB = slice.AGCMode;
                m_viewmodel.AGCThresholdB = slice.AGCThreshold;
                m_viewmodel.AGCThresholdBB = slice.AGCThreshold;
                m_viewmodel.BandB = slice.Panadapter.Band;
            }
            // Slice A's gain buttons are set from its own panadapter's RFGain. The brush work runs
            // synchronously on the UI thread, for the same reason as in SliceAddedEventHandler.
            if (slice.Index == 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    m_viewmodel.GainButton0Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton1Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton2Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton3Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton4Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton5Color = new SolidColorBrush(Colors.FloralWhite);

                    m_viewmodel.RX1Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RX2Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RXAColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RXBColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.XVTAColor = new SolidColorBrush(Colors.FloralWhite);

                    if (slice.Panadapter.RFGain == -10 || slice.Panadapter.RFGain == -8) m_viewmodel.GainButton0Color = new SolidColorBrush(Colors.Salmon);
                    if (slice.Panadapter.RFGain == 0) m_viewmodel.GainButton1Color = new SolidColorBrush(Colors.Salmon);
                    if (slice.Panadapter.RFGain == 10 || slice.Panadapter.RFGain == 8) m_viewmodel.GainButton2Color = new SolidColorBrush(Colors.Salmon);
                    if (slice.Panadapter.RFGain == 20 || slice.Panadapter.RFGain == 16) m_viewmodel.GainButton3Color = new SolidColorBrush(Colors.Salmon);
                    if (slice.Panadapter.RFGain == 30 || slice.Panadapter.RFGain == 24) m_viewmodel.GainButton4Color = new SolidColorBrush(Colors.Salmon);
                    if (slice.Panadapter.RFGain == 40 || slice.Panadapter.RFGain == 32) m_viewmodel.GainButton5Color = new SolidColorBrush(Colors.Salmon);

                    if (slice.RXAnt == "ANT1")
                    {
                        m_viewmodel.RX1Color = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slice.RXAnt == "ANT2")
                    {
                        m_viewmodel.RX2Color = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slice.RXAnt == "RX_A")
                    {
                        m_viewmodel.RXAColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slice.RXAnt == "RX_B")
                    {
                        m_viewmodel.RXBColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slice.RXAnt == "XVTR" || slice.RXAnt == "XVTA")
                    {
                        m_viewmodel.XVTAColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                }
                    );
                // The selector colours are updated in a separate dispatcher call after the main
                // block, and only when slice A is the active one.
                if (slice.Active)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        m_viewmodel.SliceAButtonColor = new SolidColorBrush(Colors.LemonChiffon);
                        m_viewmodel.SliceBButtonColor = new SolidColorBrush(Colors.FloralWhite);
                    }
                     );
                }

            }
            // Slice B recomputes the same six gain buttons from its own panadapter. The gain
            // highlight therefore reflects whichever of the two slices raised a change most
            // recently.
            if (slice.Index == 1)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    m_viewmodel.GainButton0Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton1Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton2Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton3Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton4Color = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.GainButton5Color = new SolidColorBrush(Colors.FloralWhite);

                    m_viewmodel.RX1BColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RX2BColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RXABColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.RXBBColor = new SolidColorBrush(Colors.FloralWhite);
                    m_viewmodel.XVTBColor = new SolidColorBrush(Colors.FloralWhite);

                    if (slice.Panadapter.RFGain == -10 || slice.Panadapter.RFGain == -8) m_viewmodel.GainButton0Color = new SolidColorBrush(Colors.Salmon);
                    if (slice.Panadapter.RFGain == 0) m_viewmodel.GainButton1Color = new SolidColorBrush(Colors.Salmon);
                    if (slice.Panadapter.RFGain == 10 || slice.Panadapter.RFGain == 8) m_viewmodel.GainButton2Color = new SolidColorBrush(Colors.Salmon);
                    if (slice.Panadapter.RFGain == 20 || slice.Panadapter.RFGain == 16) m_viewmodel.GainButton3Color = new SolidColorBrush(Colors.Salmon);
                    if (slice.Panadapter.RFGain == 30 || slice.Panadapter.RFGain == 24) m_viewmodel.GainButton4Color = new SolidColorBrush(Colors.Salmon);
                    if (slice.Panadapter.RFGain == 40 || slice.Panadapter.RFGain == 32) m_viewmodel.GainButton5Color = new SolidColorBrush(Colors.Salmon);

                    if (slice.RXAnt == "ANT1")
                    {
                        m_viewmodel.RX1BColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slice.RXAnt == "ANT2")
                    {
                        m_viewmodel.RX2BColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slice.RXAnt == "RX_A")
                    {
                        m_viewmodel.RXABColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slice.RXAnt == "RX_B")
                    {
                        m_viewmodel.RXBBColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
                    if (slice.RXAnt == "XVTR" || slice.RXAnt == "XVTA")
                    {
                        m_viewmodel.XVTBColor = new SolidColorBrush(Colors.LightSteelBlue);
                    }
            });
                // This mirrors the slice A case with the colours swapped: B is highlighted and A
                // is shown in the base colour.
                if (slice.Active)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        m_viewmodel.SliceBButtonColor = new SolidColorBrush(Colors.LemonChiffon);
                        m_viewmodel.SliceAButtonColor = new SolidColorBrush(Colors.FloralWhite);
                    }
                     );
                }
            }
        }

        #endregion

        #region Helper Functions

        /// <summary>
        /// The method returns 0 when there is no radio, when the radio is not connected, or when no
        /// slice transmits. If several slices report IsTransmitSlice, the last one in SliceList
        /// wins because the loop does not stop early.
        /// </summary>
        public double TxFrequency()
        {
            double fTxFrequency = 0.00;

            if (m_radio != null)
            {
                if (m_radio.Connected)
                {
                    foreach (Slice s in m_radio.SliceList)
                    {
                        if (s.IsTransmitSlice)
                        {
                            fTxFrequency = s.Freq;
                        }
                    }
                }
            }
            return fTxFrequency;
        }

        public void DisconnectRadio()
        {
            // The nickname text is replaced before Disconnect is called, so the view model must be
            // set even when no radio is. IsRadioConnected is not changed here.
            m_viewmodel.Nickname = "    *** Radio Disconnected ***    ";
            // A missing radio is tolerated, and only the status text changes.
            m_radio?.Disconnect();
        }

        public override string ToString()
        {
            // The result has two lines: the IP address, then the model and nickname separated by a
            // space. A null IP gives an empty first line, because concatenating null with a string
            // produces an empty part.
            if (m_radio != null) return m_radio.IP?.ToString() + "\r\n" + m_radio.Model + " " + m_radio.Nickname;
            else return "RADIO NOT FOUND:";
        }

        #endregion
    }
}
