/*
 * Plays a card-draw sequence in a 3D viewport for a list of JackpotDto prizes. Load removes the
 * previous cards and shows a GIF for 1.2 seconds. It then builds one two-sided card per prize and
 * calls Init, which grows the cards out of a hidden stack into a centred pile. The first finished
 * scale animation runs Array, which spreads several cards into a five-column grid, and the first
 * finished move runs Lottery, which flips each card 180 degrees in turn and then shows
 * LotteryStackPanel. The card, rotation, move and scale lists get one entry per card in the same
 * order, and LoadVersion lets awaited steps stop once a newer Load has begun.
 */
using torveNex.Web.nordeTiaServer.Dtos;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Point = System.Windows.Point;
using System.Windows.Media.Media3D;
using XamlAnimatedGif;
using System;
using System.Threading.Tasks;

namespace torveNex.App.Views.PlayerClub.Jigsaw
{
    /// <summary>
    /// LotteryView.xaml 的交互逻辑
    /// </summary>
    public partial class LotteryView : UserControl
    {

        /// <summary>
        /// Each CreateContainerUIElement3D call adds one entry to each of these five lists in prize
        /// order, so index i in every list belongs to the same card; Load clears them all together.
        /// </summary>
        List<ContainerUIElement3D> ContainerUIElement3Ds = new List<ContainerUIElement3D>();
        List<AxisAngleRotation3D> AxisAngleRotation3Ds = new List<AxisAngleRotation3D>();
        List<TranslateTransform3D> TranslateTransform3Ds = new List<TranslateTransform3D>();
        List<ScaleTransform3D> ScaleTransform3Ds = new List<ScaleTransform3D>();
        /// <summary>
        /// Holds only the prize face of each card, not the blank face, so LotteryDoubleAnimation
        /// can start each card's own animation by index.
        /// </summary>
        List<Card> Cards = new List<Card>();


        /// <summary>
        /// IsArray and IsLottery guard per-card Completed handlers: every card raises its own
        /// event, and these flags let only the first one start the next stage; Init resets IsArray
        /// and Array resets IsLottery.
        /// </summary>
        private bool IsArray;
        private bool IsLottery;
        private int LotteryIndex;
        /// <summary>
        /// Raised by every Load; async code keeps the value it saw and stops once it changes, since
        /// a newer Load has cleared and is rebuilding the cards.
        /// </summary>
        private int LoadVersion;
        public LotteryView()
        {
            InitializeComponent();
        }

        public async void Load(List<JackpotDto> wallpaperChipDtos)
        {
            // Children must be removed through this list before it is cleared below, because the
            // list is the only record here of which viewport children this class added.
            foreach (ContainerUIElement3D containerUIElement3D in ContainerUIElement3Ds)
            {
                CardsViewport3D.Children.Remove(containerUIElement3D);
            }
            //清空之前创建的控件
            ContainerUIElement3Ds.Clear();
            //清空旋转控件
            AxisAngleRotation3Ds.Clear();
            //清空移动控件
            TranslateTransform3Ds.Clear();
            //清空缩放控件
            ScaleTransform3Ds.Clear();
            Cards.Clear();
            // The result panel is hidden and the GIF restarted while the new cards are prepared.
            LotteryStackPanel.Visibility = Visibility.Collapsed;
            img.Visibility = Visibility.Visible;
            AnimationBehavior.SetAutoStart(this.img, true);
            AnimationBehavior.SetSourceUri(this.img, new Uri("/Resource/Images/PlayerClub/Jigsaw/1.gif", UriKind.Relative));
            // If Load is called again during the 1.2 second wait, LoadVersion goes from 1 to 2,
            // the first call sees 1 != 2 and returns, and only the newest prize list is added.
            int version = ++LoadVersion;
            await Task.Delay(1200);
            if (version != LoadVersion)
            {
                return;
            }
            foreach (JackpotDto wallpaperChip in wallpaperChipDtos)
            {
                // Grade and Type are cast straight to CardType and CardAwardType; each container
                // is already recorded in the lists before it is added to the viewport here.
                this.CardsViewport3D.Children.Add(CreateContainerUIElement3D((CardType)wallpaperChip.Grade, (CardAwardType)wallpaperChip.Type
                    , wallpaperChip.AvatarFrame, wallpaperChip.Title));
            }
            // Init runs only after every card exists, because it animates whatever the transform
            // lists hold at that moment.
            Init();
        }

        /// <summary>
        /// 创建一个3维形状的
        /// </summary>
        /// <param name="Point3D"></param>
        /// <returns></returns>
        public MeshGeometry3D CreateMeshGeometry3D(Point3DCollection Point3D)
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            mesh.Positions.Clear();
            mesh.Positions = Point3D;
            mesh.TriangleIndices.Clear();
            // Expects exactly four corners ordered top-left, bottom-left, bottom-right, top-right
            // as seen from the face's front; triangles (0,1,2) and (0,2,3) cover that quad.
            mesh.TriangleIndices.Add(0);
            mesh.TriangleIndices.Add(1);
            mesh.TriangleIndices.Add(2);


            mesh.TriangleIndices.Add(0);
            mesh.TriangleIndices.Add(2);
            mesh.TriangleIndices.Add(3);

            mesh.TextureCoordinates.Clear();
            // These texture points pin the visual's corners to the same four corners, so the card
            // is drawn upright on the quad.
            mesh.TextureCoordinates.Add(new Point(0, 0));
            mesh.TextureCoordinates.Add(new Point(0, 1));
            mesh.TextureCoordinates.Add(new Point(1, 1));
            mesh.TextureCoordinates.Add(new Point(1, 0));



            return mesh;
        }
        /// <summary>
        /// 材料
        /// </summary>
        /// <returns></returns>
        public DiffuseMaterial CreateDiffuseMaterial()
        {
            //漫反射材料
            DiffuseMaterial Material = new DiffuseMaterial();
            //该材料一定要加这句
            Viewport2DVisual3D.SetIsVisualHostMaterial(Material, true);
            // The flag makes Viewport2DVisual3D draw its Visual into this material; without it the
            // quad would not show the card.
            return Material;
        }

        /// <summary>
        /// 创建变换
        /// </summary>
        public Transform3DGroup CreateTransform3DGroup()
        {
            // Rotation about the Y axis starts at 0; LotteryDoubleAnimation later turns this angle
            // to 180 to flip the card.
            AxisAngleRotation3D AxisAngleRotation3D = new AxisAngleRotation3D();
            AxisAngleRotation3D.Angle = 0;
            AxisAngleRotation3D.Axis = new Vector3D(0, 1, 0);
            RotateTransform3D RotateTransform = new RotateTransform3D();
            RotateTransform.CenterX = .5;
            RotateTransform.CenterY = .5;
            RotateTransform.CenterZ = .5;
            RotateTransform.Rotation = AxisAngleRotation3D;


            // Cards start stacked: OffsetY uses the count before this card is added, so card 0
            // starts at -259, card 1 at -262 and card 2 at -265.
            TranslateTransform3D TranslateTransform3Dd = new TranslateTransform3D();
            TranslateTransform3Dd.OffsetX = 386;
            TranslateTransform3Dd.OffsetY = -259 - TranslateTransform3Ds.Count * 3;

            // Scale starts at zero so new cards stay invisible until Init grows them, and its
            // centre equals the base start offset, so they grow out of that point.
            ScaleTransform3D ScaleTransform3Dd = new ScaleTransform3D();
            ScaleTransform3Dd.ScaleX = 0.0;
            ScaleTransform3Dd.ScaleY = 0.0;
            ScaleTransform3Dd.CenterX = 386;
            ScaleTransform3Dd.CenterY = -259;
            ScaleTransform3Dd.CenterZ = .5;
            // Children apply in order: turn about the card's own centre, then move, then scale, so
            // the flip spins the card in place wherever it sits.
            Transform3DGroup group = new Transform3DGroup();
            group.Children.Add(RotateTransform);
            group.Children.Add(TranslateTransform3Dd);
            group.Children.Add(ScaleTransform3Dd);

            // Recorded in the same order as ContainerUIElement3Ds, which keeps the parallel lists
            // aligned; call this once per card.
            AxisAngleRotation3Ds.Add(AxisAngleRotation3D);
            TranslateTransform3Ds.Add(TranslateTransform3Dd);
            ScaleTransform3Ds.Add(ScaleTransform3Dd);
            return group;
        }


        /// <summary>
        /// 添加形状
        /// </summary>
        /// <param name="CardType"></param>
        public ContainerUIElement3D CreateContainerUIElement3D(CardType CardType, CardAwardType cardAwardType, string AvatarFramePath, string Title)
        {


            //透明矩形
            Card card1 = new Card()
            {
                CardType = CardType.None,
                CardAwardType = CardAwardType.None
            };


            //矩形图
            Card card2 = new Card()
            {
                CardType = CardType,
                CardAwardType = cardAwardType,
                AvatarFramePath = AvatarFramePath,
                Title = Title
            };
            // card1 is the blank face with both types None and card2 carries the prize; both are
            // loaded before being placed in the 3D scene.
            card1.Load();
            card2.Load();


            // Only the prize face goes into Cards, which keeps Cards aligned with the rotation
            // list used for the flip.
            Cards.Add(card2);

            //这句写在Load前面会导致加载巨卡，不知道为啥
            card2.Margin = new Thickness(20);

            //通过点生成模型
            double ss = 56.5;
            // Half-width and half-height, so each face spans 113 by 260 units centred on the
            // origin.
            double sx = 130;
            Point3DCollection Point3D1 = new Point3DCollection()
            {
                new Point3D(-ss,sx,0),
                new Point3D(-ss,-sx,0),
                new Point3D(ss,-sx,0),
                new Point3D(ss,sx,0),
            };
            var geometry3D1 = CreateMeshGeometry3D(Point3D1);


            // The same corners mirrored in X, so this quad is wound the other way and faces the
            // opposite direction; turning the container 180 degrees swaps which face points toward
            // the viewer.
            Point3DCollection Point3D2 = new Point3DCollection()
            {
                new Point3D(ss,sx,0),
                new Point3D(ss,-sx,0),
                new Point3D(-ss,-sx,0),
                new Point3D(-ss,sx,0),
            };
            var geometry3D2 = CreateMeshGeometry3D(Point3D2);


            var diffuseMaterial1 = CreateDiffuseMaterial();


            // The blank card1 goes on the first quad and card2 on the reversed one, so the two
            // faces sit back to back.
            Viewport2DVisual3D v2d = new Viewport2DVisual3D();
            v2d.Geometry = geometry3D1;
            v2d.Material = diffuseMaterial1;
            v2d.Visual = card1;


            Viewport2DVisual3D v2d2 = new Viewport2DVisual3D();
            v2d2.Geometry = geometry3D2;
            v2d2.Material = diffuseMaterial1;
            v2d2.Visual = card2;


            // Both faces share one container, so a single transform group moves, scales and flips
            // them together.
            ContainerUIElement3D a = new ContainerUIElement3D();
            a.Children.Add(v2d);
            a.Children.Add(v2d2);


            a.Transform = CreateTransform3DGroup();


            // Recorded here while Load adds the container to CardsViewport3D, so the next Load can
            // find and remove it.
            ContainerUIElement3Ds.Add(a);

            return a;
        }

        /// <summary>
        /// 初始化到窗口中间
        /// </summary>
        public void Init()
        {
            // Cleared so that the first scale animation to finish below can start Array for this
            // set of cards.
            IsArray = false;
            int index = 0;
            // Several cards gather into a pile at scale 1 near y -109, and a single card goes to y
            // -159 at scale 1.5. With no cards nothing is animated, no Completed fires, and the
            // GIF stays shown.
            if (TranslateTransform3Ds.Count > 1)
            {
                foreach (TranslateTransform3D translateTransform3D in TranslateTransform3Ds)
                {
                    DoubleAnimation XAnimation = new DoubleAnimation();
                    XAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    XAnimation.EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn };
                    XAnimation.To = 386;

                    DoubleAnimation YAnimation = new DoubleAnimation();
                    YAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    YAnimation.EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn };
                    // Keeps the 3 unit stagger: three cards end at -109, -112 and -115.
                    YAnimation.To = -109 - (index * 3);


                    //开始对属性执行指定动画操作   
                    translateTransform3D.BeginAnimation(TranslateTransform3D.OffsetXProperty, XAnimation);
                    translateTransform3D.BeginAnimation(TranslateTransform3D.OffsetYProperty, YAnimation);
                    index++;

                }

                foreach (ScaleTransform3D scaleTransform3D in ScaleTransform3Ds)
                {
                    // Every card's X scale gets the same Completed handler, and IsArray makes only
                    // the first completion count.
                    DoubleAnimation XAnimation = new DoubleAnimation();
                    XAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    XAnimation.EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn };
                    XAnimation.To = 1;
                    //动画动作完成的事件
                    XAnimation.Completed += ScaleXda_Completed;

                    DoubleAnimation YAnimation = new DoubleAnimation();
                    YAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    YAnimation.EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn };
                    YAnimation.To = 1;

                    //开始对属性执行指定动画操作   
                    scaleTransform3D.BeginAnimation(ScaleTransform3D.ScaleXProperty, XAnimation);
                    scaleTransform3D.BeginAnimation(ScaleTransform3D.ScaleYProperty, YAnimation);

                }
            }
            else
            {
                foreach (TranslateTransform3D translateTransform3D in TranslateTransform3Ds)
                {
                    DoubleAnimation XAnimation = new DoubleAnimation();
                    XAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    XAnimation.EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn };
                    XAnimation.To = 386;

                    DoubleAnimation YAnimation = new DoubleAnimation();
                    YAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    YAnimation.EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn };
                    // index is 0 here, because this branch only runs for one card or none.
                    YAnimation.To = -159 - (index * 3);


                    //开始对属性执行指定动画操作   
                    translateTransform3D.BeginAnimation(TranslateTransform3D.OffsetXProperty, XAnimation);
                    translateTransform3D.BeginAnimation(TranslateTransform3D.OffsetYProperty, YAnimation);
                    index++;

                }

                foreach (ScaleTransform3D scaleTransform3D in ScaleTransform3Ds)
                {
                    DoubleAnimation XAnimation = new DoubleAnimation();
                    XAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    XAnimation.EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn };
                    // A lone card ends at 1.5 times its size instead of 1.
                    XAnimation.To = 1.5;
                    //动画动作完成的事件
                    XAnimation.Completed += ScaleXda_Completed;

                    DoubleAnimation YAnimation = new DoubleAnimation();
                    YAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    YAnimation.EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn };
                    YAnimation.To = 1.5;

                    //开始对属性执行指定动画操作   
                    scaleTransform3D.BeginAnimation(ScaleTransform3D.ScaleXProperty, XAnimation);
                    scaleTransform3D.BeginAnimation(ScaleTransform3D.ScaleYProperty, YAnimation);

                }
            }
        }

        /// <summary>
        /// 动画动作完成时调用
        /// </summary>
        private void ScaleXda_Completed(object sender, EventArgs e)
        {
            // Runs once per card; the first call hides the GIF and moves on to Array, and later
            // calls do nothing until Init resets IsArray.
            if (!IsArray)
            {
                IsArray = true;
                this.img.Visibility = Visibility.Collapsed;
                Array();
            }
        }
        /// <summary>
        /// 重新排列
        /// </summary>
        public void Array()
        {
            if (TranslateTransform3Ds.Count > 1)
            {
                int index = 0;
                // Reset so that the first X move below to finish can start Lottery.
                IsLottery = false;
                foreach (TranslateTransform3D translateTransform3D in TranslateTransform3Ds)
                {
                    // Five cards per row, 185 units apart, with rows 210 units apart going down;
                    // index 7 goes to x 370 (7 % 5 = 2) and y -210 (7 / 5 = 1).
                    int x = 185 * (index % 5);//间距为185
                    DoubleAnimation XAnimation = new DoubleAnimation();
                    // Each move waits half a second, then runs for half a second.
                    XAnimation.BeginTime = new TimeSpan(0, 0, 0, 0, 500);
                    XAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    XAnimation.EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn };
                    XAnimation.To = x;
                    XAnimation.Completed += OffsetXda_Completed;
                    int Y = (index / 5) * -210;//间距为210
                    DoubleAnimation YAnimation = new DoubleAnimation();
                    YAnimation.BeginTime = new TimeSpan(0, 0, 0, 0, 500);
                    YAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    YAnimation.EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn };
                    YAnimation.To = Y;

                    //开始对属性执行指定动画操作   
                    translateTransform3D.BeginAnimation(TranslateTransform3D.OffsetXProperty, XAnimation);
                    translateTransform3D.BeginAnimation(TranslateTransform3D.OffsetYProperty, YAnimation);
                    index++;

                }
            }
            else
            {
                // A single card, or none, skips the grid and goes straight to the flip from where
                // Init left it.
                Lottery();
            }


        }
        /// <summary>
        /// 横向排列动画完成时调用
        /// </summary>
        private void OffsetXda_Completed(object sender, EventArgs e)
        {
            // All X moves share their start time and length, so they finish together; the flag
            // lets only the first one start Lottery.
            if (!IsLottery)
            {
                IsLottery = true;
                Lottery();
            }
        }


        public void Lottery()
        {
            LotteryDoubleAnimation();
        }


        private async void LotteryDoubleAnimation()
        {
            // One animation object serves every card: each flip waits 500 ms after it is started,
            // then turns the card to 180 degrees over 500 ms.
            DoubleAnimation da = new DoubleAnimation();
            da.BeginTime = new TimeSpan(0, 0, 0, 0, 500);
            da.Duration = new Duration(TimeSpan.FromSeconds(0.5));
            da.EasingFunction = new QuadraticEase() { EasingMode = EasingMode.EaseIn };
            da.To = 180;

            int Index = 0;
            // A Load during the waits clears these lists, so the loop compares this snapshot and
            // returns before asking the enumerator for another item, which would throw on a
            // changed List.
            int version = LoadVersion;

            foreach (AxisAngleRotation3D axisAngleRotation3D in AxisAngleRotation3Ds)
            {
                axisAngleRotation3D.BeginAnimation(AxisAngleRotation3D.AngleProperty, da);

                // Cards and AxisAngleRotation3Ds are filled in the same calls, so Index names the
                // same card in both.
                Cards[Index].LotteryDoubleAnimation();
                // Flips are started 100 ms apart, so with 4 cards the last one starts about 300 ms
                // after the first.
                await Task.Delay(100);
                if (version != LoadVersion)
                {
                    return;
                }
                Index++;
            }


            // Shown after the last flip is started and its 100 ms wait ends, which can be before
            // that flip finishes; a newer Load skips this.
            LotteryStackPanel.Visibility = Visibility.Visible;
        }
    }
}
