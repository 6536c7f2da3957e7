/*
 * Holds one selectable water-cooling profile, identified by Id and shown by Name.
 */
using evreNia.Notebook.Common.ViewModel;
using evreNia.Notebook.Contracts;
using System;

namespace evreNia.Notebook.Common.ViewModel
{
    public class WaterCoolingConfigOption : NotebookViewModelBase
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        public Guid Id { get; set; }

        public Func<string> NameFunc { get; set; }

        public void Refresh()
        {
            // Only built-in default profiles are renamed, using names from
            // CustomWaterCoolingCurveViewModel; the extra notification makes bindings re-read even
            // when the name is unchanged.
            if (CustomWaterCoolingCurveViewModel.IsDefaultProfile(Id))
            {
                Name = CustomWaterCoolingCurveViewModel.GetDefaultProfileName(Id);
                OnPropertyChanged(nameof(Name));
            }
        }
    }
}
