// Stand-in for FlexLib, the radio maker's client library: only the members that the program
// calls. See README.md.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Threading;

namespace Flex.UiWpfFramework.Mvvm
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Adds and removes made off the thread that created the collection run on that thread's
    /// dispatcher, so bound controls only see changes on the UI thread.
    /// </summary>
    public class SafeObservableCollection<T> : ObservableCollection<T>
    {
        private readonly Dispatcher m_dispatcher = Dispatcher.CurrentDispatcher;

        protected override void InsertItem(int index, T item)
        {
            if (m_dispatcher.CheckAccess()) base.InsertItem(index, item);
            else m_dispatcher.Invoke(() => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            if (m_dispatcher.CheckAccess()) base.RemoveItem(index);
            else m_dispatcher.Invoke(() => base.RemoveItem(index));
        }
    }
}

// Named only in the program's usings.
namespace Flex.UiWpfFramework.Controls { }
namespace Flex.Util { }
