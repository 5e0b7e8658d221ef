/*
 * Builds a panel of Windows Forms buttons laid out as a 3x3 direction pad or as a two-button
 * horizontal or vertical pair, and turns a held button into a repeating stream of the panel's
 * Click events. Btn9PanelInit works out which slots are active and where each one sits from the
 * Horiz and Vert flags. The setup path creates the buttons, the repeat timer and the mouse
 * handlers, then adds the visible buttons to the panel. After Enable, a MouseDown records the
 * button number and its direction offsets and starts the timer, each tick raises Click, and
 * MouseUp stops the timer. The static BtnXY holds a shared field position and limits, which gate
 * each repeat when FencedIn is set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace NineBtnCtrl
    {
    public class Btn9Panel : Panel
        {
        /// <summary>
        /// Indexed by slot number, like Dirct and dxdy. Btn9PanelInit gives slot j the cursor
        /// RptCurs[j], so each button shows the pan cursor for its direction.
        /// </summary>
        public Cursor[] RptCurs = new Cursor[] {Cursors.Cross,
                Cursors.PanNW, Cursors.PanWest, Cursors.PanSW,
                Cursors.PanNorth, Cursors.PanSouth,
                Cursors.PanNE, Cursors.PanEast, Cursors.PanSE, Cursors.Cross };
        // assumes top left corner is 1,1

        public string[] Dirct = new string[] {"Out", "NW", "W", "SW", "N", "S", "NE", "E", "SE" , "In"};
        /// <summary>
        /// The requested size, which Btn9PanelInit then trims to whole cells. For example, a width
        /// of 100 split over three cells gives w = 33 and a stored width of 99.
        /// </summary>
        public Rectangle dimen = new Rectangle();
        int SqrSize = 60;

        /// <summary>
        /// Slot rectangles in panel coordinates. Slot 0 spans all active buttons, and slot 9 is the
        /// center cell, which gets zero width or height on a one-axis panel.
        /// </summary>
        public Rectangle[] BtnRect = new Rectangle[10];
        public Point[] BtnCenter = new Point[10];
        /// <summary>
        /// Btn9PanelInit sets only entries 1..8. Entries 0 and 9 stay false there.
        /// </summary>
        public bool[] Active = new bool[10];
        public bool FencedIn = false;  // to send signals only if button stays within field during timer events
        /// <summary>
        /// The number of the button being held, set from SenderNo on MouseDown and reset to 0 on
        /// MouseUp.
        /// </summary>
        public int ClickButton = 0;

        /// <summary>
        /// Set true by each Btn9PanelInit run. Set false by a failed setup or by Done, after which
        /// RepBtnNo returns 0.
        /// </summary>
        bool Valid = false;
        /// <summary>
        /// If both axes are false, Btn9PanelInit turns both on.
        /// </summary>
        bool Horiz = true;
        bool Vert = true;

        /// <summary>
        /// Slot 0 is created and sized but never added to Controls.
        /// </summary>
        public Btn9Button[] Btn9Arr = new Btn9Button[10];  // 0 .. 9 // 9 is center non-button

        // Colors for Rep buttons
        private Color btnBackColor = Color.SlateGray;

        // Colors for when pressed
        private Color btnChkdColor = Color.LightCyan;
        private Color btnBordColor = Color.Black;
        private Color btnOverColor = Color.LightBlue;
        private Color btnDownColor = Color.Lime;
        /// <summary>
        /// Used only by SetButtonColor.
        /// </summary>
        private Color btnActiveColor = Color.LightGray;

        /// <summary>
        /// Btn9PanelInit paints slot 9 with btnBackColor. This color reaches slot 9 only through
        /// the Btn9BackColor setter, or through ClearButtonColors when Active[9] is set.
        /// </summary>
        private Color btn9BackColor = Color.DarkSlateGray;

        // Offset for direction, to add to X,Y;
        public int Dx = 0;
        public int Dy = 0;
        /// <summary>
        /// GrDy is -Dy, for screen coordinates where y grows downward.
        /// </summary>
        public int GrDy = 0;
        /// <summary>
        /// Rows follow Dirct: row k is {Dx, Dy} for button k, with positive Dy pointing north. For
        /// example, row 1 (NW) is {-1,1} and row 8 (SE) is {1,-1}.
        /// </summary>
        public int[,] dxdy = new int[,] {{0,0},{-1,1},{-1,0},{-1,-1},{0,1},{0,-1},
                                {1,1},{1,0},{1,-1},{0,0}  };

        /// <summary>
        /// In milliseconds. Setup replaces 150 with 10 through SetInterval.
        /// </summary>
        int rep9Interval = 150;      //  Interval between key reps
        Timer Rep9Timer;
        public bool BtnDown = false;

        /// <summary>
        /// Kept in fields so that Enable and Disable add and remove the same delegate instances.
        /// </summary>
        MouseEventHandler RBMoUp, RBMoDn;

        private void Btn9PanelSetup(int width, int height )
            {

            try
                {
                // All ten buttons must exist before Btn9PanelInit, because it sets properties on
                // every element.
                for (int j = 0; j <= 9; j++)
                    {
                    Btn9Arr[j] = new Btn9Button(j);
                    } // all btns created
                Btn9PanelInit(width, height);
                // Btn9PanelInit sets Valid, so SqrSize becomes the smaller requested side. For
                // example, 60x20 gives 20.
                if (Valid)
                    {
                    SqrSize = width;
                    if (height < SqrSize) SqrSize = height;
                    }
 
                // create timer
                Rep9Timer = new Timer();
                Rep9Timer.Tick += new EventHandler(timerTick);
                RBMoUp = new MouseEventHandler(RepBtnN_MouseUp);
                RBMoDn = new MouseEventHandler(RepBtnN_MouseDown);  // timer enabled

                // Resizes the panel and runs Btn9PanelInit a second time. Active must be settled
                // before the add loop below.
                PanelSize = new Size(width,height);  

                // Add in appropriate number of Active buttons

                for (int j = 0; j <= 9; j++)
                    {
                    // Slot 0 is never added. Slot 9 is always added, even where one of its sides
                    // is zero.
                    if (j > 0 && (Active[j] || j == 9))
                        {
                        this.Controls.Add(Btn9Arr[j]);  // Buttons or center box illuminator
                        } // add buttons
                    }  // all btns added
                // The handlers are not subscribed during setup, so repeats begin only after
                // Enable.
                SetInterval(10);
                }
            catch
                {
                // Any exception leaves the panel invalid with SqrSize 0.
                Valid = false;
                SqrSize = 0;
                }  // try and fail
            } // Btn9PanelSetup
        /// <summary>
        /// A full 3x3 pad, 60x60.
        /// </summary>
        public Btn9Panel()
            {
            Horiz = true;
            Vert = true;
            SqrSize = 60;
            this.Btn9PanelSetup(SqrSize, SqrSize);
            } // 1
        /// <summary>
        /// Each enabled axis is 60 long and a disabled one 20. So (true,false) gives 60x20 with W
        /// and E at 30x20 each, while (false,false) becomes a 3x3 pad squeezed into 20x20.
        /// </summary>
        public Btn9Panel(bool hz, bool vt)
            {
            dimen.X = 0;
            dimen.Y = 0;
            Horiz = hz;
            Vert = vt;
            dimen.Width = 20;
            dimen.Height = 20;
            if (hz) dimen.Width = 60;
            if (vt) dimen.Height = 60;
            this.Btn9PanelSetup(dimen.Width, dimen.Height);
            } // 2 radio
        /// <summary>
        /// A full 3x3 pad at the given size.
        /// </summary>
        public Btn9Panel(int wid, int ht)
            {
            dimen.X = 0;
            dimen.Y = 0;
            dimen.Width = wid;
            dimen.Height = ht;  // blank btn_9
            Horiz = true;
            Vert = true;
            this.Btn9PanelSetup(wid, ht);
            } // 3 bkgrnd
        public Btn9Panel(bool hz, bool vt, int wid, int ht)
            {
            dimen.X = 0;
            dimen.Y = 0;
            dimen.Width = wid;
            dimen.Height = ht;  // blank btn_9
            Horiz = hz;
            Vert = vt;
            this.Btn9PanelSetup(wid, ht);
            } // 4 bkgrnd
        /// <summary>
        /// The buttons are released when the panel is disposed, on the thread that owns them;
        /// nothing is released when the garbage collector finalizes it.
        /// </summary>
        protected override void Dispose(bool disposing)
            {
            // Done unhooks the handlers and disposes the buttons before the base class disposes
            // the panel.
            if (disposing) this.Done();
            base.Dispose(disposing);
            }
        /// <summary>
        /// Stops at the first button whose Dispose throws, after showing its message. Later buttons
        /// are left undisposed and still marked Active.
        /// </summary>
        void Done()
            {
            Valid = false;
            int j = 0; int r = 0;
            // Disable does nothing while the repeat timer runs.
            this.Disable();
            while (j <= 9 && r == 0)
                {
                try
                    {
                    Btn9Arr[j].Dispose();
                    Active[j] = false;
                    j++;
                    }
                catch (Exception e)
                    {
                    MessageBox.Show(e.Message);
                    r = -1;
                    }
                }
            } // done
        /// <summary>
        /// Reads back dimen, which can be smaller than Size. For example, setting 100x100 on a 3x3
        /// pad reads back 99x99.
        /// </summary>
        public Size PanelSize
            {
            get
                {
                Size S = new Size(dimen.Width, dimen.Height);
                return S;
                }
            set
                {
                dimen.Size = value;
                this.Size = value;
                this.Btn9PanelInit(dimen.Width, dimen.Height);
                }
            } // set size externally

        /// <summary>
        /// Places the slots in opposite pairs (t = j, u = 9 - j) for j = 1..4. Slot t goes to
        /// 1-based column cX and row rX, and slot u to column cY and row rY.
        /// </summary>
        public void Btn9PanelInit(Int32 pWid, Int32 pHt) // Btn9Panel 
            {
            if (!Horiz && !Vert) { Horiz = true; Vert = true; }
            int nFacW = 1; // n faces : full
            int nFacH = 1;
            if (Horiz)
                {
                if (Vert)
                    nFacW = 3;
                else nFacW = 2;
                }
            if (Vert)
                {
                if (Horiz)
                    nFacH = 3;
                else nFacH = 2;
                }
            // Integer division drops the remainder, so 100 across three cells gives 33.
            int w = pWid / nFacW;
            int h = pHt / nFacH;
            int cX, cY, rX, rY;
            int j = 1;
            int t, u;
            // automatically builds correct layout
            for (; j < 5; j++)  // makes active slots
                {
                t = j;
                u = 9 - j;
                Active[t] = false;
                Active[u] = false;
                // Default 3x3 places: slots 1..3 fill column 1 top to bottom, 4 and 5 are the top
                // and bottom of column 2, and 6..8 fill column 3 top to bottom.
                if (t > 3) cX = 2; else cX = 1;
                if (t > 3) rX = 1; else rX = t;
                if (u < 6) cY = 2; else cY = 3;
                if (u < 6) rY = 3; else rY = u - 5;

                // cases for pairs : 1 , 2 , 3 and 4, 
                // where NoFaces = 1 or 2 ; Vert and/or Horiz
                if (cX == 1 && Horiz)
                    {
                    // The middle pair, W (2) and E (7), is active whenever Horiz is set. The
                    // corner pairs need both axes.
                    if (rX == 2)
                        {
                        Active[t] = true;
                        Active[u] = true;
                        // With only two cells across, E moves to column 2 and both buttons sit in
                        // row 1.
                        if (!Vert) { rX = 1; rY = 1;cY = 2;  }
                        } // case 2
                    //  case 1 && nFacW == 2
                    else if (Vert)
                        { Active[t] = true; Active[u] = true; }
                    } // cX == 1, rX == 1, 2
                // orientation for odd buttons lone wolf botton (mono)
                else if (j == 4 && Vert && !Horiz)
                    {
                    // Vertical-only: N goes to column 1, row 1 and S to the cell below. Resetting
                    // cX to 1 also keeps the cX == 2 test below from firing.
                    cX = 1; cY = 1; rX = 1; rY = 2;
                    Active[t] = true; Active[u] = true;
                    } // category 6
                if (cX == 2 && Vert)
                    {
                    // Full pad: N and S take the top and bottom of the middle column.
                    Active[t] = true; Active[u] = true;
                    } // cX == 2 , rX == 1 .. 3


                BtnRect[t].X = (cX - 1) * w;
                BtnRect[t].Y = (rX - 1) * h;
                BtnRect[u].X = (cY - 1) * w;
                BtnRect[u].Y = (rY - 1) * h;
                BtnRect[t].Width = w;
                BtnRect[t].Height = h;
                BtnRect[u].Width = w;
                BtnRect[u].Height = h;
                }  // for j ; categorize buttons, build them
            // build center illuminator box
            BtnRect[9].X = w;
            BtnRect[9].Y = h;
            BtnRect[9].Width = w; BtnRect[9].Height = h;
            BtnRect[0].X = 0; BtnRect[0].Y = 0;  // blank button
            // all btn rects defined
            // central coordinates defined too
            for (j = 0; j <= 9; j++)
                {
                // Centers are measured from each slot's own top-left corner.
                BtnCenter[j].X = BtnRect[j].Width / 2;
                BtnCenter[j].Y = BtnRect[j].Height / 2;
                }
            // Slot 0 runs from W's left edge to E's right edge, for example 0 to 60 on a 60x60
            // pad. On a panel with no horizontal buttons it takes the full width instead, and slot
            // 9 gets zero width.
            if (Horiz)
                BtnRect[0].Width = BtnRect[7].X + w - BtnRect[2].X;
            else
                {
                BtnRect[0].Width = pWid;
                BtnRect[9].Width = 0;
                }
            // Likewise from N's top to S's bottom. On a vertical-only pad with S at Y = h, that
            // gives 2h.
            if (Vert)
                BtnRect[0].Height = BtnRect[5].Y + h - BtnRect[4].Y;
            else
                {
                BtnRect[0].Height = pHt;
                BtnRect[9].Height = 0;
                }
            Padding p2 = new Padding(0); Padding p4 = new Padding(1); // large Margin
            for (j = 0; j <= 9; j++)
                {
                Btn9Arr[j].Padding = p2;
                // Active slots and the center get flat style, the stored colors and a margin of 1.
                // Only active direction buttons get a pan cursor from RptCurs, and every other
                // slot is hidden.
                if (Active[j] || j == 9)
                    {
                    Btn9Arr[j].Margin = p4; // Large margin
                    // Properties of Btn9Panel Btn9Buttons
                    Btn9Arr[j].FlatStyle = FlatStyle.Flat;
                    FlatButtonAppearance FBA = Btn9Arr[j].FlatAppearance;
                    FBA.CheckedBackColor = btnChkdColor;
                    FBA.BorderColor = btnBordColor;
                    FBA.BorderSize = 1;
                    FBA.MouseOverBackColor = btnOverColor;
                    FBA.MouseDownBackColor = btnDownColor;
                    Btn9Arr[j].Cursor = RptCurs[j];
                    } // end of active button props < default 3d raised
                     
                else Btn9Arr[j].Margin = p2;   // Active button inits
                // Every slot, the center included, gets btnBackColor here.
                Btn9Arr[j].BackColor = btnBackColor;
                Btn9Arr[j].Name = "Btn9Arr["+j.ToString() +"]";
                Btn9Arr[j].Visible = (Active[j] || j == 9);
                }
            // Hands each slot's rectangle to its button through SetDimens.
            for (j = 0; j <= 9; j++)
            Btn9Arr[j].SetDimens(BtnRect[j].X, BtnRect[j].Y, BtnRect[j].Width, BtnRect[j].Height);

            Valid = true;
            dimen.Width = nFacW * w;
            dimen.Height = nFacH * h;
            } // Btn9PanelInit	

        /// <summary>
        /// Restores btnBackColor on active buttons. Slot 9 gets btn9BackColor only when Active[9]
        /// is set, which Btn9PanelInit does not do.
        /// </summary>
        public void ClearButtonColors()  // reset, back to original colors
            {
            for (int j = 1; j <= 9; j++)
                {
                if (Active[j]) Btn9Arr[j].BackColor = btnBackColor;
                }
            if (Active[9]) Btn9Arr[9].BackColor = btn9BackColor;
            }

        /// <summary>
        /// Numbers that are 0, out of range or inactive are ignored.
        /// </summary>
        public void SetButtonColor(int j)
            {
            if (j > 0 && j <= 9 && Active[j])
                Btn9Arr[j].BackColor = btnActiveColor;
            } // SetBtnColor basic

        /// <summary>
        /// Ignores Active, so hidden slots and the center can be recolored too.
        /// </summary>
        public void SetNewButtonColor(int j, Color col) 
            { 
            if (j > 0 && j <= 9)
                Btn9Arr[j].BackColor = col;
            }

        /// <summary>
        /// Each setter stores the color, which later Btn9PanelInit runs reuse, and applies it at
        /// once to slots 1..9.
        /// </summary>
        public Color BtnChkdColor {
            get { return btnChkdColor; }
            set { btnChkdColor = value; this.SetChkdColor(value); } }
        public Color BtnBordColor {
            get { return btnBordColor; }
            set { btnBordColor = value; this.SetBordColor(value); } }
        public Color BtnOverColor {
            get { return btnOverColor; }
            set { btnOverColor = value; this.SetOverColor(value); } }
        public Color BtnDownColor {
            get { return btnDownColor; }
            set { btnDownColor = value; this.SetDownColor(value); } }
        public Color BtnBackColor {
            get { return btnBackColor; }
            // This also repaints slot 9, overriding btn9BackColor.
            set { btnBackColor = value; this.SetBackColor(value); } }
        public Color Btn9BackColor {
            get { return btn9BackColor; }
            set { btn9BackColor = value; Btn9Arr[9].BackColor = value; } }


        /// <summary>
        /// These apply to slots 1..9 whether or not they are active. Slot 0 is left as it was.
        /// </summary>
        public void SetChkdColor(Color Check) {
            for (int j = 1; j <= 9; j++)
                Btn9Arr[j].FlatAppearance.CheckedBackColor = Check; }
        public void SetBordColor(Color Bord) {
            for (int j = 1; j <= 9; j++)
                Btn9Arr[j].FlatAppearance.BorderColor = Bord; }
        public void SetOverColor(Color Over) {
            for (int j = 1; j <= 9; j++)
                Btn9Arr[j].FlatAppearance.MouseOverBackColor = Over; }
        public void SetDownColor(Color Down) {
            for (int j = 1; j <= 9; j++)
                Btn9Arr[j].FlatAppearance.MouseDownBackColor = Down; }
        public void SetBackColor(Color Back) {
            for (int j = 1; j <= 9; j++)
                Btn9Arr[j].BackColor = Back; }

        /// <summary>
        /// For example, k = 4 (N) gives Dx 0, Dy 1 and GrDy -1. Any k outside 1..8, including 0 and
        /// 9, zeroes all three.
        /// </summary>
        public void SetDxDy(int k)
            {
            if (k>0&&k<9)
                {
                Dx = dxdy[k,0];
                Dy =dxdy[k,1];
                }
            else { Dx = 0; Dy = 0; }  // Center or blank
            GrDy = -Dy;
            }
        // Oriented graphics-looking up 

        public bool InBox(Rectangle rect, int x, int y)
            {
            bool Inside = false;
            if (x >= rect.X && y >= rect.Y 
                && x <= rect.X + rect.Width - 1 && y <= rect.Y + rect.Height - 1)
                Inside = true;
            return Inside;
            } // InBox

        /// <summary>
        /// Returns BtnID only when the runtime type is exactly Btn9Button, so a subclass yields 0.
        /// A null argument throws.
        /// </summary>
        public int GetBtnNo(Btn9Button rB)
            {
            int b = 0;
            if (rB.GetType() == typeof(Btn9Button))
                {
                b = rB.BtnID;
                } // its a repeatbutton apparently, type is correct
            return b;
            } // GetBtnNo

        /// <summary>
        /// Searches slots 1..9 with Equals and returns 0 when the sender is none of them, so slot 0
        /// is never reported. A null sender throws.
        /// </summary>
        public int SenderNo(object sender)
            {
            int j = 0; int b = 0; int p = 1;
            while (p <= 9 && b == 0)
                {
                if (sender.Equals(Btn9Arr[p])) b = p;
                else p++;
                }
            if (p <= 9 && b != 0) j = b;

            return j;
            } // SenderNo 

        /// <summary>
        /// Tests panel coordinates against active slots in order 1..9 and returns the first hit,
        /// also setting Dx and Dy. On a miss it returns 0 and leaves Dx and Dy unchanged.
        /// </summary>
        public int RepBtnNo(int x, int y)
            {
            if (!Valid) return 0;
            int j = 1; int b = 0; bool q = false;
            while (!q && j <= 9)
                {
                if (Active[j]) q = this.InBox(BtnRect[j], x, y);
                if (q) b = j; else j++;
                } // loop until q is true, or end out of 9, return 0, no btn
            // The return runs either way; only SetDxDy depends on the hit.
            if (q) this.SetDxDy(b); return b;
            } // RepeatButton from xy coordinates

        /// <summary>
        /// The interval is read at each press, so a RepeatDelay change takes effect on the next
        /// press. The first Click comes one interval after the press, not on the press itself.
        /// </summary>
        void RepBtnN_MouseDown(Object sender, EventArgs e)
            {
            Rep9Timer.Interval = rep9Interval;
            Rep9Timer.Enabled = true;
            Rep9Timer.Start();
            ClickButton = SenderNo(sender);
            SetDxDy(ClickButton);
            BtnDown = true;
            } // RepBtn_MD

        /// <summary>
        /// A tick still pending after this sees BtnDown false and raises nothing.
        /// </summary>
        void RepBtnN_MouseUp(Object sender, EventArgs e)
            {
            BtnDown = false;
            Rep9Timer.Stop();
            Rep9Timer.Enabled = false;
            SetDxDy(0);
            ClickButton = 0;
            } // RepBtn_MU

        #region event processing

        /// <summary>
        /// Calls base.OnClick directly, so the BtnDown gate in the override below plays no part in
        /// repeats.
        /// </summary>
        internal void timerTick(object o1, EventArgs e1)
            {
            if (BtnDown)
                {
                // A tick is dropped when FieldPos lies outside Field. The bounds are inclusive:
                // with Field X 0 and Width 100, a position of 100 passes but 100.5 does not.
                if (FencedIn)
                    {
                    float xl = BtnXY.Field.Left;
                    float yt = BtnXY.Field.Top;
                    float xr = BtnXY.Field.Right;
                    float yb = BtnXY.Field.Bottom;

                    PointF pB = BtnXY.FieldPos;
                    if (pB.X < xl || pB.Y < yt || pB.X > xr || pB.Y > yb) return;// skip
                    }
                base.OnClick(e1);
                } // if: lost mouse or err: don't send reps
            } // timerTick
        /// <summary>
        /// A click on the panel's own surface raises Click only while BtnDown is true.
        /// </summary>
        protected override void OnClick(EventArgs e)
            {
            if (BtnDown)
                base.OnClick(e);
            } // override OnClick

        #endregion event processing

        /// <summary>
        /// Each call subscribes again, so two Enable calls take two Disable calls to undo.
        /// </summary>
        public void Enable()
            {
            for (int j = 1; j <= 9; j++)
                if (Active[j])
                    {
                    Btn9Arr[j].MouseUp += RBMoUp;
                    Btn9Arr[j].MouseDown += RBMoDn;
                    }
            }
        public void Disable()
            {
            // While a button is held the handlers stay attached, so its MouseUp can still stop the
            // timer.
            if (Rep9Timer.Enabled) return;
            for (int j = 1; j <= 9; j++)
                if (Active[j])
                    {
                    Btn9Arr[j].MouseUp -= RBMoUp ;
                    Btn9Arr[j].MouseDown -=  RBMoDn ;
                    } // if
            } // Disable events
        public void SetInterval(int v) { this.RepeatDelay = v; }
        public int RepeatDelay {
            get { return rep9Interval; }
            // Values below 1 become 1, the smallest Interval the timer accepts.
            set { rep9Interval = value; if (rep9Interval < 1) rep9Interval = 1; } }
        } // end Btn9Panel

    public class HorizPanel : Btn9Panel
        {
        /// <summary>
        /// The default 60x20 gives W and E buttons of 30x20 each.
        /// </summary>
        public HorizPanel() : base(true, false, 60, 20) { }
        public HorizPanel(int wid, int ht ) : base(true, false, wid, ht) { }
        } // HorizPanel
    public class VertPanel : Btn9Panel
        {
        /// <summary>
        /// The default 20x60 gives N above S, each 20x30.
        /// </summary>
        public VertPanel() : base(false, true, 20, 60) { }
        public VertPanel(int wid, int ht) : base(false, true, wid, ht) { }
        } // VertPanel

    /// <summary>
    /// Static state shared by every panel: a field position and its limits, read by timerTick when
    /// FencedIn is set, and a cluster center point used to place the cursor. Float and int copies
    /// are kept side by side, and the setters keep them in step.
    /// </summary>
    public static class BtnXY
        {
        static float fx = 0;
        static float fy = 0;
        static int ix = 0;

        static int iy = 0;

        static int cpx = 0;

        static int cpy = 0;

        static Rectangle Li = new Rectangle();

        static RectangleF Lf;
        static Point CP = new Point();

        /// <summary>
        /// FieldPos rebuilds this from fx and fy on every read.
        /// </summary>
        static PointF fxy = new PointF();
        // Field XY -> being controlled by this polysemousController
        // h and w of rect define limits
        public static float FX { get { return fx; } set { fx = value; fxy.X = fx; } } // properties -> vars
        public static float FY { get { return fy; } set { fy = value; fxy.Y = fy; } }
        public static int X { get { return ix; } set { ix = value; } }
        public static int Y { get { return iy; } set { iy = value; } }

        // cp x y are the point form of center of 9-button face-cluster; xy point is 
        // actual controller center - normally the upper left corner of the area

        public static int CPX { get { return cpx; } set { cpx = value; CP.X = cpx; } } // cp - center of 9-face-cluster
        public static int CPY { get { return cpy; } set { cpy = value; CP.Y = cpy; } }

        /// <summary>
        /// Keeps the float rectangle and an int copy, where each cast truncates, so an X of 10.7
        /// becomes 10.
        /// </summary>
        public static RectangleF Limits { get { return Lf; }
            set
                {
                Lf = value;
                Li.X = (int)Lf.X; Li.Y = (int)Lf.Y; Li.Width = (int)Lf.Width; Li.Height = (int)Lf.Height;
                }
            }
        /// <summary>
        /// The getter rebuilds Li from Lf on every read, so Field always follows Limits. The setter
        /// copies the int rectangle back into Lf.
        /// </summary>
        public static Rectangle Field { get { Li.X = (int)Lf.X; Li.Y = (int)Lf.Y;
            Li.Width = (int)Lf.Width; Li.Height = (int)Lf.Height; return Li; }
            set { Li = value; Lf.X = Li.X; Lf.Y = Li.Y;
            Lf.Width = Li.Width; Lf.Height = Li.Height; } }
        static public PointF FieldPos { get { fxy.X = fx; fxy.Y = fy;
                return fxy; } set { FX = value.X; FY = value.Y; } }

        /// <summary>
        /// The setter writes fxy first, then mirrors it into fx and fy.
        /// </summary>
        static public PointF FXY { get { return FieldPos; } set { fxy = value; fx = fxy.X; fy = fxy.Y; } }

        /// <summary>
        /// The setter goes through CPX and CPY so that CP stays in step.
        /// </summary>
        public static Point CursorPos { get { CP.X = cpx; CP.Y = cpy; return CP; } 
            set { CPX = value.X; CPY = value.Y; } }

        /// <summary>
        /// Treats (cpx + cpoffsX, cpy + cpoffsY) as a point in btn's client coordinates, converts
        /// it to screen coordinates and moves the system cursor there.
        /// </summary>
        public static void SetCursorAtCP(Button btn, int cpoffsX, int cpoffsY)
            {
            // cpOffsX, Y are measured from the perspective of the viewer, not the joystick
            Point PointInBtn = new Point(cpx+cpoffsX, cpy+cpoffsY);
            Point PInScrn = btn.PointToScreen(PointInBtn);
            System.Windows.Forms.Cursor.Position = PInScrn;
            }

        public static void Clear()
            {
            // Li is not reset here, but it reads back as empty because Field's getter rebuilds it
            // from the zeroed Lf.
            fx = 0; fy = 0; ix = 0; iy = 0; cpx = 0; cpy = 0; Lf.Width = 0; Lf.Height = 0; Lf.X = 0; Lf.Y = 0;
            CP.X = 0; CP.Y = 0; fxy.X = 0; fxy.Y = 0;
            }
        }
    }
