/*
 * Lays out and paints a chart built from up to ten plotters that share the X, Y and Y2 scales of
 * the first plotter, together with axes, axis labels, a title and a legend. When autoSize is on,
 * paint first calls computePlotter. It chooses one of three layout routines by the layout field,
 * and each routine turns the fractional margins of width and height into pixel rectangles.
 * computeRegions_3D then takes the plotter depth out of those rectangles, and computeRegions_2D
 * copies the first plotter's rectangle to every other plotter. paint then sets the scales' screen
 * ranges and draws background, axes and series into off-screen bitmaps, which it composes through
 * offsetX and offsetY. The repaintAll flag decides whether those costly layers are redrawn or
 * reused. mouseMoved turns a point inside the plot area into scale values and, when selection is
 * on, records the series hot area under it.
 */
namespace SELTANIA.RChart
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Text;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;

    /** This class is a chart that can contains objects of type Plotter for
		making different visualization and specifies different axis, 
		labels and title.
		@version Version: 0.1, 15/03/02  RChart
	*/
    public class Chart
    {
        //chart variables
        /** use it to change smothing mode for a graphic.*/
        public SmoothingMode graphicsSmoothingMode = SmoothingMode.HighQuality;
        /** use it to change smothing mode for a text.*/
        public TextRenderingHint graphicsTextMode = TextRenderingHint.SystemDefault;

        /** Position of the last mouse position. It is updated by method $SELTANIA.RChart.Chart::mouseMoved$.*/
        public int currentX = 0;
        /** Position of the last mouse position. It is updated by method $SELTANIA.RChart.Chart::mouseMoved$.*/
        public int currentY = 0;

        /** Value associated to the X position of the mouse when method $SELTANIA.RChart.Chart::mouseMoved$ is called.*/
        public double currentValueX;
        /** Value associated to the Y position of the mouse when method $SELTANIA.RChart.Chart::mouseMoved$ is called.*/
        public double currentValueY;
        /** Value associated to the Y2 position of the mouse when method $SELTANIA.RChart.Chart::mouseMoved$ is called.*/
        public double currentValueY2;

        /** number of digit used to show values in some labels.*/
        public static int dnum = 8;

        //chart objects
        /** Vertical axis for Y values.*/
        public VAxisLabel YLabel;
        /** Vertical axis for Y2 values.*/
        public VAxisLabel Y2Label;
        /**Horizontal axis for X values.*/
        public HAxisLabel XLabel;

        /** Object of calss $SELTANIA.RChart.Legend$ that specifies how the lengend of series should be painted.*/
        public Legend legend;

        /**Axis for X values.*/
        public Axis XAxis = null;
        /** Axis for Y values.*/
        public Axis YAxis = null;
        /** Axis for Y2 values.*/
        public Axis Y2Axis = null;
        /** Title of the chart.*/
        public Title title = null;

        /**Bitmap image for the back of the chart. Use it to include a pattern image..*/
        public Image backImage = null;

        /** object that reacts to user events.*/
        private ChartListener chtListener = null;

        /** set this property if you want to activate selection for series.*/
        public bool activateSelection = false;

        //chart position
        /**  Size of the bottom margin of the chart (in percentage).*/
        public double bottomMargin = 0.125;
        /**  Size of the top margin of the chart (in percentage).*/
        public double topMargin = 0.125;
        /**  Size of the second Y axis margin of the chart (in percentage).*/
        public double secondYAxisMargin = 0;
        /**  Size of the left margin of the chart (in percentage).*/
        public double leftMargin = 0.125;
        /**  Size of the right margin of the chart (in percentage).*/
        public double rightMargin = 0.125;

        /**  Size of the legend margin of the chart (in percentage).*/
        public double legendMargin = 0.20;
        /**  Size of the axes margin of the chart (in percentage).*/
        public double axisMargin = 0.0625;

        /** fits size.*/
        public bool autoSize = true;

        /** Array of objects of class $SELTANIA.RChart.Plotter$
			that you want to combine in a chart. Combinable possibilities are: BarPlotter with LinePlotter, DotsPlotter with LinePlotter, StackedPlotter with LinePlotter.
		*/
        public Plotter[] Plotters = new Plotter[10];
        /// <summary>
        /// Number of filled slots in Plotters and the index addPlotter writes next; with ten slots,
        /// an eleventh addPlotter call throws IndexOutOfRangeException.
        /// </summary>
        private int plotterCount = 0;
        /**  layout for the labels and legends.*/
        public static int LAYOUT_LEGEND_RIGHT = 0;
        /// <summary>
        /// computePlotter compares layout against these three values only, so any other value
        /// computes no layout and leaves all positions as they were.
        /// </summary>
        public static int LAYOUT_LEGEND_TOP = 1;
        public static int LAYOUT_LEGEND_BOTTOM = 2;
        public int layout = Chart.LAYOUT_LEGEND_RIGHT;

        /**  Object of class $SELTANIA.RChart.FillStyle$ that specifies how the background should be filled.*/
        public FillStyle back = null;
        /** Object of class $SELTANIA.RChart.LineStyle$ that specifies how the border should be painted.*/
        public LineStyle border = null;

        /** offsetX for scrolling.*/
        public int offsetX = 0;
        /** offsetY for scrolling.*/
        public int offsetY = 0;

        /** when the mouse position change, this value is associated to the selected DataSerie if there is any.*/
        public string selectedSerie = "";
        /** when the mouse position change, this value is associated to the selected DataSerie point if there is any.*/
        public int selectedSeriePoint = -1;

        /// <summary>
        /// Size at the last successful paint; paint compares it with width and height to force a
        /// full repaint after a resize, and the starting -1 makes the first paint a full one.
        /// </summary>
        private int oldw = -1;
        private int oldh = -1;
        /// <summary>
        /// Visible size in pixels, set by setSize; the layout routines use it as totalWidth and
        /// totalHeight, and the off-screen and saved bitmaps are created at this size.
        /// </summary>
        private int width = 300;
        private int height = 300;

        /// <summary>
        /// Off-screen bitmap of the visible size, used when doubleBuffering is on; paint draws the
        /// composed chart here and copies it to the target at the end.
        /// </summary>
        private Image img = null;
        /// <summary>
        /// Virtual-size bitmap used with scrolling; it receives the background copied from img3,
        /// the plot background, the axes and the series, and paint copies its visible plot window
        /// onto img or the target.
        /// </summary>
        private Image img2 = null;
        /// <summary>
        /// Virtual-size bitmap used with scrolling that holds only the fill and the tiled
        /// backImage, so the background can be copied into img2 and into the visible window
        /// separately.
        /// </summary>
        private Image img3 = null;

        /// <summary>
        /// When true, paint renders into img and copies the finished chart to the caller's Graphics
        /// in one step instead of drawing directly.
        /// </summary>
        public bool doubleBuffering = true;

        /** to get the virtual width.*/
        public int virtualWidth = 0;
        /** to get the virtual height.*/
        public int virtualHeight = 0;

        /// <summary>
        /// Virtual size captured at the first paint; with autoSize, paint restores virtualWidth and
        /// virtualHeight from these before each layout, because the layout routines raise them to
        /// at least the visible size. -1 means capture on the next paint, which xyScroll requests.
        /// </summary>
        internal int oldVW = -1;
        internal int oldVH = -1;
        /** set to true if you want a scroll.*/
        public bool withScroll = false;

        /** repaint all object or not.
			If true, the graphical objects are repainted each time $SELTANIA.RChart.Chart::paint$ is called. 
			If the value is false, the graphical objects are repainted only when repaintAll is true.
		*/
        public bool repaintAll = true;
        /** set to true to repaint always.	*/
        public bool repaintAlways = true;
        /** if is true, the X-axis of the chart will be plotted in full size, 
			it means that the X-axis graphic is plotted from edge to edge.
			This is used to get a X-axis plotted without margin, that means the graphic will start right at the left-most part of the graphic and will end right at the right-most part of the graphic.		
		*/
        public bool fullXAxis = false;

        /// <summary>
        /// Puts p in slot 0 and points p's X and Y scales and the axes' plot back-references at
        /// each other; p must not be null when X or Y is given. A null title becomes an empty
        /// Title, so layout and paint can use title without checks.
        /// </summary>
        public Chart(Title t, Plotter p, Axis X, Axis Y)
        {
            Plotters[0] = p;
            this.XAxis = X;
            this.YAxis = Y;

            if (X != null)
            {
                Plotters[0].XScale = X.scale;
                X.plot = this.Plotters[0];
            }
            if (Y != null)
            {
                Plotters[0].YScale = Y.scale;
                Y.plot = this.Plotters[0];
            }

            title = t;
            if (title == null) title = new Title("");
            plotterCount = 1;
        }

        /// <summary>
        /// Repeats the constructor's steps on an existing chart; plotters beyond slot 0 stop being
        /// counted, while Y2Axis, labels and legend are left as they were.
        /// </summary>
        public void resetChart(Title t, Plotter p, Axis X, Axis Y)
        {
            Plotters[0] = p;
            this.XAxis = X;
            this.YAxis = Y;

            if (X != null)
            {
                Plotters[0].XScale = X.scale;
                X.plot = this.Plotters[0];
            }
            if (Y != null)
            {
                Plotters[0].YScale = Y.scale;
                Y.plot = this.Plotters[0];
            }

            title = t;
            if (title == null) title = new Title("");
            plotterCount = 1;
        }

        /// <summary>
        /// Always returns 0, so the legend test in paint reduces to legend == null.
        /// </summary>
        public static int mouseClicked() { return 0; }

        /** Associates a ChartListener with the chart.
			To remove a ChartListener, set the argument to null.
			@param cl The ChartListener to use.
		*/
        public void setChartListener(ChartListener cl)
        {
            chtListener = cl;
        }

        /// <summary>
        /// Runs every paint when autoSize is on; each routine recomputes all positions from the
        /// margins, so nothing from an earlier layout builds up.
        /// </summary>
        private void computePlotter()
        {
            if (layout == LAYOUT_LEGEND_RIGHT) computePlotter_LEGEND_RIGHT();
            if (layout == LAYOUT_LEGEND_TOP) computePlotter_LEGEND_TOP();
            if (layout == LAYOUT_LEGEND_BOTTOM) computePlotter_LEGEND_BOTTOM();
        }

        /** to set the size of the chart.*/
        public void setSize(int x, int y)
        {
            // Only stores the size; the layout is recomputed on the next paint, which also detects
            // the change through oldw and oldh and repaints in full.
            width = x;
            height = y;
        }

        /** to get the size of the chart.*/
        public Size getSize()
        {
            return new Size(width, height);
        }

        /** Sets the axis used for Y2 values.
			@param a The Axis to use as right axis.
		*/
        public void setY2Scale(Axis a)
        {
            // Only the first plotter gets this scale; addPlotter reads Plotters[0].Y2Scale when it
            // is called, so setY2Scale must come before addPlotter for added plotters to use it. a
            // must not be null.
            Plotters[0].Y2Scale = a.scale;
            Y2Axis = a;
            a.rightAxis = true;
            a.plot = Plotters[0];
        }

        /** Associates a $SELTANIA.RChart.Plotter$ with the chart.
			@see SELTANIA.RChart.Plotter
			@param p The Plotter to add.
		*/
        public void addPlotter(Plotter p)
        {
            // Writes the plotter at the next free slot and gives it the first plotter's XScale,
            // YScale and Y2Scale as they are now. Right after removePlotters, p itself lands in
            // slot 0 and keeps its own scales, because it reads them from itself.
            Plotters[plotterCount] = p;
            Plotters[plotterCount].XScale = Plotters[0].XScale;
            Plotters[plotterCount].YScale = Plotters[0].YScale;
            Plotters[plotterCount].Y2Scale = Plotters[0].Y2Scale;
            plotterCount++;
        }

        /** Removes all Plotters from the chart.*/
        public void removePlotters()
        {
            // After this, paint draws only the no-plotters message until a plotter is added again.
            for (int i = 0; i < plotterCount; i++)
                Plotters[i] = null;
            plotterCount = 0;
        }

        /// <summary>
        /// Gives every added plotter the first plotter's position and size; it runs after
        /// computeRegions_3D, so the copied rectangle already has the depth taken out. depth and
        /// the real plotter sizes are not copied.
        /// </summary>
        private void computeRegions_2D()
        {
            for (int i = 1; i < plotterCount; i++)
            {
                Plotters[i].x = Plotters[0].x;
                Plotters[i].y = Plotters[0].y;
                Plotters[i].width = Plotters[0].width;
                Plotters[i].height = Plotters[0].height;
            }
        }

        /// <summary>
        /// Stacks, from the top, a title band of topMargin, a legend band of legendMargin, the plot
        /// and an X axis band of bottomMargin. For a 300x300 chart with default margins, the plot
        /// width is (int)(300*0.75)=225, the height (int)(300*0.55)=165, x=37 and
        /// y=(int)(300*0.325)=97.
        /// </summary>
        private void computePlotter_LEGEND_TOP()
        {
            int totalHeight = height;
            int totalWidth = width;
            // The virtual area is never smaller than the visible one; any extra goes into the
            // plotter's and axes' widths and heights below, and that is what scrolling moves
            // through.
            if (virtualWidth < totalWidth) virtualWidth = totalWidth;
            if (virtualHeight < totalHeight) virtualHeight = totalHeight;

            Plotters[0].realPlotterWidth = (int)(totalWidth * (1 - (leftMargin + rightMargin)));
            Plotters[0].realPlotterHeight = (int)(totalHeight * (1 - (topMargin + legendMargin + bottomMargin)));


            Plotters[0].x = (int)(totalWidth * leftMargin);
            Plotters[0].y = (int)(totalHeight * (topMargin + legendMargin));
            // Subtracts the fixed margins from the virtual width, so with no scrolling this equals
            // realPlotterWidth (225 in the 300 example), and with virtualWidth 600 it becomes 525.
            Plotters[0].width = virtualWidth - (totalWidth - Plotters[0].realPlotterWidth); //plotWidth +depth
            Plotters[0].height = virtualHeight - (totalHeight - Plotters[0].realPlotterHeight); //plotHeight+depth


            title.x = 0;
            title.y = 0;
            // With the X scale on top, the title moves to the bottom band, at 300-37=263 for a
            // 300-pixel virtual height.
            if (XAxis != null && XAxis.xscaleOnTop) title.y = virtualHeight - (int)(totalHeight * bottomMargin);
            title.height = (int)(totalHeight * topMargin);
            title.width = totalWidth;

            if (XAxis != null)
            {
                XAxis.x = (int)(totalWidth * leftMargin);
                // y is measured from the bottom of the virtual area, while u uses the visible
                // height, so the two differ once virtualHeight exceeds height.
                XAxis.y = virtualHeight - (int)(totalHeight * bottomMargin);
                XAxis.u = (int)(totalHeight * (1 - bottomMargin));
                XAxis.height = (int)(totalHeight * bottomMargin / 2);
                XAxis.z = (int)(totalWidth * (1 - (leftMargin + rightMargin)));
                XAxis.width = virtualWidth - (totalWidth - XAxis.z);
            }
            if (YAxis != null)
            {
                YAxis.x = (int)(totalWidth * leftMargin / 2);
                YAxis.u = YAxis.x;
                YAxis.y = (int)(totalHeight * (topMargin + legendMargin));
                YAxis.z = (int)(totalHeight * (1 - (topMargin + bottomMargin + legendMargin)));
                YAxis.height = virtualHeight - (totalHeight - YAxis.z);
                YAxis.width = (int)(totalWidth * leftMargin / 2);
            }

            if (XLabel != null)
            {
                XLabel.x = (int)(totalWidth * leftMargin);
                XLabel.y = (int)(totalHeight * (1 - bottomMargin / 2));
                if (XAxis != null && XAxis.xscaleOnTop) XLabel.y = (int)(totalHeight * legendMargin);
                XLabel.height = (int)(totalHeight * bottomMargin / 2);
                XLabel.width = (int)(totalWidth * (1 - (leftMargin + rightMargin)));
            }
            if (YLabel != null)
            {
                YLabel.x = 0;
                YLabel.y = (int)(totalHeight * (topMargin + legendMargin));
                YLabel.height = (int)(totalHeight * (1 - (topMargin + bottomMargin + legendMargin)));
                YLabel.width = (int)(totalWidth * leftMargin / 2);
            }
            // With both Y2Axis and Y2Label present, each takes half of secondYAxisMargin of the
            // width, so 0.2 on 300 pixels removes 30 twice. The default of 0 removes nothing.
            if (Y2Axis != null) Plotters[0].width = (int)(Plotters[0].width - totalWidth * secondYAxisMargin / 2);
            if (Y2Label != null) Plotters[0].width = (int)(Plotters[0].width - totalWidth * secondYAxisMargin / 2);
            if (Y2Axis != null)
            {
                // x follows the reduced, possibly scrolled plot width, while u uses the visible
                // realPlotterWidth.
                Y2Axis.x = Plotters[0].x + Plotters[0].width;
                Y2Axis.u = Plotters[0].x + Plotters[0].realPlotterWidth;
                Y2Axis.y = (int)(totalHeight * (topMargin + legendMargin));
                Y2Axis.z = (int)(totalHeight * (1 - (topMargin + bottomMargin + legendMargin)));
                Y2Axis.width = (int)(totalWidth * rightMargin / 2);
                Y2Axis.height = virtualHeight - (totalHeight - Y2Axis.z);
            }
            if (Y2Label != null)
            {
                Y2Label.x = Plotters[0].x + Plotters[0].realPlotterWidth + (int)(totalWidth * rightMargin / 2);
                Y2Label.y = (int)(totalHeight * (topMargin + legendMargin));
                Y2Label.height = (int)(totalHeight * (1 - (topMargin + bottomMargin + legendMargin)));
                Y2Label.width = (int)(totalWidth * rightMargin / 2);
            }

            // The legend spans the plot width in the band under the title, or in the top band when
            // the X scale is on top.
            if (legend != null)
            {
                legend.x = (int)(totalWidth * leftMargin);
                legend.width = (int)(totalWidth * (1 - (leftMargin + rightMargin)));
                legend.y = (int)(height * topMargin);
                if (XAxis != null && XAxis.xscaleOnTop) legend.y = 0;
                legend.height = (int)(height * legendMargin);
            }
            // The 3D step must run before the 2D copy so added plotters get the depth-adjusted
            // rectangle.
            computeRegions_3D();
            computeRegions_2D();
        }

        /// <summary>
        /// Stacks the title, the plot, the X axis band and a legend band of legendMargin at the
        /// bottom. For 300x300 with defaults, the plot height is (int)(300*0.55)=165 at y=37, and
        /// the legend starts at (int)(300*0.8)=240 with height 60.
        /// </summary>
        private void computePlotter_LEGEND_BOTTOM()
        {
            int totalHeight = height;
            int totalWidth = width;
            if (virtualWidth < totalWidth) virtualWidth = totalWidth;
            if (virtualHeight < totalHeight) virtualHeight = totalHeight;

            Plotters[0].realPlotterWidth = (int)(totalWidth * (1 - (leftMargin + rightMargin)));
            Plotters[0].realPlotterHeight = (int)(totalHeight * (1 - (topMargin + bottomMargin + legendMargin)));


            Plotters[0].x = (int)(totalWidth * leftMargin);
            Plotters[0].y = (int)(totalHeight * topMargin);
            Plotters[0].width = virtualWidth - (totalWidth - Plotters[0].realPlotterWidth); //plotWidth +depth
            Plotters[0].height = virtualHeight - (totalHeight - Plotters[0].realPlotterHeight); //plotHeight+depth


            title.x = 0;
            title.y = 0;
            // With the X scale on top, the title moves to just above the bottom margin and legend
            // bands.
            if (XAxis != null && XAxis.xscaleOnTop) title.y = virtualHeight - (int)(totalHeight * (bottomMargin + legendMargin));
            title.height = (int)(totalHeight * topMargin);
            title.width = totalWidth;

            if (XAxis != null)
            {
                XAxis.x = (int)(totalWidth * leftMargin);
                // The X axis sits above both the bottom margin and the legend band, measured from
                // the bottom of the virtual area.
                XAxis.y = virtualHeight - (int)(totalHeight * (bottomMargin + legendMargin));
                XAxis.u = (int)(totalHeight * (1 - bottomMargin - legendMargin));
                XAxis.height = (int)(totalHeight * bottomMargin / 2);
                XAxis.z = (int)(totalWidth * (1 - (leftMargin + rightMargin)));
                XAxis.width = virtualWidth - (totalWidth - XAxis.z);
            }
            if (YAxis != null)
            {
                YAxis.x = (int)(totalWidth * leftMargin / 2);
                YAxis.u = YAxis.x;
                YAxis.y = (int)(totalHeight * topMargin);
                YAxis.z = (int)(totalHeight * (1 - (topMargin + bottomMargin + legendMargin)));
                YAxis.width = (int)(totalWidth * leftMargin / 2);
                YAxis.height = virtualHeight - (totalHeight - YAxis.z);
            }

            if (XLabel != null)
            {
                XLabel.x = (int)(totalWidth * leftMargin);
                XLabel.y = (int)(totalHeight * (1 - bottomMargin / 2 - legendMargin));
                if (XAxis != null && XAxis.xscaleOnTop) XLabel.y = 0;
                XLabel.height = (int)(totalHeight * bottomMargin / 2);
                XLabel.width = (int)(totalWidth * (1 - (leftMargin + rightMargin)));
            }
            if (YLabel != null)
            {
                YLabel.x = 0;
                YLabel.y = (int)(totalHeight * topMargin);
                YLabel.height = (int)(totalHeight * (1 - (topMargin + bottomMargin + legendMargin)));
                YLabel.width = (int)(totalWidth * leftMargin / 2);
            }
            if (Y2Axis != null) Plotters[0].width = (int)(Plotters[0].width - totalWidth * secondYAxisMargin / 2);
            if (Y2Label != null) Plotters[0].width = (int)(Plotters[0].width - totalWidth * secondYAxisMargin / 2);
            if (Y2Axis != null)
            {
                Y2Axis.x = Plotters[0].x + Plotters[0].width;
                Y2Axis.u = Plotters[0].x + Plotters[0].realPlotterWidth;
                Y2Axis.y = (int)(totalHeight * topMargin);
                Y2Axis.z = (int)(totalHeight * (1 - (topMargin + bottomMargin + legendMargin)));
                Y2Axis.width = (int)(totalWidth * rightMargin / 2);
                Y2Axis.height = virtualHeight - (totalHeight - Y2Axis.z);
            }
            if (Y2Label != null)
            {
                Y2Label.x = Plotters[0].x + Plotters[0].realPlotterWidth + (int)(totalWidth * rightMargin / 2);
                Y2Label.y = (int)(totalHeight * topMargin);
                Y2Label.height = (int)(totalHeight * (1 - (topMargin + bottomMargin + legendMargin)));
                Y2Label.width = (int)(totalWidth * rightMargin / 2);
            }

            if (legend != null)
            {
                legend.x = (int)(totalWidth * leftMargin);
                legend.width = (int)(totalWidth * (1 - (leftMargin + rightMargin)));
                legend.y = (int)(totalHeight * (1 - legendMargin));
                legend.height = (int)(totalHeight * legendMargin);
            }
            computeRegions_3D();
            computeRegions_2D();
        }

        /// <summary>
        /// Forgets the captured virtual size, so the next autoSize paint keeps the current
        /// virtualWidth and virtualHeight instead of restoring the earlier one.
        /// </summary>
        internal void xyScroll()
        {
            oldVW = -1;
            oldVH = -1;
        }

        /// <summary>
        /// Puts the legend in a column of legendMargin on the right, with the plot between
        /// leftMargin and that column. rightMargin is subtracted only when a Y2 axis exists: for
        /// 300 pixels the plot width is (int)(300*0.675)=202 without it and (int)(300*0.55)=165
        /// with it, and the height is 225.
        /// </summary>
        private void computePlotter_LEGEND_RIGHT()
        {
            int totalHeight = height;
            int totalWidth = width;
            if (virtualWidth < totalWidth) virtualWidth = totalWidth;
            if (virtualHeight < totalHeight) virtualHeight = totalHeight;

            Plotters[0].realPlotterWidth = (int)(totalWidth * (1 - (legendMargin + leftMargin))); //plotter.witdh
            if (Y2Axis != null) Plotters[0].realPlotterWidth = (int)(totalWidth * (1 - (legendMargin + rightMargin + leftMargin)));
            Plotters[0].realPlotterHeight = (int)(totalHeight * (1 - (topMargin + bottomMargin))); //plotter.height 

            Plotters[0].x = (int)(totalWidth * leftMargin);
            Plotters[0].y = (int)(totalHeight * topMargin);
            Plotters[0].width = virtualWidth - (totalWidth - Plotters[0].realPlotterWidth); //plotWidth +depth
            Plotters[0].height = virtualHeight - (totalHeight - Plotters[0].realPlotterHeight); //plotHeight+depth


            title.x = 0;
            title.y = 0;
            if (XAxis != null && XAxis.xscaleOnTop) title.y = virtualHeight - (int)(totalHeight * (bottomMargin));
            title.height = (int)(totalHeight * topMargin);
            title.width = totalWidth;

            if (XAxis != null)
            {
                XAxis.x = (int)(totalWidth * leftMargin);
                XAxis.y = virtualHeight - (int)(totalHeight * (bottomMargin));
                XAxis.u = (int)(totalHeight * (1 - bottomMargin));
                XAxis.height = (int)(totalHeight * bottomMargin / 2);
                // Tying the X axis to realPlotterWidth makes it shrink with the plot when a Y2
                // axis is present.
                XAxis.z = Plotters[0].realPlotterWidth;
                XAxis.width = virtualWidth - (totalWidth - XAxis.z);
            }
            if (YAxis != null)
            {
                YAxis.x = (int)(totalWidth * leftMargin / 2);
                YAxis.u = YAxis.x;
                YAxis.y = (int)(totalHeight * topMargin);
                YAxis.z = (int)(totalHeight * (1 - (topMargin + bottomMargin)));
                YAxis.width = (int)(totalWidth * leftMargin / 2);
                YAxis.height = virtualHeight - (totalHeight - YAxis.z);
            }

            if (XLabel != null)
            {
                XLabel.x = (int)(totalWidth * leftMargin);
                XLabel.y = (int)(totalHeight * (1 - bottomMargin / 2));
                if (XAxis != null && XAxis.xscaleOnTop) XLabel.y = 0;
                XLabel.height = (int)(totalHeight * bottomMargin / 2);
                XLabel.width = (int)(totalWidth * (1 - (legendMargin + leftMargin)));
            }
            if (YLabel != null)
            {
                YLabel.x = 0;
                YLabel.y = (int)(totalHeight * topMargin);
                YLabel.height = (int)(totalHeight * (1 - (topMargin + bottomMargin)));
                YLabel.width = (int)(totalWidth * leftMargin / 2);
            }
            if (Y2Axis != null) Plotters[0].width = (int)(Plotters[0].width - totalWidth * secondYAxisMargin / 2);
            if (Y2Label != null) Plotters[0].width = (int)(Plotters[0].width - totalWidth * secondYAxisMargin / 2);
            if (Y2Axis != null)
            {
                Y2Axis.x = Plotters[0].x + Plotters[0].width;
                Y2Axis.u = Plotters[0].x + Plotters[0].realPlotterWidth;
                Y2Axis.y = (int)(totalHeight * topMargin);
                Y2Axis.z = (int)(totalHeight * (1 - (topMargin + bottomMargin)));
                Y2Axis.width = (int)(totalWidth * rightMargin / 2);
                Y2Axis.height = virtualHeight - (totalHeight - Y2Axis.z);
            }
            if (Y2Label != null)
            {
                Y2Label.x = Plotters[0].x + Plotters[0].realPlotterWidth + (int)(totalWidth * rightMargin / 2);
                Y2Label.y = (int)(totalHeight * topMargin);
                Y2Label.height = (int)(totalHeight * (1 - (topMargin + bottomMargin)));
                Y2Label.width = (int)(totalWidth * rightMargin / 2);
            }

            // For a 300x300 chart the legend column starts at x=240 and is 60 wide; its height is
            // always half the chart height, whatever the margins.
            if (legend != null)
            {
                legend.x = (int)(totalWidth * (1 - legendMargin));
                legend.width = (int)(totalWidth * legendMargin);
                legend.y = (int)(totalHeight * topMargin);
                legend.height = (int)(totalHeight * (0.5));
            }
            computeRegions_3D();
            computeRegions_2D();
        }

        /// <summary>
        /// Only BarPlotter3D and LinePlotter3D get a default depth of 20, and only when depth is 0;
        /// any nonzero depth is applied whatever the plotter type. With depth 20, the plotter y
        /// moves from 37 to 57 and its width shrinks by 20. The values are not cumulative, because
        /// each layout routine reassigns them first.
        /// </summary>
        private void computeRegions_3D()
        {
            bool tridimensionalPlotter = false;
            if (Plotters[0] is BarPlotter3D) tridimensionalPlotter = true;
            if (Plotters[0] is LinePlotter3D) tridimensionalPlotter = true;
            if (tridimensionalPlotter && Plotters[0].depth == 0) Plotters[0].depth = 20;
            Plotters[0].width = Plotters[0].width - Plotters[0].depth;
            Plotters[0].height = Plotters[0].height - Plotters[0].depth;
            Plotters[0].y = Plotters[0].y + Plotters[0].depth;

            // The Y2 axis keeps its top while the Y axis moves down by depth; paint matches this
            // by starting the Y2 scale depth pixels above the plotter.
            if (Y2Axis != null)
            {
                Y2Axis.z = Y2Axis.z - Plotters[0].depth;
                Y2Axis.height = Y2Axis.height - Plotters[0].depth;
            }
            if (YAxis != null)
            {
                YAxis.z = YAxis.z - Plotters[0].depth;
                YAxis.y = YAxis.y + Plotters[0].depth;
                YAxis.height = YAxis.height - Plotters[0].depth;
            }
            if (XAxis != null)
            {
                XAxis.z = XAxis.z - Plotters[0].depth;
                XAxis.width = XAxis.width - Plotters[0].depth;
            }
        }

        /// <summary>
        /// Makes a w x h bitmap to replace old, then disposes old. If the bitmap cannot be made,
        /// old is left as it was.
        /// </summary>
        private static Image newBitmap(Image old, int w, int h)
        {
            Image b = new Bitmap(w, h);
            if (old != null) old.Dispose();
            return b;
        }

        /// <summary>
        /// Tiles backImage across the whole virtual area from the origin, column by column; a
        /// 100x50 image on a 300x300 area is drawn 3x6=18 times.
        /// </summary>
        private void drawPattern(Graphics g)
        {
            int tileWidth = backImage.Width;
            int tileHeight = backImage.Height;
            if (tileWidth == -1 || tileHeight == -1) return;
            for (int i = 0; i < virtualWidth; i += tileWidth)
            {
                for (int j = 0; j < virtualHeight; j += tileHeight)
                {
                    g.DrawImage(backImage, i, j);
                }
            }
        }


        /** Paints the chart.
			@param g the Graphics context in which to paint.
		*/
        public void paint(Graphics pg)
        {
            // The render settings are applied here and again on each Graphics made from a bitmap,
            // since a Graphics from Graphics.FromImage starts with its own defaults.
            pg.SmoothingMode = graphicsSmoothingMode;
            pg.TextRenderingHint = graphicsTextMode;
            Font fontMessage = new Font("Arial", 12);
            // With no first plotter, only this message is drawn and no state changes.
            if (Plotters[0] == null || plotterCount <= 0)
                pg.DrawString("Error: No plotters/series have been defined", fontMessage, Brushes.Red, 30, 30);
            else
            {
                // A plotter whose getNeedsAxis is above 0 needs XAxis, and one above 1 also needs
                // YAxis. When several plotters are present, each must report itself combinable.
                // The first failure draws its message and returns before any size, buffer or
                // layout state is touched.
                for (int i = 0; i < plotterCount; i++)
                {
                    if (Plotters[i].getNeedsAxis() > 0 && XAxis == null)
                    {
                        pg.DrawString("Error: No X axis have been defined", fontMessage, Brushes.Red, 30, 30);
                        fontMessage.Dispose();
                        return;
                    }
                    if (Plotters[i].getNeedsAxis() > 1 && YAxis == null)
                    {
                        pg.DrawString("Error: No Y axis have been defined", fontMessage, Brushes.Red, 30, 30);
                        fontMessage.Dispose();
                        return;
                    }
                    if (plotterCount > 1 && !Plotters[i].getCombinable())
                    {
                        pg.DrawString("Error: These plotters cannot be combined", fontMessage, Brushes.Red, 30, 30);
                        fontMessage.Dispose();
                        return;
                    }
                }

                // All three start as the caller's surface. g receives the background fill, graph
                // the plot background, axes and series, and grOff the title, legend, labels,
                // border, listener output and axis tops. The bitmap steps below redirect them.
                Graphics graph = pg;
                Graphics g = pg;
                Graphics grOff = pg;

                // A resize forces a full repaint because the cached bitmaps have the old size.
                if (oldw != width || oldh != height)
                {
                    repaintAll = true;
                    oldw = width;
                    oldh = height;
                }
                if (oldVH == -1) oldVH = virtualHeight;
                if (oldVW == -1) oldVW = virtualWidth;

                // Without scrolling every paint is a full one; cached layers are reused only with
                // withScroll on and repaintAlways off.
                if (!withScroll)
                    repaintAlways = true;

                if (repaintAlways)
                    repaintAll = true;
                // With autoSize off, no layout is computed here, so the positions stay as last
                // set.
                if (autoSize)
                {
                    virtualHeight = oldVH;
                    virtualWidth = oldVW;
                    computePlotter();
                }

                try
                {
                    // A new visible-size bitmap is made on each full repaint and the old one is
                    // disposed. A failure here, such as an invalid size, is written to the console
                    // and img keeps its previous value; while img is null, drawing goes straight to
                    // the target.
                    if (doubleBuffering)
                        if (repaintAll || img == null) img = newBitmap(img, width, height);
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.Message);
                }

                // img is used whenever it exists, even if doubleBuffering has since been turned
                // off.
                if (img != null)
                {
                    grOff = Graphics.FromImage(img);
                    grOff.SmoothingMode = graphicsSmoothingMode;
                    grOff.TextRenderingHint = graphicsTextMode;
                    graph = grOff;
                    g = grOff;
                }

                // The scroll bitmaps have the virtual size and are rebuilt only on full repaints;
                // otherwise the earlier ones are drawn over again.
                if (withScroll)
                {
                    if (repaintAll || img2 == null) img2 = newBitmap(img2, virtualWidth, virtualHeight);
                    graph = Graphics.FromImage(img2);
                    graph.SmoothingMode = graphicsSmoothingMode;
                    graph.TextRenderingHint = graphicsTextMode;

                    if (repaintAll || img3 == null) img3 = newBitmap(img3, virtualWidth, virtualHeight);
                    g = Graphics.FromImage(img3);
                    g.SmoothingMode = graphicsSmoothingMode;
                    g.TextRenderingHint = graphicsTextMode;

                }
                if (repaintAll)
                {
                    if (back != null) back.draw(g, 0, 0, virtualWidth, virtualHeight);
                    if (backImage != null) drawPattern(g);
                }
                // The background is stored in img3, copied into img2 on full repaints, and its
                // visible window is cut out at the scroll offset. With offsetX 100 and width 300,
                // source columns 100 to 399 are shown.
                if (withScroll)
                    if (backImage != null || back != null)
                    {
                        if (repaintAll) graph.DrawImage(img3, 0, 0, virtualWidth, virtualHeight);
                        grOff.DrawImage(img3, new Rectangle(0, 0, width, height), new Rectangle(offsetX, offsetY, width, height), GraphicsUnit.Pixel);
                    }
                // The scale's pixel range is taken from the laid-out plotter on each paint. With
                // x=37 and width 165, screenMax is 202 and de is (int)(202*0.9375)=189, or 202
                // with fullXAxis.
                if (Plotters[0].XScale != null)
                {
                    Plotters[0].XScale.screenMax = Plotters[0].x + Plotters[0].width;
                    Plotters[0].XScale.de = (int)(Plotters[0].XScale.screenMax * (1 - this.axisMargin));
                    if (fullXAxis) Plotters[0].XScale.de = Plotters[0].XScale.screenMax;
                    Plotters[0].XScale.screenMin = Plotters[0].x;
                }
                if (Plotters[0].YScale != null)
                {
                    Plotters[0].YScale.screenMax = Plotters[0].y + Plotters[0].height;
                    Plotters[0].YScale.de = (int)(Plotters[0].YScale.screenMax * (1 - this.axisMargin));
                    Plotters[0].YScale.screenMin = Plotters[0].y;
                }
                if (Plotters[0].Y2Scale != null)
                {
                    // The Y2 range is shifted up by depth against the Y range, which matches the
                    // Y2 axis keeping its unshifted top in computeRegions_3D.
                    Plotters[0].Y2Scale.screenMax = Plotters[0].y + Plotters[0].height - Plotters[0].depth;
                    Plotters[0].Y2Scale.de = (int)(Plotters[0].Y2Scale.screenMax * (1 - this.axisMargin));
                    Plotters[0].Y2Scale.screenMin = Plotters[0].y - Plotters[0].depth;
                }

                if (repaintAll)
                {
                    // The plot background covers the axes' virtual lengths when axes exist, so the
                    // whole scrollable area is filled.
                    int tplWidth = Plotters[0].width, tplHeight = Plotters[0].height;
                    if (XAxis != null) tplWidth = XAxis.width;
                    if (YAxis != null) tplHeight = YAxis.height;
                    Plotters[0].plotBackground(graph, tplWidth, tplHeight, offsetX, offsetY);
                }

                title.draw(grOff);

                if (repaintAll)
                {
                    // Offsets are passed to the axes before they draw into graph, and set again
                    // before drawTop further down.
                    if (XAxis != null) XAxis.offsetAxis = offsetX;
                    if (YAxis != null) YAxis.offsetAxis = offsetY;
                    if (Y2Axis != null) Y2Axis.offsetAxis = offsetY;
                    if (XAxis != null) XAxis.draw(graph, YAxis);
                    if (YAxis != null) YAxis.draw(graph, XAxis);
                    if (Y2Axis != null) Y2Axis.draw(graph, XAxis);
                }

                // A default Legend is created whenever none is set, so a legend is drawn on every
                // paint.
                if (mouseClicked() != 1 && legend == null) legend = new Legend();
                if (legend != null) legend.draw(grOff);

                if (XLabel != null) XLabel.draw(grOff);
                if (YLabel != null) YLabel.draw(grOff);
                if (Y2Label != null) Y2Label.draw(grOff);

                if (repaintAll)
                {
                    for (int i = 0; i < plotterCount; i++)
                        Plotters[i].plot(graph);
                }

                if (border != null) border.draw(grOff, 0, 0, width - 1, height - 1);
                // Copies the visible plot window from the virtual image: from x to
                // x+realPlotterWidth, and realPlotterHeight tall starting depth above y. With
                // x=37, width 165 and height 225, a 165x225 block whose source is moved by offsetX
                // and offsetY.
                if (img2 != null)
                {
                    int lEx = Plotters[0].x;
                    int rEx = Plotters[0].x + Plotters[0].realPlotterWidth;
                    int uEx = Plotters[0].y - Plotters[0].depth;
                    int dEx = Plotters[0].y - Plotters[0].depth + Plotters[0].realPlotterHeight;

                    grOff.DrawImage(img2, new Rectangle(lEx, uEx, rEx - lEx, dEx - uEx),
                                     new Rectangle(lEx + offsetX, uEx + offsetY, rEx - lEx, dEx - uEx),
                                     GraphicsUnit.Pixel);
                }

                // The listener draws after the series and before the axis tops, so its output can
                // cover the plot but not the axis tops.
                if (chtListener != null) chtListener.paintUserExit(this, grOff);

                if (XAxis != null)
                {
                    XAxis.offsetAxis = offsetX;
                    XAxis.drawTop(grOff, YAxis);
                }
                if (YAxis != null)
                {
                    YAxis.offsetAxis = offsetY;
                    YAxis.drawTop(grOff, XAxis);
                }
                if (Y2Axis != null)
                {
                    Y2Axis.offsetAxis = offsetY;
                    Y2Axis.drawTop(grOff, XAxis);
                }
                // With a buffer, nothing reaches the caller's Graphics until this copy.
                if (img != null) pg.DrawImage(img, 0, 0, width, height);
                // The Graphics made from the bitmaps are released; the caller's stays open.
                if (g != graph) g.Dispose();
                if (graph != grOff) graph.Dispose();
                if (grOff != pg) grOff.Dispose();

                // Cleared so that, with scrolling and repaintAlways off, the next paint only
                // recomposes the cached layers at the new offsets.
                repaintAll = false;
            }

            fontMessage.Dispose();
        }

        /** Adds a serie at the end of serie collection.
			@param s  DataSerie to add.
		*/
        public void addSerie(DataSerie s)
        {

            // Series always go to the first plotter.
            Plotters[0].addSerie(s);
        }

        /** Saves the current chart to a file.
			@param filename the file name of the image in which to save the chart.
			@param format must be JPEG, GIF or PNG.
		*/
        public bool saveToFile(string filename, String fformat)
        {
            // Paints into a new bitmap of the visible size, then saves it. The format is compared
            // exactly and case-sensitively against three names; any other string writes no file,
            // and the method returns true unless Save throws.
            using (Bitmap img = new Bitmap(width, height))
            using (Graphics grOff = Graphics.FromImage(img))
            {
                paint(grOff);


                if (fformat == "JPEG") img.Save(filename, ImageFormat.Jpeg);
                if (fformat == "GIF") img.Save(filename, ImageFormat.Gif);
                if (fformat == "PNG") img.Save(filename, ImageFormat.Png);
                return true;
            }

        }

        /** method registered to be used when the mouse is moved over the chart.*/
        public void mouseMoved(int x, int y)
        {
            // The values and selectedSerie are cleared first, so a point outside the plot area
            // leaves them at 0 and empty.
            if (Plotters[0] == null) return;
            currentX = x;
            currentY = y;
            currentValueX = 0;
            currentValueY = 0;
            currentValueY2 = 0;
            selectedSerie = "";
            // The hit rectangle is the visible plot area: with x=37, y=37, width 165 and height
            // 225, points from (37,37) to (202,262) count. Outside it, the stored mouse position
            // becomes 0,0.
            if (currentX < Plotters[0].x || currentY < Plotters[0].y ||
            currentX > Plotters[0].realPlotterWidth + Plotters[0].x ||
            currentY > Plotters[0].realPlotterHeight + Plotters[0].y)
            {
                currentX = 0;
                currentY = 0;
            }
            else
            {
                // The scroll offset is added so the scale converts a position in the virtual area,
                // not the visible window.
                if (XAxis != null) currentValueX = XAxis.scale.getValue(currentX + offsetX);
                if (YAxis != null)
                {
                    currentValueY = YAxis.scale.getValue(currentY + offsetY);
                    // The Y2 value is computed only when a Y axis also exists.
                    if (Y2Axis != null)
                        currentValueY2 = Y2Axis.scale.getValue(currentY + offsetY);
                }

                if (activateSelection)
                {
                    // Scans the slots until the first empty one, which ends the method. Every hot
                    // polygon of every series is tested, so the last hit in that order wins. When
                    // nothing is hit, selectedSerie stays empty but selectedSeriePoint keeps its
                    // earlier value.
                    for (int i = 0; i < Plotters.GetLength(0); i++)
                    {
                        if (Plotters[i] == null) return;

                        int j;
                        Vector series = Plotters[i].Series;
                        for (j = 0; j < series.size(); j++)
                        {
                            DataSerie ds = (DataSerie)series.elementAt(j);
                            // The index of the matching hot area is what gets stored as the
                            // selected point.
                            for (int k = 0; k < ds.hotAreas.size(); k++)
                                if (((Polygon)ds.hotAreas.elementAt(k)).contains(currentX + offsetX, currentY + offsetY))
                                {
                                    selectedSerie = ds.name;
                                    selectedSeriePoint = k;
                                }

                        }
                    }
                }

            }
        }
    }
}
