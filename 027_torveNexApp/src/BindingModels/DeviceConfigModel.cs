/*
 * Bindable model for one device slot: its name and type, the recommended products and the chosen
 * one. SelectedLiveProductModel and SelectedIndex are stored separately, with no code tying them
 * together, so whoever sets one must keep the other consistent.
 */
using torveNex.Web.nordeTiaServer.Dtos;
using Stylet;
using System;

namespace torveNex.App.BindingModels
{
    public class DeviceConfigModel : PropertyChangedBase
    {
        private string _deviceName;
        private DeviceConfigType _deviceType;
        private BindableCollection<LiveProductModel> _liveProductModels;
        private LiveProductModel _selectedLiveProductModel;
        /// <summary>
        /// Starts at -1, the usual no-selection index, instead of the int default 0, which would
        /// point at the first item.
        /// </summary>
        private int _selectedIndex = -1;
        
        public string DeviceName
        {
            get => _deviceName;
            set
            {
                if (string.Equals(_deviceName, value, StringComparison.Ordinal))
                    return;

                _deviceName = value;
                NotifyOfPropertyChange(() => DeviceName);
            }
        }


        public DeviceConfigType DeviceType
        {
            get => _deviceType;
            set
            {
                if (_deviceType == value)
                    return;

                _deviceType = value;
                NotifyOfPropertyChange(() => DeviceType);
            }
        }


        /// <summary>
        /// 推荐的套装
        /// </summary>
        public BindableCollection<LiveProductModel> LiveProductModels
        {
            get => _liveProductModels;
            set
            {
                // Reference comparison. Replacing the collection does not reset SelectedIndex or
                // SelectedLiveProductModel, which can then still refer to the old list.
                if (Equals(_liveProductModels, value))
                    return;

                _liveProductModels = value;
                NotifyOfPropertyChange(() => LiveProductModels);
            }
        }

        /// <summary>
        /// 选中的套装
        /// </summary>
        public LiveProductModel SelectedLiveProductModel
        {
            get => _selectedLiveProductModel;
            set
            {
                // Uses LiveProductModel's Equals, so assigning an equal but distinct instance
                // keeps the stored one and raises no notification.
                if (Equals(_selectedLiveProductModel, value))
                    return;

                _selectedLiveProductModel = value;
                NotifyOfPropertyChange(() => SelectedLiveProductModel);
            }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (_selectedIndex == value)
                    return;

                _selectedIndex = value;
                NotifyOfPropertyChange(() => SelectedIndex);
            }
        }

    }
}
