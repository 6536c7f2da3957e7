/*
 * Switches the application's WPF theme by swapping one ResourceDictionary in
 * Application.Current.Resources.MergedDictionaries, through a single lazily created instance.
 * Setting CurrentSkin only records the choice and restarts a 150 ms idle-priority timer. When the
 * timer ticks, PerformApplySkin loads the theme file for the latest value, so several quick
 * changes collapse into one swap. ApplyDefaultSkin skips the timer and applies the default at
 * once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace torveNex.App.Common
{
    public class SkinManager : INotifyPropertyChanged
    {
        public const SkinType DefaultSkinType = SkinType.Default;

        /// <summary>
        /// Vulcan maps to the same file as Default, so both skins load the same theme.
        /// </summary>
        private readonly Dictionary<SkinType, string> _skinMap = new Dictionary<SkinType, string>
    {
        { SkinType.Default, "/Resource/Themes/Default.xaml" },
        { SkinType.OrangeMeowddr, "/Resource/Themes/OrangeMeowddr.xaml" },
        { SkinType.PurpleMeowddr, "/Resource/Themes/PurpleMeowddr.xaml" },
        { SkinType.Kudan, "/Resource/Themes/Kudan.xaml" },
        { SkinType.Neptune, "/Resource/Themes/Neptune.xaml" },
        { SkinType.ULTRA, "/Resource/Themes/ULTRA.xaml" },
        { SkinType.Vulcan, "/Resource/Themes/Default.xaml" },
        { SkinType.YinXing, "/Resource/Themes/YinXing.xaml" }
    };

        private readonly string[] _themeFileNames;
        private static SkinManager _instance;
        private static readonly object _lockObject = new object();

        private SkinType _currentSkin;

        private readonly DispatcherTimer _debounceTimer;
        public event PropertyChangedEventHandler PropertyChanged;

        public event Action<SkinType> SkinChanged;

        private SkinManager()
        {
            // Keeps only the last path segment, e.g. "/Resource/Themes/Kudan.xaml" gives
            // "Kudan.xaml"; these names identify whichever theme dictionary is currently merged.
            _themeFileNames = _skinMap.Values
               .Select(v => v.Split('/').Last())
               .ToArray();
            _debounceTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle)
            {
                Interval = TimeSpan.FromMilliseconds(150)
            };
            // Stopping first makes the timer fire once per burst; it then applies _currentSkin as
            // it stands at tick time.
            _debounceTimer.Tick += (s, e) =>
            {
                _debounceTimer.Stop();
                PerformApplySkin(_currentSkin);
            };
        }

        public static SkinManager Instance
        {
            get
            {
                // The lock is taken only while no instance exists, and the inner check stops two
                // threads that both saw null from creating two instances.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new SkinManager();
                        }
                    }
                }
                return _instance;
            }
        }

        public SkinType CurrentSkin
        {
            get => _currentSkin;
            set
            {
                if (_currentSkin == value) return;

                _currentSkin = value;
                OnPropertyChanged(nameof(CurrentSkin));

                // Restarting the timer means a change made 100 ms after the previous one pushes
                // the swap to 150 ms after the newer change.
                _debounceTimer.Stop();
                _debounceTimer.Start();
            }
        }

        private void PerformApplySkin(SkinType skin)
        {
            if (!_skinMap.ContainsKey(skin)) return;

            string newThemeFileName = _skinMap[skin];
            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;

            // Matching is by substring on each Source, so the first merged dictionary whose Source
            // contains any known theme file name counts as the current theme.
            var oldTheme = mergedDictionaries.FirstOrDefault(d =>
                d.Source != null && _themeFileNames.Any(name => d.Source.OriginalString.Contains(name)));

            
            try
            {
                var newTheme = new ResourceDictionary
                {
                    Source = new Uri(newThemeFileName, UriKind.RelativeOrAbsolute)
                };

                if (oldTheme != null)
                {
                    int index = mergedDictionaries.IndexOf(oldTheme);
                    // Replacing at the same index keeps the theme's place among the merged
                    // dictionaries, where later entries win on duplicate keys.
                    mergedDictionaries[index] = newTheme;
                }
                else
                {
                    mergedDictionaries.Add(newTheme);
                }

                var globalResDict = mergedDictionaries.FirstOrDefault(d =>
                    d.Source != null && d.Source.OriginalString.IndexOf("Themes.xaml", StringComparison.OrdinalIgnoreCase) >= 0);

                if (globalResDict?.Source != null)
                {
                    int index = mergedDictionaries.IndexOf(globalResDict);
                    // The global dictionary is loaded again from the same Source, so it is read
                    // once more after the theme swap.
                    mergedDictionaries[index] = new ResourceDictionary
                    {
                        Source = globalResDict.Source
                    };
                }

                // Reached only if loading did not throw; any exception goes to the outer catch,
                // which ends the method without raising SkinChanged.
                _currentSkin = skin;
                OnPropertyChanged(nameof(CurrentSkin));
                SkinChanged?.Invoke(skin);

                try
                {
                    Application.Current.TryFindResource("SystemRightTitleColor");
                }
                catch { }
            }
            catch (Exception)
            {
            }
        }

        public void ApplyDefaultSkin()
        {
            // Sets the field directly, so no timer starts; a tick that is already pending still
            // fires and applies Default again, since it reads _currentSkin.
            _currentSkin = SkinType.Default;
            OnPropertyChanged(nameof(CurrentSkin));
            PerformApplySkin(SkinType.Default);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
