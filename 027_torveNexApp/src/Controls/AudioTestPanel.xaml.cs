/*
 * Lays out eight speaker test buttons and sets the top offset of a character image, then plays a
 * preview sound when a speaker button is clicked. Layout runs once on Loaded, and again whenever
 * CharacterTop or SmallFrontOffsetDown changes after loading; each run discards and recreates
 * every button. The order of buttons in _speakerButtons matches SpeakerAudioResourcePaths, so a
 * click is mapped to its sound by list index. Only one preview exists at a time: each play first
 * stops and releases the previous player and stream, and unloading stops it too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    public partial class AudioTestPanel : UserControl
    {
        /// <summary>
        /// Canvas coordinate of the ring center on both axes; with OuterRingRadius 94, the topmost
        /// ring button is centered at y = 110 - 94 = 16.
        /// </summary>
        private const double PanelCenter = 110.0;
        private const double OuterRingRadius = 94.0;
        private const double LargeButtonDiameter = 30.0;
        private const double SmallButtonDiameter = 20.0;
        private const double LargeIconSize = 14.0;
        /// <summary>
        /// Icon size for any button narrower than LargeButtonDiameter, chosen in CreateSpeakerAt.
        /// </summary>
        private const double SmallIconSize = 9.333333333333332;

        /// <summary>
        /// Entry i is played by the i-th button added in RebuildSpeakers: entries 0 to 6 pair with
        /// the ring angles 0, 45, 90, 135, 225, 270 and 315 in that order, and entry 7 pairs with
        /// the small button on the center line.
        /// </summary>
        private static readonly string[] SpeakerAudioResourcePaths = new[]
        {
            "Resource/Sounds/VirtualSurroundTest/2_C.wav",
            "Resource/Sounds/VirtualSurroundTest/1_R.wav",
            "Resource/Sounds/VirtualSurroundTest/7_RS.wav",
            "Resource/Sounds/VirtualSurroundTest/5_RB.wav",
            "Resource/Sounds/VirtualSurroundTest/4_LB.wav",
            "Resource/Sounds/VirtualSurroundTest/6_LS.wav",
            "Resource/Sounds/VirtualSurroundTest/0_L.wav",
            "Resource/Sounds/VirtualSurroundTest/3_W.wav",
        };

        public static readonly DependencyProperty CharacterTopProperty =
            DependencyProperty.Register(
                nameof(CharacterTop),
                typeof(double),
                typeof(AudioTestPanel),
                new PropertyMetadata(96.0, OnLayoutPropertyChanged));

        public static readonly DependencyProperty SmallFrontOffsetDownProperty =
            DependencyProperty.Register(
                nameof(SmallFrontOffsetDown),
                typeof(double),
                typeof(AudioTestPanel),
                new PropertyMetadata(34.0, OnLayoutPropertyChanged));

        /// <summary>
        /// Holds the buttons in creation order; that order is the lookup key into
        /// SpeakerAudioResourcePaths.
        /// </summary>
        private readonly List<ThreeStateButton> _speakerButtons = new List<ThreeStateButton>();
        /// <summary>
        /// The current preview player and its in-memory source; both are null when nothing is
        /// playing, and they are replaced together.
        /// </summary>
        private SoundPlayer _previewPlayer;
        private MemoryStream _previewStream;

        public double CharacterTop
        {
            get => (double)GetValue(CharacterTopProperty);
            set => SetValue(CharacterTopProperty, value);
        }

        public double SmallFrontOffsetDown
        {
            get => (double)GetValue(SmallFrontOffsetDownProperty);
            set => SetValue(SmallFrontOffsetDownProperty, value);
        }

        public IReadOnlyList<ThreeStateButton> SpeakerButtons => _speakerButtons;

        public AudioTestPanel()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Before loading, a change is only stored, and OnLoaded applies the current values later.
        /// </summary>
        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (AudioTestPanel)d;
            if (panel.IsLoaded)
            {
                panel.ApplyLayout();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Detaching the handler limits this initial layout to one run, even if the control is
            // loaded again.
            Loaded -= OnLoaded;
            ApplyLayout();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            StopPreview();
        }

        private void ApplyLayout()
        {
            Canvas.SetTop(CharacterImage, CharacterTop);
            RebuildSpeakers();
        }

        private void RebuildSpeakers()
        {
            // Clearing both collections together keeps list indexes aligned with the sound paths
            // when layout reruns.
            SpeakerCanvas.Children.Clear();
            _speakerButtons.Clear();

            var style = (Style)FindResource("AudioTestSpeakerButtonStyle");

            // 7 个大按钮：沿外环分布
            var largeAngles = new[] { 0.0, 45.0, 90.0, 135.0, 225.0, 270.0, 315.0 };
            foreach (var angle in largeAngles)
            {
                AddSpeaker(CreateSpeakerOnRing(style, angle, LargeButtonDiameter));
            }

            // 1 个小按钮：位于面板中轴线上（无水平分量）
            double frontY = 16.0 + SmallFrontOffsetDown;
            double frontX = PanelCenter;
            // Angle 0 gives this button a 90 degree rotation, the same as the top ring button.
            AddSpeaker(CreateSpeakerAt(style, frontX, frontY, SmallButtonDiameter, 0.0));
        }

        private void AddSpeaker(ThreeStateButton button)
        {
            button.Click += OnSpeakerButtonClick;
            _speakerButtons.Add(button);
            SpeakerCanvas.Children.Add(button);
        }

        private void OnSpeakerButtonClick(object sender, RoutedEventArgs e)
        {
            var button = (ThreeStateButton)sender;
            // IndexOf returns -1 for a button that is no longer in the list, and the bounds check
            // also skips any button past the eight paths.
            int index = _speakerButtons.IndexOf(button);
            if (index < 0 || index >= SpeakerAudioResourcePaths.Length)
            {
                return;
            }

            PlaySpeakerPreview(SpeakerAudioResourcePaths[index]);
        }

        private void PlaySpeakerPreview(string resourcePath)
        {
            // Stopping first releases the previous stream, so rapid clicks never stack players.
            StopPreview();

            var uri = new Uri($"pack://application:,,,/{resourcePath}", UriKind.Absolute);
            var streamInfo = Application.GetResourceStream(uri);
            // A null result leaves nothing playing, because the old preview was already stopped.
            if (streamInfo?.Stream == null)
            {
                return;
            }

            try
            {
                // 将嵌入资源完整读入内存，避免长时间保持资源流并方便后续释放。
                _previewStream = new MemoryStream();
                streamInfo.Stream.CopyTo(_previewStream);
                _previewStream.Position = 0;
                streamInfo.Stream.Dispose();

                _previewPlayer = new SoundPlayer(_previewStream);
                // Load reads the whole WAV synchronously, so format errors surface here inside the
                // try; Play then plays asynchronously and returns.
                _previewPlayer.Load();
                _previewPlayer.Play();
            }
            catch (Exception)
            {
                // A failure in the copy, load or play releases whatever was created, so both
                // fields return to null.
                StopPreview();
            }
        }

        /// <summary>
        /// Can be called repeatedly: each field is null-checked before use and cleared afterwards.
        /// </summary>
        private void StopPreview()
        {
            if (_previewPlayer != null)
            {
                _previewPlayer.Stop();
                _previewPlayer = null;
            }

            if (_previewStream != null)
            {
                _previewStream.Dispose();
                _previewStream = null;
            }
        }

        /// <summary>
        /// Angles run clockwise from the top because canvas Y grows downward. For 90 degrees, sin =
        /// 1 and cos = 0 give the center (204, 110), and a button 30 wide lands at left 189, top
        /// 95.
        /// </summary>
        private static ThreeStateButton CreateSpeakerOnRing(Style style, double angleDeg, double diameter)
        {
            double rad = angleDeg * Math.PI / 180.0;
            double centerX = PanelCenter + OuterRingRadius * Math.Sin(rad);
            double centerY = PanelCenter - OuterRingRadius * Math.Cos(rad);
            return CreateSpeakerAt(style, centerX, centerY, diameter, angleDeg);
        }

        private static ThreeStateButton CreateSpeakerAt(
            Style style,
            double centerX,
            double centerY,
            double diameter,
            double angleDeg)
        {
            // Canvas positions the top-left corner, so half the diameter is subtracted from the
            // requested center.
            double radius = diameter / 2.0;
            // A diameter of 30 or more gets the 14 icon; the 20-wide small button gets the smaller
            // icon.
            double iconSize = diameter >= LargeButtonDiameter ? LargeIconSize : SmallIconSize;
            var button = new ThreeStateButton
            {
                Style = style,
                BoxWidth = diameter,
                BoxHeight = diameter,
                IconWidth = iconSize,
                IconHeight = iconSize,
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new RotateTransform(angleDeg + 90.0),
            };

            Canvas.SetLeft(button, centerX - radius);
            Canvas.SetTop(button, centerY - radius);
            return button;
        }
    }
}
