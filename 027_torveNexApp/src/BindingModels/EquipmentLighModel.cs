/*
 * Bindable lighting record for one device, used by a WPF view. Every setter compares the new value
 * with the stored one and returns early when they are equal. Otherwise it stores the value and
 * raises a Stylet property-change notification, so bound controls refresh only on real changes.
 * StrokeColor and StrokeBrush are linked: setting the color builds a new brush, which then raises
 * its own notification. The setter of CoordinateDatas never leaves the list null.
 */
using Stylet;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using evreNia.Contracts.LED;
using evreNia.Contracts;

namespace torveNex.App.BindingModels
{
    public class EquipmentLighModel : PropertyChangedBase
    {
        /// <summary>
        /// The color and the brush start from the same RGB values (0, 250, 154), so they agree
        /// before StrokeColor is first set. Changing one literal without the other leaves them out
        /// of step until the first StrokeColor assignment.
        /// </summary>
        private Color strokeColor = System.Windows.Media.Color.FromRgb(0, 250, 154);
        private SolidColorBrush _StrokeBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 250, 154));
        /// <summary>
        /// This is only ever reached through CoordinateDatas. It starts as an empty list, so
        /// readers need no null check even before anything is assigned.
        /// </summary>
        private List<CoordinateData> _coordinateDatas { get; set; } = new List<CoordinateData>();

        /// <summary>
        /// The default is -1, not 0. A first assignment of 0 therefore differs from the stored
        /// value and still raises a FrameIndex notification.
        /// </summary>
        private int _FrameIndex=-1;

        private string _Id;
        public string Id
        {
            get { return _Id; }
            set
            {
                // The static string.Equals compares by value, and null equals null. Assigning an
                // identical string, or null over null, raises nothing.
                if (string.Equals(_Id, value)) return;
                _Id = value;
                NotifyOfPropertyChange(() => Id);
            }
        }
        private int _Index;
        public int Index
        {
            get { return _Index; }
            set
            {
                if (_Index == value) return;
                _Index = value;
                NotifyOfPropertyChange(() => Index);
            }
        }
        private string _EquipmentName;
        public string EquipmentName
        {
            get { return _EquipmentName; }
            set
            {
                if (string.Equals(_EquipmentName, value)) return;
                _EquipmentName = value;
                NotifyOfPropertyChange(() => EquipmentName);
            }
        }
        private evreNia_DeviceType _DeviceType;
        public evreNia_DeviceType DeviceType
        {
            get { return _DeviceType; }
            set
            {
                if (_DeviceType == value) return;
                _DeviceType = value;
                NotifyOfPropertyChange(() => DeviceType);
            }
        }
        private int _LEDCount;
        public int LEDCount
        {
            get { return _LEDCount; }
            set
            {
                if (_LEDCount == value) return;
                _LEDCount = value;
                NotifyOfPropertyChange(() => LEDCount);
            }
        }

        private int _LEDMaxCount;
        public int LEDMaxCount
        {
            get { return _LEDMaxCount; }
            set
            {
                if (_LEDMaxCount == value) return;
                _LEDMaxCount = value;
                NotifyOfPropertyChange(() => LEDMaxCount);
            }
        }
        private int _LEDSort;
        public int LEDSort
        {
            get { return _LEDSort; }
            set
            {
                if (_LEDSort == value) return;
                _LEDSort = value;
                NotifyOfPropertyChange(() => LEDSort);
            }
        }
        public Color StrokeColor
        {
            get { return strokeColor; }
            set
            {
                // The static Color.Equals compares by value. Assigning an equal color leaves both
                // the color and the brush untouched.
                if (Color.Equals(strokeColor, value)) return;
                strokeColor = value;
                NotifyOfPropertyChange(() => StrokeColor);
                // The brush is rebuilt after the color notification. A freshly created
                // SolidColorBrush is a new reference, so StrokeBrush's check passes and it
                // notifies as well. Setting StrokeBrush directly never changes StrokeColor.
                StrokeBrush = new SolidColorBrush(StrokeColor);
            }
        }
        public SolidColorBrush StrokeBrush
        {
            get { return _StrokeBrush; }
            set
            {
                if (object.Equals(_StrokeBrush, value)) return;
                _StrokeBrush = value;
                NotifyOfPropertyChange(() => StrokeBrush);
            }
        }
        public List<CoordinateData> CoordinateDatas
        {
            get { return _coordinateDatas; }
            set
            {
                // Equality here is by reference: adding items to the current list raises no
                // notification, only assigning a different list does. A null list, as a saved
                // space-light model may hold, becomes an empty one, since the layouts fill it.
                if (object.Equals(_coordinateDatas, value)) return;
                _coordinateDatas = value ?? new List<CoordinateData>();
                NotifyOfPropertyChange(() => CoordinateDatas);
            }
        }

        private bool _IsChecked;

        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                if (_IsChecked == value) return;
                _IsChecked = value;
                NotifyOfPropertyChange(() => IsChecked);
            }
        }
        private bool _IsSupport;

        public bool IsSupport
        {
            get { return _IsSupport; }
            set
            {
                if (_IsSupport == value) return;
                _IsSupport = value;
                NotifyOfPropertyChange(() => IsSupport);
            }
        }

        public int FrameIndex
        {
            get { return _FrameIndex; }
            set
            {
                if (_FrameIndex == value) return;
                _FrameIndex = value;
                NotifyOfPropertyChange(() => FrameIndex);
            }
        }
    }
}
