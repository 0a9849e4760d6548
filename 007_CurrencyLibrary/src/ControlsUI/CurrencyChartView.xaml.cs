/*
 * Draws a 20-day exchange-rate line chart into the Chart image. RefreshGraphic first runs
 * PrepareRateData, which turns the rate list into a fixed array of daily slots, then PrepareScale,
 * which finds the value range and the four axis labels, and finally builds stacked drawing layers
 * from that shared state. The order matters: scaling reads RateData, and drawing reads RateData,
 * ScaleData and fieldRate. Plotted values map onto a 90-pixel band, from y=120 at the minimum up
 * to y=30 at the maximum, which matches the four grid lines.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using CurrencyLibrary.Core;
using CurrencyLibrary.Model;
using System.Globalization;

namespace CurrencyLibrary.ControlsUI
{
    public partial class CurrencyChartView : UserControl
    {
        const double ChartWidth = 490.0d;
        const double XStep = 24.0d;
        const double YStep = 30.0d;
        /// <summary>
        /// Value units per pixel, the value range divided by 90. It is -1 when all values are equal
        /// or there are none, and then every point is drawn at mid height y=75.
        /// </summary>
        double fieldRate;
        /// <summary>
        /// Fill cursor for PrepareRateData, counting down from 19; it ends at -1. The loop variable
        /// of the same name in RefreshGraphic hides it.
        /// </summary>
        int i;

        /// <summary>
        /// One day of the chart. Data is the slot's date and Value the rate, or -1 for a
        /// placeholder before the earliest entry. IsExist marks the day that carries a list entry
        /// itself; days filled forward from an earlier entry's value have it false. IsManual
        /// selects the dot colour.
        /// </summary>
        struct RateItem
        {
            public DateTime Data;
            public double Value;
            public bool IsManual;
            public bool IsExist;
        }
        /// <summary>
        /// Index 0 is the oldest day and index 19 the newest; the x position is index × XStep.
        /// </summary>
        RateItem[] RateData;
        /// <summary>
        /// Axis labels from bottom to top: minimum, one third, two thirds, maximum.
        /// </summary>
        double[] ScaleData;
        /// <summary>
        /// Number of day slots. PrepareRateData starts at the fixed index 19, so the two must
        /// agree.
        /// </summary>
        private int Np = 20;

        public CurrencyChartView()
        {
            InitializeComponent();
            RateData = new RateItem[Np];
            ScaleData = new double[4];
        }

        /// <summary>
        /// Walks the list in its given order and measures each entry's date back from a reference
        /// date: today for the first entry, then the previous entry's date. Slots are written from
        /// index 19 downwards. Example: with today the 10th and a first entry dated the 7th, the
        /// gap is 3, so slots 19, 18 and 17 get the 9th, 8th and 7th, all with that entry's value,
        /// and only the 7th is marked IsExist. A gap of 0 or 1 writes a single slot with the
        /// entry's own date. The walk stops once all 20 slots are written.
        /// </summary>
        private void PrepareRateData(List<SelectedCurrency> list)
        {
            i = 19;
            DateTime curDate = DateTime.Today;
            foreach (SelectedCurrency item in list)
            {
                TimeSpan ts = curDate - Convert.ToDateTime(item.EventDate);
                if (ts.Days <= 1)
                {
                    RateData[i].Value = (double)item.BaseQty;
                    RateData[i].Data = Convert.ToDateTime(item.EventDate);
                    RateData[i].IsExist = true;
                    RateData[i].IsManual = item.IsManual;
                    i--;
                }
                else
                {
                    for (int j = 1; j <= ts.Days; j++)
                    {
                        RateData[i].Value = (double)item.BaseQty;
                        RateData[i].Data = curDate.AddDays(-1 * j);
                        RateData[i].IsExist = false;
                        RateData[i].IsManual = item.IsManual;
                        // Only the slot whose date equals the entry's date exactly, time included,
                        // counts as a real entry.
                        if (RateData[i].Data == Convert.ToDateTime(item.EventDate))
                        { RateData[i].IsExist = true; }
                        i--;
                        if (i < 0) break;
                    }
                }
                // The next entry's gap is measured from this entry's date.
                curDate = Convert.ToDateTime(item.EventDate);
                if (i < 0) break;
            }
            // Slots left before the earliest entry become -1 placeholders, which scaling and
            // drawing skip. The first keeps curDate and each earlier one steps back a day, so the
            // date labels stay continuous. With an empty list, all 20 slots are placeholders
            // ending at today.
            if (i >= 0)
            {
                RateData[i].Value = -1d;
                RateData[i].Data = curDate;
                RateData[i].IsExist = false;
                RateData[i].IsManual = false;
                i--;
                while (i >= 0)
                {
                    RateData[i].Value = -1d;
                    RateData[i].Data = curDate.AddDays(-1.0d);
                    RateData[i].IsExist = false;
                    RateData[i].IsManual = false;
                    curDate = RateData[i].Data;
                    i--;
                }
            }
        }

        /// <summary>
        /// Takes the minimum and maximum over the non-placeholder slots. Example: values from 400
        /// to 460 give fieldRate 60/90 ≈ 0.667 and labels 400, 420, 440, 460. A value of 430 then
        /// lands at y = 120 − 30/0.667 = 75.
        /// </summary>
        private void PrepareScale()
        {
            double maxVal = 0;
            double minVal = 1000000;
            for (int j = 0; j < Np; j++)
            {
                if (RateData[j].Value != -1)
                {
                    if (RateData[j].Value > maxVal)
                    {
                        maxVal = RateData[j].Value;
                    }
                    if (RateData[j].Value < minVal)
                    {
                        minVal = RateData[j].Value;
                    }
                }
            }
            // A minimum still at its starting value means no slot had a real value, so the scale
            // starts at 0.
            if (minVal == 1000000)
            { minVal = 0; }
            if (maxVal - minVal > 0)
            {
                fieldRate = (maxVal - minVal);
                fieldRate = fieldRate / 90;
                ScaleData[0] = minVal;
                ScaleData[1] = Math.Round(minVal + (maxVal - minVal) / 3, 2);
                ScaleData[2] = Math.Round(maxVal - (maxVal - minVal) / 3, 2);
                ScaleData[3] = maxVal;
                return;
            }
            // Flat or empty data has no scale. Drawing falls back to y=75, and all four labels
            // show the same value.
            fieldRate = -1;
            ScaleData[0] = minVal;
            ScaleData[1] = minVal;
            ScaleData[2] = minVal;
            ScaleData[3] = minVal;
        }

        /// <summary>
        /// Public entry point; it rebuilds the whole image on each call. Each pass of the layer
        /// loop adds one GeometryDrawing, so later layers paint over earlier ones. Passes with no
        /// matching case add an empty drawing.
        /// </summary>
        public void RefreshGraphic(List<SelectedCurrency> list)
        {
            PrepareRateData(list);
            PrepareScale();

            DrawingGroup drawingGroup = new DrawingGroup();
            for (int i = 0; i < 10; i++)
            {
                GeometryDrawing GrDrawing = new GeometryDrawing();
                GeometryGroup Gr = new GeometryGroup();
                if (i == 1) // фон
                {
                    GrDrawing.Brush = new SolidColorBrush(Colors.White);
                    GrDrawing.Pen = new Pen(new SolidColorBrush(Colors.White), 1.0d);
                    RectangleGeometry rect = new RectangleGeometry();
                    // The background spans x 0..460, which is enough for 20 slots 24 px apart (the
                    // last at 456), and y 0..150, above the date labels.
                    rect.Rect = new Rect(0.0d, 0.0d, 460.0d, 150.0d);
                    Gr.Children.Add(rect);
                }
                if (i == 2) // сетка
                {
                    GrDrawing.Brush = new SolidColorBrush(Colors.Gray);
                    GrDrawing.Pen = new Pen(new SolidColorBrush(Colors.Gray), 1.0d);
                    GrDrawing.Pen.DashStyle = DashStyles.Dot;
                    DoubleCollection dashes = new DoubleCollection();
                    for (int j = 1; j < 10; j++)
                    {
                        dashes.Add(2.0d);
                    }
                    // Dash lengths are multiples of the pen thickness, so the nine 2.0 entries
                    // give 2-pixel dashes and gaps. This replaces the Dot style set above.
                    GrDrawing.Pen.DashStyle = new DashStyle(dashes, 0.0d);
                    GrDrawing.Pen.EndLineCap = PenLineCap.Round;
                    GrDrawing.Pen.StartLineCap = PenLineCap.Round;
                    GrDrawing.Pen.DashCap = PenLineCap.Round;
                    for (int j = 1; j < 5; j++)
                    {
                        // Grid lines at y 30, 60, 90 and 120, the heights the scale gives the
                        // maximum, the two middle labels and the minimum.
                        LineGeometry onlyLine = new LineGeometry(new Point(1.0d, j * YStep), new Point(460.0d, j * YStep));
                        Gr.Children.Add(onlyLine);
                    }
                }
                if (i == 3) //График
                {
                    GrDrawing.Brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 54, 54, 54));
                    GrDrawing.Pen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 54, 54, 54)), 2.0d);
                    Gr = new GeometryGroup();
                    // Each segment joins a slot to the next one. Placeholders occupy the lowest
                    // indices, so a slot with a positive value is always followed by another
                    // filled slot.
                    for (int j = 0; j < Np - 1; j++)
                    {

                        if (RateData[j].Value > 0)
                        {
                            double RateRealData1 = 75d; // 75 -> mid
                            double RateRealData2 = 75d; // 75 -> mid
                            if (fieldRate > 0)
                            {
                                // Both ends are mapped with y = 120 − (value − minimum) /
                                // fieldRate; PrepareScale traces a worked value.
                                RateRealData1 = 120d - (RateData[j].Value - ScaleData[0]) / fieldRate;
                                RateRealData2 = 120d - (RateData[j + 1].Value - ScaleData[0]) / fieldRate;
                            }
                            LineGeometry onlyLine = new LineGeometry(new Point(j * XStep, RateRealData1), new Point((j + 1) * XStep, RateRealData2));
                            Gr.Children.Add(onlyLine);
                        }
                    }
                    // Dark dots mark days with a non-manual entry; manual entries get their own
                    // dots in the next layer.
                    for (int j = 0; j < Np; j++)
                    {
                        if (RateData[j].IsExist && !RateData[j].IsManual && RateData[j].Value > 0)
                        {
                            double RateRealData1 = 75d; // 75 -> mid
                            if (fieldRate > 0)
                            {
                                RateRealData1 = 120d - (RateData[j].Value - ScaleData[0]) / fieldRate;
                            }
                            EllipseGeometry onlyEllipse = new EllipseGeometry(new Point(j * XStep, RateRealData1), 4d, 4d);
                            Gr.Children.Add(onlyEllipse);
                        }
                    }

                }
                if (i == 4) //Значимые точки
                {
                    // Orange dots for days whose entry is manual, at the same positions the dark
                    // dots would use.
                    GrDrawing.Brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 250, 124, 40));
                    GrDrawing.Pen = new Pen(new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 250, 124, 40)), 2.0d);
                    Gr = new GeometryGroup();
                    for (int j = 0; j < Np; j++)
                    {
                        if (RateData[j].IsExist && RateData[j].IsManual && RateData[j].Value > 0)
                        {
                            double RateRealData1 = 75d; // 75 -> mid
                            if (fieldRate > 0)
                            {
                                RateRealData1 = 120d - (RateData[j].Value - ScaleData[0]) / fieldRate;
                            }
                            EllipseGeometry onlyEllipse = new EllipseGeometry(new Point(j * XStep, RateRealData1), 4d, 4d);
                            Gr.Children.Add(onlyEllipse);
                        }
                    }
                }
                if (i == 5) // прямоугольник вокруг графика
                {
                    GrDrawing.Brush = new SolidColorBrush(Colors.Transparent);
                    GrDrawing.Pen = new Pen(new SolidColorBrush(Colors.White), 0.0d);
                    RectangleGeometry rect = new RectangleGeometry();
                    // A transparent rectangle with a zero-width pen widens the drawing's bounds to
                    // the left and below. That way the DrawingImage keeps room for the value
                    // labels at x=-60 and the dates at y=150.
                    rect.Rect = new Rect(-70.0d, -5.0d, 495.0d, 170.0d);
                    Gr.Children.Add(rect);
                }
                if (i == 7) // значения на осях XY
                {
                    GrDrawing.Brush = new SolidColorBrush(Colors.Black);
                    GrDrawing.Pen = new Pen(new SolidColorBrush(Colors.Gray), 0.0d);
                    for (int j = 0; j < 4; j++)
                    {
                        // Labels run top down, maximum first. The origin y = j×30+22 places each
                        // 12-point label around its grid line.
                        string temp = ScaleData[3 - j].ToString("#0.00", CultureInfo.InvariantCulture);
                        FormattedText mytext = new FormattedText(temp, CultureInfo.InvariantCulture, FlowDirection.LeftToRight, new Typeface("Verdana"), 12, Brushes.Black);
                        Geometry geometry = mytext.BuildGeometry(new Point(-60.0d, j * YStep + 22d));
                        Gr.Children.Add(geometry);
                    }
                    // Dates appear under every second slot (indices 0, 2, …, 18), shifted 15 px
                    // left to sit under the point.
                    for (int j = 0; j < Np - 1; j += 2)
                    {
                        FormattedText mytext = new FormattedText(RateData[j].Data.ToString("dd.MM"), CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight, new Typeface("Verdana"), 12, Brushes.Black);
                        Geometry geometry = mytext.BuildGeometry(new Point(j * XStep - 15, 150d));
                        Gr.Children.Add(geometry);

                    }
                }
                GrDrawing.Geometry = Gr;
                drawingGroup.Children.Add(GrDrawing);
            }
            DrawingImage drImage = new DrawingImage(drawingGroup);
            Chart.Source = drImage;
        }
    }
}
