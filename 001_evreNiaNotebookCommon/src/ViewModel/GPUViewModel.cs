/*
 * Exposes the GPU switching mode (Optimus, Only_Dgpu or Only_Igpu) and applies a chosen mode
 * through IGPUControl. Initialize turns the supported flag set into one visibility flag per
 * option. It also loads the current mode from the saved config without calling the hardware. A
 * user change first passes the optional ConfirmSwitchFunc, and only then is SetGPUMode called.
 */
using evreNia.Notebook.Contracts;
using evreNia.Notebook.Common.ViewModel;
using System;

namespace evreNia.Notebook.Common.ViewModel
{
    public class GPUViewModel : NotebookViewModelBase
    {
        private readonly IGPUControl _gpuControl;
        private readonly INotebookAPI _notebookAPI;
        private bool _isSupported;
        private EnumGPUMode _gpuMode;
        private bool _isOptimusVisible;
        private bool _isDGPUVisible;
        private bool _isIGPUVisible;

        /// <summary>
        /// Called with the requested mode first and the current mode second; returning false
        /// cancels the switch.
        /// </summary>
        public Func<EnumGPUMode, EnumGPUMode, bool> ConfirmSwitchFunc { get; set; }

        public GPUViewModel(INotebookAPI notebookAPI)
        {
            _notebookAPI = notebookAPI;
            _gpuControl = notebookAPI as IGPUControl;
        }

        public bool IsSupported
        {
            get { return _isSupported; }
            set { SetProperty(ref _isSupported, value); }
        }

        public EnumGPUMode GPUMode
        {
            get { return _gpuMode; }
            set
            {
                // An unchanged value returns before confirmation is asked.
                if (_gpuMode == value) return;
                // Example: the current mode is Optimus, the user picks Only_Dgpu, and the function
                // returns false. _gpuMode stays Optimus, and the raised change makes bound
                // controls read Optimus again instead of keeping the rejected pick.
                if (ConfirmSwitchFunc != null && !ConfirmSwitchFunc(value, _gpuMode))
                {
                    OnPropertyChanged(nameof(GPUMode));
                    return;
                }

                if (SetProperty(ref _gpuMode, value))
                {
                    _gpuControl?.SetGPUMode(value);
                }
            }
        }

        public bool IsOptimusVisible
        {
            get { return _isOptimusVisible; }
            set { SetProperty(ref _isOptimusVisible, value); }
        }

        public bool IsDGPUVisible
        {
            get { return _isDGPUVisible; }
            set { SetProperty(ref _isDGPUVisible, value); }
        }

        public bool IsIGPUVisible
        {
            get { return _isIGPUVisible; }
            set { SetProperty(ref _isIGPUVisible, value); }
        }

        public string TitleText => NotebookResources.GPUConnect;
        public string OptimusText => NotebookResources.MSHybrid;
        public string DGPUText => NotebookResources.GPUOnly;
        public string IGPUText => NotebookResources.GPUInteg;

        public string RestartTip => NotebookResources.GPUConnectSwitchRestartTip;

        public void Initialize(NotebookCapabilities capabilities, NotebookState notebookState)
        {
            if (_gpuControl == null)
            {
                IsSupported = false;
                return;
            }

            EnumGPUMode gpuMode = capabilities.SupportedGPUMode;
            // NULL in the supported flags marks the feature unavailable, and no option is then
            // shown.
            IsSupported = gpuMode != EnumGPUMode.NULL;
            if (IsSupported)
            {
                IsOptimusVisible = gpuMode.HasFlag(EnumGPUMode.Optimus);
                IsDGPUVisible = gpuMode.HasFlag(EnumGPUMode.Only_Dgpu);
                IsIGPUVisible = gpuMode.HasFlag(EnumGPUMode.Only_Igpu);

                // Setting _gpuMode directly shows the saved mode without asking for confirmation
                // or calling SetGPUMode.
                if (notebookState?.NotebookConfig?.GPUMode != null)
                {
                    _gpuMode = notebookState.NotebookConfig.GPUMode.Value;
                    OnPropertyChanged(nameof(GPUMode));
                }
            }
        }

        /// <summary>
        /// Only change notifications are raised here; each text property reads NotebookResources
        /// again when bound controls re-query it.
        /// </summary>
        public void RefreshLanguage()
        {
            OnPropertyChanged(nameof(TitleText));
            OnPropertyChanged(nameof(OptimusText));
            OnPropertyChanged(nameof(DGPUText));
            OnPropertyChanged(nameof(IGPUText));
            OnPropertyChanged(nameof(RestartTip));
        }
    }
}
