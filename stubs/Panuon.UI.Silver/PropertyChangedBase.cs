// Stand-in for Panuon.UI.Silver's PropertyChangedBase (namespace Panuon.UI.Silver.Core; declaring it also gives `using Panuon.UI.Silver;` its namespace).
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Panuon.UI.Silver.Core
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
