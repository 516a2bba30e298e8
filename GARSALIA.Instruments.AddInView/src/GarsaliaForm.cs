/*
 * Dark-themed MetroFramework form base that sets up its own style manager on first load and paints
 * its own chrome. OnLoad creates the style manager and extender, picks the dark theme and purple
 * accent, and restyles radio buttons already on the form. OnPaint then uses that style for a top
 * accent band, an optional border, the title and a dotted size grip. BackColor is pinned to one
 * fixed grey.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using MetroFramework;
using MetroFramework.Components;
using MetroFramework.Controls;
using MetroFramework.Drawing;
using MetroFramework.Forms;
using MetroFramework.Native;

namespace GARSALIA.Instruments.AddInView
{
    public class GarsaliaForm : MetroForm
    {
        /// <summary>
        /// Extender bound to the same style manager as the form; it is created only in OnLoad, so
        /// it stays null when a style manager was supplied beforehand.
        /// </summary>
        protected MetroStyleExtender _styleExtender;
        protected override void OnLoad(EventArgs e)
        {
            // A style manager set before load means the caller already chose the styling, so every
            // default below is skipped.
            if (this.StyleManager != null)
            {
                base.OnLoad(e);
                return;
            }
            this.StyleManager = new MetroStyleManager() { Owner = this };
            this._styleExtender = new MetroStyleExtender();
            this._styleExtender.StyleManager = this.StyleManager;
            this.StyleManager.Theme = MetroThemeStyle.Dark;
            this.StyleManager.Style = MetroColorStyle.Purple;
            this.BorderStyle = MetroFormBorderStyle.None;
            this.ShadowType = MetroFormShadowType.DropShadow;
            // Only radio buttons that are direct children at load time are restyled; ones inside
            // panels or added later keep their own look. Their back colour is copied from the form
            // so they blend with the fixed grey.
            foreach (MetroRadioButton r in this.Controls.OfType<MetroRadioButton>())
            {
                r.Style = MetroColorStyle.Orange;
                r.UseCustomBackColor = true;
                r.BackColor = this.BackColor;
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Only the getter is overridden, so reads return opaque grey (42,42,42) whatever is
        /// assigned; painting and the radio buttons rely on this value.
        /// </summary>
        public override Color BackColor
        {
            get { return Color.FromArgb(255, 42, 42, 42); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color backgroundColor = this.BackColor;
            Color colorTitle = MetroPaint.ForeColor.Title(this.Theme);
            e.Graphics.Clear(backgroundColor);
            using (SolidBrush solidBrush = MetroPaint.GetStyleBrush(this.Style))
            {
                // Accent band: full form width, 5 pixels high, filled with the style colour.
                Rectangle rect = new Rectangle(0,0,this.Width,5);
                e.Graphics.FillRectangle((Brush) solidBrush, rect);
            }

            // The border starts at y=5 beneath the band and traces the left, bottom and right
            // edges; OnLoad sets the style to None, so this draws only when it is changed
            // afterwards.
            if (this.BorderStyle != MetroFormBorderStyle.None)
            {
                using (Pen pen =
                    new Pen(MetroPaint.BorderColor.Form(this.Theme)))
                    e.Graphics.DrawLines(pen,
                        new Point[]
                        {
                            new Point(0, 5),
                            new Point(0, Height - 1),
                            new Point(Width - 1, Height - 1),
                            new Point(Width - 1, 5),
                        }
                        );
            }

            if (this.DisplayHeader)
            {
                // Title box is inset 20 pixels from the left, top and right and is 40 pixels high;
                // on a 400-pixel wide client it spans x 20 to 380.
                Rectangle rect = new Rectangle(20, 20, this.ClientRectangle.Width - 40, 40);
                TextFormatFlags flags = TextFormatFlags.EndEllipsis | this.GetTextFormatFlags();
                TextRenderer.DrawText((IDeviceContext)e.Graphics, this.Text, MetroFonts.Title, rect, colorTitle, flags);
            }

            // Grip dots are drawn only on a resizable form whose grip style is Auto or Show.
            if (!this.Resizable || (this.SizeGripStyle != SizeGripStyle.Auto && this.SizeGripStyle != SizeGripStyle.Show))
                return;
            using (SolidBrush solidBrush = new SolidBrush(MetroPaint.ForeColor.Button.Disabled(this.Theme)))
            {
                Size size = new Size(2, 2);
                // Six 2x2 dots at offsets 6, 10 and 14 from the bottom-right corner form a
                // right-aligned triangle: three dots on the bottom row, two above them and one at
                // the top.
                e.Graphics.FillRectangles((Brush) solidBrush, new Rectangle[6]
                {
                    new Rectangle(new Point(this.ClientRectangle.Width - 6, this.ClientRectangle.Height - 6), size),
                    new Rectangle(new Point(this.ClientRectangle.Width - 10, this.ClientRectangle.Height - 10), size),
                    new Rectangle(new Point(this.ClientRectangle.Width - 10, this.ClientRectangle.Height - 6), size),
                    new Rectangle(new Point(this.ClientRectangle.Width - 6, this.ClientRectangle.Height - 10), size),
                    new Rectangle(new Point(this.ClientRectangle.Width - 14, this.ClientRectangle.Height - 6), size),
                    new Rectangle(new Point(this.ClientRectangle.Width - 6, this.ClientRectangle.Height - 14), size)
                });
            }
        }

        /// <summary>
        /// Maps the form's TextAlign to TextRenderer flags, which the caller combines with
        /// EndEllipsis; any alignment other than Left, Center and Right throws
        /// InvalidOperationException during paint.
        /// </summary>
        private TextFormatFlags GetTextFormatFlags()
        {
            switch (this.TextAlign)
            {
                case MetroFormTextAlign.Left:
                    return TextFormatFlags.Default;
                case MetroFormTextAlign.Center:
                    return TextFormatFlags.HorizontalCenter;
                case MetroFormTextAlign.Right:
                    return TextFormatFlags.Right;
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
