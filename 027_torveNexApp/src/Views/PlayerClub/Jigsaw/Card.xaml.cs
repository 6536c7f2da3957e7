/*
 * Fills a reward card's named images and caption from four dependency properties, and can play a
 * zoom-in on the prize image. Callers set CardType, CardAwardType, Title and, for avatar frames,
 * AvatarFramePath, and then call Load. Load picks a background, a LotteryGif picture and a prize
 * picture through a switch on tier with a nested switch on award. None of the properties has a
 * change callback, so setting them alone changes nothing on screen: Load must run after they are
 * set and again after any later change. LotteryDoubleAnimation works only on the prize image's
 * ScaleTransform and can be called after Load to reveal the prize.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace torveNex.App.Views.PlayerClub.Jigsaw
{
    /// <summary>
    /// Card.xaml 的交互逻辑
    /// </summary>
    public partial class Card : UserControl
    {
        public Card()
        {
            // Builds the named elements from the markup; Load and LotteryDoubleAnimation use those
            // fields, so both must run only after this call.
            InitializeComponent();
        }

        /// <summary>
        /// 卡片类型
        /// </summary>
        public CardType CardType
        {
            // Returns the effective value, so a binding, style or the registered default
            // (LevelBonus) shows through. Changing it does not redraw the card until Load runs.
            get { return (CardType)GetValue(CardTypeProperty); }
            set { SetValue(CardTypeProperty, value); }
        }

        /// <summary>
        /// 卡片类型属性
        /// </summary>
        public static readonly DependencyProperty CardTypeProperty =
            DependencyProperty.Register("CardType", typeof(CardType), typeof(Card), new PropertyMetadata(CardType.LevelBonus));

        /// <summary>
        /// 卡片奖励类型
        /// </summary>
        public CardAwardType CardAwardType
        {
            // Defaults to None, which matches no award case in Load, so a card loaded with the
            // default keeps whatever prize image Lottery already had.
            get { return (CardAwardType)GetValue(CardAwardTypeProperty); }
            set { SetValue(CardAwardTypeProperty, value); }
        }

        /// <summary>
        /// 卡片奖励类型
        /// </summary>
        public static readonly DependencyProperty CardAwardTypeProperty =
            DependencyProperty.Register("CardAwardType", typeof(CardAwardType), typeof(Card), new PropertyMetadata(CardAwardType.None));

        /// <summary>
        /// 奖励翻转
        /// </summary>
        public void LotteryDoubleAnimation()
        {
            // X and Y use two animation objects with identical settings, so both axes grow
            // together and the prize keeps its aspect ratio; because the image's render origin is
            // its centre, it grows out from the middle. Timing: nothing moves for the first 1 s
            // (BeginTime), then the scale runs from 0.01 to 1 over 0.3 s and finishes at 1.3 s.
            var xDoubleAnimation = new DoubleAnimation()
            {
                BeginTime = new TimeSpan(0,0,1),
                Duration = new Duration(TimeSpan.FromSeconds(0.3)),
                EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn },
                From = new double?(0.01),
                To = new double?(1),
            };
            // An EaseIn QuadraticEase starts slowly and speeds up. Halfway through, at 1.15 s,
            // eased progress is 0.5² = 0.25, so the scale is 0.01 + 0.99 × 0.25 ≈ 0.26.
            var yDoubleAnimation = new DoubleAnimation()
            {
                BeginTime = new TimeSpan(0, 0, 1),
                Duration = new Duration(TimeSpan.FromSeconds(0.3)),
                EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn },
                From = new double?(0.01),
                To = new double?(1)
            };
            // BeginAnimation replaces any animation already running on the property, so calling
            // this method again restarts the zoom from 0.01 after the 1 s delay. With the default
            // fill behaviour the scale holds at 1 after the animation ends.
            LotteryScaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, xDoubleAnimation);
            LotteryScaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, yDoubleAnimation);
        }

        /// <summary>
        /// 头像框路径
        /// </summary>
        public string AvatarFramePath
        {
            // Read by Load only when CardAwardType is AvatarFrame. It may hold a relative or an
            // absolute URI, and a null value makes the Uri constructor throw when Load reaches
            // that case.
            get { return (string)GetValue(AvatarFramePathProperty); }
            set { SetValue(AvatarFramePathProperty, value); }
        }

        /// <summary>
        /// 头像框路径
        /// </summary>
        public static readonly DependencyProperty AvatarFramePathProperty =
            DependencyProperty.Register("AvatarFramePath", typeof(string), typeof(Card), new PropertyMetadata(""));

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            // Copied into the Content text block at the start of Load for every tier, including
            // None, where the text block is then hidden.
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(Card), new PropertyMetadata(""));

        /// <summary>
        /// 加载
        /// </summary>
        public void Load()
        {
            Content.Text = Title;
            // A CardType value outside the four cases below matches nothing, so only the caption
            // text changes and every image keeps its current source and visibility.
            switch (CardType)
            {
                // The three images are hidden but not cleared: their sources and the caption text
                // stay from any earlier Load, and a later tier branch shows them again.
                case CardType.None:
                    {
                        Background.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/None.png", UriKind.Relative));
                        LotteryGif.Visibility = Visibility.Hidden;
                        Content.Visibility = Visibility.Hidden;
                        Lottery.Visibility = Visibility.Hidden;
                        break;
                    }
                case CardType.LevelBonus:
                    {
                        LotteryGif.Visibility = Visibility.Visible;
                        Content.Visibility = Visibility.Visible;
                        Lottery.Visibility = Visibility.Visible;
                        Background.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/LevelBonus.png", UriKind.Relative));
                        LotteryGif.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/LevelBonusGif.png", UriKind.Relative));
                        // The prize picture depends on tier and award. Fragment, Experience and
                        // Integral use fixed resource images, while AvatarFrame loads the caller's
                        // path. Any other award, including the default None, assigns nothing, so
                        // Lottery.Source keeps its previous value.
                        switch (CardAwardType)
                        {
                            case CardAwardType.Fragment:
                                Lottery.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/FirstFragment.png", UriKind.Relative));
                                break;
                            case CardAwardType.Experience:
                                Lottery.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/FirstLevelEx.png", UriKind.Relative));
                                break;
                            case CardAwardType.Integral:
                                Lottery.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/FirstIntegral.png", UriKind.Relative));
                                break;
                            case CardAwardType.AvatarFrame:
                                // UriKind.RelativeOrAbsolute lets the same property hold either a
                                // relative resource path like the literals above or an absolute
                                // URI.
                                Lottery.Source = new BitmapImage(new Uri(AvatarFramePath, UriKind.RelativeOrAbsolute));
                                break;
                        }
                        break;
                    }
                case CardType.SecondaryReward:
                    {
                        LotteryGif.Visibility = Visibility.Visible;
                        Content.Visibility = Visibility.Visible;
                        Lottery.Visibility = Visibility.Visible;
                        // Each tier branch sets the Background and LotteryGif sources before
                        // choosing the prize, so these two images always match the current tier.
                        Background.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/SecondaryReward.png", UriKind.Relative));
                        LotteryGif.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/SecondaryRewardGif.png", UriKind.Relative));
                        // Uses the same award mapping as LevelBonus, with this tier's own prize
                        // images.
                        switch (CardAwardType)
                        {
                            case CardAwardType.Fragment:
                                Lottery.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/SecondLevelFragment.png", UriKind.Relative));
                                break;
                            case CardAwardType.Experience:
                                Lottery.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/SecondLevelLevelEx.png", UriKind.Relative));
                                break;
                            case CardAwardType.Integral:
                                Lottery.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/SecondLevelIntegral.png", UriKind.Relative));
                                break;
                            case CardAwardType.AvatarFrame:
                                Lottery.Source = new BitmapImage(new Uri(AvatarFramePath, UriKind.RelativeOrAbsolute));
                                break;
                        }
                        break;
                    }
                case CardType.ThreeLevelReward:
                    {
                        LotteryGif.Visibility = Visibility.Visible;
                        Content.Visibility = Visibility.Visible;
                        Lottery.Visibility = Visibility.Visible;
                        Background.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/ThreeLevelReward.png", UriKind.Relative));
                        LotteryGif.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/ThreeLevelRewardGif.png", UriKind.Relative));
                        // Uses the same award mapping as the tiers above; only the resource file
                        // names differ.
                        switch (CardAwardType)
                        {
                            case CardAwardType.Fragment:
                                Lottery.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/ThreeLevelFragment.png", UriKind.Relative));
                                break;
                            case CardAwardType.Experience:
                                Lottery.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/ThreeLevelExperience.png", UriKind.Relative));
                                break;
                            case CardAwardType.Integral:
                                Lottery.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/ThreeLevelIntegral.png", UriKind.Relative));
                                break;
                            case CardAwardType.AvatarFrame:
                                Lottery.Source = new BitmapImage(new Uri(AvatarFramePath, UriKind.RelativeOrAbsolute));
                                break;
                        }
                        break;
                    }
                case CardType.FourLevelReward:
                    {
                        LotteryGif.Visibility = Visibility.Visible;
                        Content.Visibility = Visibility.Visible;
                        Lottery.Visibility = Visibility.Visible;
                        // Each tier spells its file names as separate literals that do not follow
                        // one naming pattern, so adding or renaming a resource means editing the
                        // matching literal here.
                        Background.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/LevelFourReward.png", UriKind.Relative));
                        LotteryGif.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/LevelFourRewardGif.png", UriKind.Relative));
                        switch (CardAwardType)
                        {
                            case CardAwardType.Fragment:
                                Lottery.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/FourLevelFragment.png", UriKind.Relative));
                                break;
                            case CardAwardType.Experience:
                                Lottery.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/FourLevelExperience.png", UriKind.Relative));
                                break;
                            case CardAwardType.Integral:
                                Lottery.Source = new BitmapImage(new Uri("/Resource/Images/PlayerClub/Jigsaw/FourLevelIntegral.png", UriKind.Relative));
                                break;
                            case CardAwardType.AvatarFrame:
                                // The avatar frame path is shared by every tier, so a tier changes
                                // only the background and LotteryGif picture around the frame.
                                Lottery.Source = new BitmapImage(new Uri(AvatarFramePath, UriKind.RelativeOrAbsolute));
                                break;
                        }
                        break;
                    }
            }
        }
    }
}
