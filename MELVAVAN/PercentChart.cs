/*
 * Draws a bar chart of fractional values into a bitmap that fills the control, where 1.0 is shown
 * as 100%. The public fields set the chart's data and look, and the Paint handler redraws from
 * them whenever ChartData is set. DrawBarChart works in order: it picks a scale, sizes or reuses
 * the bitmap, then draws the frame, the grid and scale, each bar with its value, and the legend
 * entries.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace MELVAVAN {
  public class PercentChart : System.Windows.Forms.UserControl {
    private System.Windows.Forms.PictureBox picture;

    /// <summary>
    /// Only None hides the two vertical edge lines; Numbered keeps them but leaves out the
    /// horizontal grid lines.
    /// </summary>
    public enum enumLineStyle {
      None,
      Horizontal,
      Numbered,
      Both
    }

    public bool ChartShowValues;
    public bool ChartBarOutline;
    public bool ChartOutline;
    public bool ChartLegend;
    public bool ChartUseColors;
    public enumLineStyle ChartLineStyle;
    public int ChartBarWidth;

    /// <summary>
    /// Each value is a fraction, so 0.3 becomes a 30% bar, and the array length sets the chart's
    /// width.
    /// </summary>
    public float[] ChartData;
    public string[] ChartLabels;
    /// <summary>
    /// Bar i takes ChartColors[i % 8] when ChartUseColors is set; otherwise every bar uses the
    /// first entry.
    /// </summary>
    public Color[] ChartColors = {Color.DarkBlue, Color.DarkRed, Color.DarkGreen, 
                                 Color.DarkViolet, Color.DarkSlateGray, Color.DarkSalmon, 
                                 Color.DarkKhaki, Color.DarkOrange};

		private System.ComponentModel.Container components = null;

		public PercentChart() {
			InitializeComponent();
      ChartShowValues = true;
      ChartBarOutline = true;
      ChartLegend = true;
      ChartUseColors = true;
      ChartOutline = true;
      ChartLineStyle = enumLineStyle.Both;
      ChartBarWidth = 10;
      // While ChartData is null the Paint handler draws nothing.
      ChartData = null;
      ChartLabels = null;
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
      this.picture = new System.Windows.Forms.PictureBox();
      this.SuspendLayout();
      // 
      // picture
      // 
      this.picture.Dock = System.Windows.Forms.DockStyle.Fill;
      this.picture.Location = new System.Drawing.Point(0, 0);
      this.picture.Name = "picture";
      this.picture.Size = new System.Drawing.Size(312, 312);
      this.picture.TabIndex = 0;
      this.picture.TabStop = false;
      this.Controls.Add(this.picture);
      this.Name = "PercentChart";
      this.Size = new System.Drawing.Size(312, 312);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.UserControl_Paint);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Subtracts d from each channel and clamps at 0, so DarkBlue (0,0,139) with d=50 gives
    /// (0,0,89). The result is always opaque.
    /// </summary>
    private Color getDarkColor(Color c, byte d) {
      int r = 0;
      int g = 0;
      int b = 0;
      
      if(c.R > d)
        r = c.R - d;
      else
        r = 0;
      
      if(c.G > d)
        g = c.G - d;
      else
        g = 0;

      if(c.B > d)
        b = c.B - d;
      else
        b = 0;

      return Color.FromArgb(r, g, b);
    }

    /// <summary>
    /// Adds d to each channel and clamps at 255, so DarkBlue with d=50 gives (50,50,189).
    /// </summary>
    private Color getLightColor(Color c, byte d) {
      int r = 0;
      int g = 0;
      int b = 0;
      
      if(c.R+d <= 255)
        r = c.R+d;
      else
        r = 255;
      
      if(c.G+d <= 255)
        g = c.G+d;
      else
        g = 255;

      if(c.B+d <= 255)
        b = c.B+d;
      else
        b = 255;

      return Color.FromArgb(r, g, b);
    }

    private void DrawBarChart() {
      int max = 0;
      int step = 0;
      for(int i=0; i<ChartData.Length; i++) if(100 * ChartData[i] > max) max = (int)(100 * ChartData[i]);

      // The axis top snaps to 25, 50 or 100 percent. A largest value of 0.3 gives 30, which
      // selects max=50 with step=10.
      if(max > 50) {
        max = 100;
        step = 20;
      } else if(max > 25) {
        max = 50;
        step = 10;
      } else {
        max = 25;
        step = 5;
      }
 
      int marginTop = 5;
      int marginLeft = 15;
      int yttersta = picture.Height;
      // Each bar takes two bar widths, a bar and a gap, plus two more slots of padding. With
      // ChartBarWidth=10 and 3 bars the width is 15+5*20=115.
      int innersta = marginLeft + (ChartData.Length + 2) * 2 * ChartBarWidth;

      // Skalfaktor som behövs för att stapelchartvärdet skall få plats kontrollen
      double scaleFactor = (double)(yttersta - 2*marginTop) / max;
      
      // The bitmap is reused while its size still fits the control height, the bar count and
      // the legend setting; otherwise it is made anew.
      if(picture.Image == null || picture.Image.Height != yttersta || picture.Image.Width != (ChartLegend ? innersta + 100 : innersta)) {
        if(picture.Image != null) picture.Image.Dispose();
        // An extra 100 pixels to the right of the chart holds the legend.
        if(ChartLegend)
          picture.Image = new Bitmap(innersta + 100, yttersta);
        else
          picture.Image = new Bitmap(innersta, yttersta);
      }
      Bitmap bmp = (Bitmap)picture.Image;

      // Använda Graphics för att rita på den tomma bitmappen
      Graphics g = Graphics.FromImage(bmp);
      g.Clear(this.BackColor);

      // Ange grafikegenskaper
      g.SmoothingMode = SmoothingMode.AntiAlias;
      g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

      // Rita en ram runt kontrollen
      Pen blackPen = new Pen(getDarkColor(this.BackColor, 50));
      if(ChartOutline) {
        Rectangle r = new Rectangle(0, 0, innersta-2, yttersta-2);
        g.DrawRectangle(blackPen, r);
      }

      // Rita sedan linjerna i bakgrunden
      if(ChartLineStyle != enumLineStyle.None) {
        Pen gainsboroPen = new Pen(Color.Gainsboro);
        g.DrawLine(gainsboroPen, new Point(marginLeft, yttersta-marginTop), 
                    new Point(marginLeft, marginTop));
        g.DrawLine(gainsboroPen, new Point(innersta-marginLeft, yttersta-marginTop), 
                                 new Point(innersta-marginLeft, marginTop));
        // The numbers sit at x=0 and 7 pixels higher than their line, so each label lines up with
        // its grid line.
        for(int i=0; i<=max; i+=step) {
          if(ChartLineStyle == enumLineStyle.Horizontal || ChartLineStyle == enumLineStyle.Both)
            g.DrawLine(gainsboroPen, new Point(marginLeft, yttersta-((int)(scaleFactor*i)+marginTop)), 
                                     new Point(innersta-marginLeft, yttersta-((int)(scaleFactor*i)+marginTop)));
          if(ChartLineStyle == enumLineStyle.Numbered || ChartLineStyle == enumLineStyle.Both)
            g.DrawString(i.ToString(), 
                         new Font(this.Font.Name, 7), 
                         System.Drawing.Brushes.Black, 
                         new PointF(0, yttersta-((int)(scaleFactor*i)+marginTop+7)));
          }
        gainsboroPen.Dispose();
      }

      // Teckensnittsfärg 
      SolidBrush textBrush = new SolidBrush(this.ForeColor);
      for(int i=0; i<ChartData.Length; i++) {
        // Bar i starts one bar width past the left margin plus i*2*ChartBarWidth, so i=0 starts at
        // x=25 and i=1 at x=45. A value of 0.3 with scale 6.04 gives a height of 181 and a top at
        // 312-186=126.
        Rectangle rect = new Rectangle(marginLeft + ChartBarWidth + i * 2 * ChartBarWidth,
                                       yttersta - ((int)(scaleFactor * 100 * ChartData[i]) + marginTop),
                                       ChartBarWidth,
                                       (int)(scaleFactor * 100 * ChartData[i]));

        Color barColor;
        if(ChartUseColors)
          barColor = ChartColors[i%ChartColors.Length];
        else
          barColor = ChartColors[0];
        // Bars at zero or below get no gradient fill. Their outline and value label are still
        // drawn.
        if(ChartData[i] > 0 ) {
          Brush bgBrush = new LinearGradientBrush(rect, getLightColor(barColor, 50), getDarkColor(barColor, 50), LinearGradientMode.ForwardDiagonal);  
          g.FillRectangle(bgBrush, rect);
          bgBrush.Dispose();
        }

        if(ChartShowValues)
          g.DrawString((ChartData[i] / 1).ToString("0%"), 
                     new Font(this.Font.Name, 6), 
                     textBrush, 
                     new PointF(marginLeft + ChartBarWidth + i * 2 * ChartBarWidth,
                                yttersta - ((int)(scaleFactor * 100 * ChartData[i]) + marginTop + 8)));

        if(ChartBarOutline) {
          Rectangle r = new Rectangle(marginLeft + ChartBarWidth + i * 2 * ChartBarWidth,
                                       yttersta - ((int)(scaleFactor * 100 * ChartData[i]) + marginTop),
                                       ChartBarWidth,
                                       (int)(scaleFactor * 100 * ChartData[i]));
          g.DrawRectangle(blackPen, r);
        }

        if(ChartLegend) {
          // Legend entries stack upward from the bottom, 15 pixels apart, and each label starts 12
          // pixels right of its 10-pixel swatch.
          PointF point = new PointF(innersta + 10, yttersta - 10 - marginTop - i*15);
          PointF textPoint = new PointF(point.X + 12, point.Y);
          
          rect = new Rectangle((int)point.X, (int)point.Y, 10, 10);
          Brush bgBrush = new LinearGradientBrush(rect, getLightColor(barColor, 55), getDarkColor(barColor, 55), LinearGradientMode.ForwardDiagonal);  
          g.FillRectangle(bgBrush, rect);
          bgBrush.Dispose();
          if(ChartLabels != null)
            g.DrawString(ChartLabels[i], new Font(this.Font.Name, 7), System.Drawing.Brushes.Black, textPoint);
          Rectangle r = new Rectangle((int)point.X, (int)point.Y, 10, 10);
          g.DrawRectangle(new Pen(this.ForeColor), r);
        }
      }
      textBrush.Dispose();
      blackPen.Dispose();
      g.Dispose();
    }

    private void UserControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
      // When ChartData is null the bitmap drawn last stays on screen.
      if(ChartData != null)
        DrawBarChart();
    }
  }
}
