/*
 * Builds and rebuilds the GraphichRect cells that stand for one device's LEDs on a 100 by 100
 * grid, and keeps the device model's CoordinateDatas list in step with those cells. The
 * constructor and SetGraphichRectList pick a layout from LEDSort: one GraphichRect sized by
 * LEDCount for Horizontal or Vertical, or one cell per LED for Custom. SetFanLED, SetLampPanelLED
 * and SetVGABlocksLED draw fixed shapes instead: the border of a square, two rows, or a diamond.
 * Each Set builder first drops the previous cells from the canvas and the caller's list, takes its
 * start cell from the first saved coordinate entry when there is one, then rewrites
 * CoordinateDatas and creates new cells. Every new cell is hooked to one handler that copies its
 * row and column back into the matching coordinate entry whenever the cell raises PropertyChanged.
 */
using evreNia.Contracts.LED;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace torveNex.App.Controls
{
    /// <summary>
    /// Owns the cells for one device id; the builders write the model's CoordinateDatas, and in two
    /// layouts its LEDCount, in place rather than keeping a private copy.
    /// </summary>
    public class GraphichRectList
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// LED实时设置
        /// </summary>
        private BindingModels.EquipmentLighModel EquipmentLighModel { get; set; }

        /// <summary>
        /// 显示区域实例
        /// </summary>
        public List<GraphichRect> GraphichRects { get; set; } = new List<GraphichRect>();

        /// <summary>
        /// 行数
        /// </summary>
        int Row = 100;

        /// <summary>
        /// 列数
        /// </summary>
        int Col = 100;

        /// <summary>
        /// Builds the first set of cells for the given LEDSort. Cells take their stroke from
        /// EquipmentLighModel.StrokeColor and a white fill with alpha 1 of 255, which is close to
        /// transparent. The new cells go into GraphichRects only; nothing here adds them to ink.
        /// </summary>
        public GraphichRectList(Canvas ink, BindingModels.LEDSort LEDSort, string id, BindingModels.EquipmentLighModel EquipmentLighModel, double spacing, Color StrokeColor, Color Background)
        {
            this.EquipmentLighModel = EquipmentLighModel;
            Id = id;
            foreach (GraphichRect graphichRect in GraphichRects)
            {
                if (ink.Children.Contains(graphichRect.Element))
                {
                    ink.Children.Remove(graphichRect.Element);
                }
            }
            GraphichRects.Clear();

            // A zero or negative LEDCount leaves GraphichRects empty and CoordinateDatas as it
            // was.
            if (EquipmentLighModel.LEDCount <= 0)
            {
                return;
            }

            int StartRow = 0;
            int StartCol = 0;

            // Each case sets a default start cell, lets the first saved coordinate entry override
            // it, and makes sure CoordinateDatas describes the cells it builds.
            switch (LEDSort)
            {
                case BindingModels.LEDSort.Horizontal:
                    StartRow = 50;
                    StartCol = StartCol = (Col - EquipmentLighModel.LEDCount) / 2;
                    // A saved first entry wins over the centred default, so a strip that was moved
                    // keeps its place; in this case the entry's LEDCount is left as stored.
                    if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
                    {
                        StartRow = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartRow;
                    }
                    if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
                    {
                        StartCol = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartCol;
                    }
                    // Seeds one entry with Index 1 so the handler has an entry to match when the
                    // single strip changes.
                    if(EquipmentLighModel.CoordinateDatas == null || EquipmentLighModel.CoordinateDatas.Count == 0)
                    {
                        EquipmentLighModel.CoordinateDatas = new List<CoordinateData>() { new CoordinateData() { Index = 1, LEDCount = EquipmentLighModel.LEDCount, StartCol = StartCol, StartRow = StartRow } };
                    }
                    // One rect for the whole strip with index 1, passing 1 then LEDCount as the
                    // two size arguments; the Vertical case passes them the other way round. Text
                    // is hidden for these single-rect layouts and shown for the per-LED ones.
                    var graphichRect = new GraphichRect(1, EquipmentLighModel, StartRow, StartCol, spacing, 1, EquipmentLighModel.LEDCount, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                    graphichRect.IsShowText = false;
                    // Without this subscription, position changes on the rect would never reach
                    // CoordinateDatas.
                    graphichRect.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                    GraphichRects.Add(graphichRect);
                    break;
                case BindingModels.LEDSort.Vertical:
                    // The default centres the column on column 50: 40 LEDs start at row 30.
                    StartRow = (Row - EquipmentLighModel.LEDCount) / 2;
                    StartCol = 50;
                    if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
                    {
                        // Unlike the Horizontal case, the saved first entry also has its LEDCount
                        // set to the current count.
                        StartRow = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartRow;
                        StartCol = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartCol;
                        EquipmentLighModel.CoordinateDatas.FirstOrDefault().LEDCount = EquipmentLighModel.LEDCount;
                    }
                    else
                    {
                        EquipmentLighModel.CoordinateDatas = new List<CoordinateData>() { new CoordinateData() { Index = 1, LEDCount = EquipmentLighModel.LEDCount, StartCol = StartCol, StartRow = StartRow } };
                    }
                    var graphichRect1 = new GraphichRect(1, EquipmentLighModel, StartRow, StartCol, spacing, EquipmentLighModel.LEDCount, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                    graphichRect1.IsShowText = false;
                    graphichRect1.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                    GraphichRects.Add(graphichRect1);
                    break;
                case BindingModels.LEDSort.Custom:
                    // Saved entries take priority: one 1 by 1 cell per entry at its stored cell,
                    // so the number of cells follows the list length, not LEDCount.
                    if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
                    {
                        for (int i = 0; i < EquipmentLighModel.CoordinateDatas.Count; i++)
                        {
                            CoordinateData data = EquipmentLighModel.CoordinateDatas[i];
                            // The cell's index is its position i + 1, not data.Index; the handler
                            // matches on Index, so the two agree when entries are numbered 1 to n
                            // in list order, as every builder here numbers them.
                            var graphichRect2 = new GraphichRect(i + 1, EquipmentLighModel, (int)data.StartRow, (int)data.StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                            graphichRect2.IsShowText = true;
                            graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                            GraphichRects.Add(graphichRect2);
                        }
                    }
                    else
                    {
                        // With nothing saved, lays LEDCount cells in one row from the centred
                        // start, each with its own entry: 4 LEDs give columns 48, 49, 50 and 51 on
                        // row 50, indexed 1 to 4.
                        EquipmentLighModel.CoordinateDatas = new List<CoordinateData>();
                        StartRow = 50;
                        StartCol = StartCol = (Col - EquipmentLighModel.LEDCount) / 2;
                        for (int i = 0; i < EquipmentLighModel.LEDCount; i++)
                        {
                            EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = i + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                            var graphichRect2 = new GraphichRect(i + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                            graphichRect2.IsShowText = true;
                            graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                            GraphichRects.Add(graphichRect2);
                            StartCol = StartCol + 1;
                        }

                    }
                    break;
                // Round builds no cells and leaves CoordinateDatas unchanged.
                case BindingModels.LEDSort.Round:

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs for every PropertyChanged on any cell, whatever the property name, and copies the
        /// sender's StartCol and StartRow into each coordinate entry whose Index equals the cell's
        /// Index; entries with no match are left alone. The sender must be a GraphichRect, and
        /// CoordinateDatas must be non-null, which every path that creates cells ensures.
        /// </summary>
        void GraphichRect_StartRowPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GraphichRect rect = (GraphichRect)sender;
            foreach (var item in EquipmentLighModel.CoordinateDatas)
            {
                if (item.Index == rect.Index)
                {
                    item.StartCol = rect.StartCol;
                    item.StartRow = rect.StartRow;
                }
            }
        }

        /// <summary>
        /// 设置显示区域
        /// </summary>
        /// <param name="id">区域ID</param>
        /// <param name="EquipmentLighModel">设置模型</param>
        /// <param name="spacing">显示区域间隔</param>
        public void SetGraphichRectList(Canvas ink, List<GraphichRect> graphichRects, BindingModels.LEDSort LEDSort, string id, BindingModels.EquipmentLighModel EquipmentLighModel, double spacing, Color StrokeColor, Color Background)
        {
            // Rebuilds the cells for a new LEDSort or count. Old cells are removed from ink and
            // from the caller's graphichRects by index over GraphichRects, which is cleared only
            // after the loop, so the indices stay valid. New cells go into GraphichRects only;
            // adding them to ink and graphichRects is left to the caller.
            this.EquipmentLighModel = EquipmentLighModel;
            Id = id;
            int count = GraphichRects.Count;
            for (int i = 0; i < count; i++)
            {
                if (ink.Children.Contains(GraphichRects[i].Element))
                {
                    ink.Children.Remove(GraphichRects[i].Element);
                }
                if (graphichRects.Contains(GraphichRects[i]))
                {
                    graphichRects.Remove(GraphichRects[i]);
                }
            }
            GraphichRects.Clear();

            // A zero or negative count returns with no cells, after the old ones are already gone.
            if (EquipmentLighModel.LEDCount <= 0)
            {
                return;
            }

            int StartRow = 0;
            int StartCol = 0;

            switch (LEDSort)
            {
                case BindingModels.LEDSort.Horizontal:
                    StartRow = 50;
                    StartCol = StartCol = (Col - EquipmentLighModel.LEDCount) / 2;
                    if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
                    {
                        StartRow = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartRow;
                    }
                    if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
                    {
                        StartCol = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartCol;
                    }
                    // Unlike the constructor, CoordinateDatas is always replaced here with one
                    // entry carrying the current LEDCount; only the start cell carries over.
                    EquipmentLighModel.CoordinateDatas = new List<CoordinateData>() { new CoordinateData() { Index = 1, LEDCount = EquipmentLighModel.LEDCount, StartCol = StartCol, StartRow = StartRow } };
                    var graphichRect = new GraphichRect(1, EquipmentLighModel, StartRow, StartCol, spacing, 1, EquipmentLighModel.LEDCount, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                    graphichRect.IsShowText = false;
                    graphichRect.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                    GraphichRects.Add(graphichRect);
                    break;
                case BindingModels.LEDSort.Vertical:
                    StartRow = (Row - EquipmentLighModel.LEDCount) / 2;
                    StartCol = 50;
                    if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
                    {
                        StartRow = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartRow;
                        StartCol = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartCol;
                        EquipmentLighModel.CoordinateDatas.FirstOrDefault().LEDCount = EquipmentLighModel.LEDCount;
                    }
                    else
                    {
                        EquipmentLighModel.CoordinateDatas = new List<CoordinateData>() { new CoordinateData() { Index = 1, LEDCount = EquipmentLighModel.LEDCount, StartCol = StartCol, StartRow = StartRow } };
                    }
                    var graphichRect1 = new GraphichRect(1, EquipmentLighModel, StartRow, StartCol, spacing, EquipmentLighModel.LEDCount, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                    graphichRect1.IsShowText = false;
                    graphichRect1.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                    GraphichRects.Add(graphichRect1);
                    break;
                // Custom here always rebuilds a straight row from the first saved entry's cell,
                // dropping any per-LED positions; CoordinateDatas must be non-null because Clear
                // is called on it.
                case BindingModels.LEDSort.Custom:
                    StartRow = 50;
                    StartCol = StartCol = (Col - EquipmentLighModel.LEDCount) / 2;
                    if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
                    {
                        StartRow = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartRow;
                    }
                    if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
                    {
                        StartCol = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartCol;
                    }
                    EquipmentLighModel.CoordinateDatas.Clear();
                    for (int i = 0; i < EquipmentLighModel.LEDCount; i++)
                    {
                        EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = i + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                        var graphichRect2 = new GraphichRect(i + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                        graphichRect2.IsShowText = true;
                        graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                        GraphichRects.Add(graphichRect2);
                        // E.g. a first entry at row 50, column 30 with 5 LEDs gives columns 30 to
                        // 34 on row 50, indexed 1 to 5.
                        StartCol = StartCol + 1;
                    }

                    break;
                case BindingModels.LEDSort.Round:

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Recolours the existing cells in place without rebuilding; positions and CoordinateDatas
        /// are not touched.
        /// </summary>
        public void SetGraphichRectList(Color StrokeColor, Color Background)
        {
            foreach (var item in GraphichRects)
            {
                item.SetGraphichRect(StrokeColor, Background);
            }
        }

        /// <summary>
        /// Fan layout: when LEDCount is at most LEDMaxCount and LEDMaxCount is over 20, LEDCount is
        /// forced to 20 and the cells trace the border of a square; otherwise one row of LEDCount
        /// cells is laid out. There is no guard for a zero count, so it still takes the square path
        /// when LEDMaxCount is over 20.
        /// </summary>
        public void SetFanLED(Canvas ink, List<GraphichRect> graphichRects, BindingModels.LEDSort LEDSort, string id, BindingModels.EquipmentLighModel EquipmentLighModel, double spacing, Color StrokeColor, Color Background)
        {
            this.EquipmentLighModel = EquipmentLighModel;
            Id = id;
            int count = GraphichRects.Count;
            for (int i = 0; i < count; i++)
            {
                if (ink.Children.Contains(GraphichRects[i].Element))
                {
                    ink.Children.Remove(GraphichRects[i].Element);
                }
                if (graphichRects.Contains(GraphichRects[i]))
                {
                    graphichRects.Remove(GraphichRects[i]);
                }
            }
            GraphichRects.Clear();

            int StartRow = 0;
            int StartCol = 0;

            StartRow = 50;
            // The centring uses the count as it was before it may be forced to 20 below.
            StartCol = StartCol = (Col - EquipmentLighModel.LEDCount) / 2;
            if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
            {
                StartRow = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartRow;
            }
            if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
            {
                StartCol = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartCol;
            }
            // CoordinateDatas must be non-null here; it is emptied and refilled so that it matches
            // the new cells one to one.
            EquipmentLighModel.CoordinateDatas.Clear();
            // indexID runs from 1 to 20 across all four runs, so each cell gets a unique Index for
            // the handler.
            int indexID = 0;
            if (EquipmentLighModel.LEDCount <= EquipmentLighModel.LEDMaxCount)
            {
                // Both conditions are needed: a count above LEDMaxCount, or a LEDMaxCount of 20 or
                // less, falls through to the single row at the end.
                if (EquipmentLighModel.LEDMaxCount > 20)
                {
                    // Written back to the model, so callers see a count of 20 afterwards.
                    EquipmentLighModel.LEDCount = 20;
                    // From start (50, 40), the four runs place (50,40) to (50,44), then (50,45) to
                    // (54,45), then (55,45) to (55,41), then (55,40) to (51,40). The cursor ends
                    // back at (50,40), so the 20 cells form the border of a 6 by 6 block with no
                    // repeats.
                    for (int i = 0; i < 5; i++)
                    {
                        EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = indexID + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                        var graphichRect2 = new GraphichRect(indexID + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                        graphichRect2.IsShowText = true;
                        graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                        GraphichRects.Add(graphichRect2);
                        StartCol = StartCol + 1;
                        indexID++;
                    }

                    for (int i = 0; i < 5; i++)
                    {
                        EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = indexID + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                        var graphichRect2 = new GraphichRect(indexID + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                        graphichRect2.IsShowText = true;
                        graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                        GraphichRects.Add(graphichRect2);
                        StartRow = StartRow + 1;
                        indexID++;
                    }

                    for (int i = 0; i < 5; i++)
                    {
                        EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = indexID + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                        var graphichRect2 = new GraphichRect(indexID + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                        graphichRect2.IsShowText = true;
                        graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                        GraphichRects.Add(graphichRect2);
                        StartCol = StartCol - 1;
                        indexID++;
                    }

                    for (int i = 0; i < 5; i++)
                    {
                        EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = indexID + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                        var graphichRect2 = new GraphichRect(indexID + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                        graphichRect2.IsShowText = true;
                        graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                        GraphichRects.Add(graphichRect2);
                        StartRow = StartRow - 1;
                        indexID++;
                    }

                    // Returning here skips the fallback row below.
                    return;
                }
            }

            // Fallback: LEDCount cells in one row from the start cell, indexed 1 to LEDCount.
            for (int i = 0; i < EquipmentLighModel.LEDCount; i++)
            {
                EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = i + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                var graphichRect2 = new GraphichRect(i + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                graphichRect2.IsShowText = true;
                graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                GraphichRects.Add(graphichRect2);
                StartCol = StartCol + 1;
            }
        }

        /// <summary>
        /// 设置播放器LED灯效果 左右or上下
        /// </summary>
        /// <param name="ink"></param>
        /// <param name="graphichRects"></param>
        /// <param name="LEDSort"></param>
        /// <param name="id"></param>
        /// <param name="EquipmentLighModel"></param>
        /// <param name="spacing"></param>
        /// <param name="StrokeColor"></param>
        /// <param name="Background"></param>
        public void SetLampPanelLED(Canvas ink, List<GraphichRect> graphichRects, BindingModels.LEDSort LEDSort, string id, BindingModels.EquipmentLighModel EquipmentLighModel, double spacing, Color StrokeColor, Color Background)
        {
            // Two-row lamp panel: when LEDCount is at most LEDMaxCount, LEDCount / 2 cells go on
            // the start row and as many on the next row, both from the start column. With an odd
            // count the integer division leaves one LED without a cell, e.g. 7 gives 3 + 3.
            // Otherwise all LEDCount cells go in one row. Old cells are removed as in
            // SetGraphichRectList.
            this.EquipmentLighModel = EquipmentLighModel;
            Id = id;
            int count = GraphichRects.Count;
            for (int i = 0; i < count; i++)
            {
                if (ink.Children.Contains(GraphichRects[i].Element))
                {
                    ink.Children.Remove(GraphichRects[i].Element);
                }
                if (graphichRects.Contains(GraphichRects[i]))
                {
                    graphichRects.Remove(GraphichRects[i]);
                }
            }
            GraphichRects.Clear();

            int StartRow = 0;
            int StartCol = 0;

            StartRow = 50;
            StartCol = StartCol = (Col - EquipmentLighModel.LEDCount) / 2;
            if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
            {
                StartRow = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartRow;
            }
            if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
            {
                StartCol = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartCol;
            }
            EquipmentLighModel.CoordinateDatas.Clear();
            // The lower-case copies are the moving cursor; the upper-case values keep the start so
            // the second row can begin from it.
            int startRow = StartRow;
            int startCol = StartCol;
            int indexID = 0;

            if (EquipmentLighModel.LEDCount <= EquipmentLighModel.LEDMaxCount)
            {
                for (int i = 0; i < EquipmentLighModel.LEDCount / 2; i++)
                {
                    EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = indexID + 1, StartCol = startCol, StartRow = startRow, LEDCount = 1 });
                    var graphichRect2 = new GraphichRect(indexID + 1, EquipmentLighModel, startRow, startCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                    graphichRect2.IsShowText = true;
                    graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                    GraphichRects.Add(graphichRect2);
                    startCol = startCol + 1;
                    indexID++;
                }

                // Second row at row + 1 from the same first column: start (50, 45) with 10 LEDs
                // gives columns 45 to 49 on rows 50 and 51, indexed 1 to 5 and then 6 to 10.
                startRow = StartRow;
                startRow = startRow + 1;
                startCol = StartCol;
               
                for (int i = 0; i < EquipmentLighModel.LEDCount / 2; i++)
                {
                    EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = indexID + 1, StartCol = startCol, StartRow = startRow, LEDCount = 1 });
                    var graphichRect2 = new GraphichRect(indexID + 1, EquipmentLighModel, startRow, startCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                    graphichRect2.IsShowText = true;
                    graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                    GraphichRects.Add(graphichRect2);
                    startCol = startCol + 1;
                    indexID++;
                }

                // Returning here skips the single-row fallback.
                return;
            }

            // Reached only when LEDCount exceeds LEDMaxCount; the count is not capped, so every
            // LED gets a cell.
            for (int i = 0; i < EquipmentLighModel.LEDCount; i++)
            {
                EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = i + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                var graphichRect2 = new GraphichRect(i + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                graphichRect2.IsShowText = true;
                graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                GraphichRects.Add(graphichRect2);
                StartCol = StartCol + 1;
            }
        }
        
        /// <summary>
        /// 设置显卡LED灯效果
        /// </summary>
        /// <param name="ink"></param>
        /// <param name="graphichRects"></param>
        /// <param name="LEDSort"></param>
        /// <param name="id"></param>
        /// <param name="EquipmentLighModel"></param>
        /// <param name="spacing"></param>
        /// <param name="StrokeColor"></param>
        /// <param name="Background"></param>
        public void SetVGABlocksLED(Canvas ink, List<GraphichRect> graphichRects, BindingModels.LEDSort LEDSort, string id, BindingModels.EquipmentLighModel EquipmentLighModel, double spacing, Color StrokeColor, Color Background)
        {
            // Graphics-card layout: same gates as SetFanLED, forcing LEDCount to 20 when
            // LEDMaxCount is over 20, but the four runs of five step diagonally and form a
            // diamond; otherwise one row of LEDCount cells. Old cells are removed from ink and
            // graphichRects first.
            this.EquipmentLighModel = EquipmentLighModel;
            Id = id;
            int count = GraphichRects.Count;
            for (int i = 0; i < count; i++)
            {
                if (ink.Children.Contains(GraphichRects[i].Element))
                {
                    ink.Children.Remove(GraphichRects[i].Element);
                }
                if (graphichRects.Contains(GraphichRects[i]))
                {
                    graphichRects.Remove(GraphichRects[i]);
                }
            }
            GraphichRects.Clear();

            int StartRow = 0;
            int StartCol = 0;

            StartRow = 50;
            StartCol = StartCol = (Col - EquipmentLighModel.LEDCount) / 2;
            if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
            {
                StartRow = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartRow;
            }
            if (EquipmentLighModel.CoordinateDatas != null && EquipmentLighModel.CoordinateDatas.Count > 0)
            {
                StartCol = (int)EquipmentLighModel.CoordinateDatas.FirstOrDefault().StartCol;
            }
            EquipmentLighModel.CoordinateDatas.Clear();
            int indexID = 0;
            if (EquipmentLighModel.LEDCount <= EquipmentLighModel.LEDMaxCount)
            {
                if (EquipmentLighModel.LEDMaxCount > 20)
                {
                    EquipmentLighModel.LEDCount = 20;
                    // From start (50, 40), the first run goes from (50,40) to (46,44) with rows
                    // falling and columns rising, the second from (45,45) to (49,49), the third
                    // from (50,50) to (54,46), and the fourth from (55,45) to (51,41). The cursor
                    // returns to (50,40), giving 20 distinct cells spanning rows 45 to 55 and
                    // columns 40 to 50.
                    for (int i = 0; i < 5; i++)
                    {
                        EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = indexID + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                        var graphichRect2 = new GraphichRect(indexID + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                        graphichRect2.IsShowText = true;
                        graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                        GraphichRects.Add(graphichRect2);
                        StartRow = StartRow - 1;
                        StartCol = StartCol + 1;
                        indexID++;
                    }

                    for (int i = 0; i < 5; i++)
                    {
                        EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = indexID + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                        var graphichRect2 = new GraphichRect(indexID + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                        graphichRect2.IsShowText = true;
                        graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                        GraphichRects.Add(graphichRect2);
                        StartRow = StartRow + 1;
                        StartCol = StartCol + 1;
                        indexID++;
                    }

                    for (int i = 0; i < 5; i++)
                    {
                        EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = indexID + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                        var graphichRect2 = new GraphichRect(indexID + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                        graphichRect2.IsShowText = true;
                        graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                        GraphichRects.Add(graphichRect2);
                        StartRow = StartRow + 1;
                        StartCol = StartCol - 1;
                        indexID++;
                    }

                    for (int i = 0; i < 5; i++)
                    {
                        EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = indexID + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                        var graphichRect2 = new GraphichRect(indexID + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                        graphichRect2.IsShowText = true;
                        graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                        GraphichRects.Add(graphichRect2);
                        StartRow = StartRow - 1;
                        StartCol = StartCol - 1;
                        indexID++;
                    }

                    // Returning here skips the single-row fallback.
                    return;
                }
            }

            // Fallback row, also taken when LEDMaxCount is 20 or less, even if that is below
            // LEDCount.
            for (int i = 0; i < EquipmentLighModel.LEDCount; i++)
            {
                EquipmentLighModel.CoordinateDatas.Add(new CoordinateData() { Index = i + 1, StartCol = StartCol, StartRow = StartRow, LEDCount = 1 });
                var graphichRect2 = new GraphichRect(i + 1, EquipmentLighModel, StartRow, StartCol, spacing, 1, 1, EquipmentLighModel.StrokeColor, Color.FromArgb(1, 255, 255, 255));
                graphichRect2.IsShowText = true;
                graphichRect2.PropertyChanged += GraphichRect_StartRowPropertyChanged;
                GraphichRects.Add(graphichRect2);
                StartCol = StartCol + 1;
            }
        }
    }
}
