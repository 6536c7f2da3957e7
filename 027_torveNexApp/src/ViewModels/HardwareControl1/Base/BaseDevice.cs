/*
 * Presents a hardware device as a Stylet screen with bindable properties for its name, image, type
 * label, selection index, lighting flags, product identifier and localized nickname and series.
 * Every setter returns early on an equal value and otherwise raises a change notification, so
 * bindings refresh only on real changes. When a LanguageChangedEventMessage arrives, Handle
 * refreshes the type label, then the virtual DeviceInfoUpdate hook, then the nickname fields,
 * because each text value is read from Language at the moment it is assigned. The nickname fields
 * depend on ProductNickNameDto being set before SetNickName runs.
 */
using torveNex.App.BindingModels;
using torveNex.App.EventMessages;
using torveNex.Web.nordeTiaServer.Dtos;
using Stylet;

namespace torveNex.App.ViewModels.HardwareControl1.Base
{
    public class BaseDevice : Screen, IDevice, IHandle<LanguageChangedEventMessage>
    {
        private string sourceName;
        /// <summary>
        /// 硬件名称
        /// </summary>
        public string Name
        {
            // Read-only alias of DisplayName; it raises no change notification of its own.
            get { return base.DisplayName; }
        }

        public string SourceName
        {
            get
            {
                // A null or empty stored value falls back to DisplayName, so setting SourceName to
                // "" makes it report the display name again.
                if (string.IsNullOrEmpty(sourceName))
                {
                    return DisplayName;
                }
                return sourceName;
            }
            set
            {
                // Compares against the stored field, not the getter, so assigning the current
                // DisplayName while the field is empty still stores it and notifies.
                if (string.Equals(sourceName, value))
                {
                    return;
                }

                sourceName = value;
                NotifyOfPropertyChange(() => SourceName);
            }
        }

        private string thumbnail;
        /// <summary>
        /// 硬件缩略图
        /// </summary>
        public string Thumbnail
        {
            get { return thumbnail; }
            set
            {
                if (string.Equals(thumbnail, value))
                {
                    return;
                }

                thumbnail = value;
                NotifyOfPropertyChange(() => Thumbnail);
            }
        }

        /// <summary>
        /// 界面
        /// </summary>
        public Screen Screen
        {
            // Returns the instance itself, so code holding it through IDevice can show the device
            // as its own screen.
            get { return this; }
        }

        private DeviceType dviceType;
        /// <summary>
        /// 硬件类型
        /// </summary>
        public DeviceType DeviceType
        {
            get { return dviceType; }
            set
            {
                if (dviceType == value)
                {
                    return;
                }
                dviceType = value;
                NotifyOfPropertyChange(() => DeviceType);
                // Recomputes the localized label right after the type changes, so DeviceTypeName
                // follows the new type.
                UpdateDeviceType();
            }
        }

        /// <summary>
        /// Maps the current type to a label read from Language at call time. For example, Mouse
        /// assigns Language.Normal_BS0045 and LCD assigns the fixed text "LCD". A type with no case
        /// leaves DeviceTypeName at its previous value, which stays null if no mapped type was ever
        /// set.
        /// </summary>
        void UpdateDeviceType()
        {
            switch (dviceType)
            {
                case DeviceType.GraphicsCard:
                    this.DeviceTypeName = Language.Normal_BS0043;
                    break;
                case DeviceType.MotherBoard:
                    this.DeviceTypeName = Language.Normal_BS0035;
                    break;
                case DeviceType.Mouse:
                    this.DeviceTypeName = Language.Normal_BS0045;
                    break;
                case DeviceType.Keyboard:
                    this.DeviceTypeName = Language.Normal_BS0046;
                    break;
                case DeviceType.DRAM:
                    this.DeviceTypeName = Language.Normal_BS0036;
                    break;
                case DeviceType.SSD:
                    this.DeviceTypeName = Language.Normal_BS0037;
                    break;
                case DeviceType.LCD:
                    this.DeviceTypeName = "LCD";
                    break;
                case DeviceType.Earphone:
                    this.DeviceTypeName = Language.SNCodeRecord_BS0007;
                    break;
                case DeviceType.ControlBox:
                    this.DeviceTypeName = Language.LEDOrder_BS001;
                    break;
                case DeviceType.PowerSupply:
                    this.DeviceTypeName = Language.PowerSupply_BS0001;
                    break;
                case DeviceType.Notebook:
                    this.DeviceTypeName = Language.Normal_BS0044;
                    break;
                case DeviceType.NotebookWaterCooling:
                    this.DeviceTypeName = Language.NotebookWaterCooling_BS0017;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 硬件信息更新
        /// </summary>
        public virtual void DeviceInfoUpdate()
        {
        }

        /// <summary>
        /// Runs on a language change. The label and nickname must be reassigned because their text
        /// was read from Language when first set, and derived classes refresh their own text
        /// through DeviceInfoUpdate.
        /// </summary>
        public void Handle(LanguageChangedEventMessage message)
        {
            this.UpdateDeviceType();
            this.DeviceInfoUpdate();
            this.SetNickName(message);
        }

        /// <summary>
        /// Starts at -1, the usual WPF value for no selection.
        /// </summary>
        private int selectedIndex = -1;
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex == value)
                {
                    return;
                }

                selectedIndex = value;
                NotifyOfPropertyChange(() => SelectedIndex);
            }
        }

        private string deviceTypeName;
        public string DeviceTypeName
        {
            get { return deviceTypeName; }
            set
            {
                if (string.Equals(deviceTypeName, value))
                {
                    return;
                }

                deviceTypeName = value;
                NotifyOfPropertyChange(() => this.DeviceTypeName);
            }
        }

        private ProductNickNameDto productNickNameDto;

        public ProductNickNameDto ProductNickNameDto
        {
            get { return productNickNameDto; }
            set
            {
                // object.Equals uses the DTO's own equality, so replacing it with an equal object
                // raises no notification. Setting it does not by itself update Epithet or Series;
                // SetNickName must be called for that.
                if (object.Equals(productNickNameDto, value))
                {
                    return;
                }

                productNickNameDto = value;
                NotifyOfPropertyChange(() => this.ProductNickNameDto);
            }
        }
        /// <summary>
        /// Initialized from Language when the instance is built; it follows a later language change
        /// only when SetNickName runs.
        /// </summary>
        string epithet = Language.Converter_BS0001;
        /// <summary>
        /// 产品别称
        /// </summary>
        public string Epithet
        {
            get { return epithet; }
            set
            {
                if (string.Equals(epithet, value))
                {
                    return;
                }

                epithet = value;
                NotifyOfPropertyChange(() => this.Epithet);
            }
        }
        string series = Language.Converter_BS0001;
        /// <summary>
        /// 产品所属系列
        /// </summary>
        public string Series
        {
            get { return series; }
            set
            {
                if (string.Equals(series, value))
                {
                    return;
                }

                series = value;
                NotifyOfPropertyChange(() => this.Series);
            }
        }

        /// <summary>
        /// 设置产品昵称
        /// </summary>
        public void SetNickName(LanguageChangedEventMessage message)
        {
            // Without a DTO both fields fall back to the same Language text and message is never
            // read, so it may be null here. With a DTO, message must not be null.
            if (this.ProductNickNameDto == null)
            {
                this.Epithet = Language.Converter_BS0001;
                this.Series = Language.Converter_BS0001;
            }
            else
            {
                // Assigns on the UI thread and blocks the caller until that is done, so the change
                // notifications are raised on the UI thread.
                Execute.OnUIThreadSync(() =>
                {
                    // Chinese uses the base fields directly, with no fallback.
                    if (message.CurrentLanguage == "zh-CN")//中文
                    {
                        this.Epithet = this.ProductNickNameDto.ProductNickName;
                        this.Series = this.ProductNickNameDto.ProductSubjection;
                    }
                    else if (message.CurrentLanguage == "ko-KR")//韩国
                    {
                        // For Korean the nickname comes from the English field and the series from
                        // the Korean one, each falling back to the base field when blank. For
                        // example, a ProductNickNameEn of " " yields ProductNickName.
                        this.Epithet = string.IsNullOrWhiteSpace(this.ProductNickNameDto.ProductNickNameEn) ? this.ProductNickNameDto.ProductNickName : this.ProductNickNameDto.ProductNickNameEn;
                        this.Series = string.IsNullOrWhiteSpace(this.ProductNickNameDto.ProductSubjectionKr) ? this.ProductNickNameDto.ProductSubjection : this.ProductNickNameDto.ProductSubjectionKr;
                    }
                    else//其它默认英文
                    {
                        // Any other language, including null, takes the English fields with the
                        // same blank-to-base fallback.
                        this.Epithet = string.IsNullOrWhiteSpace(this.ProductNickNameDto.ProductNickNameEn) ? this.ProductNickNameDto.ProductNickName : this.ProductNickNameDto.ProductNickNameEn;
                        this.Series = string.IsNullOrWhiteSpace(this.ProductNickNameDto.ProductSubjectionEn) ? this.ProductNickNameDto.ProductSubjection : this.ProductNickNameDto.ProductSubjectionEn;
                    }
                });
            }
        }

        /// <summary>
        /// Both lighting flags start true and notify by name only when the value actually changes.
        /// </summary>
        private bool isGlobalLighting = true;
        /// <summary>
        /// 是否支持全局灯效
        /// </summary>
        public bool IsGlobalLighting
        {
            get
            {
                return isGlobalLighting;
            }
            set
            {
                if (isGlobalLighting != value)
                {
                    isGlobalLighting = value;
                    NotifyOfPropertyChange(nameof(IsGlobalLighting));
                }
            }
        }

        private bool _isSupportLED = true;
        /// <summary>
        /// 是否支持开灯（灯/灯效黑夜-icon的灯）
        /// </summary>
        public bool IsSupportLED
        {
            get
            {
                return _isSupportLED;
            }
            set
            {
                if (_isSupportLED != value)
                {
                    _isSupportLED = value;
                    NotifyOfPropertyChange(nameof(IsSupportLED));
                }
            }
        }

        /// <summary>
        /// Starts empty rather than null, so readers get "" until an identifier is assigned.
        /// </summary>
        private string productIdentifyId = "";
        public string ProductIdentifyId
        {
            get
            {
                return productIdentifyId;
            }
            set
            {
                if (productIdentifyId == value)
                {
                    return;
                }

                productIdentifyId = value;
                NotifyOfPropertyChange(nameof(ProductIdentifyId));
            }
        }
    }
}
