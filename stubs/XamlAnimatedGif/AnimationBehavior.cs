// Stand-in for XamlAnimatedGif's AnimationBehavior: attached properties that play an animated GIF in an Image
// (SourceUri, AutoStart, RepeatBehavior) and the AnimationCompleted attached event.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace XamlAnimatedGif
{
    public delegate void AnimationCompletedEventHandler(DependencyObject d, AnimationCompletedEventArgs e);

    public class AnimationCompletedEventArgs : RoutedEventArgs
    {
        public AnimationCompletedEventArgs(object source) : base(AnimationBehavior.AnimationCompletedEvent, source) { }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget) =>
            ((AnimationCompletedEventHandler)genericHandler)((DependencyObject)genericTarget, this);
    }

    public static class AnimationBehavior
    {
        public static readonly DependencyProperty SourceUriProperty = DependencyProperty.RegisterAttached("SourceUri", typeof(Uri), typeof(AnimationBehavior), new PropertyMetadata(null, Changed));

        public static Uri GetSourceUri(Image image) => (Uri)image.GetValue(SourceUriProperty);

        /// <summary>A relative uri is a resource of the application (pack://application:,,,/…); null clears the image.</summary>
        public static void SetSourceUri(Image image, Uri value) => image.SetValue(SourceUriProperty, value);

        public static readonly DependencyProperty AutoStartProperty = DependencyProperty.RegisterAttached("AutoStart", typeof(bool), typeof(AnimationBehavior), new PropertyMetadata(true, Changed));

        public static bool GetAutoStart(Image image) => (bool)image.GetValue(AutoStartProperty);

        /// <summary>False shows the first frame only.</summary>
        public static void SetAutoStart(Image image, bool value) => image.SetValue(AutoStartProperty, value);

        public static readonly DependencyProperty RepeatBehaviorProperty = DependencyProperty.RegisterAttached("RepeatBehavior", typeof(RepeatBehavior), typeof(AnimationBehavior), new PropertyMetadata(RepeatBehavior.Forever, Changed));

        public static RepeatBehavior GetRepeatBehavior(Image image) => (RepeatBehavior)image.GetValue(RepeatBehaviorProperty);

        public static void SetRepeatBehavior(Image image, RepeatBehavior value) => image.SetValue(RepeatBehaviorProperty, value);

        public static readonly RoutedEvent AnimationCompletedEvent = EventManager.RegisterRoutedEvent("AnimationCompleted", RoutingStrategy.Bubble, typeof(AnimationCompletedEventHandler), typeof(AnimationBehavior));

        public static void AddAnimationCompletedHandler(DependencyObject d, AnimationCompletedEventHandler handler) => (d as UIElement)?.AddHandler(AnimationCompletedEvent, handler);

        public static void RemoveAnimationCompletedHandler(DependencyObject d, AnimationCompletedEventHandler handler) => (d as UIElement)?.RemoveHandler(AnimationCompletedEvent, handler);

        private static void Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = (Image)d;
            image.BeginAnimation(Image.SourceProperty, null);
            var uri = GetSourceUri(image);
            if (uri == null)
            {
                if (e.Property == SourceUriProperty)
                    image.Source = null;
                return;
            }
            var frames = Decode(uri.IsAbsoluteUri ? uri : new Uri(new Uri("pack://application:,,,/"), uri));
            image.Source = frames[0].Key;
            if (!GetAutoStart(image) || frames.Count < 2)
                return;
            var animation = new ObjectAnimationUsingKeyFrames { RepeatBehavior = GetRepeatBehavior(image) };
            var time = TimeSpan.Zero;
            foreach (var frame in frames)
            {
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(frame.Key, time));
                time += frame.Value;
            }
            animation.Duration = time;
            animation.Completed += (s, a) => image.RaiseEvent(new AnimationCompletedEventArgs(image));
            image.BeginAnimation(Image.SourceProperty, animation);
        }

        /// <summary>Composes each GIF frame onto the logical screen (frame offset, disposal method) and pairs it with its delay.</summary>
        private static List<KeyValuePair<BitmapSource, TimeSpan>> Decode(Uri uri)
        {
            var decoder = BitmapDecoder.Create(uri, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            int width = Query(decoder.Metadata, "/logscrdesc/Width"), height = Query(decoder.Metadata, "/logscrdesc/Height");
            if (width == 0 || height == 0)
            {
                width = decoder.Frames[0].PixelWidth;
                height = decoder.Frames[0].PixelHeight;
            }
            var screen = new Rect(0, 0, width, height);
            var frames = new List<KeyValuePair<BitmapSource, TimeSpan>>();
            BitmapSource background = null;
            foreach (var frame in decoder.Frames)
            {
                var area = new Rect(Query(frame.Metadata, "/imgdesc/Left"), Query(frame.Metadata, "/imgdesc/Top"), frame.PixelWidth, frame.PixelHeight);
                var previous = background;
                var composed = Render(width, height, dc =>
                {
                    if (previous != null)
                        dc.DrawImage(previous, screen);
                    dc.DrawImage(frame, area);
                });
                int delay = Query(frame.Metadata, "/grctlext/Delay") * 10;
                frames.Add(new KeyValuePair<BitmapSource, TimeSpan>(composed, TimeSpan.FromMilliseconds(delay > 0 ? delay : 100)));
                switch (Query(frame.Metadata, "/grctlext/Disposal"))
                {
                    case 2: // restore the frame's area to the background
                        background = Render(width, height, dc =>
                        {
                            dc.PushClip(new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(screen), new RectangleGeometry(area)));
                            if (previous != null)
                                dc.DrawImage(previous, screen);
                        });
                        break;
                    case 3: // restore to previous: the background stays as it was
                        break;
                    default:
                        background = composed;
                        break;
                }
            }
            return frames;
        }

        private static BitmapSource Render(int width, int height, Action<DrawingContext> draw)
        {
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
                draw(dc);
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        private static int Query(ImageMetadata metadata, string query) => Convert.ToInt32((metadata as BitmapMetadata)?.GetQuery(query) ?? 0);
    }
}
