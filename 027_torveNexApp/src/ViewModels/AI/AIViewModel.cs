/*
 * Stylet screen holding two child view models, a head-portrait one and an assistant one, both
 * created by the injected factory in the constructor. Each setter ignores an equal value and
 * otherwise raises change notification. SelectedModelIndex drives IsSelectedAIAssistantViewModel:
 * index 0 selects the assistant and any other index clears the flag.
 */
using torveNex.App.ViewModels.Setting;
using Stylet;

namespace torveNex.App.ViewModels.AI
{
    public class AIViewModel : Screen
    {
        public AIHeadPortraitViewModel AIHeadPortraitViewModel
        {
            get { return AIHeadPortraitViewModel0; }
            set
            {
                if (Equals(AIHeadPortraitViewModel0, value)) return;
                AIHeadPortraitViewModel0 = value;
                NotifyOfPropertyChange(() => AIHeadPortraitViewModel);
            }
        }
        private AIHeadPortraitViewModel AIHeadPortraitViewModel0;

        public AIAssistantViewModel AIAssistantViewModel
        {
            get { return AIAssistantViewModel0; }
            set
            {
                if (Equals(AIAssistantViewModel0, value)) return;
                AIAssistantViewModel0 = value;
                NotifyOfPropertyChange(() => AIAssistantViewModel);
            }
        }
        private AIAssistantViewModel AIAssistantViewModel0;

        public bool IsSelectedAIAssistantViewModel
        {
            get { return IsSelectedAIAssistantViewModel0; }
            set
            {
                if (IsSelectedAIAssistantViewModel0 == value) return;
                IsSelectedAIAssistantViewModel0 = value;
                NotifyOfPropertyChange(() => IsSelectedAIAssistantViewModel);
            }
        }
        /// <summary>
        /// Starts true to match the initial index 0, since the index setter does not run for its
        /// default value.
        /// </summary>
        private bool IsSelectedAIAssistantViewModel0 = true;

        public int SelectedModelIndex
        {
            get { return selectedModelIndex; }
            set
            {
                if (selectedModelIndex == value) return;
                selectedModelIndex = value;
                NotifyOfPropertyChange(() => SelectedModelIndex);
                // Example: setting 2 notifies SelectedModelIndex, then sets the flag false with a
                // second notification; setting 0 afterwards sets it true again.
                if (selectedModelIndex == 0)
                {
                    IsSelectedAIAssistantViewModel = true;
                }
                else
                {
                    IsSelectedAIAssistantViewModel = false;
                }
            }
        }
        private int selectedModelIndex;

        /// <summary>
        /// Assigning through the properties raises change notification for both children.
        /// </summary>
        public AIViewModel(IViewModelFactory viewModelFactory)
        {
            AIHeadPortraitViewModel = viewModelFactory.CreateAIHeadPortraitViewModel();
            AIAssistantViewModel = viewModelFactory.CreateAIAssistantViewModel();
        }
    }
}
