/*
 * Binds the notebook's fan mode to the UI and sends user choices to the fan hardware. The
 * constructor casts the API to IFanControl and subscribes to its config-change event, so Dispose
 * must be called to remove that handler. Initialize reads the supported modes and the saved state,
 * and builds a CustomFanViewModel only when the Custom flag is supported. Updates that come from
 * the hardware or from saved state write the backing field and raise the change by hand, so only
 * user edits through FanMode reach SetFanMode.
 */
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Common.ViewModel;
using System;

namespace evreNia.Notebook.Common.ViewModel
{
    public class FanViewModel : NotebookViewModelBase, IDisposable
    {
        private readonly IFanControl _fanControl;
        private CustomFanViewModel _customFanViewModel;
        private bool _isSupported;
        private bool _isCustomVisible;
        private EnumFanMode _fanMode;

        public CustomFanViewModel CustomFanViewModel
        {
            get { return _customFanViewModel; }
            set { SetProperty(ref _customFanViewModel, value); }
        }

        public FanViewModel(INotebookAPI notebookAPI)
        {
            // Null when the API does not implement IFanControl; Initialize then reports the
            // feature unsupported, and the FanMode setter skips the hardware call.
            _fanControl = notebookAPI as IFanControl;
            if (_fanControl != null)
            {
                _fanControl.OnFanConfigChanged += OnFanConfigChanged;
            }
        }

        public bool IsSupported
        {
            get { return _isSupported; }
            set { SetProperty(ref _isSupported, value); }
        }

        public bool IsCustomVisible
        {
            get { return _isCustomVisible; }
            set { SetProperty(ref _isCustomVisible, value); }
        }

        public EnumFanMode FanMode
        {
            get { return _fanMode; }
            set
            {
                // SetProperty returns false for an unchanged value, so reselecting the current
                // mode sends nothing to the hardware.
                if (SetProperty(ref _fanMode, value))
                {
                    _fanControl?.SetFanMode(value);
                }
            }
        }

        public string TitleText => NotebookResources.FanControl;
        public string NormalText => NotebookResources.FanStandard;
        public string MaxText => NotebookResources.FanFullLoad;
        public string CustomText => NotebookResources.FanCustom;
        public string TipText => NotebookResources.FanControlTip;


        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            if (_fanControl == null)
            {
                IsSupported = false;
                return;
            }

            var fanMode = capabilities.SupportedFanMode;
            // SupportedFanMode is a flag set; NULL means no fan mode is available at all.
            IsSupported = fanMode != EnumFanMode.NULL;
            if (IsSupported)
            {
                bool isSupportCustom = fanMode.HasFlag(EnumFanMode.Custom);
                IsCustomVisible = isSupportCustom;

                // Writing _fanMode directly shows the saved mode without calling SetFanMode again.
                if (notebookState?.NotebookFanConfig?.FanMode != null)
                {
                    _fanMode = notebookState.NotebookFanConfig.FanMode.Value;
                    OnPropertyChanged(nameof(FanMode));
                }
                if (isSupportCustom)
                {
                    // The child model is rebuilt on each Initialize and set to null when Custom is
                    // not supported, so bindings to it must tolerate null.
                    this.CustomFanViewModel = new CustomFanViewModel(_fanControl as INotebookAPI);
                    this.CustomFanViewModel.Initialize(notebookState);
                }
                else
                {
                    this.CustomFanViewModel = null;
                }


            }
        }

        private void OnFanConfigChanged(object sender, NotebookFanConfig e)
        {
            // A config without a fan mode leaves the current selection unchanged.
            if (e.FanMode.HasValue)
            {
                _fanMode = e.FanMode.Value;
                OnPropertyChanged(nameof(FanMode));
            }
        }
        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
            OnPropertyChanged(nameof(NormalText));
            OnPropertyChanged(nameof(MaxText));
            OnPropertyChanged(nameof(CustomText));
            OnPropertyChanged(nameof(TipText));
            // The custom child's texts are refreshed too, when that child exists.
            this.CustomFanViewModel?.RefreshLanguage();
        }

        public void Dispose()
        {
            if (_fanControl != null)
            {
                _fanControl.OnFanConfigChanged -= OnFanConfigChanged;
            }
        }

    }
}
