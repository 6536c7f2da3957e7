/*
 * Draws the LED cells of each device model on the InkC canvas and keeps them in step with the
 * bound collection and with each model's property changes. GraphichRectLists holds one cell list
 * per device, GraphichRects holds every cell in one flat list, and SelectGraphichRects holds the
 * current selection; every handler reads and writes these shared lists. A left press picks and
 * drags cells, or starts a marquee selection on empty space, and a right press pans the view.
 * Calibration moves all cells to the centre, snaps them to the grid and zooms to fit.
 * UserControl_Loaded must run before the mouse handlers, Calibration or ViewInit, because it
 * creates the transform, the frame, the selection list and the marquee.
 */
using torveNex.App.Controls;
using torveNex.App.ViewModels.HardwareControl1.Device.GlobalLighting;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using torveNex.App.BindingModels;
using MediaBrush = System.Windows.Media.Brush;

namespace torveNex.App.Views.HardwareControl1.Device.GlobalLighting.SpaceLight
{
    /// <summary>
    ///     SpaceContainer.xaml 的互動邏輯
    /// </summary>
    public partial class SpaceContainer : UserControl
    {
        /// <summary>
        /// When the collection is replaced, its change callback only moves the CollectionChanged
        /// subscription to the new collection. Items already in a newly assigned collection get no
        /// cells until a later Add or Reset event arrives.
        /// </summary>
        public static readonly DependencyProperty EquipmentLighModelsProperty = DependencyProperty.Register(
            "EquipmentLighModels", typeof(Stylet.BindableCollection<EquipmentLighModel>), typeof(SpaceContainer),
            new PropertyMetadata(null, EquipmentLighModelsChanges));

        /// <summary>
        /// InkC receives this list only while EquipmentLighModels is non-null. Both change
        /// callbacks check this, so the list reaches InkC when whichever of the two properties is
        /// set last.
        /// </summary>
        public static readonly DependencyProperty CanvasBackgroundProperty = DependencyProperty.Register(
            "CanvasBackground", typeof(List<PointRGBInfo>), typeof(SpaceContainer),
            new PropertyMetadata(null, CanvasBackgroundChanges));

        /// <summary>
        /// Child 0 is the ScaleTransform and child 1 is the TranslateTransform. LoadScale, the
        /// right-drag pan and Calibration all read the children by these indexes, so the order must
        /// stay the same.
        /// </summary>
        public TransformGroup transGroup;

        /// <summary>
        /// The frame drawn around the bounding box of all cells by Calibration. A press and any
        /// model change remove it, because its bounds no longer match the cells.
        /// </summary>
        public Rectangle Rectangle;

        /// <summary>
        /// Every cell of every device in one list, used for hit tests, marquee selection and
        /// Calibration.
        /// </summary>
        private readonly List<GraphichRect> GraphichRects = new List<GraphichRect>();

        /// <summary>
        /// One list per device model, found by the model's Id.
        /// </summary>
        private readonly List<GraphichRectList> GraphichRectLists = new List<GraphichRectList>();

        /// <summary>
        /// Stays null until UserControl_Loaded runs, which is why ClearSelected and the Reset
        /// branch use ?. on it.
        /// </summary>
        private List<GraphichRect> SelectGraphichRects;

        /// <summary>
        /// The press position that drag and pan deltas are measured from. Moves never update it, so
        /// each delta runs from the press point, not from the previous move.
        /// </summary>
        private Point contentCtlPosition;

        /// <summary>
        /// WPF can raise Loaded more than once, and this flag keeps the setup from running again.
        /// </summary>
        private bool Init;

        /// <summary>
        /// True from a press until release or leave. Canvas_MouseMove does nothing while it is
        /// false.
        /// </summary>
        private bool IsModeDown;

        private double TranslateX;

        private double TranslateY;

        /// <summary>
        /// Set on release so that a MouseLeave that follows does not run the release work a second
        /// time.
        /// </summary>
        private bool IsUp;

        public SpaceContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The grid step in canvas units. It is passed to every cell list and used by Calibration
        /// to snap the frame. Loaded replaces the default with InkC.Spacing.
        /// </summary>
        public double Spacing { get; set; } = 4.0;

        public Stylet.BindableCollection<EquipmentLighModel> EquipmentLighModels
        {
            get => (Stylet.BindableCollection<EquipmentLighModel>) GetValue(EquipmentLighModelsProperty);
            set => SetValue(EquipmentLighModelsProperty, value);
        }

        private static void EquipmentLighModelsChanges(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (SpaceContainer) d;

            // The old collection is unsubscribed first, so edits to a collection that is no longer
            // bound stop changing the canvas.
            if (e.OldValue is ObservableCollection<EquipmentLighModel> oldModels)
                oldModels.CollectionChanged -= control.EquipmentLighModels_CollectionChanged;
            if (control.EquipmentLighModels != null)
            {
                ((ObservableCollection<EquipmentLighModel>) control.EquipmentLighModels).CollectionChanged +=
                    control.EquipmentLighModels_CollectionChanged;
                if (control.CanvasBackground != null) control.InkC.PointRGBInfos = control.CanvasBackground;
            }
        }

        public List<PointRGBInfo> CanvasBackground
        {
            get => (List<PointRGBInfo>) GetValue(CanvasBackgroundProperty);
            set => SetValue(CanvasBackgroundProperty, value);
        }

        private static void CanvasBackgroundChanges(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (SpaceContainer) d;
            if (control.EquipmentLighModels != null) control.InkC.PointRGBInfos = control.CanvasBackground;
        }

        /// <summary>
        /// Add and Remove events handle only the first item in e.NewItems or e.OldItems. Reset
        /// discards every cell and rebuilds them from the collection's current contents.
        /// </summary>
        private void EquipmentLighModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems != null || e.NewItems.Count > 0)
                {
                    var Items = new EquipmentLighModel[e.NewItems.Count];
                    e.NewItems.CopyTo(Items, 0);
                    if (Items == null || Items.Length == 0)
                        return;
                    // Only this first item is subscribed and drawn. If an Add event carries three
                    // models, the other two get no cells and no handler.
                    var EquipmentLighModel = Items.FirstOrDefault();
                    EquipmentLighModel.PropertyChanged += EquipmentLighModel_PropertyChanged;
                    if (Items == null) return;
                    // A new cell list is always created and added, even if one with the same Id
                    // exists.
                    AddGraphichRectList(EquipmentLighModel);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null || e.OldItems.Count > 0)
                {
                    var Items = new EquipmentLighModel[e.OldItems.Count];
                    e.OldItems.CopyTo(Items, 0);
                    if (Items == null || Items.Length == 0)
                        return;
                    var EquipmentLighModel = Items.FirstOrDefault();
                    EquipmentLighModel.PropertyChanged -= EquipmentLighModel_PropertyChanged;
                    // The cell list is matched by Id. If several lists share the Id, only the
                    // first one is removed.
                    var GraphichRectList = GraphichRectLists.Where(eq => eq.Id == EquipmentLighModel.Id)
                        .FirstOrDefault();
                    if (GraphichRectList != null)
                    {
                        // A cell is taken out of the flat list only if its element is still on
                        // InkC.
                        foreach (var GraphichRect in GraphichRectList.GraphichRects)
                            if (InkC.Children.Contains(GraphichRect.Element))
                            {
                                InkC.Children.Remove(GraphichRect.Element);
                                GraphichRects.Remove(GraphichRect);
                            }

                        // The frame is taken off because its bounds still include the cells that
                        // were just removed.
                        if (InkC.Children.Contains(Rectangle)) InkC.Children.Remove(Rectangle);
                        GraphichRectLists.Remove(GraphichRectList);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var GraphichRect in GraphichRects)
                    if (InkC.Children.Contains(GraphichRect.Element))
                        InkC.Children.Remove(GraphichRect.Element);
                if (InkC.Children.Contains(Rectangle)) InkC.Children.Remove(Rectangle);
                GraphichRects.Clear();
                GraphichRectLists.Clear();
                SelectGraphichRects?.Clear();
                // sender is the changed collection itself. A Reset that leaves it empty leaves the
                // canvas with no cells.
                foreach (var EquipmentLighModel in (IEnumerable<EquipmentLighModel>) sender)
                {
                    // Detaching before attaching keeps exactly one subscription per model, even
                    // for models that were already subscribed.
                    EquipmentLighModel.PropertyChanged -= EquipmentLighModel_PropertyChanged;
                    EquipmentLighModel.PropertyChanged += EquipmentLighModel_PropertyChanged;
                    AddGraphichRectList(EquipmentLighModel);
                }
            }
        }

        /// <summary>
        /// Creates the cell list of a device, keeps it and its cells, and draws the cells.
        /// </summary>
        private void AddGraphichRectList(EquipmentLighModel EquipmentLighModel)
        {
            // The GraphichRectList constructor builds the cells from the model, its LEDSort and
            // Spacing. The same cells are then added to the flat list and their drawn elements
            // added to InkC, in the same order.
            var NewRectList = new GraphichRectList(InkC, (LEDSort) EquipmentLighModel.LEDSort,
                EquipmentLighModel.Id, EquipmentLighModel, Spacing, EquipmentLighModel.StrokeColor,
                Color.FromArgb(0x01, 0xFF, 0xFF, 0xFF));
            GraphichRectLists.Add(NewRectList);
            GraphichRects.AddRange(NewRectList.GraphichRects);
            foreach (var GraphichRect in NewRectList.GraphichRects)
                InkC.Children.Add(GraphichRect.Draw());
        }

        /// <summary>
        /// The handler detaches itself while it works, because it writes LEDCount, FrameIndex and
        /// LEDSort back to the model. It attaches itself again at the end, so these writes do not
        /// call it recursively. Models that have no cell list are ignored.
        /// </summary>
        private void EquipmentLighModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var EquipmentLighModel = (EquipmentLighModel) sender;
            if (EquipmentLighModel != null)
            {
                var GraphichRectList = GraphichRectLists.Where(eq => eq.Id == EquipmentLighModel.Id).FirstOrDefault();
                if (GraphichRectList != null)
                {
                    if (InkC.Children.Contains(Rectangle)) InkC.Children.Remove(Rectangle);

                    // This clamp runs before the handler detaches itself.
                    if (EquipmentLighModel.LEDCount > EquipmentLighModel.LEDMaxCount)
                        EquipmentLighModel.LEDCount = EquipmentLighModel.LEDMaxCount;
                    EquipmentLighModel.PropertyChanged -= EquipmentLighModel_PropertyChanged;
                    if (e.PropertyName == nameof(EquipmentLighModel.StrokeColor))
                    {
                        GraphichRectList.SetGraphichRectList(EquipmentLighModel.StrokeColor,
                            Color.FromArgb(0x01, 0xFF, 0xFF, 0xFF));
                    }
                    else if (e.PropertyName == nameof(EquipmentLighModel.LEDCount) ||
                             e.PropertyName == nameof(EquipmentLighModel.LEDSort))
                    {
                        // LEDCount is held to 0..LEDMaxCount. With a maximum of 30, a count of 45
                        // becomes 30 and a count of -2 becomes 0.
                        if (EquipmentLighModel.LEDCount < 0)
                            EquipmentLighModel.LEDCount = 0;
                        else if (EquipmentLighModel.LEDCount > EquipmentLighModel.LEDMaxCount)
                            EquipmentLighModel.LEDCount = EquipmentLighModel.LEDMaxCount;
                        // -1 matches none of the preset cases 0 to 3 in the FrameIndex branch.
                        // Because the handler is detached, this write does not come back here.
                        EquipmentLighModel.FrameIndex = -1;
                        // The list is rebuilt with access to InkC and the flat list. The cells it
                        // holds afterwards are then drawn and added to the flat list.
                        GraphichRectList.SetGraphichRectList(InkC, GraphichRects, (LEDSort) EquipmentLighModel.LEDSort,
                            EquipmentLighModel.Id, EquipmentLighModel, Spacing, EquipmentLighModel.StrokeColor,
                            Color.FromArgb(0x01, 0xFF, 0xFF, 0xFF));
                        foreach (var GraphichRect in GraphichRectList.GraphichRects)
                        {
                            InkC.Children.Add(GraphichRect.Draw());
                            GraphichRects.Add(GraphichRect);
                        }
                    }
                    else if (e.PropertyName == nameof(EquipmentLighModel.FrameIndex))
                    {
                        // Picking a preset first forces LEDSort to LED_LIGHT. The handler is
                        // detached, so this write does not trigger the LEDSort rebuild branch.
                        EquipmentLighModel.LEDSort = (int) LEDSort.LED_LIGHT;

                        // Values 0, 1 and 2 call SetFanLED, SetLampPanelLED and SetVGABlocksLED,
                        // and 3 builds through SetGraphichRectList. Any other value, such as -1,
                        // changes no cells.
                        switch (EquipmentLighModel.FrameIndex)
                        {
                            case 0:
                                GraphichRectList.SetFanLED(InkC, GraphichRects, (LEDSort) EquipmentLighModel.LEDSort,
                                    EquipmentLighModel.Id, EquipmentLighModel, Spacing, EquipmentLighModel.StrokeColor,
                                    Color.FromArgb(0x01, 0xFF, 0xFF, 0xFF));
                                foreach (var GraphichRect in GraphichRectList.GraphichRects)
                                {
                                    InkC.Children.Add(GraphichRect.Draw());
                                    GraphichRects.Add(GraphichRect);
                                }

                                break;
                            case 1:
                                GraphichRectList.SetLampPanelLED(InkC, GraphichRects,
                                    (LEDSort) EquipmentLighModel.LEDSort,
                                    EquipmentLighModel.Id, EquipmentLighModel, Spacing, EquipmentLighModel.StrokeColor,
                                    Color.FromArgb(0x01, 0xFF, 0xFF, 0xFF));
                                foreach (var GraphichRect in GraphichRectList.GraphichRects)
                                {
                                    InkC.Children.Add(GraphichRect.Draw());
                                    GraphichRects.Add(GraphichRect);
                                }

                                break;
                            case 2:
                                GraphichRectList.SetVGABlocksLED(InkC, GraphichRects,
                                    (LEDSort) EquipmentLighModel.LEDSort,
                                    EquipmentLighModel.Id, EquipmentLighModel, Spacing, EquipmentLighModel.StrokeColor,
                                    Color.FromArgb(0x01, 0xFF, 0xFF, 0xFF));
                                foreach (var GraphichRect in GraphichRectList.GraphichRects)
                                {
                                    InkC.Children.Add(GraphichRect.Draw());
                                    GraphichRects.Add(GraphichRect);
                                }

                                break;
                            case 3:
                                // With no LEDs the preset is skipped and the handler is re-attached
                                // below.
                                if (EquipmentLighModel.LEDMaxCount == 0 || EquipmentLighModel.LEDCount == 0) break;
                                // Case 3 switches LEDSort to DEV_LIGHT and builds the cells the
                                // same way a LEDCount change does.
                                EquipmentLighModel.LEDSort = (int) LEDSort.DEV_LIGHT;
                                GraphichRectList.SetGraphichRectList(InkC, GraphichRects,
                                    (LEDSort) EquipmentLighModel.LEDSort,
                                    EquipmentLighModel.Id, EquipmentLighModel, Spacing, EquipmentLighModel.StrokeColor,
                                    Color.FromArgb(0x01, 0xFF, 0xFF, 0xFF));
                                foreach (var GraphichRect in GraphichRectList.GraphichRects)
                                {
                                    InkC.Children.Add(GraphichRect.Draw());
                                    GraphichRects.Add(GraphichRect);
                                }

                                break;
                        }
                    }

                    // Attached again on every path through the branches above, including the
                    // case-3 early break.
                    EquipmentLighModel.PropertyChanged += EquipmentLighModel_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Creates the transform group (identity scale, then translate), the frame rectangle, which
        /// goes on InkC straight away, the empty selection list, and the dashed marquee rectangle,
        /// which is added only when a marquee starts.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!Init)
            {
                // Cells created after loading use InkC's grid step. Any created before loading
                // used the default of 4.
                Spacing = InkC.Spacing;
                transGroup = new TransformGroup();
                transGroup.Children.Add(new ScaleTransform());
                transGroup.Children.Add(new TranslateTransform());

                InkC.RenderTransform = transGroup;

                Rectangle = new Rectangle();
                Rectangle.Stroke = new SolidColorBrush(Color.FromRgb(0xA2, 0x80, 0x69));
                Rectangle.StrokeThickness = 0.5;
                InkC.Children.Add(Rectangle);

                SelectGraphichRects = new List<GraphichRect>();

                _selectionRect = new Rectangle
                {
                    Stroke = new SolidColorBrush(Color.FromArgb(70, 255, 255, 255)),
                    StrokeDashArray = new DoubleCollection(new[] {2.0}),
                    Fill = new SolidColorBrush(Color.FromArgb(50, 255, 255, 255)),
                    StrokeThickness = 0.5
                };
                Init = true;
            }
        }

        /// <summary>
        /// Zooms to 4x around the centre of the control. It maps the centre to content coordinates
        /// through the inverse transform, then picks the translation that puts that content point
        /// back on the centre: translate = centre − point × scale. With Width 400 and an identity
        /// transform, point.X is 200 and translate.X is −(800 − 200) = −600, so content x 200 still
        /// lands on screen x 200.
        /// </summary>
        private void LoadScale()
        {
            var position = new Point(Width / 2, Height / 2);

            Trace.WriteLine(position.X + "," + position.Y);

            var point = transGroup.Inverse.Transform(position);

            var scale = transGroup.Children[0] as ScaleTransform;
            scale.ScaleX = 4;
            scale.ScaleY = 4;
            var translate = transGroup.Children[1] as TranslateTransform;
            translate.X = -1 * (point.X * scale.ScaleX - position.X);
            translate.Y = -1 * (point.Y * scale.ScaleY - position.Y);
        }

        /// <summary>
        /// Hit-tests the press point against every cell. With nothing selected, a hit cell is
        /// selected. With a selection, a hit on an already selected cell keeps the whole group for
        /// dragging, and a hit on another cell replaces the selection with that cell. A miss clears
        /// the selection and starts a marquee. The early returns skip setting IsDown.
        /// </summary>
        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsModeDown = true;
            IsUp = false;
            if (InkC.Children.Contains(Rectangle)) InkC.Children.Remove(Rectangle);

            contentCtlPosition = e.GetPosition((IInputElement) sender);

            var IsNil = false;

            // Overlapping cells give one winner. With an empty selection and cells A and B, in
            // that order, both under the pointer, A is selected first. B then takes the else
            // branch and replaces A, so B ends selected alone.
            foreach (var GraphichRect in GraphichRects)
                if (SelectGraphichRects.Count == 0)
                {
                    if (GraphichRect.Contains(contentCtlPosition))
                    {
                        GraphichRect.Selected = true;
                        SelectGraphichRects.Add(GraphichRect);
                        IsNil = true;
                    }
                }
                else if (GraphichRect.Contains(contentCtlPosition))
                {
                    if (SelectGraphichRects.Contains(GraphichRect))
                    {
                        IsNil = true;
                        return;
                    }

                    foreach (var graphichRect in SelectGraphichRects) graphichRect.Selected = false;
                    SelectGraphichRects.Clear();

                    GraphichRect.Selected = true;
                    SelectGraphichRects.Add(GraphichRect);
                    IsNil = true;


                    return;
                }

            if (!IsNil)
            {
                foreach (var graphichRect in SelectGraphichRects) graphichRect.Selected = false;
                SelectGraphichRects.Clear();
            }

            // The marquee starts only when no cell was hit, and Rect_MouseDown starts it only for
            // the left button.
            if (SelectGraphichRects.Count == 0) Rect_MouseDown(sender, e);

            IsDown = true;
        }

        /// <summary>
        /// A left drag with a selection moves the selected cells, and a left drag without one
        /// resizes the marquee. A right drag pans the view.
        /// </summary>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsModeDown)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    var Position = e.GetPosition((IInputElement) sender);
                    var stepX = Position.X - contentCtlPosition.X;
                    var stepY = Position.Y - contentCtlPosition.Y;
                    Trace.WriteLine(SelectGraphichRects.Count.ToString());
                    if (SelectGraphichRects.Count > 0)
                    {
                        // Every selected cell's new Left and Top are checked against (0,
                        // ActualWidth] and (0, ActualHeight] before any cell moves. The group
                        // therefore moves together or not at all.
                        foreach (var graphichRect1 in SelectGraphichRects)
                        {
                            var Left = graphichRect1.GetTranslationAtLeft(stepX, stepY);
                            var Top = graphichRect1.GetTranslationAtTop(stepX, stepY);
                            if (Left <= 0 || Left > InkC.ActualWidth || Top <= 0 || Top > InkC.ActualHeight) return;
                        }

                        foreach (var graphichRect1 in SelectGraphichRects) graphichRect1.TranslationAt(stepX, stepY);
                    }
                    else
                    {
                        Rect_MouseMove(sender, e);
                        return;
                    }
                }
                else if (e.RightButton == MouseButtonState.Pressed)
                {
                    var Position = e.GetPosition((IInputElement) sender);
                    var stepX = Position.X - contentCtlPosition.X;
                    var stepY = Position.Y - contentCtlPosition.Y;
                    var translate = transGroup.Children[1] as TranslateTransform;

                    // p1 and p2 are the canvas corners mapped to content coordinates. A pan toward
                    // positive X is allowed only while p1.X > 0, which means content is hidden on
                    // that side. A pan toward negative X is allowed only while p2.X < ActualWidth.
                    // At scale 2 with translate.X −100 and width 400, p1.X = 50 and p2.X = 250, so
                    // both directions are allowed. At identity, p1.X = 0 and p2.X = 400, so
                    // neither is.
                    var p = transGroup.Inverse.Transform(Position);
                    var p1 = transGroup.Inverse.Transform(new Point(0, 0));
                    var p2 = transGroup.Inverse.Transform(new Point(InkC.ActualWidth, InkC.ActualHeight));
                    if (stepX > 0)
                    {
                        if (p1.X > 0) translate.X += stepX;
                    }
                    else
                    {
                        if (p2.X < InkC.ActualWidth) translate.X += stepX;
                    }

                    if (stepY > 0)
                    {
                        if (p1.Y > 0) translate.Y += stepY;
                    }
                    else
                    {
                        // The lower edge allows 3 extra units beyond ActualHeight.
                        if (p2.Y < InkC.ActualHeight + 3) translate.Y += stepY;
                    }

                    Trace.WriteLine(translate.X + "," + translate.Y + "," + p.X + "," + p.Y + "," + p1.X + "," + p1.Y +
                                    "," + p2.X + "," + p2.Y);
                }
            }
        }

        /// <summary>
        /// With no selection, the release finishes the marquee and selects what it covers.
        /// Otherwise each selected cell is snapped with PositionCalibration and the selection is
        /// kept.
        /// </summary>
        private void Canvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            IsModeDown = false;
            IsUp = true;
            if (SelectGraphichRects.Count == 0)
            {
                Rect_MouseUp();
            }
            else
            {
                if (InkC.Children.Contains(_selectionRect)) InkC.Children.Remove(_selectionRect);
                foreach (var GraphichRect in SelectGraphichRects)
                    if (GraphichRect != null)
                        GraphichRect.PositionCalibration();
            }

            IsDown = false;
        }

        /// <summary>
        /// Does the same work as a release, unless a release already happened. It also empties the
        /// selection list, but it does not clear the cells' Selected flags.
        /// </summary>
        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            IsModeDown = false;
            if (IsUp)
                return;
            IsUp = true;

            if (SelectGraphichRects.Count == 0)
            {
                Rect_MouseUp();
            }
            else
            {
                if (InkC.Children.Contains(_selectionRect)) InkC.Children.Remove(_selectionRect);
                foreach (var GraphichRect in SelectGraphichRects)
                    if (GraphichRect != null)
                        GraphichRect.PositionCalibration();

                SelectGraphichRects.Clear();
            }

            IsDown = false;
        }

        #region 框选

        /// <summary>
        /// In InkC coordinates, and only set when a left-button marquee starts.
        /// </summary>
        private Point _startPoint;
        private Rectangle _selectionRect;
        /// <summary>
        /// True only after a press that reached the end of Canvas_MouseDown. The marquee resizes
        /// only while it is set.
        /// </summary>
        private bool IsDown;

        private void Rect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                _startPoint = e.GetPosition(InkC);
                _selectionRect.Width = Math.Abs(0);
                _selectionRect.Height = Math.Abs(0);
                Canvas.SetLeft(_selectionRect, _startPoint.X);
                Canvas.SetTop(_selectionRect, _startPoint.Y);
                if (!InkC.Children.Contains(_selectionRect)) InkC.Children.Add(_selectionRect);
            }
        }

        /// <summary>
        /// Keeps the width and height positive by anchoring at the smaller corner, so the user can
        /// drag in any direction. Start (50,50) with pointer at (20,80) gives Left 20, Top 50,
        /// width 30, height 30.
        /// </summary>
        private void Rect_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && IsDown)
            {
                var currentPoint = e.GetPosition(InkC);
                var stepX = currentPoint.X - _startPoint.X;
                var stepY = currentPoint.Y - _startPoint.Y;

                _selectionRect.Width = Math.Abs(stepX);
                _selectionRect.Height = Math.Abs(stepY);
                Canvas.SetLeft(_selectionRect, Math.Min(_startPoint.X, currentPoint.X));
                Canvas.SetTop(_selectionRect, Math.Min(_startPoint.Y, currentPoint.Y));
            }
        }

        /// <summary>
        /// Every cell whose Rect intersects the marquee is added to the current selection.
        /// Rect.Intersect returns Empty only when the rectangles do not meet, so cells that merely
        /// touch the marquee's edge are also selected.
        /// </summary>
        private void Rect_MouseUp()
        {
            InkC.Children.Remove(_selectionRect);
            var _rect = new Rect(Canvas.GetLeft(_selectionRect), Canvas.GetTop(_selectionRect),
                _selectionRect.Width, _selectionRect.Height);

            foreach (var graphichRect in GraphichRects)
                if (!Rect.Intersect(_rect, graphichRect.Rect).IsEmpty)
                {
                    graphichRect.Selected = true;
                    SelectGraphichRects.Add(graphichRect);
                    _selectionRect.Width = 0;
                    _selectionRect.Height = 0;
                }
        }

        #endregion

        /// <summary>
        /// Builds the union of all cell rectangles, sizes the frame to it and resets the transform.
        /// It shifts every cell so the box is centred in InkC, snaps the cells and the frame to the
        /// Spacing grid, then zooms about the centre. It does nothing when there are no cells.
        /// </summary>
        public void Calibration()
        {
            if (GraphichRects.Count > 0)
            {
                var rect = GraphichRects.First().Rect;
                foreach (var graphichRect in GraphichRects.Skip(1)) rect = Rect.Union(rect, graphichRect.Rect);
                Rectangle.Width = Math.Round(rect.Width, 2);
                Rectangle.Height = Math.Round(rect.Height, 2);
                var Left = rect.X;
                var Top = rect.Y;

                Canvas.SetLeft(Rectangle, Left);
                Canvas.SetTop(Rectangle, Top);
                if (!InkC.Children.Contains(Rectangle)) InkC.Children.Add(Rectangle);
                transGroup.Children.Clear();
                transGroup.Children.Add(new ScaleTransform());
                transGroup.Children.Add(new TranslateTransform());

                // Despite their names, StepY is the horizontal offset and StepX the vertical one,
                // and they are passed to TranslationAt in that order (horizontal first). With InkC
                // 800×600 and a 100×50 box at (30,40), StepY = 350 − 30 = 320 and StepX = 275 − 40
                // = 235.
                var StepY = (InkC.ActualWidth - Rectangle.Width) / 2 - Left;
                var StepX = (InkC.ActualHeight - Rectangle.Height) / 2 - Top;
                var Arr = Top / Spacing;
                var Col = Left / Spacing;

                // Rounds to the nearest grid row or column, with an exact .5 rounding down. In the
                // example, the new top 275 / 4 = 68.75 becomes 69, giving 276, and the new left
                // 350 / 4 = 87.5 becomes 87, giving 348.
                var ArrN = (Top + StepX) / Spacing;
                var ColN = (Left + StepY) / Spacing;

                if (ArrN - (int) ArrN > 0.5)
                    Arr = (int) Math.Ceiling(ArrN);
                else
                    Arr = (int) ArrN;

                if (ColN - (int) ColN > 0.5)
                    Col = (int) Math.Ceiling(ColN);
                else
                    Col = (int) ColN;

                foreach (var graphichRect in GraphichRects)
                {
                    graphichRect.Selected = false;
                    graphichRect.TranslationAt(StepY, StepX);
                    graphichRect.PositionCalibration();
                }

                Canvas.SetLeft(Rectangle, Col * Spacing);
                Canvas.SetTop(Rectangle, Arr * Spacing);
                var Rectangle1 = new Point(InkC.ActualWidth / 2, InkC.ActualHeight / 2);
                // The zoom is the floor of the smaller fit ratio minus 0.2, and never less than 1.
                // A 100×50 frame in 800×600 gives ratios of 8 and 12, so Scale is 7.8.
                var MaximumLengthX = InkC.ActualWidth / Rectangle.Width;
                var MaximumLengthY = InkC.ActualHeight / Rectangle.Height;
                var Scale = 1.0;
                if (MaximumLengthX > MaximumLengthY) Scale = Math.Floor(MaximumLengthY) - 0.2;
                else Scale = Math.Floor(MaximumLengthX) - 0.2;
                if (Scale < 1) Scale = 1;

                // The transform was just reset to identity, so point equals the centre and
                // translate equals centre × (1 − Scale). That keeps the centre fixed: 400 × (1 −
                // 7.8) = −2720.
                var point = transGroup.Inverse.Transform(Rectangle1);

                var scale = transGroup.Children[0] as ScaleTransform;
                scale.ScaleX = Scale;
                scale.ScaleY = Scale;
                var translate = transGroup.Children[1] as TranslateTransform;
                translate.X = -1 * (point.X * scale.ScaleX - Rectangle1.X);
                translate.Y = -1 * (point.Y * scale.ScaleY - Rectangle1.Y);
                SelectGraphichRects.Clear();
            }
        }

        /// <summary>
        /// Clears every cell's Selected flag and empties the list. The ?. covers calls made before
        /// Loaded.
        /// </summary>
        public void ClearSelected()
        {
            foreach (var GraphichRect in GraphichRects)
                GraphichRect.Selected = false;
            SelectGraphichRects?.Clear();
        }

        /// <summary>
        /// Resets to identity zoom and pan. transGroup exists only after Loaded.
        /// </summary>
        public void ViewInit()
        {
            transGroup.Children.Clear();
            transGroup.Children.Add(new ScaleTransform());
            transGroup.Children.Add(new TranslateTransform());
        }


        /// <summary>
        /// Visibility.Hidden hides Computer but keeps the space it takes in the layout.
        /// </summary>
        public void ComputerHidden(bool Hidden)
        {
            if (Hidden)
                Computer.Visibility = Visibility.Hidden;
            else
                Computer.Visibility = Visibility.Visible;
        }
    }
}
